/*
 * Fetches battle resources and then switches to a battle screen for the tutorial. Each coroutine
 * reads the new_battle name, then waits in turn for the resource list, the resource download and
 * the asset bundle download under that name. It then resets ScreenManager to the battle or result
 * screen and finally runs the optional callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using BL;

namespace BL
{
	partial class TutorialManager
	{
		/// <summary>
		/// チュートリアル戦闘
		/// </summary>
		/// <param name="action">戦闘画面へ移動した後のコールバック</param>
		/// <returns></returns>
		IEnumerator coTutorialBattle(System.Action action = null)
		{
			string csvname = SingletonMonoBehaviour<AssetBundleManger>.instance.new_battle;
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.BattleResourceList());
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.Test_AssetBundleDownLoad(csvname));

			// The screen reset comes only after all three download coroutines have finished.
			SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleMain);

			if (action != null)
				action();

		}

		/// <summary>
		/// チュートリアル戦闘結果
		/// </summary>
		/// <param name="action">戦闘結果画面へ移動した後のコールバック</param>
		/// <returns></returns>
		IEnumerator coTutorialBattleResult(System.Action action = null)
		{
			string csvname = SingletonMonoBehaviour<AssetBundleManger>.instance.new_battle;
			// Queues three battle background resources so the list and download steps that follow
			// include them.
			SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource("battle_bg/bg_0056_10");
			SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource("battle_bg/bg_0046_10");
			SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource("battle_bg/bg_0049_11");
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.BattleResourceList());
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.Test_AssetBundleDownLoad(csvname));

			SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleResult);

			if (action != null)
				action();
		}
	}
}
