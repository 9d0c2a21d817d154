/*
 * Runs the result screen for quest battles as one coroutine sequence. ScreenStart fetches the
 * user's stage list and sets up the background, portraits and texts, using a bundled JSON result
 * during the tutorial. It then tweens the panels in and runs the player EXP, money and item
 * animations, the per-card EXP panel and a chain of reward dialogs, in that order. Progress is
 * shared through resultStatus, which moves EXP, MONEY, ITEM, WAIT1, CARDEXP, END either when an
 * animation coroutine finishes or when onSkipAddExp handles a tap and sets a skip flag that the
 * running coroutine polls. All values come from the battleResult held by the UserData singleton
 * and from MasterData lookups.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
	/// <summary>
	/// Result screen whose whole flow lives in the ScreenStart coroutine; the public methods are
	/// entry points that change state or leave the screen.
	/// </summary>
	public class QuestBattleResult : ScreenBase
	{

		#region member

		//キャラクター
		[SerializeField]
		private GameObject mCharacter;

		//BG
		[SerializeField]
		private Image mImageBG;

		//キャラ画像
		[SerializeField]		
		private Image mImageCharacter1;
		/// <summary>
		/// Second portrait, loaded from the second card's partner and tweened in 0.1 s after the
		/// first.
		/// </summary>
		[SerializeField]		
		private Image mImageCharacter2;
		/// <summary>
		/// Shows the area name, or the fixed tutorial label when the tutorial result is shown.
		/// </summary>
		[SerializeField]
		private Text mTextAreaName;
		/// <summary>
		/// Block and stage names joined with " / "; empty in the tutorial.
		/// </summary>
		[SerializeField]
		private Text mTextBlockAndStageName;

		//テキストRANK
		[SerializeField]
		private Text mTextRank;

		//ステータスバー
		[SerializeField]
		private Slider mSliderExp;

		//NextEXP
		[SerializeField]
		private Text mTextNextExp;
		/// <summary>
		/// Set once by coPlayer to newExp minus oldExp, the EXP gained in this battle.
		/// </summary>
		[SerializeField]
		private Text mTextTotalExp;

		//プレイヤー
		[SerializeField]
        public GameObject mainCharacter;

		//BattleResult
		[SerializeField]
		public GameObject questBattle;

		/// <summary>
		/// Template cloned by openItem for each popped item icon; it must have ImageItemIcon and
		/// TextNum children.
		/// </summary>
		[SerializeField]
		private GameObject itemNode;

		//現在の所持マニー
		[SerializeField]
		private Text mTextMoney;

		//アイテム取得一覧
		[SerializeField]
		private GameObject mItemContents;

		//デッキ取得一覧
		[SerializeField]
		private GameObject mDeckContents;

		[SerializeField]
        public GameObject mResultCardIcon;

		//変異移動ボタン
		[SerializeField]
        public Button mGoMutation;

		/// <summary>
		/// Cloned under mDialogWindow by coDialog for every reward dialog; it must carry a
		/// ResultDialog component, and each clone is awaited until it becomes inactive and is then
		/// destroyed.
		/// </summary>
		[SerializeField]
        public GameObject mDialogTemplate;
		[SerializeField]
		private GameObject mDialogWindow;

		//スキップボタン
		[SerializeField]
        public GameObject mSkip;

		/// <summary>
		/// Alpha of the next prompt, pulsed without end by NextOn.
		/// </summary>
		[SerializeField]
		private CanvasGroup nCanvasGroupNext;

		[SerializeField]
		public GameObject mNext;

		#endregion

		#region hide member

		[HideInInspector]
		public int mainCharacterExp;
		/// <summary>
		/// Computed in ScreenStart after the money step; 0 at max rank and never negative.
		/// </summary>
		[HideInInspector]
		public int mainCharacterNextExp;   //次のLVまでに必要なEXP
		[HideInInspector]
		public int mainCharacterExpCount;  //経験値の増加速度

		[HideInInspector]
		private RemunerationData jsonRemunerationData;

		//バトル終了時のアイテム取得(true=スキップ)
		[HideInInspector]
		private bool isStopGetAnimationItem;
		/// <summary>
		/// Set by onSkipAddExp during EXP; coPlayer sees it on its next step and jumps the gauge to
		/// the final values.
		/// </summary>
		[HideInInspector]
		private bool isSkip;
		/// <summary>
		/// Set by onSkipAddExp during MONEY; coMoney checks it once per frame and then writes the
		/// full gold amount.
		/// </summary>
		private bool isMoneySkip;

		#endregion

		#region serialize member
		/// <summary>
		/// Parent for the level-up effect spawned by coPlayer each time the gauge fills.
		/// </summary>
		[SerializeField]
		private Transform mTransformUp;

		[SerializeField]
		private GameObject mUpAnimation;

		[SerializeField]
		private Transform mNormalExp;  //EXPをするフレーム

		[SerializeField]
		private Transform mNormalDeck;  //DECKをするフレーム

		[SerializeField]
		private Transform mNormalReward;  //REWARDをするフレーム

		/// <summary>
		/// Shown by coCardExp after the main character and battle panels are hidden.
		/// </summary>
		[SerializeField]
		private GameObject mCardExp;  //CARDEXPをするフレーム

		[SerializeField]
		private Transform mCardExpContents;  //CARDEXPのコンテナ

		/// <summary>
		/// Template cloned into mCardExpContents once per non-null card in listUserCard.
		/// </summary>
		[SerializeField]
		private GameObject mResultCardExp;  //カード毎のCARDEXPのフレーム

		/// <summary>
		/// Hidden, with taps blocked, during the tutorial result until the tutorial's step 1 ends.
		/// </summary>
		[SerializeField]
		private GameObject mSkipButton;

		/// <summary>
		/// Disabling it blocks all taps on this canvas; it is turned off while tutorial steps play.
		/// </summary>
		[SerializeField]
		private UnityEngine.UI.GraphicRaycaster mGraphicRaycaster;

		#endregion

		#region quest member
		/// <summary>
		/// Stages of the result sequence in order; each is left either when its coroutine finishes
		/// or when onSkipAddExp handles a tap in that stage.
		/// </summary>
		enum RESULT_STATUS
		{
			EXP,
			MONEY,
			ITEM,
			WAIT1,
			CARDEXP,
			END,
		}

		/// <summary>
		/// Shared by the coroutines and onSkipAddExp; ScreenStart waits while it is WAIT1 and
		/// coCardExp polls it for END.
		/// </summary>
		private RESULT_STATUS resultStatus = RESULT_STATUS.EXP; 

		#endregion

		/// <summary>
		/// Each step yields until the previous one finishes, so the order below is the order the
		/// player sees.
		/// </summary>
		protected override IEnumerator ScreenStart ()
		{
            // Kept hidden until the stage list has been fetched and the backgrounds and texts are
            // set.
            mCharacter.SetActive(false);
			questBattle.SetActive(false);

			// IDから情報持ってくるAPI
			yield return APIManager.instance.APIUserStageListGet();

			ScreenManager.instance.SetHeaderMenu( false ); // ヘッダーはオフ
			ScreenManager.instance.GetGlobalMenu().SetActive( false ); // メニューはこの画面ではオフにする
			// Tutorial step 0; a true return means the result is built from a bundled JSON file
			// with deck 1, replacing UserData.battleResult, and the tutorial background is used.
			var isTutorial = TutorialManager.instance.BattleResult(0);
			if (isTutorial) {
				mSkipButton.SetActive(false);
				mGraphicRaycaster.enabled = false;
				var json = Resources.Load("TutorialData/Battle3/Tutorial_BattleResult") as TextAsset;
				var j = JsonNode.Parse(json.text);
				var deck = new UserDeck();
				deck = Singleton<UserData>.instance.GetDeckById (1);
				Singleton<UserData>.instance.battleResult = new BattleResult (j ["index_0"], j ["info"] ["player_info"], new List<int> (){ 1 }, deck);
				mImageBG.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle("battle_bg/bg_0049_11");
				// The tutorial battle has no stage of its own; its badges are those of the first stage.
				Singleton<UserData>.instance.selectStageId = Singleton<MasterData>.instance.battleStage[0].id;
			} else {
				// Outside the tutorial the background comes from the selected stage; see SetBG.
				SetBG ();
			}

			mCharacter.SetActive(true);

			mDialogWindow.SetActive(false);

            //メインキャラの動き
            resultStatus = RESULT_STATUS.EXP;	//最初は演出なし

			UserData ud = Singleton<UserData>.instance;
			AreaType battleAreaType = AreaType.NORMAL;
			if (isTutorial) {
				mTextAreaName.text = "チュートリアル";
				mTextBlockAndStageName.text = string.Empty;
				// Card EXP passed to every ResultCardExp in coCardExp: a fixed 5 in the tutorial,
				// the stage's reward_card_exp otherwise.
				reward_card_exp = 5;
			} else {
				MasterData md = Singleton<MasterData>.instance;
				var stage = md.GetBattleStageById (Singleton<UserData>.instance.selectStageId);
				var block = md.GetBattleBlockById (stage.blockId);
				var area = md.GetBattleAreaById (stage.areaId);
				battleAreaType = area.areaType;
				mTextAreaName.text = area.name;
				mTextBlockAndStageName.text = block.name + " / " + stage.name;
				reward_card_exp = stage.reward_card_exp;
			}

			// Portraits show the partners of the selected deck's first two cards, but raid areas
			// use the character IDs stored for the raid result instead.
			var chacterId1 = Singleton<UserData>.instance.GetCardkById (Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck].card1).partnerId;
			var chacterId2 = Singleton<UserData>.instance.GetCardkById (Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck].card2).partnerId;
			if (battleAreaType == AreaType.RAID) {
				chacterId1 = Singleton<UserData>.instance.raidResultChracterID1;
				chacterId2 = Singleton<UserData>.instance.raidResultChracterID2;
			}

			//キャラクターIDからリソースのキャラクターIDを引く
			chacterId1 = Singleton<MasterData>.instance.GetCharacterById (chacterId1).resourceId;
			chacterId2 = Singleton<MasterData>.instance.GetCharacterById (chacterId2).resourceId;

				// Cut-in sprites are looked up by resource ID, which the two lines above derive
				// from the character ID.
				mImageCharacter1.sprite = Utility.AssetBundle.GetSpriteCutin (chacterId1, Utility.CutinType.SKILL_NORMAL);
			mImageCharacter2.sprite = Utility.AssetBundle.GetSpriteCutin (chacterId2, Utility.CutinType.SKILL_NORMAL);


			// Portraits start at triple size and shrink to 1 over 0.5 s with OutQuint; the second
			// starts 0.1 s later, and the first one's completion plays its character's
			// battle-result voice.
			mImageCharacter1.transform.localScale = new Vector3 (3f, 3f);
			mImageCharacter2.transform.localScale = new Vector3 (3f, 3f);

			mImageCharacter1.rectTransform.DOScale (1f, 0.5f).SetEase (Ease.OutQuint).OnComplete(
			()=>{
					SoundManager.instance.PlayVoiceByAssetBundle (SoundManager.VOICETYPE.BATTLE_RESULT,chacterId1);
			}
			);
			mImageCharacter2.rectTransform.DOScale (1f, 0.5f).SetEase (Ease.OutQuint).SetDelay (0.1f);

			// The three panels start 600 units right of their place and slide in at 0.6, 0.7 and
			// 0.8 s, each playing the window sound as it starts, so they arrive after the
			// portraits have settled.
			mNormalExp.SetLocalPosX (600f);
			mNormalDeck.SetLocalPosX (600f);
			mNormalReward.SetLocalPosX (600f);
			//ウィンドウ表示音
			mNormalExp.DOLocalMoveX (0, 0.5f).SetEase (Ease.OutQuint).SetDelay (0.6f).OnStart (
				() => {
					SoundManager.instance.playSeByAssetBundlep (AB_SE.WINDOW_OPEN);
				}
			);
			mNormalDeck.DOLocalMoveX (0, 0.5f).SetEase (Ease.OutQuint).SetDelay (0.7f).OnStart (
				() => {
					SoundManager.instance.playSeByAssetBundlep (AB_SE.WINDOW_OPEN);
				}
			);
			mNormalReward.DOLocalMoveX (0, 0.5f).SetEase (Ease.OutQuint).SetDelay (0.8f).OnStart (
				() => {
					SoundManager.instance.playSeByAssetBundlep (AB_SE.WINDOW_OPEN);
				}
			);


			questBattle.SetActive(true);
			// Gives the intro tweens a one-second head start before the EXP count begins.
			yield return new WaitForSeconds(1f);

			//プレイヤー演出開始
			yield return StartCoroutine(coPlayer(mainCharacter.transform));

            //マニー演出
            yield return StartCoroutine(coMoney());

            Debug.Log("UserData.instance.battleResult.oldExp:" + UserData.instance.battleResult.oldExp + "     UserData.instance.battleResult.newExp:" + UserData.instance.battleResult.newExp);
			mainCharacterExp = UserData.instance.battleResult.oldExp;
			// Remaining EXP to the next rank from current totals: 0 at or above max rank,
			// otherwise the level's requirement minus the EXP already earned within it, floored at
			// 0; e.g. requirement 1000, level base 5000 and exp 5600 give 1000 - 600 = 400.
			mainCharacterNextExp = MasterData.instance.GetConfigByTypeInt(MD.Config.TYPE.MAX_RANK) <= UserData.instance.level ? 0 : Mathf.Max(0, MasterData.instance.GetRequirePlayerExpByLevel(UserData.instance.level) - (UserData.instance.exp - MasterData.instance.GetPlayerExpByLevel(UserData.instance.level)));

            // Writes it into the NextExpGauge/NextExp text under mainCharacter with thousands
            // separators, so 12345 shows as 12,345.
            mainCharacter.transform.Find("NextExpGauge/NextExp").gameObject.GetComponent<Text>().text = string.Format("{0:#,0}", mainCharacterNextExp);

            //アイテム
            yield return StartCoroutine (coItem ());

			// Tutorial step 1; in the tutorial the coroutine then waits for it to finish before
			// taps come back.
			TutorialManager.instance.BattleResult(1);
				if (isTutorial) {
				while (TutorialManager.instance.IsPlaying == true) {
					yield return null;
				}
			}

			// Restores the skip button and taps for the tutorial path; outside the tutorial they
			// were not turned off.
			mSkipButton.SetActive (true);
			mGraphicRaycaster.enabled = true;

            // ランクレベル誘導表示
            if (InductionData.IsViewInduction(InductionData.TYPE.RANK))
			{
				// テーブルデータにあるランクを調査する
				int maxRankLevel = MasterData.instance.GetConfigByTypeInt(BL.MD.Config.TYPE.MAX_RANK);
				// 30から10で割り切れる数値を調査用RANKとする
				for (int checkRank = 30; checkRank <= maxRankLevel; checkRank += 10)
				{
					// ランクが前回プレイよりあがっているかを判定
					if ((UserData.instance.battleResult.oldLevel < checkRank) && (UserData.instance.battleResult.newLevel >= checkRank))
					{
						// 誘導文表示
						InductionData.SetDialog(InductionData.TYPE.RANK, InductionData.GetURL(), IXVEBEXManager.ModalDialogType.OS);
						// Only the first threshold crossed shows a dialog: old rank 28 and new
						// rank 41 cross 30 and stop there, so 40 adds none.
						break;
					}
				}
			}

			// coItem, or a skip during ITEM, leaves the status at WAIT1; this holds until a tap
			// moves it to CARDEXP, so the card EXP step cannot start before that tap.
			while (resultStatus == RESULT_STATUS.WAIT1) {
				yield return null;
			}

			// Raid results skip the card EXP panel and go straight to the dialogs.
			if (battleAreaType != AreaType.RAID) {
				yield return StartCoroutine (coCardExp ());
			}

			yield return StartCoroutine(coDialog());

            // Once every step is done the skip object is hidden and the next object shown.
            mSkip.SetActive(false);
            mNext.SetActive(true);

			yield break;
		}

		/// <summary>
		/// Shows the next prompt and pulses its alpha from 0 to 1 and back each second with an
		/// endless yoyo loop; it is called when the item step ends and on a skip during ITEM, each
		/// call starting its own tween.
		/// </summary>
		private void NextOn()
		{
            mNext.SetActive(true);
            nCanvasGroupNext.alpha = 0f;
            DOTween.To(() => { return nCanvasGroupNext.alpha; },
							n => { nCanvasGroupNext.alpha = n; }, 
							1f, 
							1f)
				.SetEase(Ease.Linear)
				.SetLoops(-1, LoopType.Yoyo);
		}
	

		/// <summary>
		/// Shows every reward dialog the battle result calls for, one at a time in a fixed order:
		/// mutation recovery, rank up, first clear, block and area bonuses, badges, event points
		/// and rewards, scenario releases, then missions. Each is cloned from mDialogTemplate under
		/// mDialogWindow, filled through ResultDialog, awaited until the clone becomes inactive and
		/// then destroyed.
		/// </summary>
		private IEnumerator coDialog()
		{

			//バトル解析
			var isMutationRelease = false;
			var isViewLevelUp = false;
			var isViewStageBonus = false;
			var isViewBlockBonus = false;
			var isViewAreaBonus = false;
			var isViewTrophy = false;
			var isViewEventPoint = false;
			var isViewEventReward = false;
			var isViewMainScenario = false;
			var isViewSideScenario = false;
			var isViewSubQuestScenario = false;
			var isViewEventScenario = false;
			var isMission = false;

			MasterData md = Singleton<MasterData>.instance;
			// Looks the stage up again by selectStageId; in the tutorial this is the first stage,
			// set in ScreenStart.
			var battleStage = md.GetBattleStageById(Singleton<UserData>.instance.selectStageId);
			var battleArea = md.GetBattleAreaById(battleStage.areaId);
			AreaType battleAreaType = battleArea.areaType;

			isMutationRelease = Singleton<UserData>.instance.battleResult.listMutation.Count > 0;
			isViewLevelUp = (Singleton<UserData>.instance.battleResult.newLevel > Singleton<UserData>.instance.battleResult.oldLevel);
			isViewStageBonus = Singleton<UserData>.instance.battleResult.battleResultStageBonus.Count > 0;
			isViewBlockBonus = (Singleton<UserData>.instance.battleResult.battleResultBlockBonus.Count > 0);
			// The area bonus is a single item, shown when its count is non-zero.
			isViewAreaBonus = !(Singleton<UserData>.instance.battleResult.battleResultAreaBonus.item_count == 0);
			// Badges show when any of the three trophyBonus slots is positive; the array must hold
			// at least three entries.
			isViewTrophy = Singleton<UserData>.instance.battleResult.trophyBonus[0] > 0 
				|| Singleton<UserData>.instance.battleResult.trophyBonus[1] > 0 
				|| Singleton<UserData>.instance.battleResult.trophyBonus[2] > 0;
			isViewEventPoint = Singleton<UserData>.instance.battleResult.event_point > 0;
			isViewEventReward = Singleton<UserData>.instance.battleResult.event_reward.Count >0;
			isViewMainScenario = !(Singleton<UserData>.instance.battleResult.main_scenario.Count == 0);
			isViewSubQuestScenario = Singleton<UserData>.instance.battleResult.sub_quest_scenario.Count > 0;
			isViewSideScenario = Singleton<UserData>.instance.battleResult.side_scenario.Count > 0;
			isViewEventScenario = Singleton<UserData>.instance.battleResult.event_scenario.Count > 0;
			// Panel and daily mission counts are summed, so either list alone is enough.
			isMission = Singleton<UserData>.instance.battleResult.listBattleResultMissionPanel.Count + Singleton<UserData>.instance.battleResult.listBattleResultMissionDaily.Count > 0;

			// The shared dialog backdrop is shown only if at least one dialog follows, and it is
			// hidden again at the end.
			mDialogWindow.SetActive(isMutationRelease || isViewLevelUp || isViewStageBonus || isViewBlockBonus || isViewAreaBonus || isViewTrophy || isViewEventPoint || isViewEventReward || 
				isViewMainScenario || isViewSideScenario || isViewSubQuestScenario || isViewEventScenario || isMission);


			

			if (isMutationRelease) {//一人以上を回復したらのみ表示
				
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);

				GameObject goMutationRelease = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				goMutationRelease.GetComponent<ResultDialog>().SetMutationRelease(
					"変異メンバー回復",
					Singleton<UserData>.instance.battleResult.listMutation,
					Singleton<UserData>.instance.battleResult.ap_battle,
					Singleton<UserData>.instance.battleResult.ap_mutation
				);
				//チュートリアルの場合はタップで先に進む
				var isTutorial = TutorialManager.instance.BattleResult(2);
				if (isTutorial) {
					mGraphicRaycaster.enabled = false;
					while (TutorialManager.instance.IsPlaying) {
						yield return null;
					}
					mGraphicRaycaster.enabled = true;
				}
				// Waits on activeSelf, so the dialog must deactivate itself for the sequence to go
				// on.
				while (goMutationRelease.activeSelf) {
					yield return null;
				}
	            Destroy(goMutationRelease);

				SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
			}

			//ランクアップ
			if (isViewLevelUp) {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				//ランクアップ時個別ダイアログ表示
				GameObject goLevelUp = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				// The rank-up dialog gets the old and new levels, the old and new max AP, and
				// ap_mutation.
				goLevelUp.GetComponent<ResultDialog>().SetRankUp(
					"RANKアップ",
					Singleton<UserData>.instance.battleResult.oldLevel,
					Singleton<UserData>.instance.battleResult.newLevel,
					Singleton<UserData>.instance.battleResult.oldMaxAp,
					Singleton<UserData>.instance.battleResult.newMaxAp,
					Singleton<UserData>.instance.battleResult.ap_mutation
				);
				while (goLevelUp.activeSelf) {
					yield return null;
				}
				Destroy(goLevelUp);
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);

			}


			//初回ボーナス
			if (isViewStageBonus) {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				//初回ボーナス表示
				GameObject goStageBonus = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				goStageBonus.GetComponent<ResultDialog>().SetBonus("初回クリアボーナス獲得", Singleton<UserData>.instance.battleResult.battleResultStageBonus);
				while (goStageBonus.activeSelf) {
					yield return null;
				}
	            Destroy(goStageBonus);
	            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);			}

			//ブロックボーナス
			if (isViewBlockBonus) {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				//ブロックボーナス表示
				GameObject goBlockBonus = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				goBlockBonus.GetComponent<ResultDialog>().SetBonus("ステージボーナス獲得", Singleton<UserData>.instance.battleResult.battleResultBlockBonus);
				while (goBlockBonus.activeSelf) {
					yield return null;
				}
				Destroy(goBlockBonus);
	            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);			}

			//エリアボーナス
			if (isViewAreaBonus) {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				//エリアボーナス表示
				GameObject goAreaBonus = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				goAreaBonus.GetComponent<ResultDialog>().SetBonus(
					"エリアボーナス獲得",
					Singleton<UserData>.instance.battleResult.battleResultAreaBonus.item_id,
					Singleton<UserData>.instance.battleResult.battleResultAreaBonus.item_type,
					Singleton<UserData>.instance.battleResult.battleResultAreaBonus.item_count
				);
				while (goAreaBonus.activeSelf) {
					yield return null;
				}
				Destroy(goAreaBonus);
	            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);			}

			//バトルトロフィー
			if( isViewTrophy ){
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				GameObject goTrophy = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				Debug.Log("UserData.instance.battleResult.trophyBonus[0]:"+UserData.instance.battleResult.trophyBonus[0]);
				// A badge slot gets text only if the stage defines that trophy type (not -1); the
				// first bool group is true for a positive value or -2, the second for any value
				// but -1.
				goTrophy.GetComponent<ResultDialog>().SetTrophy(
					"バッジ獲得",
					battleStage.trophyType1 == -1 ? string.Empty : Singleton<OtherData>.instance.GetLocalizeBattleTrophyById( battleStage.trophyType1 ).info,
					battleStage.trophyType2 == -1 ? string.Empty : Singleton<OtherData>.instance.GetLocalizeBattleTrophyById( battleStage.trophyType2 ).info,
					battleStage.trophyType3 == -1 ? string.Empty : Singleton<OtherData>.instance.GetLocalizeBattleTrophyById( battleStage.trophyType3 ).info,
					UserData.instance.battleResult.trophyBonus[0] > 0 || UserData.instance.battleResult.trophyBonus[0] == -2, 
					UserData.instance.battleResult.trophyBonus[1] > 0 || UserData.instance.battleResult.trophyBonus[1] == -2,
					UserData.instance.battleResult.trophyBonus[2] > 0 || UserData.instance.battleResult.trophyBonus[2] == -2,
					UserData.instance.battleResult.trophyBonus[0] != -1,
					UserData.instance.battleResult.trophyBonus[1] != -1,
					UserData.instance.battleResult.trophyBonus[2] != -1,
					battleStage
				);
				while (goTrophy.activeSelf) {
					yield return null;
				}
				Destroy(goTrophy);
	            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
			}

			//イベントポイント
			if (isViewEventPoint) {
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				var nextPoint = 0;
				bool isViewNext = false;
				// The next reward tier is the first entry, in master list order, whose point
				// exceeds the new running total; with no such entry or no list, nextPoint stays 0
				// and the next-tier line is hidden.
				if( Singleton<MasterData>.instance.battleEventPointReward!=null){
					foreach (var reward in Singleton<MasterData>.instance.battleEventPointReward) {
						if (reward.point > Singleton<UserData>.instance.battleResult.event_accumulation_point) {
							nextPoint = reward.point;
							isViewNext = true;
							break;
						}
					}
				}
				GameObject goEventPoint = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				// Passes the points earned, the new total, the total before this battle and the
				// points still needed: earned 30, total 150 and next tier 200 give 120 before and
				// 50 to go.
				goEventPoint.GetComponent<ResultDialog>().SetEventPoint(
					Utility.GetPointNameByAreaType( battleAreaType ) + "獲得",
					Singleton<UserData>.instance.battleResult.event_point,
					Singleton<UserData>.instance.battleResult.event_accumulation_point,
					Singleton<UserData>.instance.battleResult.event_accumulation_point - Singleton<UserData>.instance.battleResult.event_point,
					nextPoint - Singleton<UserData>.instance.battleResult.event_accumulation_point,
					isViewNext,
					battleAreaType,
					0,
					0
				);
				while (goEventPoint.activeSelf) {
					yield return null;
				}
				Destroy(goEventPoint);
	            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
			}

			//イベントアイテム
			if (isViewEventReward) {
				// One dialog per event reward entry, each shown in turn with its own sounds.
				foreach( var battleResultEventReward in Singleton<UserData>.instance.battleResult.event_reward ){
					SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
					GameObject goEventReward = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
					goEventReward.GetComponent<ResultDialog>().SetEventBonus(
						Utility.GetPointNameByAreaType( battleAreaType ),
						battleResultEventReward
					);
					while (goEventReward.activeSelf) {
						yield return null;
					}
					Destroy(goEventReward);
		            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
				}
			}

			//メインシナリオ
			if( isViewMainScenario ){
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				foreach (var battleResultScenario in Singleton<UserData>.instance.battleResult.main_scenario) {
					GameObject goSideScenario = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
					var StoryScenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId( battleResultScenario.id );
					// The callback, if the dialog invokes it, moves the selection on through
					// SetNewStage and resets to the main chapter select screen, leaving this
					// sequence.
					goSideScenario.GetComponent<ResultDialog>().SetRelease(
						"メインシナリオ解放",
						StoryScenario.title, 
						"メインシナリオが解放されました。", 
						()=>{
							SetNewStage();
							ScreenManager.instance.Reset(ScreenName.HomeScenarioMainChapterSelect);
						}
					);
					while (goSideScenario.activeSelf) {
						yield return null;
					}
					Destroy(goSideScenario);
		            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);				}
				// After the main scenario dialogs, the user's scenario list is fetched again; each
				// scenario kind below ends the same way.
				yield return APIManager.instance.APIGetUserScenario();
			}

			//バッジ報酬シナリオ
			if( isViewSubQuestScenario ){
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				foreach (var battleResultScenario in Singleton<UserData>.instance.battleResult.sub_quest_scenario) {
					GameObject goSideScenario = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
					var StoryScenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId( battleResultScenario.id );
					// This callback also records the scenario's area for the other-scenario select
					// screen and starts the home BGM with the given BgmDefine values before
					// resetting to that screen.
					goSideScenario.GetComponent<ResultDialog>().SetRelease(
						"バッジ報酬シナリオ解放",
						StoryScenario.title, 
						"バッジ報酬シナリオが解放されました。", 
						()=>{
							SetNewStage();
							Singleton<UserData>.instance.selectOtherScenarioAreaId = StoryScenario.areaId;
							SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f,56.470f,11.294f));
							ScreenManager.instance.Reset(ScreenName.HomeScenarioOtherSelect);
						}
					);
					while (goSideScenario.activeSelf) {
						yield return null;
					}
					Destroy(goSideScenario);
		            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);				}
				yield return APIManager.instance.APIGetUserScenario();
			}

			//ステージ報酬シナリオ
			if( isViewSideScenario ){
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				foreach (var battleResultScenario in Singleton<UserData>.instance.battleResult.side_scenario) {
					GameObject goSideScenario = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
					var StoryScenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId( battleResultScenario.id );
					// Same flow as the badge reward scenarios, with the stage reward title and
					// text.
					goSideScenario.GetComponent<ResultDialog>().SetRelease(
						"ステージ報酬シナリオ解放",
						StoryScenario.title, 
						"ステージ報酬シナリオが解放されました。", 
						()=>{
							SetNewStage();
							Singleton<UserData>.instance.selectOtherScenarioAreaId = StoryScenario.areaId;
							SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f,56.470f,11.294f));
							ScreenManager.instance.Reset(ScreenName.HomeScenarioOtherSelect);
						}
					);
					while (goSideScenario.activeSelf) {
						yield return null;
					}
					Destroy(goSideScenario);
		            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);				}
				yield return APIManager.instance.APIGetUserScenario();
			}

			//イベントシナリオ
			if( isViewEventScenario ){
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				foreach (var battleResultScenario in Singleton<UserData>.instance.battleResult.event_scenario) {
					GameObject goEventScenario = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
					var StoryScenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId( battleResultScenario.id );
					// Event scenarios store their area in selectEventScenarioAreaId and reset to
					// the event scenario select screen.
					goEventScenario.GetComponent<ResultDialog>().SetRelease(
						"イベントシナリオ解放",
						StoryScenario.title, 
						"イベントシナリオが解放されました。", 
						()=>{
							SetNewStage();
							Singleton<UserData>.instance.selectEventScenarioAreaId= StoryScenario.areaId;
							SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f,56.470f,11.294f));
							ScreenManager.instance.Reset(ScreenName.HomeScenarioEventSelect);
						}
					);
					while (goEventScenario.activeSelf) {
						yield return null;
					}
					Destroy(goEventScenario);
		            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);				}
				yield return APIManager.instance.APIGetUserScenario();
			}

			if( isMission ){
				SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS);
				//ミッション達成
				GameObject goMission = Utility.Instantiate(mDialogTemplate, mDialogWindow.transform, true);
				// The mission dialog gets only its title; the mission lists are not passed from
				// here.
				goMission.GetComponent<ResultDialog>().SetMission("ミッションクリア");
				while (goMission.activeSelf) {
					yield return null;
				}
				Destroy(goMission);
	            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
			}

			mDialogWindow.SetActive(false);
			
			yield return null;
		}


        //アイテム取得演出
        private IEnumerator coItem()
        {
        	//アイテム取得演出
			mItemContents.transform.DestroyChildren();

			// Sums item_count over all drops to pick the display mode. Over 10 in total gives one
			// icon per drop with its count; 10 or fewer gives one icon per unit without a count,
			// so drops of 3 and 2 make five icons.
			var totalItemCount = 0;
			Singleton<UserData>.instance.battleResult.dropItem.ForEach((BattleResultDropItem elem) => { totalItemCount += elem.item_count; });

			//アイテムが10以上の場合は一気に表示
			if (totalItemCount > 10) {
				foreach (var item in Singleton<UserData>.instance.battleResult.dropItem) {

					// Icons are started without waiting for them to finish; after a skip the
					// stagger drops from 0.15 s to one frame.
					StartCoroutine(openItem(item, mItemContents, true));
					if (!isStopGetAnimationItem) {
						yield return new WaitForSeconds(0.15f);
					}
					else {
						yield return null;
					}
				}
			}

			//アイテムが10以下の場合は1個ずつ表示
			else {
				foreach (var item in Singleton<UserData>.instance.battleResult.dropItem) {

					int max = item.item_count;
					for (int i = 0; i < max; i++) {
						// Each unit reuses the same drop entry with item_count set to 1, so after
						// this branch every entry that had a positive count holds 1.
						item.item_count = 1;
						StartCoroutine(openItem(item, mItemContents, false));
						if (!isStopGetAnimationItem) {
							yield return new WaitForSeconds(0.15f);
						}
						else {
							yield return null;
						}
					}
				}
			}

			// Ending the item step shows the next prompt and moves to WAIT1, so ScreenStart then
			// waits for a tap.
			NextOn();

			resultStatus = RESULT_STATUS.WAIT1;
			Debug.Log("resultStatus:" + resultStatus);

		}

		/// <summary>
		/// Swaps the main panels for the card EXP panel and creates one ResultCardExp per non-null
		/// card, each given reward_card_exp. It then polls every frame until all of them report
		/// IsEnd or a skip sets END.
		/// </summary>
		private IEnumerator coCardExp()
		{
			mCharacter.SetActive(false);
			questBattle.SetActive(false);
			mCardExp.SetActive(true);

			List<ResultCardExp> listResultCardExp = new List<ResultCardExp>();
			foreach (var userCard in Singleton<UserData>.instance.battleResult.listUserCard) {
				if (userCard != null) {
					GameObject obj = Utility.Instantiate(mResultCardExp, mCardExpContents, true);
					ResultCardExp resultCardExp = obj.GetComponent<ResultCardExp>();
					resultCardExp.Set(userCard, reward_card_exp);
					listResultCardExp.Add(resultCardExp);
				}
			}

			// With no cards the check passes at once and the status becomes END on the first pass.
			while (resultStatus != RESULT_STATUS.END) {
				bool checkEnd = true;
				foreach (var resultCardExp in listResultCardExp) {
					if(resultCardExp.IsEnd == false){
						checkEnd = false;
						break;
					}
				}
				if(checkEnd == true){
					resultStatus = RESULT_STATUS.END;
					yield break;
				}else{
					yield return null;
				}
			}

			yield break;
		}

		//送られてきたアイテム情報から画面に表示していくCoroutine
		private IEnumerator openItem(BattleResultDropItem battleResultDropItem, GameObject contents, bool isViewNum = true)
		{
			// Plays the point sound, clones itemNode under contents at that position with zero
			// scale, and sets the small icon for m_item_id.
			SoundManager.instance.playSeByAssetBundlep (AB_SE.POINT_UP);

			var obj = Instantiate (itemNode);
			obj.transform.Find ("ImageItemIcon").GetComponent<Image> ().sprite = 
				Utility.AssetBundle.GetSprite (
					battleResultDropItem.m_item_id,
					Utility.ItemType.ITEM,
					Utility.CardType.SMALL,
					EVOLUTION.NORMAL
				
				);
			obj.transform.SetParent (contents.transform);
			obj.transform.position = contents.transform.position;
			obj.transform.localScale = Vector3.zero;
			// The count is written as ×N only in the per-drop mode.
			if (isViewNum) {
				Text text = obj.transform.Find("TextNum").GetComponent<Text>();
				text.text = string.Format("×{0}", battleResultDropItem.item_count);
			}
			// Grows the scale by 0.1 per wait and ends once x reaches 1, after about ten steps;
			// WaitForSeconds(0.001) lasts at least one frame.
			while (isStopGetAnimationItem == false) 
			{
				Vector3 vec = obj.transform.localScale;
				vec.x += 0.1f;
				vec.y += 0.1f;
				obj.transform.localScale = vec;

				yield return new WaitForSeconds (0.001f);

				if(vec.x >= 1)
				{
					yield break;
				}
			}

			// After a skip the icon snaps to full size, whatever scale it had reached.
			if(isStopGetAnimationItem == true)
			{
				obj.transform.localScale = Vector3.one;
			}
			yield break;
		}

		public void onSkipGetAnimationItem()
		{	
		}

		#region NextButton

		//画面遷移
		public void OnNextScreenButton(){
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
			ScreenManager.instance.Replace( ScreenName.Home );
		}
		#endregion

        /// <summary>
        /// Jumps the rank text and the NextExpGauge/Slider under trans to the current level and to
        /// the share of its requirement already earned: a requirement of 1000 with 250 earned in
        /// the level gives 0.25.
        /// </summary>
        private void skipLvUpAnimation(Transform trans)
        {
            UserData ud = Singleton<UserData>.instance;
            MasterData md = Singleton<MasterData>.instance;

            mTextRank.text = ud.level.ToString();

            var slider = trans.Find("NextExpGauge").Find("Slider").gameObject.GetComponent<Slider>();
            var maxExp = Singleton<MasterData>.instance.GetRequirePlayerExpByLevel(ud.level);
            var CharacterExp = ud.exp - md.GetPlayerExpByLevel(ud.level);

            slider.value = (float)CharacterExp / maxExp;

        }

        /// <summary>
        /// Counts the shown gold from 0 to GetGetGold over 2 s by lerping on elapsed time, so 1 s
        /// into 3000 gold shows 1,500; it then writes the exact amount and moves to ITEM.
        /// </summary>
        private IEnumerator coMoney()
		{
			var waitTime = 0f;
			var animationTime = 2f;

			while(isMoneySkip==false){
				// The point sound is requested on every frame of the count.
				SoundManager.instance.playSeByAssetBundlep (AB_SE.POINT_UP);
				waitTime += Time.deltaTime;
				mTextMoney.text = string.Format("<color=#EFEDAA>{0:#,0}</color>マニー", (int)Mathf.Lerp(0, (float)Singleton<UserData>.instance.battleResult.GetGetGold(), waitTime / animationTime));

				if (waitTime < animationTime) {
					yield return null;
				}
				else {
					break;
				}
			}
			// Also runs after a skip, so ITEM is set here even when onSkipAddExp already set it.
			resultStatus = RESULT_STATUS.ITEM;
			mTextMoney.text = string.Format("<color=#EFEDAA>{0:#,0}</color>マニー", Singleton<UserData>.instance.battleResult.GetGetGold());
		}

		//プレイヤー経験値演出コルーチン
		private IEnumerator coPlayer(Transform trans)
		{
			UserData ud = Singleton<UserData>.instance;
			MasterData md = Singleton<MasterData>.instance;

			// The current level's requirement and the EXP earned within it give remExp, floored at
			// 0, which is shown when the count ends or is skipped.
			int nextExp = md.GetRequirePlayerExpByLevel(ud.level);
			int nowExp = ud.exp - md.GetPlayerExpByLevel(ud.level);
			int remExp = nextExp - nowExp;
			if (remExp < 0) {
				remExp = 0;
			}

			mTextTotalExp.text = "" + string.Format("{0:#,0}", (ud.battleResult.newExp - ud.battleResult.oldExp));
			mTextNextExp.text = "" + string.Format("{0:#,0}", (nextExp - nowExp));

			// The count starts from the pre-battle level and the EXP already inside it.
			int nextLvCount = ud.battleResult.newLevel - ud.battleResult.oldLevel;
			float CharacterExp = ud.battleResult.oldExp - md.GetPlayerExpByLevel(ud.battleResult.oldLevel);
		 	int oldLevel = ud.battleResult.oldLevel;
		 	float oldExp = ud.battleResult.oldExp;	

		 	Debug.Log(string.Format("ud.exp:{0}  oldExp:{1}  remExp:{2}", ud.exp, oldExp, remExp));

			// Each step adds one thirtieth of the EXP gained, so a gain without a level-up fills
			// in about 30 frames: 300 EXP moves 10 per frame.
			float gageUp = ud.battleResult.GetGetExp() / 30f;
			Debug.Log(string.Format("gageUp:{0}", gageUp));

			var maxPlayerLevel = Singleton<MasterData>.instance.GetConfigByTypeInt(MD.Config.TYPE.MAX_RANK);
			// Runs once per level passed through, inclusive: old 5 and new 7 give passes for 5, 6
			// and 7.
			for (int i = 0; i <= nextLvCount; i++) {
				mTextRank.text = "" + (oldLevel + i);

				// At max rank the bar shows full, the next EXP shows 0 and the count stops.
				if (oldLevel + i >= maxPlayerLevel) {
					mTextNextExp.text = string.Format("{0:#,0}", 0);
					mSliderExp.value = 1f;
					break;
				}

				var maxExp = md.GetRequirePlayerExpByLevel(oldLevel + i);
					
				while (true)
				{
					// A skip ends the coroutine at once with the final values and leaves
					// resultStatus to onSkipAddExp.
					if (isSkip) {
						skipLvUpAnimation(trans);
						mTextNextExp.text = string.Format("{0:#,0}", remExp);
						yield break;
					}

					CharacterExp += gageUp;
					oldExp += gageUp;
					SoundManager.instance.playSeByAssetBundlep (AB_SE.POINT_UP);
					
					float percent = CharacterExp / maxExp;
					mSliderExp.value = percent;

					Debug.Log(string.Format("maxExp:{0}  (int)CharacterExp:{1}", maxExp, (int)CharacterExp));
                    

					mTextNextExp.text = string.Format("{0:#,0}", maxExp - (int)CharacterExp);
					
					// When the bar fills, the level-up effect is spawned 30 units up, the in-level
					// EXP restarts at 0 and the next pass uses the next level's requirement.
					if (percent >= 1f) {
						GameObject lvUp = Utility.Instantiate(mUpAnimation, mTransformUp, true);
						lvUp.transform.SetLocalPosY(30);
						CharacterExp = 0f;
						SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_LEVELUP);

						break;
					}
					else {
						// Counting goes on while the running total is below the current EXP; once
						// it reaches it, this level's pass ends.
						if (oldExp < ud.exp) {					
							yield return 0;
						}
						else {
							break;
						}
					}
				}
			}

			mTextNextExp.text = string.Format("{0:#,0}", remExp);
			// At max rank the remaining-EXP text is overridden with 0.
			if(Singleton<MasterData>.instance.GetConfigByTypeInt(MD.Config.TYPE.MAX_RANK) <= Singleton<UserData>.instance.level)
			{
				mTextNextExp.text = string.Format("{0:#,0}", 0);
			}

			// Advances only if no skip has already moved the status on.
			if(resultStatus == RESULT_STATUS.EXP){
				resultStatus = RESULT_STATUS.MONEY;
			}
		}

        /// <summary>
        /// Advances resultStatus by one stage per call and sets the flag that lets the running
        /// coroutine finish early; in END it does nothing.
        /// </summary>
        public void onSkipAddExp()
        {
			switch (resultStatus) {
			case RESULT_STATUS.EXP:
				isSkip = true;
				resultStatus = RESULT_STATUS.MONEY;      //経験値・カード・アイテム演出を飛ばす
				break;
			case RESULT_STATUS.MONEY:
				isMoneySkip = true;
				resultStatus = RESULT_STATUS.ITEM;
				break;
			case RESULT_STATUS.ITEM:
				isStopGetAnimationItem = true;
				NextOn();
				resultStatus = RESULT_STATUS.WAIT1;
				break;
			case RESULT_STATUS.WAIT1:
				// A tap in WAIT1 hides the next prompt and releases ScreenStart's wait, so
				// coCardExp can run.
				mNext.SetActive(false);
				resultStatus = RESULT_STATUS.CARDEXP;
				break;
			case RESULT_STATUS.CARDEXP:
				// Every ResultCardExp under the container is told to skip, and END stops
				// coCardExp's polling.
				foreach(ResultCardExp resultCardExp in mCardExpContents.GetComponentsInChildren<ResultCardExp>()){
					resultCardExp.SetSkip(true);
				}
				resultStatus = RESULT_STATUS.END;
				break;
			default:
				break;
			}
        }

		//LvUp演出
		private IEnumerator lvUpAnimationIcon(Transform trans)
		{
			// Shows the Lv_UP child of trans for 0.6 s, then hides it.
			trans.Find("Lv_UP").gameObject.SetActive(true);
			yield return new WaitForSeconds(0.6f);
			trans.Find("Lv_UP").gameObject.SetActive(false);
			yield break;
		}
       
        //HOME戻る
        public void GoHome()
        {
			ScreenManager.instance.Reset(ScreenName.Home, null);
        }

        //StageSelectへ
        public void GoQuestBattleSelect()
        {   
			// Tutorial step 3 takes the tap when it returns true.
			if (TutorialManager.instance.BattleResult(3)) {
				return;
			}

			// Before tutorialStep 99 the player goes home instead of to stage selection.
			if (Singleton<UserData>.instance.tutorialStep < 99) {
				ScreenManager.instance.Reset(ScreenName.Home, null);
				return;
			}


			var stage = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.selectStageId);
			var area = Singleton<MasterData>.instance.GetBattleAreaById(stage.areaId);
			// Event and event-gacha areas remember the area ID for their select screen; only
			// normal and other unlisted area types first move the selection on with SetNewStage.
			if( area.areaType == AreaType.EVENT || area.areaType == AreaType.EVENT_GACHA ){
				Singleton<UserData>.instance.resultEventAreaId = area.id;
				ScreenManager.instance.Reset(ScreenName.QuestEventBattleSelect, null);
			} else if (area.areaType == AreaType.TIME) {
				ScreenManager.instance.Reset(ScreenName.QuestTimeBattleSelect, null);
			}
			else if (area.areaType == AreaType.RAID) {
				ScreenManager.instance.Reset (ScreenName.QuestRaidBattleSelect, null);
			} else {
				SetNewStage();
				ScreenManager.instance.Reset(ScreenName.QuestBattleSelect, null);
			}
        }

		//新しいステージ開放
		private void SetNewStage(){
			var stage = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.selectStageId);
			var area = Singleton<MasterData>.instance.GetBattleAreaById(stage.areaId);
			// Moves the selection only for normal areas when the battle opened a new stage: the
			// stage whose required clear is nextStageId becomes selected, along with its area and
			// block.
			if( area.areaType == AreaType.NORMAL && Singleton<UserData>.instance.battleResult.newStageOpen){
				var newstage = Singleton<MasterData>.instance.GetBattleStageByNeedClearStage(Singleton<UserData>.instance.battleResult.nextStageId);					
				var newarea = Singleton<MasterData>.instance.GetBattleAreaById(newstage.areaId);
				var newblock = Singleton<MasterData>.instance.GetBattleBlockById(newstage.blockId);
				// The selection stays unchanged if the new stage's area or block is not found.
				if (newarea != null && newblock != null) {
					Singleton<UserData>.instance.selectAreaId = newstage.areaId;
					Singleton<UserData>.instance.selectBlockId = newstage.blockId;
					Singleton<UserData>.instance.selectStageId = newstage.id;
				}
			}
		}

		private void SetBG()
		{
			MasterData md = Singleton<MasterData>.instance;
			UserData ud = Singleton<UserData>.instance;

			// Keeps the current background when the stage or its sprite cannot be found.
			var stage = md.GetBattleStageById(ud.selectStageId);
			if (stage != null) {
				Sprite spr = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(stage.battle_bg);
				if(spr != null){
					mImageBG.sprite = SingletonMonoBehaviour<AssetBundleManger>.instance.GetSpriteFromAssetBundle(stage.battle_bg);
				}
			}
		}


		public struct RemunerationData    //取得報酬
        {
            public int getGold;
            public int haveGold;
            public List<GetItem> getItem;

            public struct GetItem
            {
                public int id { get; private set; }
                public string name { get; private set; }
            }
        }

		/// <summary>
		/// Card EXP handed to each ResultCardExp; ScreenStart sets it before coCardExp reads it.
		/// </summary>
		private int reward_card_exp;
	}
}
