/*
 * Runs the login-bonus screen as a step machine. CheckLogin picks the first non-empty bonus list
 * in UserData (daily, then event, then total), builds a board window and starts AutoPlayBack. Each
 * AutoPlayBack call waits, handles the current task and sets the next one. Tween callbacks,
 * closing dialogs and the screen button start the following call. The window grows from zero scale
 * through Scaling, is marked by the Gray and Get animations, and a LoginItemDialog lists the
 * awarded items. canttouchpanel is enabled while animations run and disabled when a step waits for
 * input, and finished flows leave through ReplaceScreen to Home.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class LoginBonus : ScreenBase
    {
        [SerializeField]
        GameObject fade;
        [SerializeField]
        Text message;
        [SerializeField]
        Button button;
        [SerializeField]
        LoginBonusWindow prefabWindow = null;
        /// <summary>
        /// Board currently shown. It stays null until a board is built, and Scaling and Closeing
        /// check for that, so the total-only flow runs its steps without a window.
        /// </summary>
        LoginBonusWindow window = null;
        /// <summary>
        /// Set only by ViewNormalLoginBoard, to the GameObject of window.
        /// </summary>
        GameObject windo;
        [SerializeField]
        LoginItemDialog loginitemdialog;
        /// <summary>
        /// Enabled while animations play and disabled when a step waits for a tap or dialog.
        /// ReplaceScreen destroys it.
        /// </summary>
        [SerializeField]
        Image canttouchpanel;
        /// <summary>
        /// waitnormal is the pause before the first step after a board is built. skip is used when
        /// a tap or a closed dialog advances at once.
        /// </summary>
        const float waitnormal = 0.5f;
        const float skip = 0.0f;
        /// <summary>
        /// WAITGRAYOUT is the number of seconds the shine effect runs before the window grays out.
        /// WAITCALLDIALOG is the gap between the stamp and the item dialog.
        /// </summary>
        private const float WAITGRAYOUT = 1.0f;
        private const float WAITCALLDIALOG = 1.0f;
        /// <summary>
        /// This is the step the next AutoPlayBack call will handle. The steps set it before
        /// starting their tweens, so any call that arrives while those run goes on to the following
        /// step.
        /// </summary>
        private LoginTask task = LoginTask.SuccessionLoginBonusGet;

        /// <summary>
        /// AutoPlayBack walks each bonus kind through Get, Window and NextReward, and WindowClose
        /// leaves the screen.
        /// </summary>
        private enum LoginTask
        {
            SuccessionLoginBonusWait, //連続ログインボーナス待機
            SuccessionLoginBonusGet, //連続ログインボーナス受け取りステップ１
            SuccessionLoginBonusWindow, //連続ログインボーナス受け取りステップ２
            SuccessionLoginBonusNextReward, //次の報酬告知、受け取り終了

            SpecialLoginBonusWait,//特別ログインボーナス待機
            SpecialLoginBonusGet, //特別ログインボーナス受け取りステップ１
            SpecialLoginBonusWindow, //特別ログインボーナス受け取りステップ２
            SpecialLoginBonusNextReward, //次の報酬告知、受け取り終了

            TotalLoginGet, //累計ログインボーナス受け取り
            TotalLoginNextReward, //累計ログインボーナス報酬
            WindowClose,
        }

        /// <summary>
        /// Tapping the button runs the current step with no wait and hides the button until a later
        /// step shows it again.
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0, 56.47f, 11.294f), true);
            CheckLogin();
            button.onClick.AddListener(() =>
            {
                StartCoroutine(AutoPlayBack(skip));
                this.button.gameObject.SetActive(false);
            });
            yield break;
        }
        /// <summary>
        /// Only the first non-empty list gets a board here; later kinds are reached from the
        /// NextReward steps. If all three lists are empty, the screen goes straight to Home.
        /// </summary>
        void CheckLogin()
        {
            if (0 < Singleton<UserData>.instance.loginbonusDailys.Count)
            {
                // Only the daily path moves the panel and fade out of this screen's hierarchy,
                // under the transform from GetFront. This is why ReplaceScreen destroys the panel
                // itself.
                canttouchpanel.transform.SetParent(ScreenManager.instance.GetFront().transform, false);
                fade.transform.SetParent(ScreenManager.instance.GetFront().transform, false);
                this.button.enabled = true;
                this.canttouchpanel.enabled = true;
                ViewNormalLoginBoard(LoginTask.SuccessionLoginBonusGet);
                StartCoroutine(AutoPlayBack(waitnormal));
            }
            else if (0 < Singleton<UserData>.instance.loginbonusEvents.Count)
            {
                this.button.enabled = true;
                this.task = LoginTask.SpecialLoginBonusGet;
                ViewEventLoginBoard(LoginTask.SpecialLoginBonusGet);
                StartCoroutine(AutoPlayBack(waitnormal));
            }
            else if (0 < Singleton<UserData>.instance.loginbonustotals.Count)
            {
                // In the total-only case no board exists, so Closeing in the
                // SpecialLoginBonusNextReward step calls back at once and the total dialog shows
                // right away.
                this.task = LoginTask.SpecialLoginBonusNextReward;
                StartCoroutine(AutoPlayBack(waitnormal));
            }
            else
            {
                ReplaceScreen();
            }
        }
        /// <summary>
        /// Grows window from the zero scale set when it was built to full size over 0.3 s, then
        /// calls action. If there is no window, it calls action immediately.
        /// </summary>
        private void Scaling(System.Action action = null)
        {
            if (window == null)
            {
                if (action != null) action();
                return;
            }
            var rect = this.window.gameObject.GetComponent<RectTransform>();
            rect.DOScale(Vector3.one, 0.3f).SetEase(Define.EASE_IN).OnComplete(() => { if (action != null) action(); });
        }
        /// <summary>
        /// Shrinks window to zero over 0.3 s but keeps the object; callers that need it gone
        /// destroy it in action.
        /// </summary>
        private void Closeing(System.Action action = null)
        {
            if (window == null)
            {
                if (action != null) action();
                return;
            }
            var rect = this.window.gameObject.GetComponent<RectTransform>();
            rect.DOScale(Vector3.zero, 0.3f).SetEase(Define.EASE_IN).OnComplete(() => { if (action != null) action(); });
        }
        /// <summary>
        /// Waits waite seconds, then runs exactly one step for the current task. It does not loop:
        /// the next step starts only from a callback below, the button, or another call.
        /// </summary>
        IEnumerator AutoPlayBack(float waite = 3.0f)
        {
            yield return new WaitForSeconds(waite);
            switch (this.task)
            {
                // Moves task to the Window step first, then grows the board, shines it for
                // WAITGRAYOUT seconds, grays it, and hands GetNormalSqure to window.Get.
                // GetNormalSqure opens the item dialog and restarts this coroutine.
                case LoginTask.SuccessionLoginBonusGet:     //連続ログインボーナス
                    this.canttouchpanel.enabled = true;
                    this.task = LoginTask.SuccessionLoginBonusWindow;
                    Scaling(() =>
                    {
                        window.SetShinyReflect(true);

                        var seq = DOTween.Sequence();
                        seq.InsertCallback(WAITGRAYOUT, () => { window.SetShinyReflect(false); window.Gray(() => GetAnime(() => window.Get(GetNormalSqure))); });
                        seq.Play();
                    });
                    break;
                case LoginTask.SuccessionLoginBonusWindow: //連続
                    this.canttouchpanel.enabled = true;
                    this.task = LoginTask.SuccessionLoginBonusNextReward;
                    // Runs after the item dialog closes. For example, with daily days 3, the next
                    // icon pops for day 4 and ViewNextItem gets 3.
                    window.PopUpNextIcon(Singleton<UserData>.instance.loginbonusDailys[0].days + 1, LoginBonusWindow.SEETTYPE.NORMAL);
                    this.message.text = string.Empty;
                    window.ViewNextItem(Singleton<UserData>.instance.loginbonusDailys[0].days, LoginBonusWindow.SEETTYPE.NORMAL);
                    this.canttouchpanel.enabled = false;
                    break;
                // Decides what follows the daily board. An event board replaces it after the
                // shrink and destroy. Otherwise a pending total waits for a tap with the button
                // shown, or else the window closes and the screen leaves 0.3 s later.
                case LoginTask.SuccessionLoginBonusNextReward: //連続
                    if (0 < Singleton<UserData>.instance.loginbonusEvents.Count)
                    {
                        Closeing(() => {
                            Destroy(this.window.gameObject);
                            this.button.enabled = true;
                            this.canttouchpanel.enabled = false;
                            this.ViewEventLoginBoard(LoginTask.SpecialLoginBonusGet);
                            Scaling(null);
                        // ViewEventLoginBoard has already set task to SpecialLoginBonusGet, so
                        // this call starts the event sequence.
                        StartCoroutine(AutoPlayBack(waitnormal));
                        });
                    }
                    else if (0 < Singleton<UserData>.instance.loginbonustotals.Count)
                    {
                        this.canttouchpanel.enabled = false;
                        this.task = LoginTask.SpecialLoginBonusNextReward;
                        this.button.gameObject.SetActive(true);
                    }
                    else
                    {
                        Closeing(() => {
                            this.task = LoginTask.WindowClose;
                            StartCoroutine(AutoPlayBack(0.3f));
                        });
                    }
                    break;
                // Same sequence as the daily Get step, but window.Get receives GetSpecialSqure.
                case LoginTask.SpecialLoginBonusGet: //特別ログインボーナス
                    this.task = LoginTask.SpecialLoginBonusWindow;
                    this.canttouchpanel.enabled = true;
                    Scaling(() =>
                    {
                        window.SetShinyReflect(true);

                        var seq = DOTween.Sequence();
                        seq.InsertCallback(WAITGRAYOUT, () => { window.SetShinyReflect(false); window.Gray(() => GetAnime(() => window.Get(GetSpecialSqure))); });
                        seq.Play();
                    });
                    break;
                case LoginTask.SpecialLoginBonusWindow: //特別
                    this.canttouchpanel.enabled = true;
                    this.task = LoginTask.SpecialLoginBonusNextReward;
                    // Uses the first event entry's days the same way as the daily step, and also
                    // shows the button so a tap runs SpecialLoginBonusNextReward.
                    window.PopUpNextIcon(Singleton<UserData>.instance.loginbonusEvents[0].days + 1, LoginBonusWindow.SEETTYPE.EVENT);
                    this.message.text = string.Empty;
                    window.ViewNextItem(Singleton<UserData>.instance.loginbonusEvents[0].days, LoginBonusWindow.SEETTYPE.EVENT);
                    this.canttouchpanel.enabled = false;
                    this.button.gameObject.SetActive(true);
                    break;
                // This step is also the entry point for the total-only and daily-then-total flows.
                // It shows the dialog for loginbonustotals[0].days and then leaves through
                // WindowClose, or goes Home when no total is pending.
                case LoginTask.SpecialLoginBonusNextReward: //特別
                    Closeing(() => {
                        this.canttouchpanel.enabled = false;
                        if (CheckTotalLogin())
                        {
                            LoginItemDialog dialog = Instantiate(loginitemdialog);
                            dialog.gameObject.SetActive(true);
                            dialog.GetComponent<LoginItemDialog>().SetInformationC("累計ログインボーナス", "累計" + Singleton<UserData>.instance.loginbonustotals[0].days.ToString() + "日目のログインボーナス", Singleton<UserData>.instance.loginbonustotals[0].days, "獲得したアイテムはプレゼントBOXに入ります。");
                            dialog.AfterClosing(() =>
                            {
                                this.task = LoginTask.WindowClose;
                                StartCoroutine(AutoPlayBack(skip));
                            });
                        }
                        else
                        {
                            ReplaceScreen();
                        }
                    });
                    break;
                // Grays the window and pops a dialog in from zero scale over 0.4 s. Once the
                // dialog has grown it sets TotalLoginNextReward, and when the dialog closes it
                // runs Gray2 and frees the panel.
                case LoginTask.TotalLoginGet: //累計
                    this.canttouchpanel.enabled = true;
                    window.Gray(() =>
                    {
                        var dialog = Instantiate(loginitemdialog);
                        dialog.gameObject.SetActive(true);
                        this.canttouchpanel.enabled = false;
                        var trans = dialog.GetComponent<RectTransform>();
                        trans.localScale = Vector3.zero;
                        trans.DOScale(Vector3.one, 0.4f).SetEase(Define.EASE_OUT).OnComplete(() =>
                        {
                            this.task = LoginTask.TotalLoginNextReward;
                            dialog.AfterClosing(() =>
                            {
                                window.Gray2();
                                GetAnime(ActiveCantTouchPanel);
                                this.canttouchpanel.enabled = false;
                            });
                        });
                    });
                    break;
                // Shows the next-reward dialog for the first total entry and goes Home when it
                // closes, or goes Home at once if no total is pending.
                case LoginTask.TotalLoginNextReward: //累計
                    Closeing(() =>
                    {
                        this.canttouchpanel.enabled = false;
                        if (CheckTotalLogin())
                        {
                            LoginItemDialog dialog = Instantiate(loginitemdialog);
                            dialog.gameObject.SetActive(true);
                            dialog.GetComponent<LoginItemDialog>().SetInformationD("次回報酬", "累計" + Singleton<UserData>.instance.loginbonustotals[0].days.ToString() + "日目の報酬", Singleton<UserData>.instance.loginbonustotals[0].days, "次回の報酬");
                            dialog.AfterClosing(() =>
                            {
                                this.task = LoginTask.WindowClose;
                                ReplaceScreen();
                            });
                        }
                        else
                        {
                            ReplaceScreen();
                        }
                    });
                    break;
                case LoginTask.WindowClose:
                    ReplaceScreen();
                    break;
                default:
                    break;
            }
            // Waits one frame before the coroutine ends.
            yield return null;
        }
        /// <summary>
        /// Returns true when at least one total bonus is pending; this guards the [0] lookups in
        /// the total steps.
        /// </summary>
        bool CheckTotalLogin()
        {
            if (0 < Singleton<UserData>.instance.loginbonustotals.Count) return true;
            return false;
        }
        /// <summary>
        /// Needs loginbonusDailys to be non-empty, which CheckLogin checks. Builds the window under
        /// this screen at zero scale for Scaling, fills it from the LoginNormal board at the first
        /// daily entry's days, and moves the button to last sibling so it draws over the window.
        /// </summary>
        void ViewNormalLoginBoard(LoginTask _task)
        {
            this.button.enabled = false;
            this.window = IXVEBEXManager.Create<LoginBonusWindow>(prefabWindow, transform);
            this.windo = window.gameObject;
            var rect = this.windo.GetComponent<RectTransform>();
            rect.transform.localScale = Vector2.zero;
            window.Setup(Singleton<OtherData>.instance.LoginNormal, Singleton<UserData>.instance.loginbonusDailys[0].days, LoginBonusWindow.SEETTYPE.NORMAL);
            window.ViewHeldText(" ");
            window.ChangeHeader(Singleton<OtherData>.instance.LoginNormal.category);
            this.button.enabled = true;
            this.button.GetComponent<RectTransform>().SetAsLastSibling();
            this.task = _task;
        }
        /// <summary>
        /// Same build for the event board, from LoginEvent and the first event entry;
        /// loginbonusEvents must be non-empty. Leaves task at SpecialLoginBonusGet for the next
        /// AutoPlayBack.
        /// </summary>
        void ViewEventLoginBoard(LoginTask _task)
        {
            this.button.enabled = false;
            this.window = IXVEBEXManager.Create<LoginBonusWindow>(prefabWindow, transform);
            RectTransform rect = this.window.GetComponent<RectTransform>();
            rect.transform.localScale = Vector2.zero;
            window.Setup(Singleton<OtherData>.instance.LoginEvent, Singleton<UserData>.instance.loginbonusEvents[0].days, LoginBonusWindow.SEETTYPE.EVENT);
            window.ViewHeldText(null);
            window.ChangeHeader(Singleton<OtherData>.instance.LoginEvent.category);
            this.button.enabled = true;
            this.button.GetComponent<RectTransform>().SetAsLastSibling();
            this.task = LoginTask.SpecialLoginBonusGet;
        }
        /// <summary>
        /// window.Get calls this after the gray-out. It plays the jingle, runs Gray2 and, after
        /// WAITCALLDIALOG seconds, lists every daily entry in a dialog. Closing the dialog runs
        /// Gray2 again, disables the panel and restarts AutoPlayBack at once, which runs the
        /// SuccessionLoginBonusWindow step.
        /// </summary>
        void GetNormalSqure()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS, 0.0f, false);
            this.window.Gray2();
            var seq = DOTween.Sequence();
            seq.InsertCallback(WAITCALLDIALOG, () =>
            {
                var dialog = Instantiate(this.loginitemdialog);
                dialog.gameObject.SetActive(true);
                dialog.GetComponent<LoginItemDialog>().ViewGetItemDialog("ログインボーナス", Singleton<UserData>.instance.loginbonusDailys, "獲得したアイテムはプレゼントBOXに入ります。");
                dialog.AfterClosing(() =>
                {
                    window.Gray2();
                    GetAnime(ActiveCantTouchPanel);
                    StartCoroutine(AutoPlayBack(skip));
                });
            });
            seq.Play();
        }
        void GetSpecialSqure()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_BONUS, 0.0f, false);
            this.window.Gray2();
            var seq = DOTween.Sequence();
            seq.InsertCallback(WAITCALLDIALOG, () =>
            {
                var dialog = Instantiate(this.loginitemdialog);
                dialog.gameObject.SetActive(true);
                // On the board's last square the next-reward display is skipped. With 7 squares
                // and days 7, 7 <= 7, so task jumps to SpecialLoginBonusNextReward and the window
                // shrinks while the dialog shows. The restart on close then checks for totals.
                if (Singleton<OtherData>.instance.LoginEvent.listsuare.Count <= Singleton<UserData>.instance.loginbonusEvents[0].days)
                {
                    this.task = LoginTask.SpecialLoginBonusNextReward;
                    Closeing();
                }
                dialog.GetComponent<LoginItemDialog>().ViewGetItemDialog("イベントログインボーナス", Singleton<UserData>.instance.loginbonusEvents, "獲得したアイテムはプレゼントBOXに入ります。");
                dialog.AfterClosing(() => 
                {
                    window.Gray2();
                    GetAnime(ActiveCantTouchPanel);
                    StartCoroutine(AutoPlayBack(skip));
                });
            });
            seq.Play();
        }
        /// <summary>
        /// Runs action at once, on the same call.
        /// </summary>
        void GetAnime(System.Action action)
        {
            action();
        }
        void ActiveCantTouchPanel()
        {
            canttouchpanel.enabled = false;
        }
        /// <summary>
        /// Destroys the panel explicitly because CheckLogin may have moved it outside this screen,
        /// then swaps to the Home screen.
        /// </summary>
        void ReplaceScreen()
        {
            Destroy(this.canttouchpanel.gameObject);
            ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
        }
    }
}
