using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utage;
using UnityEngine.SceneManagement;
using MiniJSON;

namespace Utage
{
	public class chapterLoader : MonoBehaviour
	{
		//カットシーンのプレイヤー親オブジェクト
		[SerializeField]
		protected AdvEngine engine;
		[SerializeField]
		private AdvEngineStarter starter;
		public Utage.AdvEngine Engine
		{
			get { return engine ?? (engine = GameObject.FindObjectOfType<Utage.AdvEngine>()); }
		}
	    public UtageUguiMainGame mainGame;

	    //フラグ(0122)
		public bool loadsetting = false;
		public bool IsLoad = false;

		public string serverUrl = "http://203.0.113.10/ixvebex/texp/"; //텍스트 주소
		public List<string> chapterUrlList = new List<string>(); //다운로드 받을 챕터
		public List<string> startLabel = new List<string>(); //챕터 라벨
		void Start()
		{
		}

		//요샛 시나리오 오브젝트. 필요 없을시(use chapter 에서 false 되어 있을시) 로컬의 시나리오를 대신 재생함.
		//챕터 로드
		public void ChapterDataLoad(string sheetName)
		{
			if(!starter.UseChapter)
			{
				Debug.Log("Non Use Chapter");
				return;
			}
			switch( starter.Strage )
			{
			case AdvEngineStarter.StrageType.Local:
			case AdvEngineStarter.StrageType.ServerAndLocalScenario:
			case AdvEngineStarter.StrageType.StreamingAssetsAndLocalScenario:
				Debug.Log("Local Scenario");
				return;
			default:
				//다운로드
				Debug.Log("ServerScenario");
				IsLoad = true;
				int ls_index = int.Parse(sheetName);
				int index =  GetChapterId(ls_index);
					
				DownLoadChpater(index);
				break;	
			}
		}



		int GetChapterId( int sheetId)
		{
			return 1;
		}

	    public void DownLoadChpater( int chapterIndex )
		{
			StartCoroutine(LoadChaptersAsync(chapterIndex));
		}


		IEnumerator LoadChaptersAsync( int chapterUrlIndex)
		{
	        loadsetting = false;
	        string platform = GetPlatfrom();
	        string url = serverUrl + platform + chapterUrlList[chapterUrlIndex];
	        Debug.Log("id:" + chapterUrlIndex + ",Url:" + url);

	        if (!Engine.ExitsChapter(url))
	        {
	            loadsetting = true;
	            yield return Engine.LoadChapterAsync(url);
	        }
	         
	        if (loadsetting)
	        {
		        Engine.GraphicManager.Remake(Engine.DataManager.SettingDataManager.LayerSetting);
		        Engine.Param.InitDefaultAll(Engine.DataManager.SettingDataManager.DefaultParam);
	            Engine.DataManager.DownloadAll();
	        }

	        IsLoad = false;
	    }

	    #region chapterLoaderQuery
		public bool LoadCheck( )
		{
			return IsLoad;
		}
		#endregion



	string GetPlatfrom()
		{
			string platform = string.Empty;
			
			#if UNITY_ANDROID
			platform = "Android";
			#endif
			
			#if UNITY_IOS
			platform = "Ios";
			#endif
			
			return platform;
		}


	}
}
