/*
 * Runs the raid event screen. It finds the current raid area and awaits APIManager requests for
 * rewards, ranking and boss damage. It then fills a stage list, a point-reward list and a
 * ranking-reward list, which share one panel and are cycled by a single button. While the raid is
 * held, a coroutine keeps the BP icons and recovery timer in step with UserData; otherwise the
 * stage, view and BP buttons are disabled. Picking a stage stores its id in
 * UserData.selectStageId, which QuestRaidDeckSelect reads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class QuestRaidBattleSelect : ScreenBase
    { 
        [SerializeField]
        private GameObject mBattleSelect;

        [SerializeField]
        private GameObject mViewStage;

        [SerializeField]
        private GameObject mViewPointReward;

        [SerializeField]
        private GameObject mViewRankingReward;

        [SerializeField]
        private GameObject mViewStageContents;

        [SerializeField]
        private GameObject mEventInfo;

        [SerializeField]
        private RawImage mImageBanner;

        [SerializeField]
        private Text mContentsTitle;

        [SerializeField]
        private Button mButtonViewChange;

        [SerializeField]
        private Text mButtonText;

        /// <summary>
        /// Shared parent for the RaidTimer objects that BattleRaidSelect spawns; the countdown text
        /// they write still belongs to each stage row.
        /// </summary>
        [SerializeField]
        private Transform raidTimer;

        //=====================大討伐戦ポイント
        [SerializeField]
        private Text mTextEventPoint;

        [SerializeField]
        private Text mTextNextPoint;

        [SerializeField]
        private GameObject mPlayerRanking;

        [SerializeField]
        private GameObject mEventPointRewardNode;

        [SerializeField]
        private Transform mPointRewordContents;

        //=====================大討伐戦ランキング
        [SerializeField]
        private GameObject mEventRankingRewardNode;

        [SerializeField]
        private Transform mEventRankingContents;

        //=====================BP
        [SerializeField]
        private GameObject mButtonBp;

        [SerializeField]
        private Image mImageTime;

        [SerializeField]
        private Text mTextBpRecoverTime;

        [SerializeField]
        private Transform mBpContents;

        [SerializeField]
        private GameObject mBpIcon;

        //===================戦力ダイアログ
        [SerializeField]
        private GameObject mDialogTokkou;


        /// <summary>
        /// ViewBpSetUp sets this to its number of loop passes, which ends at maxBp whatever the
        /// current BP is. coBp rebuilds the icons whenever it differs from GetBp().
        /// </summary>
        private int bpIconCount;

        /// <summary>
        /// Starting value only; ViewRankingRewardList replaces it with GetRankingMax() before the
        /// loop.
        /// </summary>
        private int MAX_REWARD_VIEW = 10;

        /// <summary>
        /// Holds the view that the next press of the view button will show, not the one on screen.
        /// </summary>
        private ViewType viewType;
        /// <summary>
        /// Stays 0 when no raid area is found, and that 0 is what the power-list dialog then
        /// receives.
        /// </summary>
        private int mBattleAreaId;
        private string mTextEventName;

        // Use this for initialization
        protected override IEnumerator ScreenStart()
        {
        var scenename = "大討伐戦";
        SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.QUEST, scenename, () => { SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home); });

        SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_ready_for_battle"));

        mBattleAreaId = 0;

        var battleArea = Singleton<MasterData>.instance.GetEventAreaId(MD.AreaType.RAID);

        //=========BP
        ViewBpSetUp();
        // The BP icons and BP button are set up before the area check, so they appear even when no
        // raid is running.
        mButtonBp.SetActive(true);
        // With no raid area the player gets an OK dialog that goes back, and nothing else on the
        // screen is loaded.
        if (battleArea == null)
        {
            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog
            (
                "イベント",
                "現在開催中の討伐戦はありません",
                "OK",
                    () => SingletonMonoBehaviour<ScreenManager>.instance.Back(),
                IXVEBEXManager.ModalDialogType.OS
            );
            yield break;
        }

        mBattleAreaId = battleArea.id;
        mTextEventName = battleArea.name;
        viewType = ViewType.Stage;
        OnViewChage();

        // Each request is awaited before the next starts, and the player-ranking row is filled
        // only after all three have finished.
        yield return SingletonMonoBehaviour<APIManager>.instance.APISubjugationReward(m_area_id: battleArea.id);

        yield return SingletonMonoBehaviour<APIManager>.instance.APIEventPointReward(battleArea.id);

        yield return SingletonMonoBehaviour<APIManager>.instance.APIGetRaidRanking(battleArea.id);

        mPlayerRanking.GetComponent<PlayerRanking>().SetUp(Singleton<UserData>.instance.raidRanking, OnViewRanking);

        mImageBanner.gameObject.SetActive(true);
        StartCoroutine(Utility.SetRawImage(mImageBanner, battleArea.image2));

        mEventInfo.SetActive(true);

        yield return SingletonMonoBehaviour<APIManager>.instance.APIGetRaidDamage(battleArea.id);

        this.ViewRaidList(battleArea);

        // If the raid period is over, the screen stops here: the BP timer image, view button and
        // BP button are disabled. coBp, the event points and both reward lists are never set up.
        if (!IsRaidHeldNow())
        {
            mImageTime.gameObject.SetActive(false);
            mButtonViewChange.interactable = false;
            mButtonBp.GetComponent<Button>().interactable = false;
            yield break;
        }
        StartCoroutine(coBp());

        yield return SingletonMonoBehaviour<APIManager>.instance.APIGetEventPoint(battleArea.id);

        int nextPoint = 0;
        // Takes the first threshold, in list order, above the accumulated points. Example:
        // thresholds 100, 300 and 600 with 250 points give nextPoint 300, shown as 50. Above every
        // threshold nextPoint stays 0 and the next-point text is left unchanged.
        foreach (MD.BattleEventPointReward rewardPoint in Singleton<MasterData>.instance.battleEventPointReward)
        {
            if (rewardPoint.point > Singleton<UserData>.instance.eventAccumurationPoint)
            {
                nextPoint = rewardPoint.point;
                break;
            }
        }

        if (nextPoint > 0)
        {
            mTextNextPoint.text = string.Format("{0}", nextPoint - Singleton<UserData>.instance.eventAccumurationPoint);
        }
        mTextEventPoint.text = string.Format("{0}", Singleton<UserData>.instance.eventAccumurationPoint);

        ViewRewardList(battleArea);

        ViewRankingRewardList();
    }

        /// <summary>
        /// Rebuilds one BattleRaidSelect row per stage of the area. Held status is read once for
        /// the whole list, so row interactivity reflects the moment of building.
        /// </summary>
        private void ViewRaidList(MD.BattleArea battleArea)
        {
            mViewStageContents.transform.DestroyChildren();

            var isHeld = IsRaidHeldNow();

            foreach (var battleStage in Singleton<MasterData>.instance.GetBattleStageByAreaId(battleArea.id))
            {
                var restHp = 0;
                var finalAttackTime = DateTime.MinValue;

                var raidMonster = Singleton<UserData>.instance.raidMonsters.FirstOrDefault(elem => elem.stage_id == battleStage.id);
                var raidSubjugation = Singleton<UserData>.instance.GetSubjugationListByStageId(battleStage.id);

                // A stage passes its damage only while the raid is held and it has a subjugation
                // record. Its reset time is then regist_time plus BossRecoverySeconds. Otherwise 0
                // and DateTime.MinValue go through, so the row shows full HP and no timer. The
                // variable named restHp carries the damage value.
                if (raidSubjugation != null && isHeld)
                {
                    restHp = raidSubjugation.damage;

                    finalAttackTime = raidSubjugation.regist_time.AddSeconds(Singleton<MasterData>.instance.BossRecoverySeconds);
                }

                var content = Utility.Instantiate(mBattleSelect, mViewStageContents.transform, true, string.Empty);

                content.GetComponent<BattleRaidSelect>().RaidSetUp(raidTimer, battleStage, raidMonster.Hp, finalAttackTime, restHp);
                content.GetComponent<Button>().interactable = isHeld;
                content.GetComponent<Button>().onClick.AddListener(() =>
                {
                    //時間切れチェック
                    if (IsRaidHeldNow())
                    {
                        // The held check is repeated on click because time may have passed since
                        // the list was built. The stored stage id is what QuestRaidDeckSelect
                        // reads when starting the battle.
                        Singleton<UserData>.instance.selectStageId = battleStage.id;
                        OnNextScreenButton();
                    }
                    else
                    {
                        // After the raid has ended, the click shows an end notice whose OK button
                        // goes to Home.
                        SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog
                        (
                            "イベント",
                            "大討伐戦は終了しました",
                            "OK",
                            () => SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.Home),
                            IXVEBEXManager.ModalDialogType.OS
                        );
                    }
                });
            }
        }

        //================================================================================
        #region 戦闘ボタン

        public void OnNextScreenButton()
        {
            // Pushes the deck-select screen, which expects selectStageId to be set already.
            SoundManager.instance.playSe(SE.ENTER);
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.QuestRaidDeckSelect);
        }
        #endregion

        //================================================================================
        #region メニュー変更

        public void TitleChange(ViewType type)
        {
            // All three panels are hidden first so exactly one is shown after the switch.
            mViewStage.SetActive(false);
            mViewRankingReward.SetActive(false);
            mViewPointReward.SetActive(false);
            mContentsTitle.text = type.ObtainStatus();
            // Each case shows its panel and advances viewType one step in the cycle Stage, Point,
            // Ranking, Stage, so the button label names the next view. Example: TitleChange(Stage)
            // shows the stage list with the event name as title, and the button reads ポイント報酬. The
            // player-ranking row is hidden only on the point view.
            switch (type)
            {
                case ViewType.Stage:
                    mViewStage.SetActive(true);
                    mPlayerRanking.SetActive(true);
                    mContentsTitle.text = mTextEventName;
                    viewType = ViewType.Point;
                    break;
                case ViewType.Ranking:
                    mViewRankingReward.SetActive(true);
                    mPlayerRanking.SetActive(true);
                    viewType = ViewType.Stage;
                    break;
                case ViewType.Point:
                    mViewPointReward.SetActive(true);
                    mPlayerRanking.SetActive(false);
                    viewType = ViewType.Ranking;
                    break;
            }
            mButtonText.text = viewType.ObtainStatus();
        }

        public void OnViewChage()
        {
            this.TitleChange(viewType);
        }

        public void OnViewRanking()
        {
            // Jumps straight to the ranking view. Afterwards viewType is Stage, so the next button
            // press returns to the stage list.
            this.TitleChange(ViewType.Ranking);
        }

        #endregion

        //================================================================================
        #region BP

        /// <summary>
        /// BPアイコンセットアップ
        /// </summary>
        private void ViewBpSetUp()
        {
            mBpContents.transform.DestroyChildren();
            mImageTime.gameObject.SetActive(Singleton<UserData>.instance.bp != Singleton<UserData>.instance.maxBp);
            bpIconCount = 0;
            // Icons are created only for positions 1 to bp, but bpIconCount counts every position
            // up to maxBp. Example: bp 3 of maxBp 5 gives three icons and a count of 5.
            for (int n = 1; n <= Singleton<UserData>.instance.maxBp; n++)
            {
                if (n <= Singleton<UserData>.instance.bp)
                {
                    GameObject content = Utility.Instantiate(mBpIcon, mBpContents.transform, true, string.Empty);
                }
                bpIconCount++;
            }
        }

        /// <summary>
        /// Runs every 0.1 seconds while the raid is held. It updates the recovery text, writes
        /// GetBp() back into bp when they differ, and rebuilds the icons when either check finds a
        /// difference.
        /// </summary>
        private IEnumerator coBp()
        {
            while (true)
            {
                var ud = Singleton<UserData>.instance;

                var recoveryTime = ud.getBpTimeString();

                mTextBpRecoverTime.text = string.Format("{0}", recoveryTime);
                // Stops for good once the recovery string reads 0:00 and bp equals maxBp, after
                // one last icon rebuild.
                if (recoveryTime == "0:00" && Singleton<UserData>.instance.bp == Singleton<UserData>.instance.maxBp)
                {
                    ViewBpSetUp();
                    yield break;
                }

                //BP増加タイミングの誤差検知
                if (ud.bp != ud.GetBp())
                {
                    ud.bp = ud.GetBp();
                    this.ViewBpSetUp();
                }

                if (bpIconCount != ud.GetBp())
                {
                    this.ViewBpSetUp();
                }
                yield return new WaitForSeconds(0.1f);
            }
        }

        #endregion

        private void ViewRankingRewardList()
        {
            mEventRankingContents.transform.DestroyChildren();
            MAX_REWARD_VIEW = Singleton<MasterData>.instance.GetRankingMax();
            for (int n = 1; n <= MAX_REWARD_VIEW; n++)
            {
                var rewards = Singleton<MasterData>.instance.GetSubjugationRewardsByRanking(n);

                int RankMin = n;
                // The value returned for n, minus one, is passed as this bracket's last rank.
                int RankMax = Singleton<MasterData>.instance.GetNextRewardRankingByRanking(n);

                var content = Utility.Instantiate(mEventRankingRewardNode, mEventRankingContents.transform, true, string.Empty);

                content.GetComponent<EventRankingRewardNode>().SetUp(n, rewards, RankMax - 1, RankMin);

                // The loop then skips the rest of the bracket. With n 4 and RankMax 11 the node
                // reads 4位～ and 10位, n is set to 10 and the next pass starts at 11. With RankMax n
                // + 1 the node shows a single rank and n steps by one. With RankMax below n the
                // node is open-ended and the loop stops.
                if (n < RankMax && n != RankMax - 1)
                {
                    n = RankMax - 1;
                }
                else if (n > RankMax)
                {
                    break;
                }
            }
        }

        #region イベント大討伐戦ポイント

        private void ViewRewardList(MD.BattleArea _battleArea)
        {
            mPointRewordContents.transform.DestroyChildren();
            foreach (MD.BattleEventPointReward battleEventPointReward in Singleton<MasterData>.instance.battleEventPointReward)
            {

                // exist is the first child already named with this reward's point; it is used
                // below to merge unlimited rewards that share a point.
                var exist = mPointRewordContents.transform.Find(battleEventPointReward.point.ToString());
                bool received = Singleton<UserData>.instance.eventGetReward.Any(elem => elem.m_battle_area_reward_id == battleEventPointReward.id);

                //パスあり　期限付きはかならず新規に作成する
                if (battleEventPointReward.limit_second > 0)
                {
                    var limitTime = string.Empty;

                    MD.BattleSchedule bs = Singleton<MasterData>.instance.GetBattleScheduleByAreaId(_battleArea.id);

                    //条件を満たしていて、期限付き報酬がある場合Set

                    DateTime limitEnd;
                    // A limited reward always gets its own node. Its deadline is the schedule
                    // start plus limit_second, shown as MM/dd HH:mm and flagged past once it is
                    // earlier than server time.
                    limitEnd = bs.startTime.AddSeconds(battleEventPointReward.limit_second);
                    limitTime = limitEnd.ToString("MM/dd HH:mm");
                    var isPastEventPoint = limitEnd < Utility.ServerTime.Now;
                    var content = Utility.Instantiate(mEventPointRewardNode, mPointRewordContents.transform, true, string.Empty);
                    // Appending limit_second to the name keeps this node from being matched by the
                    // point-only Find above.
                    content.name = battleEventPointReward.point.ToString() + battleEventPointReward.limit_second.ToString();
                    content.GetComponent<EventPointRewardNode>().SetUp(battleEventPointReward.point, battleEventPointReward.item_type, battleEventPointReward
                        .item_id, battleEventPointReward.item_count, received, limitTime, isPastEventPoint);
                }
                //パスアリ　期限なし　生成されていない場合
                else if (exist == null)
                {
                    var content = Utility.Instantiate(mEventPointRewardNode, mPointRewordContents.transform, true, string.Empty);
                    content.name = battleEventPointReward.point.ToString();
                    content.GetComponent<EventPointRewardNode>().SetUp(battleEventPointReward.point, battleEventPointReward.item_type, battleEventPointReward
                        .item_id, battleEventPointReward.item_count, received, string.Empty);
                }
                else
                {
                    // A further unlimited reward at a point that already has a node is added to
                    // that node as another item. The node's received state stays as set by the
                    // first reward at that point.
                    var content = exist.gameObject;

                    content.GetComponent<EventPointRewardNode>().AddItem(battleEventPointReward.item_type, battleEventPointReward
                        .item_id, battleEventPointReward.item_count, battleEventPointReward.limit_second);
                }
            }
        }
        #endregion

        //--------------------------------------------------------------------
        #region BP回復ボタン

        public void OnBpHeal()
        {
            // With no BP left, the heal dialog opens with 0 as its argument; with any BP, the
            // full-tank dialog opens instead.
            if (Singleton<UserData>.instance.GetBp() <= 0)
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateBpHealDialog(0);
            }
            else
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateBpFullTankDialog();
            }
        }

        #endregion

        #region 戦力一覧　OnClick

        public void OnClickTokkouList()
        {
            // The power-list dialog is parented to the shared modal transform and given the
            // current raid area id.
            GameObject content = Utility.Instantiate(mDialogTokkou, SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform, true, string.Empty);
            content.GetComponent<DialogTokkou>().Set(mBattleAreaId);
        }

        #endregion

        private bool IsRaidHeldNow()
        {
            // availableTime is the seconds left until start plus open_second. Example: open_second
            // 3600 and a time 3598.5 seconds after start give 1.5, truncated to 1, so the raid
            // already counts as over. Any value above one whole second counts as held.
            MD.BattleSchedule bschedule = Singleton<MasterData>.instance.GetEventStageInThePast(MD.AreaType.RAID);

            var now = Utility.ServerTime.Now;
            var start = bschedule.startTime;
            var deff = start - now;

            double availableTime = (double)bschedule.open_second + deff.TotalSeconds;

            return 1 < (int)availableTime;
        }


        #region Howボタン

        //Howボタン
        public void onClickHowTo()
        {
            //DBからHowtoを取得する
            int HowToId = Singleton<MasterData>.instance.GetConfigByTypeInt(MD.Config.TYPE.SUBJUGATION_HOWTO_ID);

            //遊び方の説明区分を取得
            var howToTutorialItem = Singleton<OtherData>.instance.GetHowToPlayById(HowToId).middleinfo[0];

            //中項目
            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
            title: howToTutorialItem.mtitle,
            text: howToTutorialItem.mtext,
            buttonTitle: "閉じる",
            onClickButton: null,
            modalDialogType: IXVEBEXManager.ModalDialogType.LARGE,
            textAlignment: TextAnchor.MiddleLeft
            );
        }
        #endregion
    }
}
