/*
 * Starts manifest downloads for the asset files a named scenario sheet refers to. The scenario
 * resource comes from the AssetBundleManger singleton. Each distinct FilePath in the matching
 * sheet is requested under the starter's dynamic storage root.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using Utage;
using UnityEngine.SceneManagement;

namespace Utage
{
	public class customAB : SingletonMonoBehaviour<customAB>
	{
		[SerializeField]
		private SRData AssetScenarioResource;

		[SerializeField]
		private string ScenarioResourceName;
		[SerializeField]
		private AdvEngineStarter aes;
		private Dictionary<string, AdvScenarioData> scenarioDataTbl;

	    private static Action cmq, cmr;


	    void Start()
	    {
	    	
	    }
	    void SetScenariResource()
		{
				AssetScenarioResource = SingletonMonoBehaviour<AssetBundleManger>.instance.GetScenarioResourceAssetBundle(ScenarioResourceName);
		}

		//고유 스프라이트 영상 다운로드
		public void customABDL(string sheet)
		{
			// Fetched lazily, on the first call while the field is still null.
			if(AssetScenarioResource == null)
				SetScenariResource();

			List<string> choiceList = new List<string>();


			int sheetCount = AssetScenarioResource.sheets.Count;
			for (int i = 0; i < sheetCount; i++) {
				if (sheet == AssetScenarioResource.sheets[i].name) {
					for (int j = 0; j < AssetScenarioResource.sheets[i].list.Count; j++) {

						// A file shared by several entries is requested only once.
						if (!choiceList.Contains(AssetScenarioResource.sheets[i].list[j].FilePath)) {
							choiceList.Add(AssetScenarioResource.sheets[i].list[j].FilePath);
						}
					}
					// Only the first sheet whose name matches is used. With no match the list
					// stays empty and nothing is requested.
					break;
				}
			}


			for (int i = 0; i < choiceList.Count; i++) {
				AssetFileManager.GetInstance().AssetBundleInfoManager.DownloadManifestAsync(aes.GetDynamicStrageRoot(), choiceList [i], () => {
				}, () => {
				});
			}
		}

	}
}
