/*
 * Lets the player browse story scenarios unlocked per normal battle area and play them. On start
 * it refreshes user scenario data, keeps each normal battle area with at least one side or battle
 * scenario record, loads those areas' resources, and opens the page of the preselected area or
 * else the last one. A page is an index into the unlocked-area list, and changing page refetches
 * data and swaps the area behind a fade. The top view enables the side and battle categories, and
 * the area memo buttons jump to pages. Tapping a scenario marks it read, checks it, plays it in
 * the ADV engine and then restores music and the memo.
 */
using BL.MD;
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>その他物語選択画面</summary>
namespace BL
{
	/// <summary>
	/// The shared state must satisfy areaId == listAreaId[page] after start and after each fade
	/// completes, because arrows, memo highlight and lists all read from it.
	/// </summary>
	public class HomeScenarioOtherSelect : ScreenBase
	{
		// メモを開いた時のメモのオブジェクトの位置
		private const float MEMO_OPEN_X = 227;
		/// <summary>
		/// Anchored position that OpenMemo animates the memo panel to.
		/// </summary>
		private const float MEMO_OPEN_Y = -38;

		// メモを閉じた時のメモのオブジェクトの位置
		private const float MEMO_CLOSE_X = 339;
		/// <summary>
		/// Closed position, used by CloseMemo and applied instantly on start and on every page
		/// change.
		/// </summary>
		private const float MEMO_CLOSE_Y = -634;

		#region プロパティ
		[SerializeField]
		private GameObject mContents;							//物語を表示するための親
		[SerializeField]
		private GameObject mScenario;							//物語ボタンのテンプレ
		[SerializeField]
		private GameObject mScenarioMemoAreaButton;				//エリアメモ画面のエリアを選択するボタンのテンプレ	
		[SerializeField]
		private GameObject mMemoContents;                       //エリアメモ画面のエリアを選択するボタンを表示するための親
		[SerializeField]
		private Transform mTransformMemo;						//エリアメモ画像にセットされているTransform
		[SerializeField]
		private Image mImageBanner;                             //エリア画像
		[SerializeField]
		private Button mButtonRight;							//右ボタン
		[SerializeField]
		private Button mButtonLeft;								//左ボタン
		[SerializeField]
		private Button mButtonOpen;								//エリアメモを開くボタン
		[SerializeField]
		private Button mButtonClose;							//エリアメモを閉じるボタン
		[SerializeField]
		private Text mTextAreaName;								//エリアの名前
		[SerializeField]
		private Image mImageFade;								//フェイド用の黒い全画面画像
		[SerializeField]
		private Transform mTransformPen;                        //開閉ボタンのペンのTransform
		[SerializeField]
		private GameObject mImagePageLeft;						//ページの枚数を表現する画像
		[SerializeField]
		private GameObject mTop;                                //トップ画面
		[SerializeField]
		private GameObject mScenarios;                          //各種物語一覧画面
		[SerializeField]
		private Text mTextTypeName;                             //各種物語の種別

		/// <summary>
		/// Default only; ScreenStart overwrites it whenever any area is unlocked and returns before
		/// using it when none is.
		/// </summary>
		private int areaId = 12010001;							//エリアのID
		/// <summary>
		/// Index into listAreaId, not an area ID; 0 is the first unlocked area in master-data
		/// order.
		/// </summary>
		private int page;										//ページ
		/// <summary>
		/// listAreaId.Count - 1 once areas are loaded, or 0 when none are unlocked; ViewArrow hides
		/// the right arrow at this value.
		/// </summary>
		private int maxPage;									//最大のページ
		/// <summary>
		/// Unlocked area IDs in the order GetBattleAreaListByAreaType returns them, without
		/// duplicates.
		/// </summary>
		private List<int> listAreaId = new List<int>();			//開放しているエリアのIDのリスト
		#endregion // プロパティ

		#region ステートマシンメソッド

