/*
 * Builds and runs the gacha screen, which splits the gacha list into rare, event and free tabs,
 * each shown as a scroll view of banner menus. ScreenStart fetches the list, sets the page counts
 * and picks which tabs to show and select. It then applies any selection carried over from a
 * previous draw or a banner, and builds the menus for the selected tab. TapGachaTab runs on the
 * first load and on every toggle change; the ischange flag and the mDontTapArea overlay block
 * input while it runs. Banner menus for each tab are built only once, the first time that tab is
 * selected. A polling coroutine shows the exclamation mark once the next free draw is due.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;
using LitJson;

namespace BL
{
    public class Gacha : ScreenBase
    {
        /// <summary>
        /// Ordered as the TOGGLE enum (WP, EVENT, FREE). Each toggle's GameObject name is parsed as
        /// the listgacha category index, because that index order (TAB) differs from the toggle
        /// order.
        /// </summary>
        [SerializeField] private List<Toggle> togglegacha;
        [SerializeField] private GameObject scrollview;
        [SerializeField] private GameObject contents2;
        [SerializeField] private GameObject gachamenu;
        [SerializeField] private GameObject limitgachamenu;
        [SerializeField] private GameObject stepupgachamenu;
        [SerializeField] private GameObject buyOnlyGachaMenu;
        [SerializeField] private GameObject eventscrollview;
        [SerializeField] private GameObject contents4;
        [SerializeField] private GameObject egachamenu;
        [SerializeField] private GameObject freescrollview;
        [SerializeField] private GameObject contents3;
        [SerializeField] private GameObject gachamenufree;
        [SerializeField] private GameObject mCashBase;
        [SerializeField] private Text mTextBuyCash;
        [SerializeField] private Text mTextFreeCash;
        [SerializeField] private GameObject mRuby; // sideメニューのルビーでタブの有無を切り替える
        [SerializeField] private Text mTextEventPoint;
        [SerializeField] private GameObject mEvents; // sideメニューのイベント系でタブの有無を切り替
        [SerializeField] private Image exclamation;
        /// <summary>
        /// True while TapGachaTab is running, so a second toggle change is ignored rather than
        /// building menus twice.
        /// </summary>
        private bool ischange;
        [SerializeField] private GameObject mToggles;
        [SerializeField] public Image mDontTapArea;

        /// <summary>
        /// Index order of OtherData.listgacha: 0 free, 1 rare, 2 event.
        /// </summary>
        private enum TAB { FREE, RAREGACHA, EVENTGACHA }
        private enum TOGGLE { WP, EVENT, FREE }
        private const int notgacha = -1;
        private static System.Action cgh;

        /// <summary>
        /// One flag per togglegacha slot, in toggle order rather than TAB order. A flag is set once
        /// that tab's banner menus have been built, so a tab is never built twice.
        /// </summary>
        private List<bool> mCreatedGachaList = new List<bool>()
        {
            false,
            false,
            false
        };

        private void Awake()
        {
            // Hidden until NextFreeGachaTimeCount finds that a free draw is available.
            exclamation.enabled = false;
        }

        /// ページ初期設定
        protected override IEnumerator ScreenStart()
        {
            var backButtonAction = new System.Action(() => SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home));

            // The tab row stays invisible until TapGachaTab has applied the final selection, so
            // tab changes made during setup are not seen.
            mToggles.GetComponent<CanvasGroup>().alpha = 0;

            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu()
                .SetSideMenuType(SideMenu.SideMenuType.GACHA, "レポートガチャ", backButtonAction, true);

            SoundManager.instance.playBgmByAudioClip(
                SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_shop"), null, true);

            // The voice clip has to be downloaded before GetAudioClipFromAssetBundle can return it
            // on the next lines.
            SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource("voice/21_07_0001");
            yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
            SoundManager.instance.playVoiceByAudioClip(
                SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("voice/21_07_0001"), 0.0f, false);

            // ガチャリストの取得
            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetGachaType());

            // This and every step after it read listgacha, which the API call above fills.
            ViewDialogNoData();
            
            yield return StartCoroutine(NextFreeGachaTimeCount());

            // Each scroll view gets one horizontal page per gacha entry in its category.
            freescrollview.GetComponent<DescriptionRotation>().horizontalPages = Singleton<OtherData>.instance.listgacha[(int)TAB.FREE].Count;
            scrollview.GetComponent<DescriptionRotation>().horizontalPages = Singleton<OtherData>.instance.listgacha[(int)TAB.RAREGACHA].Count;
            eventscrollview.GetComponent<DescriptionRotation>().horizontalPages = Singleton<OtherData>.instance.listgacha[(int)TAB.EVENTGACHA].Count;

            SingletonMonoBehaviour<TutorialManager>.instance.Gacha(0);

            // Order matters: the default tab is chosen first, then overridden by the tab saved
            // from a previous draw, then by a banner's target.
            yield return StartCoroutine(coTabSelect());
            yield return StartCoroutine(coTabStateAfterGacha());
            yield return StartCoroutine(coTransitionFromBanner());

            SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu(true);

            yield return StartCoroutine(coJudgementViewEventTab());

            // Runs after coJudgementViewEventTab, so the layout matches the final set of visible
            // tabs.
            SettingTabsSace();

            //　各タブの表示
            yield return StartCoroutine(TapGachaTab((() => {
                mToggles.GetComponent<CanvasGroup>().alpha = 1;
            })));

            mDontTapArea.gameObject.SetActive(false);

            // Shows a dialog with only an OK button, which goes back, when none of the three
            // categories has an entry.
            ViewCash();        
        }

        private void ViewDialogNoData()
        {
            if (0 < Singleton<OtherData>.instance.listgacha[(int)TAB.FREE].Count) return;
            if (0 < Singleton<OtherData>.instance.listgacha[(int)TAB.RAREGACHA].Count) return;
            if (0 < Singleton<OtherData>.instance.listgacha[(int)TAB.EVENTGACHA].Count) return;

            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
                "レポートガチャ", "現在まわせるガチャはありません", "OK", 
                () => { SingletonMonoBehaviour<ScreenManager>.instance.Back(); },
                IXVEBEXManager.ModalDialogType.BROWSER);
        }

        /// タブの非表示処理
        private IEnumerator coTabSelect()
        {
            // Selects the first non-empty category in the order rare, event, free. Empty
            // categories then have their toggles hidden.
            if (Singleton<OtherData>.instance.listgacha[(int)TAB.RAREGACHA].Count > 0)
            {
                togglegacha[(int)TOGGLE.WP].isOn = true;
            }
            else if (Singleton<OtherData>.instance.listgacha[(int)TAB.EVENTGACHA].Count > 0)
            {
                togglegacha[(int)TOGGLE.EVENT].isOn = true;
            }
            else if (Singleton<OtherData>.instance.listgacha[(int)TAB.FREE].Count > 0)
            {
                togglegacha[(int)TOGGLE.FREE].isOn = true;
            }

            if (Singleton<OtherData>.instance.listgacha[(int)TAB.RAREGACHA].Count <= 0)
            {
                togglegacha[(int)TOGGLE.WP].gameObject.SetActive(false);
            }

            if (Singleton<OtherData>.instance.listgacha[(int)TAB.EVENTGACHA].Count <= 0)
            {
                togglegacha[(int)TOGGLE.EVENT].gameObject.SetActive(false);
            }

            if (Singleton<OtherData>.instance.listgacha[(int)TAB.FREE].Count <= 0)
            {
                togglegacha[(int)TOGGLE.FREE].gameObject.SetActive(false);
            }

            yield return null;
        }

        private void SettingTabsSace()
        {
            // Picks padding and spacing for the tab row from which toggles are visible. When all
            // three are visible it returns early and keeps the defaults. Combinations that are not
            // listed keep whatever values the row already has.
            bool isTurnOn = true;

            if (togglegacha[(int)TOGGLE.WP].gameObject.activeSelf == isTurnOn &&
                togglegacha[(int)TOGGLE.EVENT].gameObject.activeSelf == isTurnOn &&
                togglegacha[(int)TOGGLE.FREE].gameObject.activeSelf == isTurnOn)
            {
                return;
            }
            else if (togglegacha[(int)TOGGLE.WP].gameObject.activeSelf == !isTurnOn &&
                     togglegacha[(int)TOGGLE.EVENT].gameObject.activeSelf == isTurnOn &&
                     togglegacha[(int)TOGGLE.FREE].gameObject.activeSelf == isTurnOn)
            {

                mToggles.GetComponent<HorizontalLayoutGroup>().padding.left = 16;
            }
            else if (togglegacha[(int)TOGGLE.WP].gameObject.activeSelf == isTurnOn &&
                     togglegacha[(int)TOGGLE.EVENT].gameObject.activeSelf == !isTurnOn &&
                     togglegacha[(int)TOGGLE.FREE].gameObject.activeSelf == isTurnOn)
            {

                mToggles.GetComponent<HorizontalLayoutGroup>().padding.left = 1;
                mToggles.GetComponent<HorizontalLayoutGroup>().spacing = 200;
            }
            else if (togglegacha[(int)TOGGLE.WP].gameObject.activeSelf == !isTurnOn &&
                     togglegacha[(int)TOGGLE.EVENT].gameObject.activeSelf == !isTurnOn &&
                     togglegacha[(int)TOGGLE.FREE].gameObject.activeSelf == isTurnOn)
            {

                mToggles.GetComponent<HorizontalLayoutGroup>().padding.left = 22;
            }

            // Switching the row off and on makes its layout group lay the row out again with the
            // new padding.
            mToggles.SetActive(false);
            mToggles.SetActive(true);
        }

        private IEnumerator coTabStateAfterGacha()
        {

            int playgacha;
            // Reads the category saved before a draw and resets it to -1 at once, so it affects
            // only one return to this screen.
            playgacha = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY, 0);
            PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, notgacha);

            if (playgacha == notgacha)
            {
                yield return null;
            }

            int viewbunner = 0;

            foreach (var check in togglegacha)
            {
                if (check.IsActive())
                {
                    viewbunner++;
                    continue;
                }
            }

            if (viewbunner < 0)
            {
                yield return null;
            }

            // Maps the saved TAB index to the number that ToggleNameChange22 takes. Rare 1 becomes
            // 3, event 2 becomes 4 and free 0 becomes 1. Each check sees the value left by the
            // checks before it, and no mapped value matches a later check.
            if (playgacha == (int)TAB.RAREGACHA)
            {
                playgacha = 3;
            }

            if (playgacha == (int)TAB.EVENTGACHA)
            {
                playgacha = 4;
            }

            if (playgacha == (int)TAB.FREE)
            {
                playgacha = 1;
            }

            yield return StartCoroutine(ToggleNameChange22(playgacha));

            yield return null;
        }

        /// バナー画面から遷移した
        private IEnumerator coTransitionFromBanner()
        {
            // Only screen ids 1 to 4 are applied. The id is then cleared, so coming back to this
            // screen again does not reselect the tab.
            if (Singleton<UserData>.instance.bannerScreenId > 0 && Singleton<UserData>.instance.bannerScreenId <= 4)
            {
                yield return StartCoroutine(ToggleNameChange22(Singleton<UserData>.instance.bannerScreenId));
            
                // 消す
                Singleton<UserData>.instance.bannerScreenId = 0;
            }
        
            yield return null;
        }

        /// イベントタブを表示するか判定
        private IEnumerator coJudgementViewEventTab()
        {
            // If there is no event gacha area, the event toggle is hidden. Otherwise the event
            // point is fetched for that area.
            var battleArea = Singleton<MasterData>.instance.GetEventAreaId(MD.AreaType.EVENT_GACHA);
            if (battleArea != null)
            {
                yield return SingletonMonoBehaviour<APIManager>.instance.APIGetEventPoint(battleArea.id);
            }
            else
            {
                //イベント当日以外にイベントトグルを選択できない
                togglegacha[(int)TOGGLE.EVENT].gameObject.SetActive(false);
            }

            yield return null;
        }

        //ガチャトグル切り替え時の処理
        public void SwitchingCategory()
        {
            StartCoroutine(TapGachaTab());
        }

        private IEnumerator TapGachaTab(System.Action action = null)
        {
            // アニメ演出中は起動させない
            if (this.ischange)
            {
                yield break;
            }

            //タッチ制御避け
            mDontTapArea.gameObject.SetActive(true);

            SoundManager.instance.playSe(SE.ENTER, 0.0f, false);
            this.ischange = true;

            // ScreenStart passes a callback here to reveal the tab row. Calls from the toggle UI
            // pass none.
            if( action != null){
                action();
            }

            ViewBannerGroup();

            int togglecnt = 0;

            foreach (var togle in togglegacha)
            {
                // Toggle names hold the category index, for example a toggle named 2 builds the
                // event gacha menus. mCreatedGachaList stays indexed by toggle position.
                if (togle.isOn && !mCreatedGachaList[togglecnt])
                {
                    Vector2 size  = togle.transform.localScale;
                    // つまりname列には、タブの種類と合わせた数字が入る。
                    int      selecttab = int.Parse(togle.name);

                    yield return StartCoroutine(CreateMenu(selecttab));
                    mCreatedGachaList[togglecnt] = true;
                }
                togglecnt++;
            }

            ischange = false;
            mDontTapArea.gameObject.SetActive(false);

            yield return null;
        }

        /// バナーグループの表示
        private void ViewBannerGroup()
        {
            // Shows only the scroll view for the selected toggle. The rare and free tabs show the
            // ruby panel, and the event tab shows the event panel. Leaving the free tab restarts
            // the free-draw polling.
            if (togglegacha[(int)TOGGLE.WP].isOn)
            {
                scrollview.SetActive(true);
                eventscrollview.SetActive(false);
                freescrollview.SetActive(false);

                mEvents.SetActive(false);
                mRuby.SetActive(true);
            }
            else if (togglegacha[(int)TOGGLE.EVENT].isOn)
            {
                StartCoroutine(NextFreeGachaTimeCount());
                scrollview.SetActive(false);
                eventscrollview.SetActive(true);
                freescrollview.SetActive(false);

                mEvents.SetActive(true);
                mRuby.SetActive(false);
            }
            else if (
                togglegacha[(int)TOGGLE.FREE].isOn)
            {
                StartCoroutine(NextFreeGachaTimeCount());
                scrollview.SetActive(false);
                eventscrollview.SetActive(false);
                freescrollview.SetActive(true);

                mEvents.SetActive(false);
                mRuby.SetActive(true);
            }
        }

        /// バナーメニュー生成
        private IEnumerator CreateMenu(int category)
        {
            // Sorts each entry by type. Free entries go under contents3, rare, step-up and
            // buy-only entries are placed by CreateRubyMenu, and event entries go under contents4.
            // Each menu is filled in before the next one is created.
            for (int i = 0; i < Singleton<OtherData>.instance.listgacha[category].Count; i++)
            {
                if (Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.FREE)
                {
                    GameObject menu = Instantiate(gachamenufree) as GameObject;
                    menu.SetActive(true);
                    menu.transform.SetParent(contents3.transform, false);

                    yield return StartCoroutine(menu.GetComponent<GachaMenu>().Setinformation(category, i));
                }
                else if (Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.RARE ||
                         Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.STEPUP||
                         Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.BUYONLY)
                {
                    GameObject menu = CreateRubyMenu(category, i);

                    yield return StartCoroutine(menu.GetComponent<GachaMenu>().Setinformation(category, i));
                }
                else if (Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.EVENT)
                {
                    GameObject menu = Instantiate(egachamenu) as GameObject;
                    menu.GetComponent<GachaMenu>().ViewTicketButton(false);
                    menu.SetActive(true);
                    // The event menu is named after its list index.
                    menu.name = i.ToString();
                    menu.transform.SetParent(contents4.transform, false);

                    yield return StartCoroutine(menu.GetComponent<GachaMenu>().Setinformation(category, i));

                    yield return SingletonMonoBehaviour<APIManager>.instance.APIGetGachaList(Singleton<OtherData>.instance.listgacha[category][i].id);

                    // Total draws played, for example 3 single plus 2 multiple of 10 each gives 3
                    // + 2 × 10 = 23, which is passed to SetNextDefineResult.
                    int playcnt = System.Convert.ToInt32(Singleton<OtherData>.instance.listgacha[category][i].single_play_count +
                                                        (Singleton<OtherData>.instance.listgacha[category][i].multiple_play_count * Singleton<OtherData>.instance.listgacha[category][i].multiple_count));

                    menu.GetComponent<GachaMenu>().SetNextDefineResult(playcnt);
                }
            }

            yield return null;
        }

        private GameObject CreateRubyMenu(int category, int i)
        {
            GameObject menuobj = null;

            // Precedence: limit_count first picks the normal or the limited prefab, then a STEPUP
            // or BUYONLY type overrides that choice. Every result is placed under contents2.
            if (Singleton<OtherData>.instance.listgacha[category][i].limit_count == 0)
            {
                menuobj = gachamenu;
            }

            if (Singleton<OtherData>.instance.listgacha[category][i].limit_count != 0)
            {
                menuobj = limitgachamenu;
            }

            if (Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.STEPUP)
            {
                menuobj = stepupgachamenu;
            }

            if (Singleton<OtherData>.instance.listgacha[category][i].type == TESTGACHA.BUYONLY)
            {
                menuobj = buyOnlyGachaMenu;
            }

            Debug.LogWarning(Singleton<OtherData>.instance.listgacha[category][i].type);

            GameObject menu = Instantiate(menuobj) as GameObject;
            menu.SetActive(true);
            menu.transform.SetParent(contents2.transform, false);

            return menu;
        }

        /// フリーガチャが引けるようになったら通知マークを表示する
        private IEnumerator NextFreeGachaTimeCount()
        {
            // Stops when there is no free gacha, or when the free tab is already selected.
            if (Singleton<OtherData>.instance.listgacha[(int)TAB.FREE].Count <= 0)
            {
                yield break;
            }
            
            if (togglegacha[(int)TOGGLE.FREE].isOn)
            {
                yield break;
            }    
            
            // Checks once per frame by starting a new copy of itself until the first free entry's
            // next_time is at most one second away, then shows the mark. For example, with
            // next_time 30 seconds ahead it keeps polling for about 29 seconds.
            yield return new WaitForEndOfFrame();
            System.DateTime nowtime = Utility.ServerTime.Now;
            System.DateTime nexttime = System.DateTime.Parse(Singleton<OtherData>.instance.listgacha[(int)TAB.FREE][0].next_time);
            System.TimeSpan ts = nexttime - nowtime;
            if (ts.TotalSeconds > 1)
            {
                StartCoroutine(NextFreeGachaTimeCount());
            }
            else
            {
                exclamation.enabled = true;
            }

            yield return null;
        }

        /// ガチャトグルの文字変更
        private IEnumerator ToggleNameChange22(int select)
        {
            // Values that match no case, such as the -1 saved when no draw happened, change no
            // toggle.
            switch((CATEGORY)select)
            {
                case CATEGORY.RARE:
                    togglegacha[(int)TOGGLE.WP].isOn = true;
                    break;
                case CATEGORY.EVENT:
                    togglegacha[(int)TOGGLE.EVENT].isOn = true;
                    break;
                case CATEGORY.FREE:
                    togglegacha[(int)TOGGLE.FREE].isOn = true;
                    break;
                default :
                    break;
            }

            yield return null;
        }

        public void OnClickTrade()
        {
            SoundManager.instance.playSe(SE.ENTER, 0.0f, false);
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomePointExchange);
        }

        public int GetToggleCategory()
        {
            // Returns the category parsed from the name of the last toggle that is on, or 0 when
            // none is on.
            int selecttoggle = 0;

            foreach (var togle in togglegacha)
            {
                if (togle.isOn)
                {
                    selecttoggle = int.Parse(togle.name);
                }
            }

            return selecttoggle;
        }

        /// <summary>
        /// 有償・無償・メインスペシャルポイントを表示する
        /// </summary>
        public void ViewCash()
        {
            // Rich-text label: a small caption, then the value coloured with the hex code from
            // ColorCodeExt.
            mTextBuyCash.text =
                string.Format(
                    "<size=20>有償ルビー</size>  <color=#{1}>{0}</color>",
                    Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.buy_cash, ColorType.YELLOW),
                    ColorCodeExt.ObtainStatus(ColorType.RED));

            mTextFreeCash.text =
                string.Format(
                    "<size=20>無償ルビー</size>  <color=#{1}>{0}</color>",
                    Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.free_cash, ColorType.RED),
                    ColorCodeExt.ObtainStatus(ColorType.RED));

            int ueventPointnValue = Singleton<UserData>.instance.eventp;
            mTextEventPoint.text =
                string.Format(
                    "<size=20>所持ポイント</size> <color=#{1}>{0}</color>",
                    ueventPointnValue,
                    ColorCodeExt.ObtainStatus(ColorType.RED));

        }
    }
}
