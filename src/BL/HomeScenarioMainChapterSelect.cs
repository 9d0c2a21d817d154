/*
 * Drives the main-story screen as two views swapped in place. On start it sets the side menu, may
 * begin a story tutorial, and waits for the user's scenario refresh before building the chapter
 * list, because unlock and NEW marks are read from that data. Tapping an open chapter stores its
 * area id and builds that chapter's story list. Tapping a story checks that it exists and passes
 * the rating check, then marks it read. It then plays the story in the ADV engine with the root
 * canvas disabled, restores the home music, and rebuilds the list.
 */
using BL.MD;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>メイン物語 章選択画面</summary>
namespace BL
{
	public class HomeScenarioMainChapterSelect : ScreenBase
	{
		#region プロパティ
		[SerializeField]
		private GameObject mChapterList;						//章一覧画面
		[SerializeField]
		private GameObject mChapterContents;					//章ボタンを表示するための親
		[SerializeField]
		private GameObject mChapter;							//章ボタンのテンプレ
		[SerializeField]
		private GameObject mScenarioList;						//話一覧画面
		[SerializeField]
		private GameObject mContents;							//物語ボタンを表示するための親
		[SerializeField]
		private GameObject mScenario;							//物語ボタンのテンプレ
		[SerializeField]
		private Text mTextAreaName;								//章の名前

		/// <summary>
		/// Set only by the chapter tap handler; it keeps its last value so the rebuild after a
		/// story reuses the same chapter.
		/// </summary>
		private int areaId;										//開いている章（エリア）のID
		#endregion // プロパティ

		#region ステートマシンメソッド

		/// <summary>
		/// 画面が開始した時
		/// </summary>
		protected override IEnumerator ScreenStart()
		{
			// サイドメニュー情報をセットする
			string scenename = "物語";
			// The callback passed here returns to Home; the two list views separately set or clear
			// the inner back action.
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.SCENARIO, scenename, () => { SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home, null); }, true);