		/// <summary>
		/// 画面が開始した時
		/// </summary> 
		protected override IEnumerator ScreenStart()
		{
			// 初め物語バナーは非表示
			mImageBanner.gameObject.SetActive(false);

			// サイドメニュー情報をセットする
			string scenename = "物語";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.SCENARIO, scenename, () => { SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home, null); }, true);

			// 物語情報の更新
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();

			// 初期化
			mTransformMemo.localPosition = new Vector2(MEMO_CLOSE_X, MEMO_CLOSE_Y);

			// Rebuilt on every start so areas from an earlier visit are not carried over.
			listAreaId = new List<int>();
			// 効果エリアマスターの物語が開通しているかチェック
			foreach (BattleArea battleArea in Singleton<MasterData>.instance.GetBattleAreaListByAreaType(AreaType.NORMAL))
			{
				// 効果エリアマスターの物語ものがユーザーデータに一つでも開通していたら解放
				if (Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.GetSubAreaId() == battleArea.id) > 0)
				{
					// The Contains checks stop duplicates: an area with one side record and two
					// battle records is added only once, by the first check.
					if (!listAreaId.Contains(battleArea.id))
					{
						listAreaId.Add(battleArea.id);
					}
				}

				// 戦型マスターの物語ものがユーザーデータに一つでも開通していたら解放
				if (Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.GetBattleAreaId() == battleArea.id) > 0)
				{
					if (!listAreaId.Contains(battleArea.id))
					{
						listAreaId.Add(battleArea.id);
					}
				}
			}
			Debug.Log("listAreaId.Count:" + listAreaId.Count);

			// Resource loading and page selection only run when at least one area is unlocked;
			// otherwise the dialog below is shown instead.
			if( listAreaId.Count>0 )
			{
				// 開放されている配下のリソースを読み込む
				yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ScenarioResource(listAreaId));
				yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());

				Debug.Log("UserData.instance.selectOtherScenarioAreaId:" + Singleton<UserData>.instance.selectOtherScenarioAreaId);
				// その他物語くを選択して開いた場合
				if (Singleton<UserData>.instance.selectOtherScenarioAreaId != 0)
				{
					// 選択したキャラクターのシナリオが開放されていない場合は最後のページへ行く
					if (listAreaId.Contains(Singleton<UserData>.instance.selectOtherScenarioAreaId))
					{
						// The preselected area is unlocked, so its position becomes the page, e.g.
						// list [A, B, C] with B selected gives page 1.
						areaId = Singleton<UserData>.instance.selectOtherScenarioAreaId;
						page = listAreaId.IndexOf(areaId);
						Debug.Log("areaId:" + areaId);
						Debug.Log("page:" + page);
					}
					else
					{
						// A preselected area that is not unlocked falls back to the last unlocked
						// area, the same as when nothing is preselected.
						areaId = listAreaId.Last();
						page = listAreaId.Count - 1;
					}
					// シナリオを見たら初期化しておく
					Singleton<UserData>.instance.selectOtherScenarioAreaId = 0;
				}
				else
				{
					// 最後のページへ移動
					areaId = listAreaId.Last();
					page = listAreaId.Count - 1;
				}
				// Set after both branches so the arrows see the correct upper bound.
				maxPage = listAreaId.Count - 1;
			}
			else
			{
				// With no areas the page state is zeroed so the arrow logic has valid bounds,
				// although the screen is left via the dialog.
				page = 0;
				maxPage = 0;

				// 解放されているページがない場合
				Debug.Log("No Area");
				// 何も解放されてない時は新規の人に向けて
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("その他", "物語は解放されていません。", "OK", delegate ()
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
				}, IXVEBEXManager.ModalDialogType.OS);

				// Leaves the banner hidden and the top view unbuilt; the dialog's OK callback
				// navigates back.
				yield break;
			}

			// areaId here always comes from listAreaId, so it refers to an unlocked area.
			var ba = Singleton<MasterData>.instance.GetBattleAreaById(areaId);

			// エリア名をセット
			mTextAreaName.text = ba.name;

			// バナー画像をセット
			mImageBanner.gameObject.SetActive(true);
			// image2 is read from the asset bundles requested for listAreaId above.
			mImageBanner.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(ba.image2);

			// 矢印ボタンを表示操作
			ViewArrow();

			// トップ画面を開く
			TopView();

			// トップ画面を表示
			mTop.SetActive(true);
			// リスト画面は初めは非表示
			mScenarios.SetActive(false);

			yield break;
		}
		#endregion // ステートマシンメソッド

		/// <summary>
		/// 左右矢印ボタンを表示操作
		/// </summary>
		void ViewArrow()
		{
			// 右矢印ボタン
			mButtonRight.gameObject.SetActive(page != maxPage);
			// 左矢印ボタン
			mButtonLeft.gameObject.SetActive(page != 0);
		}

		/// <summary>
		/// 物語リストを表示する
		/// </summary>
		void ViewScenarioList()
		{
			// ページの枚数を表現している画像のサイズを増やす
			float addSize = Define.MAX_SCENARIO_PAGE_THICKNESS / Define.MAX_SCENARIO_AREA_NUM * page;
			// Width is the 586 base plus a share of the maximum thickness per page, so page 0
			// keeps the base width; height stays 683.
			RectTransform rect = mImagePageLeft.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(586f + addSize, 683f);

			// 下のボタンのコンテンツの削除
			mContents.transform.DestroyChildren();
			// Only side scenarios with a user record are listed, and NEW is shown for records
			// whose count is 0.
			foreach (BL.MD.StoryScenario storyScenario in Singleton<MasterData>.instance.GetSideStoryScenariosByArea(areaId))
			{
				// ユーザーシナリオに入っているか確認
				if (Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.m_scenario_id == storyScenario.id) > 0)
				{
					// ボタン生成
					GameObject scenario = Utility.Instantiate(mScenario, mContents.transform);

					// ボタンに名前をセット
					scenario.transform.Find("TextName").GetComponent<Text>().text = storyScenario.title;

					//「NEW」表示制御
					scenario.transform.Find("ImageNew").gameObject.SetActive(Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.count == 0 && elem.m_scenario_id == storyScenario.id) > 0);

					// ボタンのタップイベントをセット
					AddButtonEvent(scenario.GetComponent<Button>(), storyScenario.sheet, storyScenario.id);

				}
			}
		}

		/// <summary>
		/// 物語リストを表示する
		/// </summary>
		void ViewBattleMissionScenarioList()
		{
			// ページの枚数を表現している画像のサイズを増やす
			float addSize = Define.MAX_SCENARIO_PAGE_THICKNESS / Define.MAX_SCENARIO_AREA_NUM * page;
			// Same page-thickness widening as the side list, so both lists show the same stack for
			// one page.
			RectTransform rect = mImagePageLeft.GetComponent<RectTransform>();
			rect.sizeDelta = new Vector2(586f + addSize, 683f);

			// 下のボタンのコンテンツの削除
			mContents.transform.DestroyChildren();
			// Battle scenarios are filtered against userScenarioBattle instead of userScenarioSub;
			// the buttons use the same template and tap handler.
			foreach (BL.MD.StoryScenario storyScenario in Singleton<MasterData>.instance.GetBattleStoryScenariosByArea(areaId))
			{
				// ユーザーシナリオに入っているか確認
				if (Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.m_scenario_id == storyScenario.id) > 0)
				{
					// ボタン生成
					GameObject scenario = Utility.Instantiate(mScenario, mContents.transform);

					// ボタンに名前をセット
					scenario.transform.Find("TextName").GetComponent<Text>().text = storyScenario.title;

					//「NEW」表示制御
					scenario.transform.Find("ImageNew").gameObject.SetActive(Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.count == 0 && elem.m_scenario_id == storyScenario.id) > 0);

					// ボタンのタップイベントをセット
					AddButtonEvent(scenario.GetComponent<Button>(), storyScenario.sheet, storyScenario.id);
				}
			}
		}

		/// <summary>
		/// ユーザー物語情報取得
		/// </summary>
		void GetUserScenario()
		{
			// Runs as a coroutine so TopView rebuilds only after the fetch finishes.
			StartCoroutine(coGetUserScenario());
		}

		/// <summary>
		/// ユーザー物語情報取得
		/// </summary>
		IEnumerator coGetUserScenario()
		{
			// シナリオ情報の取得
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();

			// 開いたエリアの上を更新
			TopView();
		}

		/// <summary>
		/// トップ画面の更新
		/// </summary>
		void TopView()
		{
			// mainFlag means at least one side scenario of the area is unlocked; mainNewFlag means
			// at least one of them has a record with count 0.
			bool mainFlag = false;
			bool mainNewFlag = false;
			foreach (BL.MD.StoryScenario storyScenario in Singleton<MasterData>.instance.GetSideStoryScenariosByArea(areaId))
			{
				if (Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.m_scenario_id == storyScenario.id) > 0)
				{
					mainFlag = true;
				}
				//「NEW」表示制御
				if (Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.count == 0 && elem.m_scenario_id == storyScenario.id) > 0)
				{
					mainNewFlag = true;
				}
			}

			// Same two flags, computed for the area's battle scenarios.
			bool battleMissionFlag = false;
			bool battleMissionNewFlag = false;

			Debug.Log("areaId:" + areaId);
			Debug.Log("UserData.instance.userScenarioBattle.count:" + Singleton<UserData>.instance.userScenarioBattle.Count);
			foreach (BL.MD.StoryScenario storyScenario in Singleton<MasterData>.instance.GetBattleStoryScenariosByArea(areaId))
			{
				Debug.Log("storyScenario.scenario_id:" + storyScenario.scenario_id);
				if (Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.m_scenario_id == storyScenario.id) > 0)
				{
					battleMissionFlag = true;
				}
				//「NEW」表示制御
				if (Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.count == 0 && elem.m_scenario_id == storyScenario.id) > 0)
				{
					battleMissionNewFlag = true;
				}
			}

			// A category with nothing unlocked shows its mask and is made non-interactable just
			// below.
			mTop.transform.Find("SubQuestButton/ImageMask").gameObject.SetActive(!mainFlag);
			mTop.transform.Find("BattleMissionButton/ImageMask").gameObject.SetActive(!battleMissionFlag);
			//「NEW」表示制御
			mTop.transform.Find("SubQuestButton/ImageNew").gameObject.SetActive(mainNewFlag);
			mTop.transform.Find("BattleMissionButton/ImageNew").gameObject.SetActive(battleMissionNewFlag);

			// Interactable only when the category has an unlocked scenario, so the list views
			// never open empty from here.
			mTop.transform.Find("SubQuestButton").GetComponent<Button>().interactable = mainFlag;
			mTop.transform.Find("BattleMissionButton").GetComponent<Button>().interactable = battleMissionFlag;

			// エリアメモの更新
			mMemoContents.transform.DestroyChildren();
			// Counts only the areas that pass the filter; that filter and order match the ones
			// used to build listAreaId, so no lines up with page indexes.
			int no = 0;
			// 効果エリアマスターをまわす
			foreach (BattleArea battleArea in Singleton<MasterData>.instance.GetBattleAreaListByAreaType(AreaType.NORMAL))
			{
				// 効果エリアマスターの物語ものがユーザーデータに一つでも開通していたら表示
				if (Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.GetBattleAreaId() == battleArea.id) > 0 ||
					Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.GetSubAreaId() == battleArea.id) > 0)
				{
					// ボタン生成
					GameObject scenarioMemoAreaButton = Utility.Instantiate(mScenarioMemoAreaButton, mMemoContents.transform);

					// ボタンに名前をセット
					scenarioMemoAreaButton.transform.Find("TextName").GetComponent<Text>().text = string.Format("{0}　{1}", no + 1, battleArea.name);
					// 今選択しているエリアは背景画像を表示
					scenarioMemoAreaButton.transform.Find("ImageBG").gameObject.SetActive(battleArea.id == areaId);
					// ボタンのタップイベントをセット
					AddButtonEvent(scenarioMemoAreaButton.GetComponent<Button>(), no);

					// 新規解放された物語があるかチェックしてアラート表示
					scenarioMemoAreaButton.transform.Find("ImageAlert").gameObject.SetActive(
						Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.count == 0 && elem.GetBattleAreaId() == battleArea.id) > 0 ||
						Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.count == 0 && elem.GetSubAreaId() == battleArea.id) > 0
					);

					// Advances only for listed areas, so the number shown on a button is its page
					// index plus one.
					no++;
				}
			}
		}

		/// <summary>
		/// 戦型物語ボタン押下時
		/// </summary>
		public void onClickBattleMission()
		{
			// トップ画面を非表示
			mTop.SetActive(false);
			// リスト画面を表示
			mScenarios.SetActive(true);
			// Header for the battle-reward list that the call below fills.
			mTextTypeName.text = "ステージ報酬シナリオ";
			// リストを表示
			ViewBattleMissionScenarioList();
		}

		/// <summary>
		/// メインクエストメニューのボタン押下時
		/// </summary>
		public void onClickSubScenario()
		{
			// トップ画面を非表示
			mTop.SetActive(false);
			// リスト画面を表示
			mScenarios.SetActive(true);
			// Header for the badge-reward list that the call below fills.
			mTextTypeName.text = "バッジ報酬シナリオ";
			// リストを表示
			ViewScenarioList();
		}

		#region ListButton

		/// <summary>
		/// 物語ボタンにタップイベントを登録
		/// </summary>
		/// <param name="button"></param>
		/// <param name="sheet"></param>
		/// <param name="scenarioId"></param>
		void AddButtonEvent(Button button, string sheet, int scenarioId)
		{
			// The closure captures this button's sheet and ID, so each button starts its own
			// scenario.
			button.onClick.AddListener(delegate ()
			{
				StartScenario(sheet, scenarioId, button.gameObject);
			});
		}

		/// <summary>
		/// 物語ボタンにタップイベントを登録
		/// </summary>
		/// <param name="button"></param>
		/// <param name="_page"></param>
		void AddButtonEvent(Button button, int _page)
		{
			// The captured _page is this area's position among the listed areas, not its area ID.
			button.onClick.AddListener(delegate ()
			{
				PageChange(_page);
			});
		}

		void PageChange(int _page)
		{
			// Runs as a coroutine because the page change waits for the API and for two fades.
			StartCoroutine(coPageChange(_page));
		}

		/// <summary>
		/// Fetches data first, then blocks taps, fades to black, swaps the area while black, fades
		/// back and unblocks taps only when the fade-out completes.
		/// </summary>
		IEnumerator coPageChange(int _page)
		{
			// 物語情報の更新
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();

			// シナリオを読み込みスクロールビューの再配置
			page = _page;

			// 画面をタップしないようにする
			mImageFade.raycastTarget = true;

			// 左右矢印ボタンを表示操作
			ViewArrow();

			// フェードで表示
			DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 1f, Define.SCENARIO_FADE).OnComplete(delegate ()
			{
				// 物語をセット
				areaId = listAreaId[_page];
				// Looked up only inside the completion callback, so the banner and name change
				// while the screen is fully black.
				var ba = Singleton<MasterData>.instance.GetBattleAreaById(areaId);

				// エリア名をセット
				mTextAreaName.text = ba.name;

				// バナー画像をセット
				mImageBanner.gameObject.SetActive(true);
				mImageBanner.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(ba.image2);

				// トップ画面を開く
				TopView();

				// トップ画面を表示
				mTop.SetActive(true);
				// リスト画面は初めは非表示
				mScenarios.SetActive(false);

				// シナリオ一覧を開いているとき用にメモの位置も動かしておく
				mTransformMemo.localPosition = new Vector2(MEMO_CLOSE_X, MEMO_CLOSE_Y);
				// Matches CloseMemo's end state without animating: memo closed, open button
				// enabled, close button hidden and pen at -60 degrees.
				mButtonOpen.interactable = true;
				mButtonClose.gameObject.SetActive(false);
				mTransformPen.localRotation = Quaternion.Euler(0, 0, -60);

				// フェードを消す
				DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 0f, Define.SCENARIO_FADE).OnComplete(delegate ()
				{
					// 画面をタップできるようにする
					mImageFade.raycastTarget = false;
				});

			});
		}

		void StartScenario(string sheet, int scenarioId, GameObject button)
		{
			// Runs as a coroutine because the scenario plays across many frames.
			StartCoroutine(coStartScenario(sheet, scenarioId, button));
		}

		/// <summary>
		/// Marks the scenario read and clears its NEW badge, checks the sheet exists and is
		/// allowed, stops BGM, plays it, waits for the end, then restores output and music and
		/// rebuilds the memo.
		/// </summary>
		IEnumerator coStartScenario(string sheet, int scenarioId, GameObject button)
		{
			// シナリオ読了
			yield return SingletonMonoBehaviour<APIManager>.instance.APIScenarioRead(scenarioId, 2);

			// NEW関連
			button.transform.Find("ImageNew").gameObject.SetActive(false);

			// 物語が存在するか確認
			if (SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.DataManager.FindScenarioData(sheet) == null)
			{
				// A missing sheet ends the coroutine with a dialog and leaves the screen
				// unchanged.
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "存在しない物語です", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER);
				yield break;
			}

			// R18が見れない場合は、物語画面にワードがあるとエラー
			if (SingletonMonoBehaviour<APIManager>.instance.isR18 == false)
			{
				// When isR18 is false, any sheet name containing one of the rating words is
				// refused before playback starts.
				foreach (string word in Define.RATING_WORDS)
				{
					if (sheet.Contains(word))
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "再生できない物語です", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER);
						yield break;
					}
				}
			}

			// 音楽を泊める
			SoundManager.instance.stopBgm();

			// 物語読了
			yield return SingletonMonoBehaviour<APIManager>.instance.APIScenarioRead(scenarioId, 2);

			// ADVEngineの出力をOFF
			SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = false;
			// 物語の開始
			SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.JumpScenario(sheet);

			// 物語の終了を待つ
			while (SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.IsEndScenario == false)
			{
				// Waits one frame per check until the ADV engine reports the scenario ended.
				yield return 0;
			}
			// ADVEngineの出力をON
			SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = true;

			// 音楽再生
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f, 56.47f, 11.294f), true);

			// シナリオ情報の取得
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();

			// エリアメモの更新
			mMemoContents.transform.DestroyChildren();
			// Rebuilds only the area memo from refreshed data, so the alert icons reflect the
			// scenario just read; the category buttons are not refreshed here.
			int no = 0;
			// IXVEBEXBattleAreaMasterをまわす
			foreach (BattleArea battleArea in Singleton<MasterData>.instance.GetBattleAreaListByAreaType(AreaType.NORMAL))
			{
				// 効果エリアマスターの物語ものがユーザーデータに一つでも開通していたら表示
				if (Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.GetBattleAreaId() == battleArea.id) > 0 ||
					Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.GetSubAreaId() == battleArea.id) > 0)
				{
					// ボタン生成
					GameObject scenarioMemoAreaButton = Utility.Instantiate(mScenarioMemoAreaButton, mMemoContents.transform);

					// ボタンに名前をセット
					scenarioMemoAreaButton.transform.Find("TextName").GetComponent<Text>().text = string.Format("{0}　{1}", no + 1, battleArea.name);
					// 今選択しているエリアは背景画像を表示
					scenarioMemoAreaButton.transform.Find("ImageBG").gameObject.SetActive(battleArea.id == areaId);
					// ボタンのタップイベントをセット
					AddButtonEvent(scenarioMemoAreaButton.GetComponent<Button>(), no);

					// 新規解放された物語があるかチェックしてアラート表示
					scenarioMemoAreaButton.transform.Find("ImageAlert").gameObject.SetActive(
						Singleton<UserData>.instance.userScenarioBattle.Count(elem => elem.count == 0 && elem.GetBattleAreaId() == battleArea.id) > 0 ||
						Singleton<UserData>.instance.userScenarioSub.Count(elem => elem.count == 0 && elem.GetSubAreaId() == battleArea.id) > 0
					);

					// Keeps numbering and page indexes aligned in the same way as TopView.
					no++;
				}
			}
		}
		#endregion // ListButton

		/// <summary>
		/// メモを開く
		/// </summary>
		public void OpenMemo()
		{
			// メモの移動
			RectTransform rect = mTransformMemo.GetComponent<RectTransform>();
			var to = new Vector2(MEMO_OPEN_X, MEMO_OPEN_Y);
			// Moves the memo to the open position over 0.5 seconds with exponential ease-out.
			rect.DOAnchorPos(to, 0.5f).SetEase(Ease.OutExpo);
			// 開閉ボタンのペンの回転
			rect = mTransformPen.GetComponent<RectTransform>();
			var vec = new Vector3(0, 0, 0);
			// Pen rotates to 0 degrees when open; CloseMemo returns it to -60.
			rect.DOLocalRotate(vec, 0.5f).SetEase(Ease.OutExpo);

			// 開くボタン非表示、開閉ボタン表示
			mButtonOpen.interactable = false;
			// Open is disabled rather than hidden while close is shown, so only one action is
			// available at a time.
			mButtonClose.gameObject.SetActive(true);
		}

		/// <summary>
		/// メモを閉じる
		/// </summary>
		public void CloseMemo()
		{
			// メモの移動
			RectTransform rect = mTransformMemo.GetComponent<RectTransform>();
			var to = new Vector2(MEMO_CLOSE_X, MEMO_CLOSE_Y);
			// Same duration and easing as OpenMemo so the two animations mirror each other.
			rect.DOAnchorPos(to, 0.5f).SetEase(Ease.OutExpo);
			// 開閉ボタンのペンの回転
			rect = mTransformPen.GetComponent<RectTransform>();
			Vector3 vec = new Vector3(0, 0, -60);
			// -60 degrees is the closed pen angle, also set instantly in coPageChange.
			rect.DOLocalRotate(vec, 0.5f).SetEase(Ease.OutExpo);

			// 開くボタン表示、開閉ボタン非表示
			mButtonOpen.interactable = true;
			// Reverses OpenMemo's button state.
			mButtonClose.gameObject.SetActive(false);
		}

		/// <summary>
		/// 右ボタン
		/// </summary>
		public void RightButton()
		{
			// Count - 1 equals maxPage, so a tap on the last page does nothing.
			if (page >= (listAreaId.Count - 1))
			{
				return;
			}

			// 一個右側のエリアを表示
			page += 1;
			// page is already incremented here; coPageChange assigns the same value again after
			// the fetch.
			PageChange(page);
		}

		/// <summary>
		/// 左ボタン
		/// </summary>
		public void LeftButton()
		{
			// On the first page the left tap does nothing, matching ViewArrow hiding the left
			// arrow at 0.
			if (page <= 0)
			{
				return;
			}

			// 一個左側のエリアを表示
			page -= 1;
			// Same flow as RightButton, one page toward index 0.
			PageChange(page);
		}
	}
}
