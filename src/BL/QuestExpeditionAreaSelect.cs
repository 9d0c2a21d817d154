/*
 * Drives the expedition screen: it settles finished expeditions, lists expedition slots, lets the
 * player choose an area and a stage, and sends the departure. ScreenStart first loads destination
 * and expedition data. It then shows one result dialog at a time for each expedition whose return
 * time has passed, waiting on isExpeditionView between them. After that it opens either the
 * team-slot list or, when coming back from the character list screen, the stage list with
 * MemberSelectDialog reopened. State moves between steps and screens through the UserData
 * singleton: the selected area, stage and slot, the two member serials and the chosen member slot
 * number. Departure and return both finish by rebuilding the team-slot list.
 */
using BL.MD;
using System;
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class QuestExpeditionAreaSelect : ScreenBase
    {
        [SerializeField]
        private GameObject StageSelect = null;

        [SerializeField]
        private GameObject mAreaName;
        [SerializeField]
        private Text mTextAreaName;

        [SerializeField]
        private Text mTextNoArea = null;

        [SerializeField]
        private GameObject mExpeditionAreaNode = null;
        [SerializeField]
        private Transform mContentArea = null;

        [SerializeField]
        private GameObject mExpeditionSelectNode = null;
        [SerializeField]
        private Transform mContentStage = null;

        [SerializeField]
        private MemberSelectDialog mMemberSelectDialog = null;

        [SerializeField]
        private ExpeditionResultDialog ExpeditionResultDialog = null;

        [SerializeField]
        private GameObject mExplorationStartingAnimation = null;

        [SerializeField]
        private GameObject TeamSelect = null;

        [SerializeField]
        private GameObject ExpeditionTeamSelect = null;

        [SerializeField]
        private Transform TeamSelectContent = null;

        /// <summary>
        /// Id of the last area in master order that ViewExpeditionArea found to be unlocked.
        /// SelectTeam opens the stage list on this area.
        /// </summary>
        private int defaultSelectAreaId;

        /// <summary>
        /// True while a result dialog opened from ScreenStart is on screen. The dialog's close
        /// callback in coSetExpeditionReturnStart clears it, and ScreenStart polls it so that
        /// results appear one after another.
        /// </summary>
        private bool isExpeditionView;

        protected override IEnumerator ScreenStart()
        {
            string scenename = BL.MD.Localize.getText(TEXT.SCENENAME_EXPEDITION);
            // The side menu's back button leaves this screen through ScreenManager.Back.
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.QUEST, scenename, () =>
            {
                SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
            });

            // All panels stay hidden until the API data has loaded and ScreenStart decides which
            // panel to show.
            StageSelect.SetActive(false);
            TeamSelect.SetActive(false);
            mTextNoArea.gameObject.SetActive(false);
            mMemberSelectDialog.gameObject.SetActive(false);

            // Both requests finish before userExpeditionProgresses is read below.
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetExpeditionDestinationData();
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetExpeditionData();
            foreach (var userExpeditionProgress in Singleton<UserData>.instance.userExpeditionProgresses)
            {
                // For each finished expedition, the return is sent and its result dialog is shown.
                // The inner loop then waits one frame at a time until that dialog is closed,
                // before the next entry is checked.
                if (userExpeditionProgress.return_time <= Utility.ServerTime.Now)
                {
                    Debug.Log("遠征終了");
                    isExpeditionView = true;
                    SetExpeditionReturnStart(userExpeditionProgress);
                }
                while (isExpeditionView)
                {
                    yield return null;
                }
            }
            // Entries whose return was just processed are removed from the local progress list
            // before the slot list is built.
            Singleton<UserData>.instance.userExpeditionProgresses.RemoveAll((elem) => elem.return_time <= Utility.ServerTime.Now);
            // isView is false when no area holds any of the user's expeditions. In that case only
            // the message is shown.
            bool isView = ViewExpeditionArea();

            if (isView)
            {
                // Coming back from the character list means a member slot was just filled. The
                // stored area and stage are restored, and the dialog is reopened so that SetUp
                // draws the new serial.
                if (ScreenManager.instance.beforeScreenName == ScreenName.QuestExpeditionPossessionCharaList)
                {
                    StageSelect.SetActive(true);
                    ViewExpeditionStage(Singleton<UserData>.instance.selectExpeditionAreaId);
                    SetAreaSelect(Singleton<UserData>.instance.selectExpeditionAreaId);

                    if (Singleton<UserData>.instance.selectExpeditionStageId != 0)
                    {
                        ExpeditionStage(Singleton<UserData>.instance.selectExpeditionStage);
                    }
                }
                else
                {
                    // On any other entry, the screen starts at the team-slot list.
                    SetTeamSelect();
                }
            }
            else
            {
                mTextNoArea.gameObject.SetActive(true);
                mTextNoArea.text = "探索可能な地域がありません";
            }
        }

        /// <summary>
        /// Rebuilds one node per slot, numbered 1 to MAX_EXPEDITION_COUNT. For example, with a
        /// maximum of 3 and a progress only in slot 2, the nodes receive null, that progress and
        /// null. Each node gets SetExpeditionReturn and SelectTeam as callbacks.
        /// </summary>
        private void SetTeamSelect()
        {
            TeamSelectContent.DestroyChildren();
            TeamSelect.SetActive(true);
            int i = 1;

            for (int j = 1; j <= Singleton<MasterData>.instance.GetConfigByTypeInt(Config.TYPE.MAX_EXPEDITION_COUNT); j++)
            {
                UserExpeditionProgress progress = Singleton<UserData>.instance.userExpeditionProgresses.FirstOrDefault((elem) => elem.slot == j);

                GameObject expeditionTeamSelect = Utility.Instantiate(ExpeditionTeamSelect, TeamSelectContent);
                ExpeditionTeamSelect expeditionTeamSelectNode = expeditionTeamSelect.GetComponent<ExpeditionTeamSelect>();
                expeditionTeamSelectNode.SetUp(progress, i, SetExpeditionReturn, SelectTeam);
                i++;
            }
        }
        /// <summary>
        /// Runs when a slot is picked. ViewExpeditionArea is called again so defaultSelectAreaId is
        /// current before it becomes the selected area. The slot number is stored for the departure
        /// request sent from the dialog's yes button.
        /// </summary>
        private void SelectTeam(int number)
        {
            TeamSelect.SetActive(false);
            StageSelect.SetActive(true);
            ViewExpeditionArea();
            Singleton<UserData>.instance.selectExpeditionAreaId = defaultSelectAreaId;
            ViewExpeditionStage(Singleton<UserData>.instance.selectExpeditionAreaId);
            SetAreaSelect(Singleton<UserData>.instance.selectExpeditionAreaId);
            Singleton<UserData>.instance.serialExpeditionSlot = number;
        }

        /// <summary>
        /// Creates one node per master area and enables it only if the user has at least one
        /// expedition in that area. For example, with areas 1, 2 and 3 and expeditions only in
        /// areas 1 and 2, it returns true and defaultSelectAreaId ends as 2.
        /// </summary>
        private bool ViewExpeditionArea()
        {
            mContentArea.DestroyChildren();
            mAreaName.SetActive(false);

            bool isView = false;

            foreach (ExpeditionArea expeditionArea in Singleton<MasterData>.instance.expeditionAreas)
            {
                int count = Singleton<UserData>.instance.userExpeditions.Count((elem) => elem.GetAreaId() == expeditionArea.id);

                // Each node is named after its area id, which is how SetAreaSelect finds the node
                // to highlight.
                GameObject expeditionAreaNodeGO = Utility.Instantiate(mExpeditionAreaNode, mContentArea, true, expeditionArea.id.ToString());
                ExpeditionAreaNode expeditionAreaNode = expeditionAreaNodeGO.GetComponent<ExpeditionAreaNode>();
                expeditionAreaNode.SetUp(expeditionArea.id, expeditionArea.name, expeditionArea.image, () =>
                {
                    SoundManager.instance.playSe(SE.ENTER);
                    Singleton<UserData>.instance.selectExpeditionAreaId = expeditionArea.id;
                    ViewExpeditionStage(expeditionArea.id);
                }, count > 0);
                if (count > 0)
                {
                    isView = true;
                    defaultSelectAreaId = expeditionArea.id;
                }
            }
            return isView;
        }

        /// <summary>
        /// Lists only the stages of the area that appear in the user's expeditions.
        /// </summary>
        private void ViewExpeditionStage(int areaId)
        {
            mContentStage.DestroyChildren();
            mAreaName.SetActive(true);
            mTextAreaName.text = Singleton<MasterData>.instance.GetExpeditionAreaById(areaId).name;

            foreach (ExpeditionStage expeditionStage in Singleton<MasterData>.instance.GetExpeditionAreaById(areaId).stage)
            {
                int count = Singleton<UserData>.instance.userExpeditions.Count((elem) => elem.id == expeditionStage.id);

                if (count > 0)
                {
                    GameObject expeditionSelectNodeGO = Utility.Instantiate(mExpeditionSelectNode, mContentStage);
                    ExpeditionSelectNode expeditionSelectNode = expeditionSelectNodeGO.GetComponent<ExpeditionSelectNode>();
                    // Both the stage id and the stage object are stored so that ScreenStart can
                    // reopen the dialog after the character list screen.
                    expeditionSelectNode.SetUp(expeditionStage, () =>
                    {
                        Singleton<UserData>.instance.selectExpeditionStageId = expeditionStage.id;
                        Singleton<UserData>.instance.selectExpeditionStage = expeditionStage;
                        ExpeditionStage(expeditionStage);
                    });
                }
            }
        }

        /// <summary>
        /// The dialog is activated before SetUp, because its own close path deactivates it.
        /// </summary>
        private void ExpeditionStage(ExpeditionStage expeditionStage, bool isGoing = false)
        {
            mMemberSelectDialog.gameObject.SetActive(true);
            mMemberSelectDialog.SetUp(expeditionStage, () =>
            {
                // Yes sends the stage together with the member serials and slot currently held in
                // UserData.
                SetExpedition(expeditionStage.id, Singleton<UserData>.instance.serialExpedition1, Singleton<UserData>.instance.serialExpedition2, Singleton<UserData>.instance.serialExpeditionSlot);
            }, () =>
            {
            }, (number) =>
            {
                // Records which member slot (1 or 2) is being filled, then moves to the character
                // list screen.
                Singleton<UserData>.instance.selectExpeditionNumber = number;
                SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.QuestExpeditionPossessionCharaList);
            });
        }

        private void SetExpedition(int stageId, int serial1, int serial2, int slot)
        {
            StartCoroutine(coSetExpedition(stageId, serial1, serial2, slot));
        }

        /// <summary>
        /// The departure is sent first, and then home characters and expedition data are refreshed,
        /// before the departure animation plays.
        /// </summary>
        private IEnumerator coSetExpedition(int stageId, int serial1, int serial2, int slot)
        {
            yield return APIManager.instance.APISetExpedition(stageId, serial1, serial2, slot);
            yield return StartCoroutine(APIManager.instance.APIGetHomeCharacter());
            yield return APIManager.instance.APIGetExpeditionData();

            // 出発演出追加
            GameObject go = Utility.Instantiate(mExplorationStartingAnimation, ScreenManager.instance.GetFront().transform);
            // The animation prefab must contain the children Chara/01 and Chara/02, with Image
            // components for the two cut-ins.
            Image Image1 = go.transform.Find("Chara/01").GetComponent<Image>();
            Image Image2 = go.transform.Find("Chara/02").GetComponent<Image>();

            // Each card's partnerId is used to look up the character whose resourceId selects the
            // cut-in sprite.
            int characterId1 = Singleton<UserData>.instance.GetCardkById(serial1).partnerId;
            int characterId2 = Singleton<UserData>.instance.GetCardkById(serial2).partnerId;
            int characterResourceId1 = Singleton<MasterData>.instance.GetCharacterById(characterId1).resourceId;
            int characterResourceId2 = Singleton<MasterData>.instance.GetCharacterById(characterId2).resourceId;
            Image1.sprite = Utility.AssetBundle.GetSpriteCutin(characterResourceId1, Utility.CutinType.SKILL_NORMAL);
            Image2.sprite = Utility.AssetBundle.GetSpriteCutin(characterResourceId2, Utility.CutinType.SKILL_NORMAL);
            // The member serials are cleared once they have been read, so the next dialog opens
            // with both slots empty.
            Singleton<UserData>.instance.serialExpedition1 = 0;
            Singleton<UserData>.instance.serialExpedition2 = 0;

            SoundManager.instance.playSeByAssetBundlep(AB_SE.SKILL_CUTIN);
            Animator animator = go.GetComponent<Animator>();
            // Waits until the departure voice for the first character has downloaded, then plays
            // it from the download callback.
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.coVoiceDownload(SoundManager.VOICETYPE.EXPEDITION_DEPARTURE, characterId1, () =>
            {
                SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.EXPEDITION_DEPARTURE, characterId1);
            }));

            // Polls layer 0 each frame until the current state's normalized time reaches 1, which
            // is one full play of that state.
            while (true)
            {
                AnimatorStateInfo animInfo = animator.GetCurrentAnimatorStateInfo(0);

                if (animInfo.normalizedTime < 1f)
                {
                    yield return null;
                }
                else
                {
                    break;
                }
            }

            Destroy(go);

            // After the animation is destroyed, the screen returns to a rebuilt team-slot list.
            StageSelect.SetActive(false);
            SetTeamSelect();
        }


        private void SetExpeditionReturn(UserExpeditionProgress userExpeditionProgress)
        {
            StartCoroutine(coSetExpeditionReturn(userExpeditionProgress));
        }

        /// <summary>
        /// Return flow started from a slot node: the return is sent, card, item and home data are
        /// refreshed, and the result is shown above the front layer.
        /// </summary>
        private IEnumerator coSetExpeditionReturn(UserExpeditionProgress userExpeditionProgress)
        {
            Debug.Log("遠征終了");
            yield return SingletonMonoBehaviour<APIManager>.instance.APISetExpeditionReturn(userExpeditionProgress.id, userExpeditionProgress.slot);
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData();
            yield return StartCoroutine(APIManager.instance.APIGetHomeCharacter());
            Debug.Log("result:" + Singleton<UserData>.instance.userExpeditionResult.result.ToString());
            GameObject go = Utility.Instantiate(ExpeditionResultDialog.gameObject, ScreenManager.instance.GetFront().transform);
            go.GetComponent<ExpeditionResultDialog>().SetUp(Singleton<UserData>.instance.userExpeditionResult, userExpeditionProgress, () =>
            {
                EndExpeditionResultDialog();
            });
        }

        private void EndExpeditionResultDialog()
        {
            StartCoroutine(coEndExpeditionResultDialog());
        }

        /// <summary>
        /// Once the result dialog closes, expedition data is reloaded before the slot list is
        /// rebuilt, so the returned slot is updated.
        /// </summary>
        private IEnumerator coEndExpeditionResultDialog()
        {
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetExpeditionData();
            StageSelect.SetActive(false);
            SetTeamSelect();
        }

        private void SetAreaSelect(int id)
        {
            // Highlights only the area node whose name equals the id and clears every other one.
            foreach (Transform t in mContentArea)
            {
                t.GetComponent<ExpeditionAreaNode>().SetSelect(t.name == id.ToString());
            }
        }

        private void SetExpeditionReturnStart(UserExpeditionProgress userExpeditionProgress)
        {
            StartCoroutine(coSetExpeditionReturnStart(userExpeditionProgress));
        }

        /// <summary>
        /// Same return steps as coSetExpeditionReturn, except that closing the dialog only clears
        /// isExpeditionView and lets ScreenStart continue.
        /// </summary>
        private IEnumerator coSetExpeditionReturnStart(UserExpeditionProgress userExpeditionProgress)
        {
            Debug.Log("遠征終了");
            yield return SingletonMonoBehaviour<APIManager>.instance.APISetExpeditionReturn(userExpeditionProgress.id, userExpeditionProgress.slot);
            yield return SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData();
            yield return StartCoroutine(APIManager.instance.APIGetHomeCharacter());
            Debug.Log("result:" + Singleton<UserData>.instance.userExpeditionResult.result.ToString());
            GameObject go = Utility.Instantiate(ExpeditionResultDialog.gameObject, ScreenManager.instance.GetFront().transform);
            go.GetComponent<ExpeditionResultDialog>().SetUp(Singleton<UserData>.instance.userExpeditionResult, userExpeditionProgress, () =>
            {
                isExpeditionView = false;
            });
        }
    }
}
