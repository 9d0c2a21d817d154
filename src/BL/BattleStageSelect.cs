/*
 * Shows one stage row with its AP cost, name, "new" badge, earned trophies and trophy slots. It
 * also wires a button that either opens the trophy conditions or offers a battle skip. The skip
 * path checks the team and stamina and asks for confirmation. It then runs a coroutine that loads
 * battle resources, starts the battle through the API, posts a result and jumps to the result
 * screen. A normal tap checks that the area is still open and that stamina is enough, then records
 * the stage and opens deck selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL;

namespace BL
{
    public class BattleStageSelect : MonoBehaviour 
	{
		[SerializeField]
		private Text mAp;
		[SerializeField]
		private Text mStageName;
		[SerializeField]
		private GameObject mTrophy1;
		[SerializeField]
		private GameObject mTrophy2;
		[SerializeField]
		private GameObject mTrophy3;

		[SerializeField]
		private GameObject mTrophyBase1;
		[SerializeField]
		private GameObject mTrophyBase2;
		[SerializeField]
		private GameObject mTrophyBase3;

		[SerializeField]
		private GameObject mTrophyDetail;
		[SerializeField]
		private Button mButtonTrophy;
		[SerializeField]
		private Text mTextButton;
		[SerializeField]
        private GameObject mItemDialog;

        [SerializeField]
        private GameObject mNew;

        private static System.Action caw;
        private int stageId = 1;


		/// <summary>
		/// Looks up the stage in master data by id and fills the row through the other overload.
		/// </summary>
		public void SetStageSelect(int stageId) {
			SetStageSelect (MasterData.instance.GetBattleStageById (stageId));
		}

		public void SetStageSelect(MD.BattleStage battleStage) {

			this.stageId = battleStage.id;
			mAp.text = string.Format("AP {0}",battleStage.stamina );
			mStageName.text = string.Format ("{0}",battleStage.name);
			UserStageList userStageList = Singleton<UserData>.instance.GetUserStageListByStageId (battleStage.areaId, battleStage.blockId, battleStage.id, battleStage.type);

            // The badge shows while the user's stage status is false.
            mNew.SetActive(!userStageList.status);

			// A trophy counts as earned when its status is above 0. A slot's base is drawn only
			// when the stage defines a trophy type other than -1.
			mTrophy1.SetActive (userStageList.trophy1_status > 0);
			mTrophy2.SetActive (userStageList.trophy2_status > 0);
			mTrophy3.SetActive (userStageList.trophy3_status > 0);

			mTrophyBase1.SetActive (battleStage.trophyType1 != -1);
			mTrophyBase2.SetActive (battleStage.trophyType2 != -1);
			mTrophyBase3.SetActive (battleStage.trophyType3 != -1);


			// Skip is allowed when no status is 0, where -1 also counts as non-zero, unless all
			// three are -1. For example, (1,-1,1) allows skip, (1,0,1) does not, and (-1,-1,-1)
			// does not.
			bool isSkip = userStageList.trophy1_status != 0
				&& userStageList.trophy2_status != 0
				&& userStageList.trophy3_status != 0;

			if (userStageList.trophy1_status == -1
				&& userStageList.trophy2_status == -1
				&& userStageList.trophy3_status == -1) {
				isSkip = false;
			}



			mTextButton.text = isSkip ? "スキップ" : "獲得条件";

			// The IsDialog flag is set before any dialog opens, which stops a second tap from
			// opening another while it is set.
			mButtonTrophy.onClick.AddListener (() => {
				if(!Singleton<UserData> .instance.IsDialog){
					Singleton<UserData> .instance.IsDialog = true;
					if (isSkip) {

						List<int> chIdList = new List<int>() ;
						var team = Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck];
						// If any deck card's partner appears in either partner slot of an
						// expedition progress entry, a dialog is shown and the skip stops.
						foreach (var item in team.cards) {
							var card = Singleton<UserData>.instance.GetCardkById (item);
							if (card != null) {
								if (Singleton<UserData>.instance.userExpeditionProgresses != null) {
									foreach (var p in Singleton<UserData>.instance.userExpeditionProgresses) {
										if (card.partnerId == p.parnter_id1 || card.partnerId == p.parnter_id2) {
											IXVEBEXManager.instance.CreateOkDialog ("チーム編成", "探索中のメンバーは戦闘に参加できません。", "OK", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
											return;
										}
									}
								}
							}
						}


						// Both the first and second team slots must hold a card; 0 means empty.
						if (team.card1 == 0) {
							IXVEBEXManager.instance.CreateOkDialog ("チーム編成", "戦闘に出るには、チームの1枠目と2枠目に\nレポートを選択してください。", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter );
							return;
						}


						if (team.card2 == 0) {
							IXVEBEXManager.instance.CreateOkDialog ("チーム編成", "戦闘に出るには、チームの1枠目と2枠目に\nレポートを選択してください。", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter );
							return;
						}



						// With too little AP the heal dialog opens; otherwise a yes/no
						// confirmation starts the skip coroutine.
						if (Singleton<UserData>.instance.GetStamina () < MasterData.instance.GetBattleStageById (stageId).stamina) {
							IXVEBEXManager.instance.CreateApHealDialog (MasterData.instance.GetBattleStageById (stageId).stamina);
						} else {

							IXVEBEXManager.instance.CreateYesNoDialog ("バトルスキップ", "バトルをスキップしますか？", "はい", () => {

								StartCoroutine (coBattleSkip ());
							}, "いいえ", null, IXVEBEXManager.ModalDialogType.OS, null, TextAnchor.MiddleCenter );
						}

					} else {
						// The trophy detail popup is created on the front layer and filled with
						// this stage's data. Its scale is animated to full size over 0.2 seconds,
						// starting from a scale of zero.
						GameObject gk = Utility.Instantiate (mTrophyDetail, ScreenManager.instance.GetFront ().transform, true, "");
						TrophyDetail td = gk.GetComponent<TrophyDetail>();
						td.SetTrophyDetail (battleStage);

						RectTransform rec = gk.GetComponent<RectTransform> ();
						rec.DOScale (Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
						rec.localScale = Vector3.zero;
					}
				}
			});
		}

		/// <summary>
		/// Checks again that the area is open, because time can pass between the row being built
		/// and the skip being confirmed. The stage's battle background is queued, then the resource
		/// list, the resource download and the bundle download run in that order, each finishing
		/// before the next. The battle start call uses the 1-based deck number, the result call is
		/// posted with fixed arguments, and the screen resets to the result view.
		/// </summary>
		private IEnumerator coBattleSkip()
        {
			if(!Singleton<MasterData>.instance.IsOpenAreaByStageId(stageId)){

				IXVEBEXManager.instance.CreateOkDialog ("バトル", "このイベントは終了しました。\nホームに戻ります。", "OK", () => { ScreenManager.instance.Reset (ScreenName.Home, null); }, IXVEBEXManager.ModalDialogType.OS, null, TextAnchor.MiddleCenter);
				yield break;
			}
			Singleton<UserData>.instance.selectStageId = stageId;
			MD.BattleStage nextBs = MasterData.instance.GetBattleStageById(Singleton<UserData>.instance.selectStageId);
			AssetBundleManger.instance.AddResource( nextBs.battle_bg );
			string csvname = AssetBundleManger.instance.new_battle;


			yield return StartCoroutine (AssetBundleManger.instance.BattleResourceList ());
			yield return StartCoroutine (AssetBundleManger.instance.ResourceDownLoad ());
			yield return StartCoroutine (AssetBundleManger.instance.Test_AssetBundleDownLoad (csvname));

			yield return APIManager.instance.APIBattleStart (Singleton<UserData>.instance.selectdeck + 1, stageId);

			yield return APIManager.instance.APIBattleResult (1, new List<int> (), 0, 0, 0,0);
			ScreenManager.instance.Reset (ScreenName.QuestBattleResult, null);


		}



        /// <summary>
        /// If the stage costs more than the maximum AP, the AP-over dialog opens, since waiting
        /// cannot cover the cost; if it only exceeds the current AP, the heal dialog opens.
        /// Otherwise the stage is recorded and deck selection opens.
        /// </summary>
        public void OnNextScreenButton()
        {
			SoundManager.instance.playSe(SE.ENTER, 0, false);
			if(!Singleton<MasterData>.instance.IsOpenAreaByStageId(stageId)){

				IXVEBEXManager.instance.CreateOkDialog ("バトル", "このイベントは終了しました。\nホームに戻ります。", "OK", () => { ScreenManager.instance.Reset (ScreenName.Home, null); }, IXVEBEXManager.ModalDialogType.OS, null, TextAnchor.MiddleCenter);
				return;
			}

			if (Singleton<UserData>.instance.GetStamina() < MasterData.instance.GetBattleStageById(stageId).stamina)
			{
				if (Singleton<UserData>.instance.maxStamina < MasterData.instance.GetBattleStageById(stageId).stamina)
				{
					IXVEBEXManager.instance.CreateApOverDialog(MasterData.instance.GetBattleStageById(stageId).stamina);
				}
				else {
					IXVEBEXManager.instance.CreateApHealDialog(MasterData.instance.GetBattleStageById(stageId).stamina);
				}
			}
			else
			{
				Singleton<UserData>.instance.selectStageId = stageId;
				ScreenManager.instance.Next(ScreenName.QuestDeckSelect, null, null);
			}
        }
        /// <summary>
        /// Opens the item dialog on the dialog layer with this stage's drop list.
        /// </summary>
        public void ViewDropList()
        {
            List<MD.DropItem> dropItemList = MasterData.instance.GetDropItemListByStageId(stageId);
            GameObject gj = Utility.Instantiate(mItemDialog, ScreenManager.instance.DialogBase, true, "");
            gj.GetComponent<ItemDialog>().SetUp(dropItemList, null);

        }
    }
}
