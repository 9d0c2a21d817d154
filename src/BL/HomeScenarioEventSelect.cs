/*
 * Lists event, event-gacha and raid story areas as pages of a book, along with the stories the
 * user holds for the shown area. ScreenStart fetches user scenarios, collects the area ids in
 * descending id order into listAreaId and picks the starting area. ViewScenarioList then rebuilds
 * the area memo buttons and the normal, sub and reward story buttons. Page changes, from memo
 * buttons or the arrows, go through PageChange, which swaps the area behind a fade. Pressing a
 * story runs coStartScenario, which plays it in the adv engine with the screen canvas off and
 * rebuilds the list when it ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using BL;
using BL.MD;
using DG.Tweening;

namespace BL {
	// イベントストーリー選択
	public class HomeScenarioEventSelect : ScreenBase {
		[SerializeField]
		private GameObject mScenario;		// シナリオ
		[SerializeField]
		private GameObject mScenarioMemoAreaButton;		// シナリオメモエリアボタン
		[SerializeField]
		private GameObject mMemoContents;		// メモのコンテンツ

		[SerializeField]
		private RawImage mImageBanner;

		[SerializeField]
		private GameObject ButtonsNormal;
		[SerializeField]
		private GameObject ButtonsReward;
		[SerializeField]
		private GameObject ButtonsSub;

		[SerializeField]
		private GameObject BaseNormal;
		[SerializeField]
		private GameObject BaseReward;
		[SerializeField]
		private GameObject BaseSub;

		[SerializeField]
		private GameObject mRewardText;

		[SerializeField]
		private GameObject mScrollViewContens;

		[SerializeField]
		private Transform mTransformMemo;

		[SerializeField]
		private Button mButtonRight;
		[SerializeField]
		private Button mButtonLeft;
		[SerializeField]
		private Button mButtonOpen;
		[SerializeField]
		private Button mButtonClose;

		[SerializeField]
		private Text mTextAreaName;

		[SerializeField]
		private UnityEngine.UI.Image mImageFade;
		[SerializeField]
		private Transform mTransformPen;

		[SerializeField]
		private GameObject mImagePageLeft;

		[SerializeField]
		private GameObject mDateButton;

		[SerializeField]
		private GameObject noScenario;

		[SerializeField]
		private Text mEventName;

		/// <summary>
		/// Local positions of the memo panel when open and closed; ScreenStart and PageChange jump
		/// it to the closed spot, while OpenMemo and CloseMemo animate its anchored position over
		/// 0.5 seconds.
		/// </summary>
		private const float MEMO_OPEN_X = 227f;
		private const float MEMO_OPEN_Y = -38f;
		private const float MEMO_CLOSE_X = 339f;
		private const float MEMO_CLOSE_Y = -634f;

		/// <summary>
		/// Index into listAreaId of the shown area; it also sets the left page thickness in
		/// ViewScenarioList.
		/// </summary>
		private int page=0;

		/// <summary>
		/// Area whose stories are listed; ScreenStart replaces this starting value whenever any
		/// area exists.
		/// </summary>
		private int areaId = 12010001;
		/// <summary>
		/// Built from the same query and order as the memo buttons in ViewScenarioList, so a memo
		/// button's index is also its index here.
		/// </summary>
		private List<int> listAreaId = new	List<int>();

		protected override IEnumerator ScreenStart() {
			var scenename = "物語";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.SCENARIO, scenename, () => {
				SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
				return;
			}, true);
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetUserScenario();

			mTransformMemo.localPosition = new Vector2(MEMO_CLOSE_X, MEMO_CLOSE_Y);
			listAreaId = new List<int>();
			foreach (var battleArea in Singleton<MasterData>.instance.GetBattleAreaListByArea3Type(AreaType.EVENT,AreaType.EVENT_GACHA,AreaType.RAID).OrderByDescending( elem => elem.id).ToArray()) {
				listAreaId.Add(battleArea.id);
			}

			if (listAreaId.Count > 0) {
				Debug.Log("view Area");
				areaId = listAreaId[0];
				// A non-zero area id stored in UserData overrides the newest area once, and is
				// reset to 0 so later visits start at the newest area again.
				if (Singleton<UserData>.instance.selectEventScenarioAreaId != 0) {
					areaId = Singleton<UserData>.instance.selectEventScenarioAreaId;
					Singleton<UserData>.instance.selectEventScenarioAreaId = 0;
				}

				// The page is the index of the shown area in the list, so page thickness and
				// left/right stepping start from that area.
				page = Mathf.Max(0, listAreaId.IndexOf(areaId));
				//開く
				ViewScenarioList();
			} else {
				mImageBanner.gameObject.SetActive (false);
				page = 0;
				//表示
				Debug.Log("No Area");
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("イベント", "物語は解放されていません。", "OK", () => {
					SingletonMonoBehaviour<ScreenManager>.instance.Back();
					return;
				}, IXVEBEXManager.ModalDialogType.OS);
				yield break;
			}

			yield break;
		}

		private void ViewScenarioList() {
			// The left page grows by an equal share per page: page 0 keeps the base width 586, and
			// each later page adds MAX_SCENARIO_PAGE_THICKNESS / MAX_SCENARIO_AREA_NUM more.
			var w = (Define.MAX_SCENARIO_PAGE_THICKNESS / Define.MAX_SCENARIO_AREA_NUM) * page;
			var left = mImagePageLeft.GetComponent<RectTransform>();
			left.sizeDelta = new Vector2(586+w,683);

			mEventName.text = Singleton<MasterData>.instance.GetBattleAreaById(areaId).name;

			// The banner stays hidden while Utility.SetRawImage loads the area's image2 in a
			// coroutine.
			mImageBanner.gameObject.SetActive (false);
			StartCoroutine(Utility.SetRawImage (mImageBanner,Singleton<MasterData>.instance.GetBattleAreaById(areaId).image2));

			mScrollViewContens.GetComponent<RectTransform> ().SetLocalPosY (0);
			// Buttons from the previous area are destroyed before rebuilding, which also drops
			// their click listeners so they don't pile up on each refresh.
			mMemoContents.transform.DestroyChildren();

			ButtonsNormal.transform.DestroyChildren ();
			ButtonsReward.transform.DestroyChildren ();
			ButtonsSub.transform.DestroyChildren ();

			BaseReward.SetActive(false);
			mRewardText.SetActive(false);
			BaseNormal.SetActive(false);
			BaseSub.SetActive(false);
			// count follows the position in the descending area list, skipped areas included, so
			// the index given to each memo button matches listAreaId.
			int count = 0;

			int buttonN = 0;
			int buttonStoryN = 0;
			int buttonRewardN = 0;
			int buttonSubStoryN = 0;

			foreach (var battleArea in Singleton<MasterData>.instance.GetBattleAreaListByArea3Type(AreaType.EVENT,AreaType.EVENT_GACHA,AreaType.RAID).OrderByDescending( elem => elem.id).ToArray()) {
				Debug.Log(battleArea.id + ":" + Singleton<MasterData>.instance.GetEventScenariosByArea(battleArea.id).Count);
				// An area without event scenarios gets no memo button but still advances count.
				if (Singleton<MasterData>.instance.GetEventScenariosByArea(battleArea.id).Count <= 0) {
					Debug.Log("continue");
					count++;
					continue;
				}

				GameObject buttonArea = Utility.Instantiate(mScenarioMemoAreaButton, mMemoContents.transform, true);
				buttonArea.transform.Find("TextName").GetComponent<Text>().text = string.Format("{0}", battleArea.name);
				buttonArea.transform.Find("ImageBG").gameObject.SetActive(battleArea.id == areaId);
				AddButtonEvent(buttonArea.GetComponent<Button>(), count);

				// The alert shows when the user has any scenario in that area with a count of 0.
				buttonArea.transform.Find("ImageAlert").gameObject.SetActive( Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.count == 0 && elem.GetEventAreaId() == battleArea.id) > 0);

				count++;
			}

			// Y offsets for stacked buttons: normal and sub buttons sit at -25, -95 and -165 for
			// their first three, while reward buttons start at -20 and step by -90 (-20, -110,
			// -200).
			int parentsPositionBase = -25;
			int buttonHeight = -70;
			int buutonHeightReward = -90;

			// Stories are listed only when GetEventScenarios returns true and the user has at
			// least one scenario entry in the shown area.
			if (Singleton<MasterData>.instance.GetEventScenarios()) {
				if (Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.GetEventAreaId() == areaId) > 0) {
					foreach (var eventScenario in Singleton<MasterData>.instance.GetEventScenariosByArea(areaId)) {
						// detail_group_id 0 goes to the normal group when sort is below 6 and to
						// the sub group otherwise; any other value goes to the reward group. A
						// scenario gets a button only if the user has an entry for its id.
						if (eventScenario.detail_group_id == 0) {
							if (Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.m_scenario_id == eventScenario.id) > 0) {
								if (eventScenario.sort < 6) {
									BaseNormal.SetActive(true);
									ButtonsNormal.SetActive(true);

									// buttonN counts buttons across all three groups, while each
									// group keeps its own index for placement.
									buttonN++;
									GameObject button = Utility.Instantiate(mScenario, ButtonsNormal.transform, true);
									button.transform.Find("TextName").GetComponent<Text>().text = eventScenario.title;
									button.transform.localPosition = new Vector3(0,parentsPositionBase + (buttonHeight * buttonStoryN),0);
									button.transform.Find("ImageNew").gameObject.SetActive( Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.count == 0 && elem.m_scenario_id == eventScenario.id) > 0);
									AddButtonEvent(button.GetComponent<Button>(), eventScenario.sheet, eventScenario.id);
									buttonStoryN++;
								} else {
									BaseSub.SetActive(true);
									ButtonsSub.SetActive(true);

									buttonN++;
									GameObject button = Utility.Instantiate(mScenario, ButtonsSub.transform, true);
									button.transform.Find("TextName").GetComponent<Text>().text = eventScenario.title;
									button.transform.localPosition = new Vector3(0,parentsPositionBase + (buttonHeight * buttonSubStoryN),0);
									button.transform.Find("ImageNew").gameObject.SetActive( Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.count == 0 && elem.m_scenario_id == eventScenario.id) > 0);
									AddButtonEvent(button.GetComponent<Button>(), eventScenario.sheet, eventScenario.id);
									buttonSubStoryN++;
								}
							}
						} else {
							if (Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.m_scenario_id == eventScenario.id) > 0) {
								BaseReward.SetActive(true);
								ButtonsReward.SetActive(true);
								mRewardText.SetActive(true);

								buttonN++;
								GameObject button = Utility.Instantiate(mScenario, ButtonsReward.transform, true);
								button.transform.Find("TextName").GetComponent<Text>().text = eventScenario.title;
								button.transform.localPosition = new Vector3(0,-20+(buutonHeightReward * buttonRewardN),0);
								button.transform.Find("ImageNew").gameObject.SetActive( Singleton<UserData>.instance.userScenarioEvent.Count(elem => elem.count == 0 && elem.m_scenario_id == eventScenario.id) > 0);
								AddButtonEvent(button.GetComponent<Button>(), eventScenario.sheet, eventScenario.id);
								buttonRewardN++;
							}


						}
					}
				}
			}
			// The notice shows when none of the three groups got a button.
			noScenario.SetActive((buttonN < 1)?true:false);
		}

		private void AddButtonEvent(Button button, string sheet, int scenarioId) {
			button.onClick.AddListener(() => {
				SoundManager.instance.playSe(SE.ENTER);
				StartScenario(sheet, scenarioId);
				return;
			});
		}

		private void AddButtonEvent(Button button, int _page) {
			button.onClick.AddListener(() => {
				PageChange(_page);
				return;
			});
		}

		/// <summary>
		/// page is set at once, but areaId switches and the list rebuilds only once the fade is
		/// opaque, hiding the rebuild. The memo is snapped closed and the pen set to -60 degrees to
		/// match CloseMemo's pose; then the fade returns and input is unblocked.
		/// </summary>
		private void PageChange(int _page) {
			SoundManager.instance.playSeByAssetBundlep(AB_SE.PAGE);
			page=_page;
			mImageFade.raycastTarget = true;
			DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 1, Define.SCENARIO_FADE).OnComplete(() => {
				areaId = listAreaId[_page];
				ViewScenarioList();

				mTransformMemo.localPosition = new Vector2(MEMO_CLOSE_X, MEMO_CLOSE_Y);
				mButtonOpen.interactable = true;
				mButtonClose.gameObject.SetActive(false);
				mTransformPen.localRotation = Quaternion.Euler(0f, 0f, -60f);

				DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 0, Define.SCENARIO_FADE).OnComplete(() => {
					mImageFade.raycastTarget = false;
				});
			});
		}

		private void StartScenario(string sheet, int scenarioId) {
			StartCoroutine(coStartScenario(sheet, scenarioId));
		}

		private IEnumerator coStartScenario(string sheet, int scenarioId) {
			// Unknown sheets, and outside R18 mode any sheet whose name contains one of
			// Define.RATING_WORDS, are refused with a dialog before the BGM stops or the read API
			// is called.
			var _data = SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.DataManager.FindScenarioData(sheet);
			if (_data == null) {
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "存在しない物語です", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER);
				yield break;
			}

			if (!SingletonMonoBehaviour<APIManager>.instance.isR18) {
				foreach (var name in Define.RATING_WORDS) {
					if (sheet.Contains(name)) {
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("物語", "再生できない物語です", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER);
						yield break;
					}
				}
			}

			// シナリオを読んだことにする
			SoundManager.instance.stopBgm();
			// Waits for the read API call to finish before hiding the screen canvas and jumping to
			// the sheet.
			yield return SingletonMonoBehaviour<APIManager>.instance.APIScenarioRead(scenarioId, 3);
			SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = false;
			SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.JumpScenario(sheet);
			// Polls IsEndScenario once per frame, so the canvas stays off until the engine reports
			// the end.
			while (!SingletonMonoBehaviour<IXVEBEXManager>.instance.advEngine.IsEndScenario) {
				yield return 0;
			}
			// After playback the home BGM restarts, the canvas is shown and the list is rebuilt
			// for the same area from current user data.
			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0, 56.47f, 11.294f), true);
			SingletonMonoBehaviour<IXVEBEXManager>.instance.screenRootCanvas.enabled = true;
			ViewScenarioList();
		}

		/// <summary>
		/// Animates memo and pen into the open pose over 0.5 seconds; the open button stays locked
		/// and the close button shown until CloseMemo reverses both.
		/// </summary>
		public void OpenMemo() {
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			var memo = mTransformMemo.GetComponent<RectTransform>();
			Vector2 anchorPos = new Vector2 (MEMO_OPEN_X, MEMO_OPEN_Y);
			memo.DOAnchorPos (anchorPos, 0.5f, false).SetEase (Ease.OutExpo);

			var pen = mTransformPen.GetComponent<RectTransform>();
			Vector3 eulerAngles = new Vector3 (0f, 0f, 0f);
			pen.DOLocalRotate (eulerAngles, 0.5f).SetEase (Ease.OutExpo);
			
			mButtonOpen.interactable = false;
			mButtonClose.gameObject.SetActive(true);
		}
		
		public void CloseMemo() {
			SoundManager.instance.playSe(SE.CANCEL);
			var memo = mTransformMemo.GetComponent<RectTransform>();
			Vector2 anchorPos = new Vector2 (MEMO_CLOSE_X, MEMO_CLOSE_Y);
			memo.DOAnchorPos (anchorPos, 0.5f, false).SetEase (Ease.OutExpo);
			
			var pen = mTransformPen.GetComponent<RectTransform>();
			Vector3 eulerAngles = new Vector3 (0f, 0f, -60f);
			pen.DOLocalRotate (eulerAngles, 0.5f).SetEase (Ease.OutExpo);

			mButtonOpen.interactable = true;
			mButtonClose.gameObject.SetActive(false);
		}

		/// <summary>
		/// Arrow steps stay within listAreaId: right stops at the last index, left stops at 0, and
		/// each step goes through PageChange with the new index.
		/// </summary>
		public void RightButton() {
			if (page < listAreaId.Count -1 ) {
				page=page+1;
				PageChange(page);
			}
		}

		public void LeftButton() {
			if ( page > 0 ) {
				page=page-1;
				PageChange(page);
			}
		}
	}
}
