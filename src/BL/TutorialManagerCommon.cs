/*
 * Shared helpers for the tutorial chapters: saving progress through APIManager, checking whether a
 * chapter is already passed, hiding overlays, placing the arrow, and running a named scenario on
 * the adventure engine with UI input blocked. Callbacks given to the save and scenario coroutines
 * run only after the server call or the scenario finishes, which is how the chapters chain their
 * next step.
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
		/// チュートリアルの進捗を保存する
		/// </summary>
		/// <param name="id">進捗状況</param>
		void SaveTutorial(int id, System.Action action = null)
		{
			// Runs as a coroutine on this component, so the caller continues at once and must put
			// any follow-up in action.
			StartCoroutine(coSaveTutorial(id, action));
		}

		/// <summary>
		/// 非同期でチュートリアルの進捗を保存する
		/// </summary>
		/// <param name="id">セーブするステップ</param>
		/// <param name="action">コールバック</param>
		/// <returns></returns>
		IEnumerator coSaveTutorial(int id, System.Action action)
		{
			yield return SingletonMonoBehaviour<APIManager>.instance.APIUserTutorial(id);

			if (action != null)
				action();

			yield return null;
		}

		void ArrowMove(float pos_x = 0, float pos_y = 0, float rot = 0)
		{
			mArrow.gameObject.SetActive(true);
			mArrow.localPosition = new Vector3(pos_x, pos_y, 0);
		}

		bool TutorialClear(Type type)
		{
			// Example: a stored step of 5 passes TutorialClear(STORY2), since 5 > 4, but not
			// TutorialClear(HOME1), since 5 > 5 is false.
			return Singleton<UserData>.instance.tutorialStep > (int)type;
		}

		/// <summary>
		/// 使っていないオブジェクトをすべて閉じる
		/// </summary>
		public void CloseAll()
		{
			for (int i = mTutorialCanvas.childCount - 1; i >= 0; --i)
			{
				mTutorialCanvas.GetChild(i).gameObject.SetActive(false);
			}
		}

		public void onClickTutorialSkip()
		{
			// Saves END, which makes every TutorialClear check true, then returns to Home once the
			// call finishes.
			SaveTutorial((int)Type.END, () =>
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home);
			});
		}

		IEnumerator PlayAdventure(string sheetName, System.Action action = null, float waitTime = 0.0f)
		{
			if (waitTime > 0)
			{
				yield return new WaitForSeconds(waitTime);
			}

			// データベース上にシナリオが登録されているか確認
			if (SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.DataManager.FindScenarioData(sheetName) == null)
			{
				// A missing sheet shows a dialog whose OK button still runs action, so the chapter
				// chain continues.
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
					"物語",
					"存在しない物語です\n[" + sheetName + "]",
					"OK",
					() =>
					{
						if (action != null)
							action();
					}, IXVEBEXManager.ModalDialogType.BROWSER);
				yield break;
			}

			// UI raycasts stay off while the scenario plays and come back once IsEndScenario turns
			// true, which is polled every frame.
			SingletonMonoBehaviour<IXVEBEXManager>.instance.graphicRaycaster.enabled = false;
			// シナリオ実行
			SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.JumpScenario(sheetName);

			while (SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.IsEndScenario == false)
			{
				yield return null;
			}
			SingletonMonoBehaviour<IXVEBEXManager>.instance.graphicRaycaster.enabled = true;

			if (action != null)
				action();
		}
	}
}
