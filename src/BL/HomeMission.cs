/*
 * Shows a mission screen with four tabbed lists: daily, panel (the NORMAL category), event and
 * login. It fetches each list through APIManager into the shared UserData singleton and builds one
 * node prefab per entry under that list's content transform. ScreenStart picks the first tab from
 * the pending counts in UserData. ChangeCategory then hides all four containers and starts the
 * chosen list's coroutine, and an isOpen flag keeps each list from being rebuilt on later visits.
 * When a count is pending, the coroutine sends a present request and shows clear dialogs one at a
 * time. For panel and event lists, a finished set fades out, is refetched and is shown again. The
 * file also holds two small node components, for login bonus rows and mission boards.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

namespace BL
{
    /// <summary>
    /// A screen subclass whose ScreenStart coroutine is the entry point. The public ChangeTag
    /// methods are the handlers the tab toggles reach.
    /// </summary>
    public class HomeMission : ScreenBase
    {

        /// <summary>
        /// Indexed 0 to 3 as daily, panel, event and login; ScreenStart writes all four indices, so
        /// the list needs at least four toggles.
        /// </summary>
        [SerializeField] List<Toggle> mListTab;

        [SerializeField] GameObject mEventMission;
        [SerializeField] GameObject mPanelMission;
        [SerializeField] GameObject mDailyMission;
        [SerializeField] GameObject mLoginMission;

        /// <summary>
        /// Starts as DAILY, which is why ScreenStart has to force the first ChangeCategory call.
        /// </summary>
        MissionCategory missionCategory = MissionCategory.DAILY;

        //Daily
        [SerializeField] GameObject mDailyMissionNode;
        [SerializeField] Transform mContentsDaily;

        [SerializeField] GameObject mPanelMissionNode;
        [SerializeField] Transform mContentsPanel;
        [SerializeField] GameObject mMissionConfirm;
        [SerializeField] GameObject mEventMissionNode;
        [SerializeField] Transform mContentsEvent;

        // Login
        [SerializeField] GameObject mLoginMissionNode;
        [SerializeField] Transform mContentsLogin;

        /// <summary>
        /// Set once a list has been built; the matching coroutine then returns at its first check.
        /// The panel and event flags are cleared again only in their all-clear fade-in callbacks.
        /// </summary>
        bool isOpenDaily = false;
        bool isOpenPanel = false;
        bool isOpenEvent = false;
        bool isOpenLogin = false;


        [SerializeField] GameObject mMissionClear;
        [SerializeField] GameObject mMissionAllClear;


        // Alert
        [SerializeField] GameObject mDailyAlert;
        [SerializeField] GameObject mPanelAlert;
        [SerializeField] GameObject mEventAlert;

        /// <summary>
        /// Label of the panel tab; it is set to missionPanelInfo.name whenever the panel list is
        /// fetched for display.
        /// </summary>
        [SerializeField] Text mTextPanelToggle;

        /// <summary>
        /// Turned on during the one-second pauses and the fades of the clear sequence, and turned
        /// off afterwards.
        /// </summary>
        [SerializeField] GameObject mCollision;

        /// <summary>
        /// Hides the panel and event tabs until InVisibleTab finds an unfinished mission for them,
        /// sets up the side menu and music, and then opens the first tab that has a pending count,
        /// in the order daily, panel, event.
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            // Both tabs start hidden, so a list with nothing left to do never shows its tab, not
            // even briefly.
            mListTab[1].gameObject.SetActive(false);
            mListTab[2].gameObject.SetActive(false);

            string scenename = MD.Localize.getText(MD.TEXT.SCENENAME_MISSION);
            // The side menu's back callback leaves this screen through ScreenManager.Back.
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.HOMEMENU, scenename, delegate ()
            {
                ScreenManager.instance.Back(ScreenName.None);
            }, false);

            SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f, 56.47f, 11.294f), true);
            missionCategory = MissionCategory.DAILY;

            // Each alert shows while its count is above zero; ChangeCategory turns an alert off
            // when its tab is opened.
            mDailyAlert.SetActive(Singleton<UserData>.instance.missionDaily > 0);
            mPanelAlert.SetActive(Singleton<UserData>.instance.missionPanel > 0);
            mEventAlert.SetActive(Singleton<UserData>.instance.missionEvent > 0);

            if (Singleton<UserData>.instance.missionDaily > 0)
            {
                mListTab[0].isOn = true;
                mListTab[1].isOn = false;
                mListTab[2].isOn = false;
                mListTab[3].isOn = false;
                // The force flag is needed because missionCategory is already DAILY here, and an
                // unforced call would return without building anything.
                ChangeCategory(MissionCategory.DAILY, true);
            }
            else if (Singleton<UserData>.instance.missionPanel > 0)
            {
                mListTab[0].isOn = false;
                mListTab[1].isOn = true;
                mListTab[2].isOn = false;
                mListTab[3].isOn = false;
                // Waited for before the panel coroutine starts, so the two fetches have already
                // run when coNomalDialog reads userPanelMissions.
                yield return StartCoroutine(InVisibleTab());
                ChangeCategory(MissionCategory.NORMAL, true);
            }
            else if (Singleton<UserData>.instance.missionEvent > 0)
            {
                mListTab[0].isOn = false;
                mListTab[1].isOn = false;
                mListTab[2].isOn = true;
                mListTab[3].isOn = false;
                yield return StartCoroutine(InVisibleTab());
                ChangeCategory(MissionCategory.EVENT, true);
            }
            else
            {
                mListTab[0].isOn = true;
                mListTab[1].isOn = false;
                mListTab[2].isOn = false;
                mListTab[3].isOn = false;
                ChangeCategory(MissionCategory.DAILY, true);
            }
            // For the daily tab this runs after the category has started, so the default tab
            // appears without waiting for both mission fetches. The panel and event branches run
            // it first, because its fetches overwrite the lists their coroutines read.
            if (missionCategory == MissionCategory.DAILY)
            {
                yield return StartCoroutine(InVisibleTab());
            }
        }

        /// <summary>
        /// Handlers for the tab toggles. Each one just names a category; ChangeCategory ignores a
        /// repeat of the current category.
        /// </summary>
        public void ChangeTagDaily()
        {
            ChangeCategory(MissionCategory.DAILY);
        }
        public void ChangeTagBeginner()
        {
            ChangeCategory(MissionCategory.NORMAL);
        }
        /// <summary>
        /// Despite its name, this selects the EVENT category, which shows mEventMission.
        /// </summary>
        public void ChangeTagPanel()
        {
            ChangeCategory(MissionCategory.EVENT);
        }
        public void ChangeTagLogin()
        {
            ChangeCategory(MissionCategory.LOGIN);
        }

        /// <summary>
        /// Switches the visible list. An unforced call for the current category returns before the
        /// sound plays. Otherwise all four containers are hidden, and the chosen one is shown after
        /// its coroutine has been started.
        /// </summary>
        public void ChangeCategory(MissionCategory category, bool isForced = false)
        {

            if (missionCategory == category && !isForced)
            {
                return;
            }
            SoundManager.instance.playSe(SE.ENTER, 0f, false);

            mDailyMission.SetActive(false);
            mEventMission.SetActive(false);
            mPanelMission.SetActive(false);
            mLoginMission.SetActive(false);

            // StartCoroutine runs the coroutine at once up to its first yield. A list that is
            // already built therefore returns right away, and its existing nodes simply reappear.
            switch (category)
            {
                case MissionCategory.DAILY:
                    mDailyAlert.SetActive(false);
                    missionCategory = MissionCategory.DAILY;
                    StartCoroutine(coDailyDialog());
                    mDailyMission.SetActive(true);
                    break;
                case MissionCategory.NORMAL:
                    mPanelAlert.SetActive(false);
                    missionCategory = MissionCategory.NORMAL;
                    StartCoroutine(coNomalDialog());
                    mPanelMission.SetActive(true);
                    break;
                case MissionCategory.EVENT:
                    mEventAlert.SetActive(false);
                    missionCategory = MissionCategory.EVENT;
                    StartCoroutine(coEventDialog());
                    mEventMission.SetActive(true);
                    break;
                // The login case has no alert to clear and has no pending count of its own.
                case MissionCategory.LOGIN:
					missionCategory = MissionCategory.LOGIN;
                    StartCoroutine(coLoginDialog());
                    mLoginMission.SetActive(true);
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Builds the daily list once, then sends the daily present request if missionDaily is
        /// pending and shows a clear dialog for each entry with status 1.
        /// </summary>
        IEnumerator coDailyDialog()
        {
            if (isOpenDaily)
            {
                yield break;
            }

            // The fetch fills userDailyMissions, which the loop below reads.
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetDailyMission();

            // Each node's click handler captures its own mission and target screen. The confirm
            // dialog's first button moves to that screen with ScreenManager.Next, and the second
            // only plays the cancel sound.
            foreach (UserMission userDailyMission in Singleton<UserData>.instance.userDailyMissions)
            {
                var mission = Utility.Instantiate(mDailyMissionNode, mContentsDaily, true, string.Empty);
                // screenType is cast directly to ScreenName, so its values have to match that
                // enum.
                var screenName = (ScreenName)userDailyMission.screenType;
                mission.GetComponent<DailyMissionNode>().SetUp(userDailyMission, delegate {

                    SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
                    var obj = Utility.Instantiate(mMissionConfirm, ScreenManager.instance.GetFront().transform, true, string.Empty);
                    obj.GetComponent<MissionConfirm>().Setup(userDailyMission,
                        "行く", delegate {
                            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
                            ScreenManager.instance.Next(screenName, null, null);
                        },
                        "閉じる", delegate {
                            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
                        });
                });
            }

            // The count is cleared only after the present request finishes, so the daily rewards
            // are sent once per pending count.
            if (Singleton<UserData>.instance.missionDaily > 0)
            {
                yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIDailyMissionSendPresent());
                Singleton<UserData>.instance.missionDaily = 0;
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userDailyMissions)
                {
                    // Only status 1 entries get a dialog, and each one is set to 2 afterwards.
                    // Three entries with status 1 give three dialogs in list order, each shown
                    // after the previous one closes.
                    if (userDailyMission.status == 1)
                    {
                        var goClear = Utility.Instantiate(mMissionClear, ScreenManager.instance.GetFront().transform, true, string.Empty);
                        goClear.GetComponent<MissionClear>().Setup("デイリーミッションを達成しました", userDailyMission.info, GetRewardText(userDailyMission), userDailyMission.item_id, userDailyMission.type, "OK", null);
                        // A destroyed Unity object compares equal to null, so this waits one frame
                        // at a time until the dialog is gone.
                        while (goClear != null) { yield return null; }
                        userDailyMission.status = 2;
                    }
                }

            }
            // The flag is set only at the end, after any dialogs have closed.
            isOpenDaily = true;
            yield return null;
        }
        

        /// <summary>
        /// Builds the panel list, then either runs the reward sequence (missionPanel pending) or
        /// marks entries as received without animation.
        /// </summary>
        IEnumerator coNomalDialog()
        {
            if (isOpenPanel)
            {
                yield break;
            }

            // Set before the first yield, so a second start during the fetch returns at once.
            isOpenPanel = true;

            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetMission(0);


            // Old nodes are removed before rebuilding; this matters when the all-clear path clears
            // the flag and forces a rerun.
            mContentsPanel.DestroyChildren();
            foreach (UserMission userDailyMission in Singleton<UserData>.instance.userPanelMissions)
            {
                // Each node is named after its order value, so the Find calls below can look it
                // up. Two entries with the same order would both resolve to the first node.
                var mission = Utility.Instantiate(mPanelMissionNode, mContentsPanel, true, userDailyMission.order.ToString());
                var screenName = (ScreenName)userDailyMission.screenType;
                mission.GetComponent<PanelMissionNode>().SetUp(userDailyMission, userDailyMission.status == 2, delegate {

                    SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
                    var obj = Utility.Instantiate(mMissionConfirm, ScreenManager.instance.GetFront().transform, true, string.Empty);
                    obj.GetComponent<MissionConfirm>().Setup(userDailyMission, 
                        "行く", delegate {
                            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
                            ScreenManager.instance.Next(screenName, null, null);
                        },
                        "閉じる", delegate {
                            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
                        });
                });
            }
            
            if (Singleton<UserData>.instance.missionPanel > 0)
            {
                // The present request uses the id of the current panel set.
                yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIPanelMissionSendPresent(Singleton<UserData>.instance.missionPanelInfo.id));
                // Entries that were already received are marked first without animation, so only
                // the newly cleared ones animate below.
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userPanelMissions)
                {
                    if (userDailyMission.status == 2)
                    {
                        mContentsPanel.transform.Find(userDailyMission.order.ToString()).GetComponent<PanelMissionNode>().SetReceivedNoAnim();
                    }
                }
                Singleton<UserData>.instance.missionPanel = 0;
                // For each status 1 entry: play the received animation, pause one second, show the
                // clear dialog, wait for it to close, and set status to 2.
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userPanelMissions)
                {
                    if (userDailyMission.status == 1)
                    {
                        
                        mContentsPanel.transform.Find(userDailyMission.order.ToString()).GetComponent<PanelMissionNode>().SetReceived();
                        mCollision.SetActive(true);
                        yield return new WaitForSeconds(1);
                        mCollision.SetActive(false);
                        var goClear = Utility.Instantiate(mMissionClear, ScreenManager.instance.GetFront().transform, true, string.Empty);
                        goClear.GetComponent<MissionClear>().Setup(userDailyMission.info, userDailyMission.info, GetRewardText(userDailyMission), userDailyMission.item_id, userDailyMission.type, "OK", null);
                        while (goClear != null) { yield return null; }
                        userDailyMission.status = 2;
                    }
                }
                

                float fadeOutTime = 1;
                float fadeInTime = 2;
                // A finished set (missionPanelInfo.status 2) gets an all-clear dialog for
                // panelReward[0], so that reward list must not be empty.
                if (Singleton<UserData>.instance.missionPanelInfo.status == 2)
                {
                    mCollision.SetActive(true);
                    yield return new WaitForSeconds(1);
                    mCollision.SetActive(false);
                    // isWait is set only by the tween's completion callback, and the dialog's OK
                    // callback is what starts the tween. The loop below therefore waits both for
                    // the dialog to be closed and for the one-second fade-out.
                    bool isWait = false;
                    var cg = mContentsPanel.GetComponent<CanvasGroup>();
                    var goClear = Utility.Instantiate(mMissionAllClear, ScreenManager.instance.GetFront().transform, true, string.Empty);
                    goClear.GetComponent<MissionClear>().Setup("全てのミッションを達成しました", string.Empty, GetRewardText(Singleton<UserData>.instance.missionPanelInfo.panelReward[0]), Singleton<UserData>.instance.missionPanelInfo.panelReward[0].itemId, Singleton<UserData>.instance.missionPanelInfo.panelReward[0].type, "OK", delegate () {
                        mCollision.SetActive(true);
                        DOTween.To(() => cg.alpha, (alpha) => cg.alpha = alpha, 0, fadeOutTime)
                                 .OnComplete(() => {
                                    isWait = true; });
                    });
                    while (!isWait) { yield return null; }

                    // Refetches after the fade so that the next panel set's entries and name
                    // replace the finished set.
                    yield return SingletonMonoBehaviour<APIManager>.instance.APIGetMission(0);
                    mTextPanelToggle.text = Singleton<UserData>.instance.missionPanelInfo.name;
                    mContentsPanel.DestroyChildren();
                    // The rebuilt nodes' handlers open the confirm dialog without the open sound
                    // and pass null as the close callback.
                    foreach (UserMission userDailyMission in Singleton<UserData>.instance.userPanelMissions)
                    {
                        var mission = Utility.Instantiate(mPanelMissionNode, mContentsPanel, true, userDailyMission.order.ToString());
                        var screenName = (ScreenName)userDailyMission.screenType;
                        mission.GetComponent<PanelMissionNode>().SetUp(userDailyMission, userDailyMission.status == 2, delegate {
                        
                            var obj = Utility.Instantiate(mMissionConfirm, ScreenManager.instance.GetFront().transform, true, string.Empty);
                            obj.GetComponent<MissionConfirm>().Setup(userDailyMission, 
                                "行く", delegate {
                                    SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
                                    ScreenManager.instance.Next(screenName, null, null);
                                },
                                "閉じる", null);
                        });
                    }
                    // Fades back in over fadeInTime (2 s). When it finishes, it clears isOpenPanel
                    // and forces ChangeCategory(NORMAL). missionPanel is already 0 by then, so the
                    // rerun rebuilds the list and goes through the else branch.
                    DOTween.To(() => cg.alpha, (alpha) => cg.alpha = alpha, 1, fadeInTime)
                         .OnComplete(() => {
                             mCollision.SetActive(false);
                             isOpenPanel = false;
                             ChangeCategory(MissionCategory.NORMAL, true);
                         });
                }
            }
            else
            {
                // With nothing pending, every entry with status 1 or 2 is shown as received
                // without animation.
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userPanelMissions)
                {
                    if (userDailyMission.status >= 1)
                    {
                        mContentsPanel.transform.Find(userDailyMission.order.ToString()).GetComponent<PanelMissionNode>().SetReceivedNoAnim();
                    }
                }
            }
        }
        
        /// <summary>
        /// Follows the same steps as coNomalDialog, but for the event list. It uses
        /// APIGetMission(1), missionEvent, missionEventInfo and mContentsEvent, its fades are a
        /// fixed one second each, and it leaves the tab label unchanged.
        /// </summary>
        IEnumerator coEventDialog()
        {
            if (isOpenEvent)
            {
                yield break;
            }

            isOpenEvent = true;

            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetMission(1);


            mContentsEvent.DestroyChildren();
            foreach (UserMission userDailyMission in Singleton<UserData>.instance.userEventMissions)
            {
                var mission = Utility.Instantiate(mEventMissionNode, mContentsEvent, true, userDailyMission.order.ToString());
                var screenName = (ScreenName)userDailyMission.screenType;
                // Event nodes are built from mEventMissionNode but are driven through the same
                // PanelMissionNode component as panel nodes.
                mission.GetComponent<PanelMissionNode>().SetUp(userDailyMission, userDailyMission.status == 2, delegate {
                    SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
                    var obj = Utility.Instantiate(mMissionConfirm, ScreenManager.instance.GetFront().transform, true, string.Empty);
                    obj.GetComponent<MissionConfirm>().Setup(userDailyMission,
                        "行く", delegate {
                            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
                            ScreenManager.instance.Next(screenName, null, null);
                        },
                        "閉じる", delegate {
                            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
                        });
                });
            }
            
            if (Singleton<UserData>.instance.missionEvent > 0)
            {
                // The event present goes through the same request as the panel present, with the
                // event set's id.
                yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIPanelMissionSendPresent(Singleton<UserData>.instance.missionEventInfo.id));
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userEventMissions)
                {
                    if (userDailyMission.status == 2)
                    {
                        mContentsEvent.transform.Find(userDailyMission.order.ToString()).GetComponent<PanelMissionNode>().SetReceivedNoAnim();
                    }
                }

                // The count is cleared after the present request, so a rerun of this coroutine
                // takes the else branch.
                Singleton<UserData>.instance.missionEvent = 0;
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userEventMissions)
                {
                    if (userDailyMission.status == 1)
                    {

                        mContentsEvent.transform.Find(userDailyMission.order.ToString()).GetComponent<PanelMissionNode>().SetReceived();
                        mCollision.SetActive(true);
                        yield return new WaitForSeconds(1);
                        mCollision.SetActive(false);
                        var goClear = Utility.Instantiate(mMissionClear, ScreenManager.instance.GetFront().transform, true, string.Empty);
                        goClear.GetComponent<MissionClear>().Setup(userDailyMission.info, userDailyMission.info, GetRewardText(userDailyMission), userDailyMission.item_id, userDailyMission.type, "OK", null);
                        while (goClear != null) { yield return null; }
                        userDailyMission.status = 2;
                    }
                }
                

                // An event set with status 2 shows the all-clear dialog for panelReward[0], fades
                // out, refetches and fades back in.
                if (Singleton<UserData>.instance.missionEventInfo.status == 2)
                {
                    mCollision.SetActive(true);
                    yield return new WaitForSeconds(1);
                    mCollision.SetActive(false);
                    bool isWait = false;
                    var cg = mContentsEvent.GetComponent<CanvasGroup>();
                    
                    var goClear = Utility.Instantiate(mMissionAllClear, ScreenManager.instance.GetFront().transform, true, string.Empty);
                    goClear.GetComponent<MissionClear>().Setup("全てのミッションを達成しました", string.Empty, GetRewardText(Singleton<UserData>.instance.missionEventInfo.panelReward[0]), Singleton<UserData>.instance.missionEventInfo.panelReward[0].itemId, Singleton<UserData>.instance.missionEventInfo.panelReward[0].type, "OK", delegate () {
                        mCollision.SetActive(true);
                        DOTween.To(() => cg.alpha, (alpha) => cg.alpha = alpha, 0, 1)
                                 .OnComplete(() => {
                                     isWait = true;
                                 });
                    });
                    while (!isWait) { yield return null; }

                    yield return SingletonMonoBehaviour<APIManager>.instance.APIGetMission(1);

                    mContentsEvent.DestroyChildren();
                    foreach (UserMission userDailyMission in Singleton<UserData>.instance.userEventMissions)
                    {
                        var mission = Utility.Instantiate(mEventMissionNode, mContentsEvent, true, userDailyMission.order.ToString());
                        var screenName = (ScreenName)userDailyMission.screenType;
                        mission.GetComponent<PanelMissionNode>().SetUp(userDailyMission, userDailyMission.status == 2, delegate {
                        var obj = Utility.Instantiate(mMissionConfirm, ScreenManager.instance.GetFront().transform, true, string.Empty);
                        obj.GetComponent<MissionConfirm>().Setup(userDailyMission,
                            "行く", delegate {
                                SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
                                ScreenManager.instance.Next(screenName, null, null);
                            },
                            "閉じる", null);
                        });
                    }

                    // On completion, isOpenEvent is cleared and ChangeCategory(EVENT) is forced,
                    // so the refetched list is rebuilt from scratch.
                    DOTween.To(() => cg.alpha, (alpha) => cg.alpha = alpha, 1, 1)
                         .OnComplete(() => {
                             mCollision.SetActive(false);
                             isOpenEvent = false;
                             ChangeCategory(MissionCategory.EVENT, true);
                         });
                }
            }
            else
            {
                foreach (UserMission userDailyMission in Singleton<UserData>.instance.userEventMissions)
                {
                    if (userDailyMission.status >= 1)
                    {
                        mContentsEvent.transform.Find(userDailyMission.order.ToString()).GetComponent<PanelMissionNode>().SetReceivedNoAnim();
                    }
                }
            }
        }


        /// <summary>
        /// Builds the login bonus list from master data once per screen. Bonuses not yet reached
        /// come first, followed by one row for the latest reached bonus.
        /// </summary>
        IEnumerator coLoginDialog()
        {
            if (isOpenLogin) { yield break; }

            // Only bonuses whose day count is above countLogin are added here. For example, with
            // days 7, 14 and 30 and countLogin 10, the rows for 14 and 30 are added.
            foreach (Square totalLoginBonus in Singleton<MasterData>.instance.totalLoginBonus)
            {
                if (Singleton<UserData>.instance.countLogin < totalLoginBonus.days)
                {
                    var mission = Utility.Instantiate(mLoginMissionNode, mContentsLogin, true, string.Empty);
                    mission.GetComponent<LoginMissionNode>().SetUp(totalLoginBonus.days, totalLoginBonus.type, totalLoginBonus.item_id, totalLoginBonus.count);
                }
            }

            // Takes the last entry in list order whose day count is at or below countLogin. In the
            // example above that is 7, appended after 30 and shown as received. Before any bonus
            // is reached this is null, and no row is added.
            var lastSquare = Singleton<MasterData>.instance.totalLoginBonus.LastOrDefault(elem => elem.days <= Singleton<UserData>.instance.countLogin);

            if (lastSquare != null)
            {
                var endNode = Utility.Instantiate(mLoginMissionNode, mContentsLogin, true, string.Empty);
                endNode.GetComponent<LoginMissionNode>().SetUp(lastSquare.days, lastSquare.type, lastSquare.item_id, lastSquare.count);
            }
            
            isOpenLogin = true;
            yield return null;
        }


        /// <summary>
        /// Turns a mission reward into display text based on its type. COIN and STONE put the count
        /// before a unit suffix, ITEM looks up the item name, and CARD and CARD_SCENARIO show only
        /// "×count". Any other type returns an empty string.
        /// </summary>
        public string GetRewardText(UserMission userDailyMission)
        {
            string receivedItem = String.Empty;
            switch ((MasterData.ItemType)userDailyMission.type)
            {
                case MasterData.ItemType.COIN:
                    // For example, a COIN reward with count 500 gives "500" followed by the coin
                    // unit.
                    receivedItem = string.Format("{0}マニー", userDailyMission.count);
                    break;
                case MasterData.ItemType.STONE:
                    receivedItem = string.Format("{0}ルビー", userDailyMission.count);
                    break;
                case MasterData.ItemType.ITEM:
                    // The item name is read straight from the lookup result, so the item_id must
                    // exist in master data.
                    MD.Item item = Singleton<MasterData>.instance.GetItemById(userDailyMission.item_id);
                    receivedItem = string.Format("{0} ×{1}", item.name, userDailyMission.count);
                    break;
                case MasterData.ItemType.CARD:
                    receivedItem = string.Format("×{0}", userDailyMission.count);
                    break;
				case MasterData.ItemType.CARD_SCENARIO:
					receivedItem = string.Format("×{0}", userDailyMission.count);
					break;
                default:
                    break;
            }
            return receivedItem;
        }


        /// <summary>
        /// Does the same as the UserMission overload for a panel reward, whose item id field is
        /// itemId.
        /// </summary>
        public string GetRewardText(MissionPanelReward missionPanelReward)
        {
            string receivedItem = String.Empty;
            switch ((MasterData.ItemType)missionPanelReward.type)
            {
                case MasterData.ItemType.COIN:
                    receivedItem = string.Format("{0}マニー", missionPanelReward.count); 
                    break;
                case MasterData.ItemType.STONE:
                    receivedItem = string.Format("{0}ルビー", missionPanelReward.count); 
                    break;
                case MasterData.ItemType.ITEM:
                    MD.Item item = Singleton<MasterData>.instance.GetItemById(missionPanelReward.itemId);
                    receivedItem = string.Format("{0} ×{1}", item.name, missionPanelReward.count);
                    break;
                case MasterData.ItemType.CARD:
                    receivedItem = string.Format("×{0}", missionPanelReward.count);
                    break;
				case MasterData.ItemType.CARD_SCENARIO:
					receivedItem = string.Format("×{0}", missionPanelReward.count);
					break;
                default:
                    break;
            }
            return receivedItem;
        }


        /// <summary>
        /// Shows the panel and event tabs only when their freshly fetched lists contain a mission
        /// whose status is not 2. Both fetches overwrite the shared lists in UserData.
        /// </summary>
        IEnumerator InVisibleTab()
        {
            mListTab[1].gameObject.SetActive(false);
            mListTab[2].gameObject.SetActive(false);
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetMission(0);
            // The Count check is always true inside the loop, so the test reduces to status != 2.
            // With statuses 2, 2 and 1 the tab is shown; with an empty list or all 2s it stays
            // hidden.
            foreach (UserMission userPanelMission in Singleton<UserData>.instance.userPanelMissions)
            {
                if( userPanelMission.status != 2 && 0 < Singleton<UserData>.instance.userPanelMissions.Count) {
                    // The tab label takes the panel set's name from the same fetch.
                    mTextPanelToggle.text = Singleton<UserData>.instance.missionPanelInfo.name;
                    mListTab[1].gameObject.SetActive(true);
                }
            }
            // Runs only after the panel fetch has been handled, because the two calls fill
            // different lists on the same singleton.
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetMission(1);
            foreach (UserMission userPanelMission in Singleton<UserData>.instance.userEventMissions)
            {
                Debug.LogWarning(userPanelMission.status.ToString());
                if (userPanelMission.status != 2 && 0 < Singleton<UserData>.instance.userEventMissions.Count)
                {
                    mListTab[2].gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// One row in the login bonus list. It shows the reward name with the day count, the progress
    /// toward that day, the item count and icon, and a received marker.
    /// </summary>
    public class LoginMissionNode : MonoBehaviour
    {

        [SerializeField] Text mTextName;
        [SerializeField] Text mTextProgress;
        [SerializeField] Text mTextItemCount;
        [SerializeField] Image mImageItemIcon;
        [SerializeField] GameObject mReceived;

        /// <summary>
        /// Set to true when countLogin has reached the day. SetUp never sets it back to false.
        /// </summary>
        public bool isReceived = false;

        /// <summary>
        /// Reads countLogin directly from UserData instead of taking it as an argument.
        /// </summary>
        public void SetUp(int day, int item_type, int item_id, int item_count)
        {
            if (Singleton<UserData>.instance.countLogin >= day)
            {
                isReceived = true;
            }
            mTextName.text = Utility.GetItemNameAndNum((Utility.ItemType)item_type, item_id, item_count) + string.Format("\n<size=24>累計{0}日目のログインボーナス</size>", day);
            // Progress is capped at the target day. With countLogin 10, day 14 shows "10/14", and
            // day 7 shows "7/7" with the received marker. The first number is colored by a
            // rich-text tag.
            mTextProgress.text = string.Format("<color=#f80784>{0}</color>/{1}", isReceived ? day : Singleton<UserData>.instance.countLogin, day);
            mTextItemCount.text = string.Format("×{0}", item_count); 
            mReceived.SetActive(isReceived);
            // The icon comes from the asset bundle by item id and type, at small card size.
            mImageItemIcon.sprite = Utility.AssetBundle.GetSprite(item_id, (Utility.ItemType)item_type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
        }
    }

    /// <summary>
    /// Fills a board title and passes each mission panel entry to the MissionPanel component on the
    /// panel object at the same index.
    /// </summary>
    public class MissionBoard : MonoBehaviour
    {
        [SerializeField]
        Text boardtitle;
        public List<GameObject> panel;

        public void SetInformation(Mission board)
        {

            boardtitle.text = string.Format("{0}",board.title);
            // Loops over board.missionpanel, so the panel list needs at least that many objects,
            // or indexing it throws. Extra panel objects are left unchanged.
            for (int i = 0; i < board.missionpanel.Count; i++)
            {
                panel[i].GetComponent<MissionPanel>().SetInformation(board.missionpanel[i]);
            }
        }
   }
}
