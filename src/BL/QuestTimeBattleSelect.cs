/*
 * Shows time stages, where each schedule group rotates through its blocks in slots of fixed
 * length. The block list gathers the distinct schedule groups of TIME areas. For each group it
 * works out from server time which block is current and how many seconds it has left, then adds
 * one button per open group. The stage view is reached through a block button's callback or
 * restored in ScreenStart. It rebuilds the chosen block as a header, lists that block's visible
 * stages and points the side menu back action at the block list. The selected block and group ids
 * are kept in UserData, so a returning visit can land on the stage view.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;

namespace BL
{
public class QuestTimeBattleSelect : ScreenBase
{
	//! ブロックノード
	[SerializeField] GameObject mBlock;
	//! ブロックノード親
	[SerializeField] GameObject mBlockContents;
	[SerializeField] ScrollRect mBlockScrollRect;
	//! ステージノード
	[SerializeField] GameObject mStageSelect;
	//! ステージノード親
	[SerializeField] GameObject mStageContents;
	[SerializeField] VerticalLayoutGroup mStageVerticalLayoutGroup;

	/// <summary>
	/// Block ids shown by the last block list build; ScreenStart uses them to check that a saved
	/// selection is still in rotation.
	/// </summary>
	private List<int> listViewBlockId = new List<int>();

	protected override IEnumerator ScreenStart()
	{
		ScreenManager.instance.IsTokkouView();
		var subTitle = "タイムステージ";
		ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.QUEST, subTitle, () =>
			{
				ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
			});
		SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_ready_for_battle"));
		ScreenManager.instance.SetHeaderMenu(true);
		UserData.instance.IsDialog = false;

		ViewBlockList();
		ScreenManager.instance.GetSideMenu().SetBackAction(null);

		// 戻ってきた時選択してた画面表示
		Debug.Log("UserData.instance.selectTimeBlockId:" + UserData.instance.selectTimeBlockId);
		Debug.Log("UserData.instance.selectScheduleGroupId:" + UserData.instance.selectScheduleGroupId);
		// A saved selection is restored only when both ids are set and the block is currently
		// shown; otherwise both ids are cleared.
		if (UserData.instance.selectTimeBlockId != 0 && UserData.instance.selectScheduleGroupId != 0)
		{
			if (listViewBlockId.Contains(UserData.instance.selectTimeBlockId))
			{
				ViewStageList();
			}
			else
			{
				UserData.instance.selectTimeBlockId = 0;
				UserData.instance.selectScheduleGroupId = 0;
			}
		}

		yield break;
	}

	private void ViewBlockList()
	{
		Debug.Log("ViewBlockList");
		ScreenManager.instance.GetSideMenu().SetBackAction(null);
		mBlockContents.transform.DestroyChildren();
		mStageContents.transform.DestroyChildren();

		// タイムステージスケジュール全部とってきて
		var listTimeSchduleData = MasterData.instance.GetBattleScheduleListByAreaType(MD.AreaType.TIME);
		// GroupID部分だけ収集してきて
		var listGroupId = new List<int>();
		// Collects the distinct group ids in first-seen order.
		foreach (var data in listTimeSchduleData)
		{
			if (listGroupId.Contains(data.group_id) == false)
			{
				listGroupId.Add(data.group_id);
			}
		}

		bool isExistBlock = false;
		listViewBlockId.Clear();
		foreach (var group_id in listGroupId)
		{
			// ローテブロック生成
			if (SetBlockListBlock(group_id))
			{
				isExistBlock = true;
			}
		}

		// Shown when no group produced a block, for example when every group has yet to open.
		if (!isExistBlock)
		{
			IXVEBEXManager.instance.CreateOkDialog ("タイムステージ", "現在開催中のタイムステージはありません", "OK", () =>
				{
					ScreenManager.instance.Back (ScreenName.None);
				}, IXVEBEXManager.ModalDialogType.OS);
		}
	}

	/// <summary>
	/// ローテションブロック1生成
	/// </summary>
	/// <param name="group_id">Group identifier.</param>
	private bool SetBlockListBlock(int group_id)
	{
		var listSchedule = MasterData.instance.GetBattleScheduleListByGroupId(group_id);
		if (listSchedule.Count == 0)
		{
			return false;
		}
		// The start time and slot length come from the first entry as returned, before the list is
		// sorted by order.
		var startDateTime = listSchedule[0].startTime;
		var open_second = listSchedule[0].open_second;

		listSchedule = listSchedule.OrderBy(elem => elem.order).ToList();

		// ○分刻みのローテ切り替え数
		int blockCount = listSchedule.Count;
		if (blockCount == 0)
		{
			return false;
		}
		// 解放から今のサーバーTimeまでの差
		int startTotalSecond = (int)(Utility.ServerTime.Now - startDateTime).TotalSeconds;
		// 解放時間以下はスキップ
		if (startTotalSecond < 0)
		{
			return false;
		}



		// ローテーション全体の時間
		int rotationSecond = open_second * blockCount;
		// open_second must be positive, or this modulo divides by zero. For example, open_second
		// 600 with 3 blocks gives an 1800-second rotation. With 2500 seconds elapsed, the position
		// in the rotation is 700, which gives block index 1, 100 seconds into that block and a
		// restTime of 500.
		int rotationPassedSecond = startTotalSecond % rotationSecond;
		// 1ローテブロック分を何個スキップさせればいいかが計算できる
		int blockNumber = rotationPassedSecond / open_second;

		int offsetSecond = rotationPassedSecond % open_second;
		// 現在のローテブロックがあと何秒で切り替わるのか計算
		int restTime = open_second - offsetSecond;

		if (blockCount < blockNumber)
		{
			Debug.Log(string.Format("ViewBlockList Error: blockNumber:{0}  blockNum:{1}", blockNumber, blockCount));
			return false;
		}

		Debug.Log(string.Format("blockCount:{0}  startTotalSecond:{1}  rotationSecond:{2}  rotationPassedSecond:{3}  blockNumber:{4}  open_second:{5}",
			blockCount, startTotalSecond, rotationSecond, rotationPassedSecond, blockNumber, open_second));

		{
			GameObject instance = Utility.Instantiate (mBlock, mBlockContents.transform);
			// The button is named after the schedule entry id, while listViewBlockId records the
			// block id.
			instance.name = string.Format("{0}", listSchedule[blockNumber].id);
			var blockData = MasterData.instance.GetBattleBlockById(listSchedule[blockNumber].m_battle_block_id);
			string blockName = blockData.name;
			listViewBlockId.Add(blockData.id);
			// Clicking it opens the stage list, which reads the selected ids from UserData.
			instance.GetComponent<BattleBlockSelect>().SetBattleBlockSelect(blockData, "▶ " + blockName, () =>
				{
					ViewStageList();
				}, restTime, listSchedule[blockNumber].group_id);
		}

		return true;
	}

	/// <summary>
	/// Uses the same rotation calculation as SetBlockListBlock. It builds the header shown above
	/// the stage list instead: it is marked with a down arrow, its click returns to the block list,
	/// and it does not record the block id.
	/// </summary>
	private bool SetStageListBlock(int group_id)
	{
		var listSchedule = MasterData.instance.GetBattleScheduleListByGroupId(group_id);
		Debug.Log("group_id:" + group_id);
		Debug.Log("listSchedule:" + listSchedule.Count);
		if (listSchedule.Count == 0)
		{
			return false;
		}
		var startDateTime = listSchedule[0].startTime;
		var open_second = listSchedule[0].open_second;

		listSchedule = listSchedule.OrderBy(elem => elem.order).ToList();

		// ○分刻みのローテ切り替え数
		int blockCount = listSchedule.Count;
		if (blockCount == 0)
		{
			return false;
		}
		// 解放から今のサーバーTimeまでの差
		int startTotalSecond = (int)(Utility.ServerTime.Now - startDateTime).TotalSeconds;
		// 解放時間以下はスキップ
		if (startTotalSecond < 0)
		{
			return false;
		}



		// ローテーション全体の時間
		int rotationSecond = open_second * blockCount;
		int rotationPassedSecond = startTotalSecond % rotationSecond;
		// 1ローテブロック分を何個スキップさせればいいかが計算できる
		int blockNumber = rotationPassedSecond / open_second;

		int offsetSecond = rotationPassedSecond % open_second;
		// 現在のローテブロックがあと何秒で切り替わるのか計算
		int restTime = open_second - offsetSecond;

		if (blockCount < blockNumber)
		{
			Debug.Log(string.Format("ViewBlockList Error: blockNumber:{0}  blockNum:{1}", blockNumber, blockCount));
			return false;
		}

		Debug.Log(string.Format("blockCount:{0}  startTotalSecond:{1}  rotationSecond:{2}  rotationPassedSecond:{3}  blockNumber:{4}  open_second:{5}",
			blockCount, startTotalSecond, rotationSecond, rotationPassedSecond, blockNumber, open_second));

		{
			GameObject instance = Utility.Instantiate (mBlock, mBlockContents.transform);
			instance.name = string.Format("{0}", listSchedule[blockNumber].id);
			var blockData = MasterData.instance.GetBattleBlockById(listSchedule[blockNumber].m_battle_block_id);
			string blockName = blockData.name;
			instance.GetComponent<BattleBlockSelect>().SetBattleBlockSelect(blockData, "▼ " + blockName, () =>{ViewBlockList();}, restTime, listSchedule[blockNumber].group_id);
		}

		return true;
	}

	/// <summary>
	/// Back action for the stage view. It clears the saved selection so that the next ScreenStart
	/// stays on the block list.
	/// </summary>
	private void BuckBlockList()
	{
		Debug.Log("BuckBlockList");
		SoundManager.instance.playSe(SE.CANCEL);
		UserData.instance.selectTimeBlockId = 0;
		UserData.instance.selectScheduleGroupId = 0;
		ViewBlockList();

	}

	private void ViewStageList()
	{
		Debug.Log("ViewStageList");
		// While stages are shown, the side menu back action is routed to BuckBlockList.
		ScreenManager.instance.GetSideMenu().SetBackAction(BuckBlockList);

		// Both containers are cleared, and the header for the selected block is rebuilt in the
		// block container.
		mBlockContents.transform.DestroyChildren();
		mStageContents.transform.DestroyChildren();

		// Requires selectTimeBlockId to name an existing block; that block's stages are listed by
		// descending id.
		var blockData = MasterData.instance.GetBattleBlockById(UserData.instance.selectTimeBlockId);
		var areaData = MasterData.instance.GetBattleAreaById(blockData.areaId);
		SetStageListBlock(UserData.instance.selectScheduleGroupId);


		// ローテブロックID(ブロックのID)からローテブロック生成
		foreach (var data in MasterData.instance.GetBattleStagesByBlockId(blockData.id).OrderByDescending(elem => elem.id))
		{
			if (UserData.instance.IsStageView(data.areaId, data.blockId, data.id, data.type) == false)
			{
				continue;
			}

			GameObject inistance = Utility.Instantiate (mStageSelect, mStageContents.transform);
			inistance.name = string.Format("{0}", data.name);
			inistance.GetComponent<BattleStageSelect>().SetStageSelect(data);
		}
		// Stages start overlapped at a spacing of -80 and spread to 7 over 0.25 seconds. After 0.1
		// seconds the block list is scrolled to its bottom, which is where a normalized position
		// of 0 lies.
		mStageVerticalLayoutGroup.spacing = -80f;
		DG.Tweening.DOTween.To(() => mStageVerticalLayoutGroup.spacing,
			spacing => mStageVerticalLayoutGroup.spacing = spacing, 7, 0.25f);
		DOVirtual.DelayedCall(0.1f, () =>
			{
				mBlockScrollRect.verticalNormalizedPosition = 0f;
			});
	}
}
}