			// チュートリアル「ストーリーを見てみよう」「2章へ進もう」（再開した時はTutorialManagerが始めている）
			if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName != ScreenName.TitleTutorial && !SingletonMonoBehaviour<TutorialManager>.instance.Story1(0))
			{
				// The second story tutorial is tried only when the first returns false, and
				// neither is tried when coming from the title tutorial.
				SingletonMonoBehaviour<TutorialManager>.instance.Story2(0);
			}

			// 物語情報の更新
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();

			// 章一覧を表示
			ViewChapterList();
			yield break;
		}
		#endregion // ステートマシンメソッド

		/// <summary>
		/// 章一覧を表示する（メイン物語のあるストーリーエリア）
		/// </summary>
		void ViewChapterList()
		{
			// The chapter list is the top view, so there is no inner back step and the action is
			// cleared.
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetBackAction(null);
			mChapterList.SetActive(true);
			mScenarioList.SetActive(false);

			// Old buttons are destroyed first so repeated calls never duplicate chapters.
			mChapterContents.transform.DestroyChildren();
			foreach (BattleArea battleArea in Singleton<MasterData>.instance.GetBattleAreaListByAreaType(AreaType.NORMAL))
			{
				// Normal areas without any story scenario are skipped entirely rather than shown
				// locked.
				if (Singleton<MasterData>.instance.GetStoryScenariosByArea(battleArea.id).Count <= 0)
				{
					continue;
				}
				// ユーザーの物語にその章の話が一つでもあれば解放
				bool isOpen = Singleton<UserData>.instance.userScenarioMain.Count(elem => elem.GetStoryAreaId() == battleArea.id) > 0;

				// ボタン生成
				GameObject chapter = Utility.Instantiate(mChapter, mChapterContents.transform, true, battleArea.id.ToString());
				chapter.transform.Find("TextName").GetComponent<Text>().text = battleArea.name;
				// The mask covers locked chapters. The NEW badge after it lights when any user
				// scenario in the area has a count of zero, for example one unread story among
				// five.
				chapter.transform.Find("ImageMask").gameObject.SetActive(!isOpen);
				//「NEW」表示制御
				chapter.transform.Find("ImageNew").gameObject.SetActive(Singleton<UserData>.instance.userScenarioMain.Count(elem => elem.count == 0 && elem.GetStoryAreaId() == battleArea.id) > 0);
				// isOpen and the area id are captured per button, so each button keeps its own
				// lock state; locked chapters still get a handler that shows a dialog.
				AddButtonEvent(chapter.GetComponent<Button>(), battleArea.id, isOpen);
			}
		}

		/// <summary>
		/// 章の物語リストを表示する
		/// </summary>
		void ViewScenarioList()
		{
			// From the story list, back returns to the chapter list instead of leaving the screen.
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetBackAction(ViewChapterList);
			mChapterList.SetActive(false);
			mScenarioList.SetActive(true);

			// areaId must already be set, which the chapter handler does before calling this.
			mTextAreaName.text = Singleton<MasterData>.instance.GetBattleAreaById(areaId).name;

			mContents.transform.DestroyChildren();
			// Stories are listed in ascending sort order; scenarios the user does not have are
			// omitted, not masked.
			foreach (BL.MD.StoryScenario storyScenario in Singleton<MasterData>.instance.GetStoryScenariosByArea(areaId).OrderBy(elem => elem.sort))
			{
				// ユーザーシナリオに入っているか確認
				if (Singleton<UserData>.instance.userScenarioMain.Count(elem => elem.m_scenario_id == storyScenario.id) > 0)
				{
					// The scenario id is passed as the name argument.
					GameObject scenario = Utility.Instantiate(mScenario, mContents.transform, true, storyScenario.id.ToString());
					scenario.transform.Find("TextName").GetComponent<Text>().text = storyScenario.title;
					//「NEW」表示制御
					scenario.transform.Find("ImageNew").gameObject.SetActive(Singleton<UserData>.instance.userScenarioMain.Count(elem => elem.count == 0 && elem.m_scenario_id == storyScenario.id) > 0);
					// The sheet names the ADV scenario to jump to; the id is what the read call
					// reports to the server.
					AddButtonEvent(scenario.GetComponent<Button>(), storyScenario.sheet, storyScenario.id);
				}
			}
		}

		#region ListButton

		/// <summary>
		/// 章ボタンにタップイベントを登録
		/// </summary>
		void AddButtonEvent(Button button, int _areaId, bool isOpen)
		{
			button.onClick.AddListener(delegate ()
			{
				// チュートリアル中は章をタップすると次の説明へ進む
				if (SingletonMonoBehaviour<TutorialManager>.instance.Story1(1) || SingletonMonoBehaviour<TutorialManager>.instance.Story2(1))
				{
					// Story2(1) is only asked when Story1(1) returns false; a true result from
					// either consumes the tap and the chapter stays closed.
					return;
				}
				if (!isOpen)
				{
					// Locked chapters only show a dialog and leave areaId unchanged.
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "物語は解放されていません。", "OK", null, IXVEBEXManager.ModalDialogType.OS);
					return;
				}
				SoundManager.instance.playSe(SE.ENTER);
				// Stored in the field because ViewScenarioList reads the area from it rather than
				// from a parameter.
				areaId = _areaId;
				ViewScenarioList();
			});
		}

		/// <summary>
		/// 物語ボタンにタップイベントを登録
		/// </summary>
		void AddButtonEvent(Button button, string sheet, int scenarioId)
		{
			button.onClick.AddListener(delegate ()
			{
				SoundManager.instance.playSe(SE.ENTER);
				// The coroutine runs on this component, so Unity stops it if the screen object is
				// disabled or destroyed.
				StartCoroutine(coStartScenario(sheet, scenarioId));
			});
		}

		/// <summary>
		/// 物語の再生。存在しない物語とR18でない時のレイティングワードを含む物語は再生せず、既読にもしない
		/// </summary>
		IEnumerator coStartScenario(string sheet, int scenarioId)
		{
			// 物語が存在するか確認
			if (SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.DataManager.FindScenarioData(sheet) == null)
			{
				// A missing sheet returns before music stops or the read call runs, so nothing
				// changes.
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "存在しない物語です", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER);
				yield break;
			}

			// R18が見れない場合は、物語画面にワードがあるとエラー
			if (SingletonMonoBehaviour<APIManager>.instance.isR18 == false)
			{
				// Contains is an ordinal, case-sensitive match, which is why both spellings are
				// listed; a match stops before the read call.
				foreach (string word in Define.RATING_WORDS)
				{
					if (sheet.Contains(word))
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "再生できない物語です", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER);
						yield break;
					}
				}
			}

			// 音楽を止める
			SoundManager.instance.stopBgm();

			// 物語読了
			yield return SingletonMonoBehaviour<APIManager>.instance.APIScenarioRead(scenarioId, (int)Scenario.Type.MAIN);

			// ADVEngineの出力をOFF
			SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = false;
			// 物語の開始
			SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.JumpScenario(sheet);

			// 物語の終了を待つ
			while (SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.IsEndScenario == false)
			{
				// yield return 0 waits one frame, so IsEndScenario is polled once per frame until
				// the engine reports the end.
				yield return 0;
			}
			// ADVEngineの出力をON
			SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = true;

			// 音楽再生
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f, 56.47f, 11.294f), true);

			// 既読を反映して一覧を作り直す
			ViewScenarioList();
		}
		#endregion // ListButton
	}
}
