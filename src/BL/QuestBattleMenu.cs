/*
 * Runs the in-battle HUD and menu: it shows drop counts and wave numbers, cycles the battle speed
 * and the auto popup mode, toggles the cut-in and talk settings, and opens the trophy detail,
 * retire and skip dialogs. Start restores the saved speed, fills the setting labels and uses the
 * selected stage's three trophy statuses to decide whether skipping is allowed. Speed changes
 * write Time.timeScale and PlayerPrefs, so they affect the whole game and persist. Retire and skip
 * end the battle through QuestBattleMain by calling ContinueNo or Win.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class QuestBattleMenu : MonoBehaviour
    {
        /// <summary>
        /// オート時のポップアップ
        /// </summary>
        public enum AutoPopup
        {
            AUTO_POPUP_OFF = 0,
            AUTO_POPUP_CHANGE,
            AUTO_POPUP_MUTATION,
            /// <summary>
            /// A count sentinel, not a real mode: onClickAutoPopup wraps to OFF on reaching it, and
            /// GetAutoPopupText shows no label or icon for it.
            /// </summary>
            AUTO_POPUP_TOTAL
        }
        /// <summary>
        /// バトルスピード
        /// </summary>
        private enum BattleSpeed
        {
            /// <summary>
            /// Values start at 1 so they line up with the 1 to 3 stored under the speed preference.
            /// </summary>
            BATTLE_SPEED_1 = 1,
            BATTLE_SPEED_2,
            BATTLE_SPEED_3
        }

        [SerializeField]
        private GameObject mRetireAnimation = null;
        [SerializeField]
        private GameObject mSpeedArrow1 = null;
        [SerializeField]
        private GameObject mSpeedArrow2 = null;
        [SerializeField]
        private GameObject mSpeedArrow3 = null;
        [SerializeField]
        private GameObject mAutoOff = null;
        [SerializeField]
        private GameObject mAutoChange = null;
        [SerializeField]
        private GameObject mAutoMutation = null;
        [SerializeField]
        private Text mTextRainbow = null;
        [SerializeField]
        private Text mTextGolden = null;
        [SerializeField]
        private Text mTextSilver = null;
        [SerializeField]
        private Text mTextGold = null;
        [SerializeField]
        private GameObject mMenu = null;
        [SerializeField]
        private GameObject mMenuSound = null;
        [SerializeField]
        private Text mTextMenuCutin = null;
        [SerializeField]
        private Text mTextMenuTalk = null;
        [SerializeField]
        private Text mTextAutoPopup = null;
        [SerializeField]
        private Text mTextCurrnetWave = null;
        [SerializeField]
        private Text mTextMaxWave = null;
        [SerializeField]
        private GameObject mTrophyDetail = null;
        [SerializeField]
        private Button mButtonMenu = null;
        [SerializeField]
        private Button mButtonAutoPopup = null;
        [SerializeField]
        private Button mButtonSpeed = null;
        [SerializeField]
        private Button mButtonChange = null;

        /// <summary>
        /// The current speed step; onClickBattleSpeed reads it to choose the next one, and only
        /// ChangeSpeed writes it.
        /// </summary>
        private BattleSpeed battleSpeed = BattleSpeed.BATTLE_SPEED_1;
        private AutoPopup _autoPopup = AutoPopup.AUTO_POPUP_OFF;
        [SerializeField]
        private QuestBattleMain mQuestBattleMain = null;

        /// <summary>
        /// Set only in Start; it stays false if the stage lookups fail, which blocks skipping.
        /// </summary>
        private bool canSkip = false;
        /// <summary>
        /// Guard so the tutorial step in OpenMenu runs only once per menu instance.
        /// </summary>
        private bool isTutorialOpen = false;

        /// <summary>
        /// Writes the count to the label for the given drop type; any other type is ignored.
        /// </summary>
        public void SetDropText(DropType dropType, int num)
        {
            switch (dropType)
            {
                case DropType.DROPTYPE_RAINBOW:
                    mTextRainbow.text = num.ToString();
                    break;
                case DropType.DROPTYPE_GOLDEN:
                    mTextGolden.text = num.ToString();
                    break;
                case DropType.DROPTYPE_SILVER:
                    mTextSilver.text = num.ToString();
                    break;
                case DropType.DROPTYPE_GOLD:
                    mTextGold.text = num.ToString();
                    break;
                default:
                    break;
            }
        }

        public void SetCurrentEnemy(int wave)
        {
            mTextCurrnetWave.text = wave.ToString();
        }

        public void SetMaxEnemy(int enemy)
        {
            mTextMaxWave.text = enemy.ToString();
        }

        /// <summary>
        /// These hide or show the whole button object, so the button disappears rather than being
        /// disabled; only the change button has a method to bring it back.
        /// </summary>
        public void NoButtonMenu()
        {
            mButtonMenu.gameObject.SetActive(false);
        }

        public void NoButtonAutoPopup()
        {
            mButtonAutoPopup.gameObject.SetActive(false);
        }

        public void NoButtonSpeed()
        {
            mButtonSpeed.gameObject.SetActive(false);
        }

        public void NoButtonChange()
        {
            mButtonChange.gameObject.SetActive(false);
        }

        public void YesButtonChange()
        {
            mButtonChange.gameObject.SetActive(true);
        }

        /// <summary>
        /// Setting this changes the mode without refreshing the label or icons; SetAutoPopup
        /// updates both.
        /// </summary>
        public AutoPopup autoPopup
        {
            get { return _autoPopup; }
            set { _autoPopup = value; }
        }

        void Start()
        {
            //バトルスピードの確認処理
            switch (PlayerPrefs.GetInt(Define.PLAYERPREFS_BATTLE_SPEED, 1))
            {
                case 1:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_1);
                    break;
                case 2:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_2);
                    break;
                case 3:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_3);
                    break;
                // A saved value outside 1 to 3 falls back to speed 1, and ChangeSpeed then
                // overwrites the stored value with 1.
                default:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_1);
                    break;
            }

            // GetAutoPopupText also switches on the matching icon, so the label and icon start in
            // step.
            mTextAutoPopup.text = GetAutoPopupText(_autoPopup);

            // These labels come from the UserData flags, while the menu toggles below derive them
            // from PlayerPrefs.
            mTextMenuCutin.text = Singleton<UserData>.instance.battleCutinOn ? "ON" : "OFF";
            mTextMenuTalk.text = Singleton<UserData>.instance.battleTalkOn ? "ON" : "OFF";

			try {
				BL.MD.BattleStage battleStage = Singleton<MasterData>.instance.GetBattleStageById (Singleton<UserData>.instance.selectStageId);
				UserStageList userStage = Singleton<UserData> .instance.GetUserStageListByStageId (battleStage.areaId, battleStage.blockId, battleStage.id, battleStage.type);
				// Skipping needs all three trophy statuses to be non-zero; statuses 1, 1, 0 give
				// false.
				canSkip = userStage.trophy1_status != 0 && userStage.trophy2_status != 0 && userStage.trophy3_status != 0;
			} catch {
			}
        }

        /// <summary>
        /// Hides all three icons first and then shows the one for the mode, so at most one is
        /// visible; an unknown mode returns an empty string with every icon hidden.
        /// </summary>
        private string GetAutoPopupText(AutoPopup ap)
        {
            mAutoOff.SetActive(false);
            mAutoChange.SetActive(false);
            mAutoMutation.SetActive(false);

            string strAutoPopup = string.Empty;
            switch (ap)
            {
                case AutoPopup.AUTO_POPUP_OFF:
                    strAutoPopup = "オートOFF";
                    mAutoOff.SetActive(true);
                    break;
                case AutoPopup.AUTO_POPUP_CHANGE:
                    strAutoPopup = "オート交代";
                    mAutoChange.SetActive(true);
                    break;
                case AutoPopup.AUTO_POPUP_MUTATION:
                    strAutoPopup = "オート変異";
                    mAutoMutation.SetActive(true);
                    break;
                default:
                    break;
            }

            return strAutoPopup;
        }

        //バトルスピード
        public void onClickBattleSpeed()
        {
            //決定SE
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);

            // Cycles 1 → 2 → 3 → 1 on each tap.
            switch (battleSpeed)
            {
                case BattleSpeed.BATTLE_SPEED_1:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_2);
                    break;
                case BattleSpeed.BATTLE_SPEED_2:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_3);
                    break;
                case BattleSpeed.BATTLE_SPEED_3:
                    ChangeSpeed(BattleSpeed.BATTLE_SPEED_1);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Keeps four things in step for a speed: the stored preference, the battleSpeed field, the
        /// global Time.timeScale (1.0, 1.5 or 2.0) and the arrows, which light cumulatively, one
        /// per step.
        /// </summary>
        private void ChangeSpeed(BattleSpeed speed)
        {
            switch (speed)
            {
                case BattleSpeed.BATTLE_SPEED_1:
                    PlayerPrefs.SetInt(Define.PLAYERPREFS_BATTLE_SPEED, 1);
                    battleSpeed = BattleSpeed.BATTLE_SPEED_1;
                    Time.timeScale = 1.0f;
                    mSpeedArrow1.SetActive(true);
                    mSpeedArrow2.SetActive(false);
                    mSpeedArrow3.SetActive(false);
                    break;
                case BattleSpeed.BATTLE_SPEED_2:
                    PlayerPrefs.SetInt(Define.PLAYERPREFS_BATTLE_SPEED, 2);
                    battleSpeed = BattleSpeed.BATTLE_SPEED_2;
                    Time.timeScale = 1.5f;
                    mSpeedArrow1.SetActive(true);
                    mSpeedArrow2.SetActive(true);
                    mSpeedArrow3.SetActive(false);
                    break;
                case BattleSpeed.BATTLE_SPEED_3:
                    battleSpeed = BattleSpeed.BATTLE_SPEED_3;
                    PlayerPrefs.SetInt(Define.PLAYERPREFS_BATTLE_SPEED, 3);
                    Time.timeScale = 2.0f;
                    mSpeedArrow1.SetActive(true);
                    mSpeedArrow2.SetActive(true);
                    mSpeedArrow3.SetActive(true);
                    break;
                default:
                    PlayerPrefs.SetInt(Define.PLAYERPREFS_BATTLE_SPEED, 1);
                    battleSpeed = BattleSpeed.BATTLE_SPEED_1;
                    Time.timeScale = 1.0f;
                    mSpeedArrow1.SetActive(true);
                    mSpeedArrow2.SetActive(false);
                    mSpeedArrow3.SetActive(false);
                    break;
            }
        }

        //勝利条件
        public void onClickBattleInfo()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);

            try
            {
                BL.MD.BattleStage battleStage = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.selectStageId);

                // The panel is created under this menu's parent, filled from the selected stage,
                // then popped in.
                GameObject trophyDetail = Utility.Instantiate(mTrophyDetail, this.transform.parent, true, string.Empty);
                TrophyDetail detail = trophyDetail.GetComponent<TrophyDetail>();
                detail.SetTrophyDetail(battleStage);
                RectTransform rect = trophyDetail.GetComponent<RectTransform>();
                rect.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
                // DOTween reads the start scale when the tween first runs, so zeroing the scale
                // right after creating the tween still makes the panel grow from 0 to 1 in 0.2
                // seconds.
                rect.localScale = Vector3.zero;
            }
            catch
            {
                // Reached if the stage lookup or the panel setup throws; no panel is shown.
                Debug.Log("Error:No UserData.instance.selectStageId");
            }
        }

        //リタイアする
        public void onClickRetire()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);

            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog(
                    "リタイアしますか？",
                     "リタイアすると、現在の戦闘で獲得したアイテムやマニーは失われます。",
                     "はい", () =>
                    {
                        // Confirming hands the battle to QuestBattleMain.ContinueNo; choosing no
                        // only closes the dialog.
                        mQuestBattleMain.ContinueNo();
                    },
                     "いいえ", () =>
                    {
                    });
        }

        public void onClickSkip()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);

            // Unless every trophy on this stage has been earned, only an informational dialog is
            // shown.
            if (!canSkip)
            {
                SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
                        "スキップ",
                        "全てのバッジを獲得していません",
                        "閉じる", () =>  { });
                return;
            }

            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog(
                "スキップ",
                "スキップしますか？",
                "はい", () =>
                {
                    // The speed is reset to normal first, because Time.timeScale is global and
                    // would otherwise carry over past Win.
                    Time.timeScale = 1f;
                    mQuestBattleMain.Win();
                },
                 "いいえ", () =>
                 {
                 });
        }

        public void DebugSkip()
        {
            // Calls Win directly, with no canSkip check, no dialog and no Time.timeScale reset.
            mQuestBattleMain.Win();
        }

        //メニューを開く
        public void OpenMenu()
        {
			if (mQuestBattleMain.IsTutorialBattle4 && !isTutorialOpen) {
				isTutorialOpen = true;
				SingletonMonoBehaviour<TutorialManager>.instance.StageSelect1(5);
			}

            //決定SE
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
            // Only activates the menu object; Time.timeScale is left as it is.
            mMenu.SetActive(true);
        }

        //メニューを閉じる
        public void CloseMenu()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
            mMenu.SetActive(false);
        }

        public void OpenMenuSound()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.WINDOW_OPEN);
            mMenuSound.SetActive(true);
        }

        public void CloseMenuSound()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL);
            mMenuSound.SetActive(false);
        }

        //カットイン演出設定
        public void onClickMenuCutin()
        {
            // 決定SE
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);

            // The UserData flag and the stored preference are each flipped separately; the label
            // is read back from the preference, where 0 shows ON. Example: a stored 0 becomes 1
            // and the label reads OFF.
            Singleton<UserData>.instance.battleCutinOn = !Singleton<UserData>.instance.battleCutinOn;

            int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_BATTLE_CUTIN, 0) == 0 ? 1 : 0;
            PlayerPrefs.SetInt(Define.PLAYERPREFS_BATTLE_CUTIN, num);
            mTextMenuCutin.text = PlayerPrefs.GetInt(Define.PLAYERPREFS_BATTLE_CUTIN, 0) == 0 ? "ON" : "OFF";
        }

        //会話の吹き出し
        public void onClickMenuTalk()
        {
            // 決定SE
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);

            // Uses the same scheme as the cut-in toggle, with the talk flag and the talk
            // preference.
            Singleton<UserData>.instance.battleTalkOn = !Singleton<UserData>.instance.battleTalkOn;

            int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_BATTLE_TALK, 0) == 0 ? 1 : 0;
            PlayerPrefs.SetInt(Define.PLAYERPREFS_BATTLE_TALK, num);
            mTextMenuTalk.text = PlayerPrefs.GetInt(Define.PLAYERPREFS_BATTLE_TALK, 0) == 0 ? "ON" : "OFF";
        }

        //オート交代オンオフ
        public void onClickAutoPopup()
        {
            //決定SE
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);

            // Steps through the enum by its integer value: CHANGE (1) becomes MUTATION (2), and
            // MUTATION becomes 3, which is TOTAL and wraps to OFF.
            _autoPopup = (AutoPopup)((int)_autoPopup + 1);
            if (_autoPopup == AutoPopup.AUTO_POPUP_TOTAL)
            {
                _autoPopup = AutoPopup.AUTO_POPUP_OFF;
            }
            mTextAutoPopup.text = GetAutoPopupText(_autoPopup);
        }

        /// <summary>
        /// Unlike the autoPopup setter, this refreshes the label and icon; it also plays the enter
        /// sound even when it is called from code.
        /// </summary>
        public void SetAutoPopup(AutoPopup autoPopup)
        {
            //決定SE
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);

            _autoPopup = autoPopup;
            mTextAutoPopup.text = GetAutoPopupText(_autoPopup);
        }
    }
}
