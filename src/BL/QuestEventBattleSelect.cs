/*
 * Shows the running event areas and the page for one event. ScreenStart reads every event area
 * from master data. With null it shows a dialog and goes back, with a single area or a pending
 * result area id it opens that area directly, and otherwise it builds one banner button per area.
 * Opening an area checks that it is an event type and waits for the event point API call. It then
 * fills either the point and reward panel or the gacha point panel, depending on area type, and
 * lists the visible stages. A toggle swaps between the stage list and the reward list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

namespace BL
{
public class QuestEventBattleSelect : ScreenBase
{
	//! ステージノード
	[SerializeField] GameObject mStageSelect;
	//! ステージノード親
	[SerializeField] GameObject mStageContents;
	//! ステージ
	[SerializeField] GameObject mStages;
	//! 討伐一覧ボタン
	[SerializeField] GameObject mDialogTokkou;
	//! イベントポイント
	[SerializeField] GameObject mEventPoint;
	//! 報酬
	[SerializeField] GameObject mRewards;
	//! イベントポイント
	[SerializeField] Text mTextPoint;
	//! 次設定のイベントポイント
	[SerializeField] Text mTextNextPoint;
	//! 報酬
	[SerializeField] GameObject mRewardContents;
	//! イベント報酬
	[SerializeField] GameObject mEventPointRewardNode;
	//! 報酬一覧
	[SerializeField] Text mTtextButton;
	//! イベントポイント
	[SerializeField] Text mTextPointGacha;
	//! イベント情報
	[SerializeField] GameObject mEventInfo;
	//! 画像
	[SerializeField] RawImage mImageBanner;
	//! エリア名
	[SerializeField] Text mTextAreaName;
	//! 魔創士ガチャ
	[SerializeField] GameObject mEventGacha;
	//! ステージセレクト
	[SerializeField] GameObject mEventPage;

	//! イベント一覧
	[SerializeField] GameObject mEvents;
	//! イベント一覧(親)
	[SerializeField] Transform mEventContents;
	//! スクロールビュー生成ボタン
	[SerializeField] GameObject mEventButton;

	/// <summary>
	/// The area currently shown. coEventView sets it, and it is reused when the area's lists are
	/// rebuilt.
	/// </summary>
	private MD.BattleArea battleArea = null;
	private List<MD.BattleArea> eventAreas = null;
	/// <summary>
	/// True while the stage list is shown and false while the reward list is shown; the value is
	/// kept when another event is opened.
	/// </summary>
	private bool isViewStage = true;

	/// <summary>
	/// Stays 0 until an event page has been opened; it is the value OnClickTokkouList passes to its
	/// dialog.
	/// </summary>
	private int battleAreaId = 0;
	protected override IEnumerator ScreenStart()
	{
		ScreenManager.instance.IsTokkouView();

		mEventPoint.SetActive(false);
		mEventGacha.SetActive(false);
		mEventInfo.SetActive(false);
		mImageBanner.gameObject.SetActive(false);

		var subTitle = "イベント戦闘";
		ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.QUEST, subTitle, () =>
			{
				ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
			}, false);
		SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_ready_for_battle"));
		ScreenManager.instance.SetHeaderMenu(true);

		UserData.instance.IsDialog = false;

		mEventPage.SetActive(false);
		mEvents.SetActive(true);

		eventAreas = MasterData.instance.GetAllEventArea();
		// Only a null result counts as no events here; an empty list falls through to the later
		// branches.
		if (eventAreas == null)
		{
			IXVEBEXManager.instance.CreateOkDialog ("イベント", "現在開催中のイベントはありません", "OK", () =>
				{
					ScreenManager.instance.Back (ScreenName.None);
				}, IXVEBEXManager.ModalDialogType.OS);
			yield break;
		}
		else if (eventAreas.Count == 1)
		{
			// Opens the single area directly and skips the banner list.
			foreach (var e in eventAreas)
			{
				EventView (e.id);
				break;
			}
			yield break;
		}
		else if (UserData.instance.resultEventAreaId != 0)
		{
			EventView (UserData.instance.resultEventAreaId);
			// Cleared after use so that the next visit shows the banner list again.
			UserData.instance.resultEventAreaId = 0;
			yield break;
		}

		//バナー設定
		SetEventBanner();

		yield break;
	}

	void SetEventBanner()
	{
		// Banners are listed by descending area id.
		eventAreas = eventAreas.OrderByDescending (elem => elem.id).ToList ();
		foreach(var area in eventAreas)
		{
			var node = Utility.Instantiate (mEventButton, mEventContents);
			StartCoroutine(Utility.SetRawImage(node.GetComponent<RawImage>(), area.image2));
			// Each foreach iteration captures its own area variable, so every button opens its own
			// area.
			node.GetComponent<Button> ().onClick.AddListener (() =>
				{
					EventView(area.id);
				});
		}
	}

	public void EventView(int areaId)
	{
		StartCoroutine(coEventView(areaId));
	}
	private IEnumerator coEventView(int areaId)
	{
		mEvents.SetActive(false);
		mEventPage.SetActive(true);

		// Reapplies the current stage or reward view choice; this also plays the enter sound.
		ChangeButton(isViewStage);
		battleArea = MasterData.instance.GetBattleAreaById(areaId);

		if (battleArea.areaType != MD.AreaType.EVENT && battleArea.areaType != MD.AreaType.EVENT_GACHA)
		{
			IXVEBEXManager.instance.CreateOkDialog("イベント", "このエリアはイベントではありません", "OK", () =>
				{
					ScreenManager.instance.Back(ScreenName.None);
				}, IXVEBEXManager.ModalDialogType.OS);
			yield break;
		}
		Debug.Log("battleArea.id:" + battleArea.id);
		battleAreaId = battleArea.id;

		// 開催中のイベント情報の確認
		yield return APIManager.instance.APIGetEventPoint(battleArea.id);


		if (battleArea.areaType == MD.AreaType.EVENT)	// ミニゲーム
		{
			mEventPoint.SetActive(true);
			yield return APIManager.instance.APIEventPointReward (battleArea.id);

			int nextPoint = 0;
			// Picks the first reward threshold above the accumulated points, so the list is
			// expected in ascending point order. With thresholds 100, 300 and 500 and 250 points,
			// nextPoint is 300 and the remaining text shows 50.
			foreach (var data in MasterData.instance.battleEventPointReward)
			{
				if (data.point > UserData.instance.eventAccumurationPoint)
				{
					nextPoint = data.point;
					break;
				}
			}
			// When every threshold has been reached, nextPoint stays 0 and the remaining text is
			// left unchanged.
			if (nextPoint > 0)
			{
				mTextNextPoint.text = string.Format("{0}", nextPoint - UserData.instance.eventAccumurationPoint);
			}
			mTextPoint.text = string.Format("{0}", UserData.instance.eventAccumurationPoint);

			ViewRewardList(battleArea);
		}
		else if (battleArea.areaType == MD.AreaType.EVENT_GACHA)		// ガチャ
		{
			mEventGacha.SetActive(true);
			mTextPointGacha.text = string.Format("{0}", UserData.instance.eventp);
		}


		mTextAreaName.text = battleArea.name;
		mImageBanner.gameObject.SetActive(true);
		StartCoroutine (Utility.SetRawImage (mImageBanner, battleArea.image2));
		mEventInfo.SetActive(true);

		ViewStageList(battleArea);
	}

	private void ViewStageList(MD.BattleArea _battleArea)
	{
		mStageContents.transform.DestroyChildren();
		var bl = MasterData.instance.GetBattleStageByAreaId(_battleArea.id);
		foreach (var data in bl)
		{
			// Stages the user may not see are skipped.
			var isView = UserData.instance.IsStageView(data.areaId, data.blockId, data.id, data.type);
			if (isView == false)
			{
				continue;
			}


			GameObject instance = Utility.Instantiate (mStageSelect, mStageContents.transform, true);
			instance.name = string.Format("{0}", data.name);
			instance.GetComponent<BattleStageSelect>().SetStageSelect(data);
		}
	}

	private void ViewRewardList(MD.BattleArea _battleArea)
	{
		// Rewards that share a point value and have no time limit are merged into one node. That
		// node is found among the direct children by its name, which is the point value.
		mRewardContents.transform.DestroyChildren();

		foreach (var data in MasterData.instance.battleEventPointReward)
		{
			var node = mRewardContents.transform.Find(data.point.ToString());

			var isReceived = UserData.instance.eventGetReward.Any(elem => elem.m_battle_area_reward_id == data.id);

			// 期限付き報酬
			if (data.limit_second > 0)
			{
				string endtime = string.Empty;
				var schedule = MasterData.instance.GetBattleScheduleByAreaId(_battleArea.id);
				var rewardTime = schedule.startTime.AddSeconds(data.limit_second);
				endtime = rewardTime.ToString("MM/dd HH:mm");
				// isEnd becomes true once server time passes that end time.
				var isEnd = rewardTime < Utility.ServerTime.Now;
				var rewardInstance = Utility.Instantiate(mEventPointRewardNode, mRewardContents.transform);
				rewardInstance.name = data.point.ToString() + data.limit_second.ToString();
				rewardInstance.GetComponent<EventPointRewardNode>().SetUp(data.point, data.item_type, data.item_id, data.item_count, isReceived, endtime, isEnd);
			}
			else if (node == null)
			{
				var rewardInstance = Utility.Instantiate(mEventPointRewardNode, mRewardContents.transform);
				rewardInstance.name = data.point.ToString();
				rewardInstance.GetComponent<EventPointRewardNode>().SetUp(data.point, data.item_type, data.item_id, data.item_count, isReceived, string.Empty, false);
			}
			else
			{
				var rewardInstance = node.gameObject;
				rewardInstance.GetComponent<EventPointRewardNode>().AddItem(data.item_type, data.item_id, data.item_count, data.limit_second);
			}
		}
	}

	/// <summary>
	/// ボタンを切り替える
	/// </summary>
	public void Change()
	{
		isViewStage = !isViewStage;
		ChangeButton(isViewStage);
	}

	/// <summary>
	/// ボタン切り替え
	/// </summary>
	/// <param name="_isViewStage">Is view stage.</param>
	private void ChangeButton(bool _isViewStage)
	{
		SoundManager.instance.playSe(SE.ENTER);
		mStages.SetActive(_isViewStage);
		mRewards.SetActive(!_isViewStage);
		if (_isViewStage)
		{
			mTtextButton.text = "報酬一覧";
		}
		else
		{
			mTtextButton.text = "ステージ選択";
		}
	}



	/// <summary>
	/// 討伐データ一覧ウィンドウ
	/// </summary>
	public void OnClickTokkouList()
	{
		// Opens the dialog under the modal root and passes it the current area id.
		var obj = Utility.Instantiate(mDialogTokkou, ScreenRoot.instance.modalTransform);
		obj.GetComponent<DialogTokkou>().Set(battleAreaId);
	}
	public void GoGacha()
	{
		UserData.instance.bannerScreenId = 4;
		ScreenManager.instance.Next(ScreenName.Gacha);
	}


}
}
