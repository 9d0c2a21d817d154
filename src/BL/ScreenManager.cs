/*
 * Drives screen transitions as a back stack: each shown screen is instantiated from a prefab in
 * screenList, and a parallel list of ScreenData objects records which screens can be returned to
 * and the data each sealed when it was left. Replace swaps the top entry, Next keeps it and pushes
 * a new one, Reset empties the stack, and Back pops to an earlier entry and rebuilds that screen.
 * All four end in setup, which instantiates the prefab, toggles the header and menus, rewrites the
 * stack and starts the screen's Init coroutine with a copy of the previous entry. An OnGUI panel,
 * hidden unless isDebug is set, shows the stack and offers the same transitions for testing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;


namespace BL
{
    public class ScreenManager : SingletonMonoBehaviour<ScreenManager>
    {
        [SerializeField]
        public ScreenBase[] screenList;

        /// <summary>
        /// Display names used by the debug panel through GetScreenNameText; a screen missing from
        /// this table shows as "- no name -".
        /// </summary>
        private Dictionary<ScreenName, string> ScreenNameText = new Dictionary<ScreenName, string>()
        {
            { ScreenName.Example, "サンプル"},
            { ScreenName.ScenarioTest, "シナリオテスト"},
            { ScreenName.TitleSplash, "スプラッシュ"},
            { ScreenName.TitleWaring, "注意喚起"},
            { ScreenName.Title, "タイトル"},
            { ScreenName.TitleResourceLoad, "リソースロード"},
            { ScreenName.TitleTutorial, "チュートリアル"},
            { ScreenName.LoginBonus, "報酬獲得"},
            { ScreenName.Home, "ホーム"},
            { ScreenName.HomeNewsList, "お知らせ一覧"},
            { ScreenName.HomePresent,"プレゼントシーン" },
            { ScreenName.HomeScenarioMainChapterSelect, "メインシナリオチャプター選択"},
            { ScreenName.HomeScenarioOtherSelect, "その他選択"},
            { ScreenName.HomeScenarioEventSelect, "イベント選択"},
            { ScreenName.HomeScenarioCharacterSelect, "シナリオキャラクター選択"},
            { ScreenName.HomeScenarioCharacterStorySelect, "シナリオキャラクターストーリー選択"},
            { ScreenName.HomePointExchange,"ポイント交換" },
            { ScreenName.HomeMissoin,"ミッション" },
            { ScreenName.QuestDeckSelect, "デッキ選択"},
            { ScreenName.QuestBattleSelect, "バトル選択"},
            { ScreenName.QuestEventBattleSelect, "イベントバトル選択"},
            { ScreenName.QuestBattleMain, "バトル"},
            { ScreenName.QuestBattleResult, "バトルリザルト"},
            { ScreenName.QuestRaidDeckSelect,"大討伐メンバー確認" },
            { ScreenName.QuestRaidBattleSelect,"大討伐戦TOP" },
            { ScreenName.QuestExpeditionAreaSelect, "遠征エリア選択"},
            { ScreenName.QuestExpeditionPossessionCharaList, "遠征所持キャラ一覧"},
            { ScreenName.QuestRaidBattle,"大討伐戦バトル" },
            { ScreenName.Chara, "キャラ"},
            { ScreenName.CardList, "所持レポート一覧"},
            { ScreenName.CharaDeckSelect, "デッキ選択"},
            { ScreenName.CharaDeckEditList, "デッキ編集キャラ一覧"},
            { ScreenName.CharaDeckAllEditList, "デッキ編集(まとめて)キャラ一覧"},
            { ScreenName.CharaGrowCharaSelect, "キャラ選択"},
            { ScreenName.CharaGrowChara, "育成キャラ選択"},
            { ScreenName.CharaGrowTree, "育成ツリー"},
            { ScreenName.CharaList, "キャラ一覧"},
            { ScreenName.CharaCardCollection, "レポートコレクション"},
            { ScreenName.CharaPartnerList, "相棒度一覧"},
            { ScreenName.CharaMemories, "思い出帳"},
            { ScreenName.CharaTalkList, "会話リスト"},
            { ScreenName.CharaMix, "基礎レポート選択"},
            { ScreenName.Gacha, "ガチャ画面"},
            { ScreenName.GachaResult, "ガチャリザルト"},
            { ScreenName.GachaDetail, "ガチャ詳細"},
            { ScreenName.Shop, "ショップ"},
            { ScreenName.ShopBuyStone, "魔法石購入"},
            { ScreenName.ShopBuyItem, "アイテム購入"},
            { ScreenName.ShopTop, "調達" },
            { ScreenName.SubMenu, "メニュー画面"},
            { ScreenName.SubMenuUserInfo, "ユーザー情報"},
            { ScreenName.SubMenuVoiceOption, "ボイス設定"},
            { ScreenName.SubMenuOption, "音量・演出設定"},
            { ScreenName.SubMenuItemList, "アイテム一覧"},
            { ScreenName.SubMenuSerialCodeInput, "シリアルコード入力"},
            { ScreenName.SubMenuPlayerDescription, "遊び方"},
            { ScreenName.SubMenuMovie, "ムービー"},
            { ScreenName.SubMenuScreenSize, "画面サイズ設定"},
            { ScreenName.SubMenuCartoon, "マンガ閲覧"},
            { ScreenName.SubMenuOther, "その他"},
            { ScreenName.SubMenuPushNotification, "プッシュ通知"}};

        #region メンバ変数
        /// <summary>
        /// Written by setup on every transition, after its old value has been copied into
        /// beforeScreenName; Start seeds both with startScreen so the first screen's previous name
        /// is itself.
        /// </summary>
        ScreenName currentScreenName;//現在の画面名
        /// <summary>
        /// Screen that Start opens through Replace while the stack is still empty.
        /// </summary>
        [SerializeField]
        ScreenName startScreen;//起動した際に開始する画面名

        [SerializeField]
        DebugScreenName debugScreenName;//起動した際に開始するデバッグ画面名

        #region 各画面Transform
        /// <summary>
        /// Toggled on and off by the DbgMenu button of the debug panel.
        /// </summary>
        [SerializeField]
        public DebugMenu debugMenu;
        [SerializeField]
        Header headerHome;
        [SerializeField]
        Header headerMenu;
        [SerializeField]
        GlobalMenu globalMenu;
        [SerializeField]
        SideMenu sideMenu;
        [SerializeField]
        Front front;
        [SerializeField]
        SceneTitle sceneTitle;
        [SerializeField]
        ScreenRoot screenRoot;
        [SerializeField]
        Transform dialogBaseTransform;
        [SerializeField]
        public Loading loadingIndicator;
        [SerializeField]
        public Loading loadingIndicatorFront;
        [SerializeField]
        Transform inductionBaseTransform;
        #endregion
        /// <summary>
        /// Back stack, oldest first; the last element describes the screen on display. Each entry's
        /// GameObject is parented under the previous entry's, so the hierarchy below the manager
        /// mirrors the order of the list.
        /// </summary>
        List<ScreenData> stackList = new List<ScreenData>();
        public ScreenName beforeScreenName;

        /// <summary>
        /// Only stored and returned through the BattleScreenName property in this class; no
        /// transition reads it.
        /// </summary>
        ScreenName battleScreenName = ScreenName.None;
        /// <summary>
        /// Live instance of the shown screen; setup replaces it, and deleteScreenData ends and
        /// destroys it when its name matches the entry being removed.
        /// </summary>
        ScreenBase currentScreen;//現在の画面
        #endregion


        public string GetScreenNameText(ScreenName sn)
        {
            if (ScreenNameText.ContainsKey(sn)) return ScreenNameText[sn];
            return "- no name -";
        }

        /// <summary>
        /// Parents for dialogs and induction overlays; both are assigned in the Inspector and are
        /// never reassigned by this class.
        /// </summary>
        public Transform DialogBase
        {
            get
            {
                return this.dialogBaseTransform;
            }
        }

        public Transform InductionBase
        {
            get
            {
                return this.inductionBaseTransform;
            }
        }

        /// <summary>
        /// Null while the stack is empty, which is the case before the first transition and after a
        /// full clearScreen.
        /// </summary>
        public ScreenData lastScreenData
        {
            get { return stackList.Count > 0 ? stackList[stackList.Count - 1] : null; }
        }

        #region ===== スタックされているスクリーンの情報を追加・解除する =====

        /// <summary>
        /// Pushes an entry for sb and makes sb the current screen. The entry is a fresh GameObject
        /// named after the screen and parented to the previous top entry, or to the manager when
        /// the stack is empty; for example pushing Gacha onto [Home] nests the Gacha object under
        /// Home's.
        /// </summary>
        private void addScreenData(ScreenBase sb)
        {
            // 現在のスクリーンを格納
            ScreenData sd = new GameObject().AddComponent<ScreenData>();
            currentScreen = sb;
            sd.gameObject.name = sb.screenName.ToString();
            sd.screenName = sb.screenName;

            if (stackList.Count > 0)
            {
                sd.transform.SetParent(stackList[stackList.Count - 1].gameObject.transform);
            }
            else
            {
                sd.transform.SetParent(this.gameObject.transform);
            }

            stackList.Add(sd);
        }

        /// <summary>
        /// Removes one entry, the top one when sd is null. The live screen is ended and destroyed
        /// only when autoDeleteObject is true and its name matches the entry, which lets setup drop
        /// the entry it is about to replace without destroying the screen it has just created.
        /// </summary>
        private void deleteScreenData(ScreenData sd = null, bool autoDeleteObject = true)
        {
            if (sd == null && stackList.Count > 0)
            {
                sd = stackList[stackList.Count - 1];
            }

            if (currentScreen != null && autoDeleteObject && currentScreen.screenName == sd.screenName)
            {
                currentScreen.ScreenEnd();
                UnityEngine.Object.Destroy(currentScreen.gameObject);
            }

            if (sd != null)
            {
                UnityEngine.Object.Destroy(sd.gameObject);
                // Removes the last list element with the same screen name, so with duplicate names
                // the newest one goes. Destroy takes effect at the end of the frame, but the list
                // shrinks at once, which is what lets the loop in clearScreen terminate.
                stackList.Remove(stackList.LastOrDefault(elem => elem.screenName == sd.screenName));
            }
        }

        #endregion

        public ScreenName BattleScreenName
        {
            set { battleScreenName = value; }
            get { return battleScreenName; }
        }

        /// <summary>
        /// 現在の画面名を取得
        /// </summary>
        /// <returns></returns>
        public ScreenName GetCurrentScreenName()
        {
            return currentScreenName;
        }

        /// <summary>
        /// ゲーム開始時の処理
        /// </summary>
        void Start()
        {
            // Both names start equal, so the first setup records startScreen as the previous
            // screen as well.
            currentScreenName = startScreen;
            beforeScreenName = startScreen;
            // With an empty stack Replace has nothing to clear and simply pushes the first screen.
            Replace(startScreen);

            // Runs after the first screen is built, so the debug panel starts hidden whatever
            // value was set in the Inspector.
            isDebug = false;
        }


        void Update()
        {

        }

        /// <summary>
        /// 指定した画面Typeのプレハブがあるかないかの比較を行い返却を行う
        /// </summary>
        /// <typeparam name="Type"></typeparam>
        /// <returns></returns>
        public ScreenBase GetScreenPrefabByType<Type>() where Type : ScreenBase
        {
            // Searches every loaded object of the type, assets included, and takes the first hit;
            // the result does not depend on the order of screenList.
            ScreenBase[] screenPrefabArray = Resources.FindObjectsOfTypeAll(typeof(Type)) as ScreenBase[];

            if (screenPrefabArray != null && screenPrefabArray.Length > 0)
            {
                return screenPrefabArray[0];
            }
            return null;
        }

        /// <summary>
        /// 指定した画面名のプレハブがあるかないかの比較を行い返却を行う
        /// </summary>
        /// <param name="screenName"></param>
        /// <returns></returns>
        public ScreenBase GetScreenPrefabByScreenName(ScreenName screenName)
        {
            // First prefab in screenList whose screenName matches, or null, in which case setup
            // returns null before changing any state.
            return screenList.FirstOrDefault(elem => elem.screenName == screenName);
        }



        /// <summary>
        /// Logs a request to switch to Replace, Next, Reset or Back, then maps onto them: Home and
        /// QuestBattleMain reset the whole stack, every other screen is pushed with Next.
        /// </summary>
        public ScreenBase ReplaceByScreenName(ScreenName sn, Transform parentTransform = null)
        {
            Debug.Log(
@"■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■■
!!!ReplaceByScreenNameを置き換えて下さい!!!(戻る必要ない遷移(今の画面を差替)→Replace・今の画面を戻りリストに加えて次へ遷移→Next・戻り先全て削除して遷移→Reset・前に戻る→Back)");

            if (sn == ScreenName.Home || sn == ScreenName.QuestBattleMain) return Reset(sn, parentTransform);
            return Next(sn, parentTransform);
        }

        /// <summary>
        /// 画面をリセットして指定画面を作成する
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="parentTransform"></param>
        /// <returns></returns>
        public ScreenBase Reset(ScreenName sn, Transform parentTransform = null)
        {
            // Empties the whole stack, ending and destroying the shown screen, so the new screen
            // becomes the only entry and a later Back() from it goes to a fresh Home.
            clearScreen();
            return setup(sn, parentTransform);
        }

        /// <summary>
        /// 画面を差替えて指定画面を作成する
        /// </summary>
        /// <param name="sn"></param>
        /// <param name="parentTransform"></param>
        /// <returns></returns>
        public ScreenBase Replace(ScreenName sn, Transform parentTransform = null)
        {
            // Drops only the top entry, so the stack depth stays the same; for example
            // Replace(Shop) on [Home, Gacha] gives [Home, Shop].
            clearScreen(lastScreenData);
            // Going to Title also calls AdvEnd on IXVEBEXManager before the screen is built.
            if (sn == ScreenName.Title) SingletonMonoBehaviour<IXVEBEXManager>.instance.AdvEnd();
            return setup(sn, parentTransform);
        }

        /// <summary>
        /// 現在の画面を戻りリストに加えて次へ遷移
        /// </summary>
        /// <param name="sn">画面の名前</param>
        /// <param name="parentTransform">親となるTransform</param>
        /// <param name="data">差し替え前画面のデータ</param>
        public ScreenBase Next(ScreenName sn, Transform parentTransform = null, Dictionary<string, object> data = null)
        {
            // The screen being left keeps its stack entry. Before its object is destroyed, the
            // dictionary it returns from ScreenSeal replaces that entry's data and the caller's
            // data is merged on top, so a later Back can hand both to the rebuilt screen through
            // Init.
            if (currentScreen != null)
            {
                Dictionary<string, object> dataSeal = currentScreen.ScreenSeal();
                if (dataSeal != null)
                {
                    lastScreenData.data = new Dictionary<string, object>(dataSeal);
                }

                if (data != null)
                {
                    foreach (var key in data.Keys)
                    {
                        // Caller values overwrite sealed values that share the same key.
                        lastScreenData.data[key] = data[key];
                    }
                }

                UnityEngine.Object.Destroy(currentScreen.gameObject);

            }

            return setup(sn, parentTransform);
        }

        /// <summary>
        /// Shorthand for pushing with extra data under the default parent transform.
        /// </summary>
        public ScreenBase Next(ScreenName sn, Dictionary<string, object> data)
        {
            return Next(sn, null, data);
        }


        /// <summary>
        /// 前の画面に戻る
        /// </summary>
        /// <param name="sn">戻り先の画面名</param>
        /// <returns></returns>
        public ScreenBase Back(ScreenName sn = ScreenName.None)
        {


            // まとめて戻る
            if (sn == ScreenName.None)
            {
                // With two or more entries the top is popped and the one below is rebuilt; with
                // one or none everything is cleared and Home starts fresh, so Back() on [Home]
                // yields a new Home.
                if (stackList.Count > 1)
                {
                    clearScreen(lastScreenData);
                }
                else
                {
                    clearScreen(null);
                    return Reset(ScreenName.Home);
                }
            }
            else
            {
                // Pops entries until the new top is named sn or only one entry remains; for
                // example sn A on [Home, A, B, C] pops C and B and stops, while an sn that is not
                // on the stack unwinds down to the first entry.
                while (stackList.Count > 1)
                {
                    clearScreen(lastScreenData);
                    if (lastScreenData.screenName == sn) break;
                }
            }

            if (lastScreenData != null)
            {
                // The surviving top entry is rebuilt with arise set; setup swaps that entry for a
                // fresh one and passes its saved data to Init.
                sn = lastScreenData.screenName;
                ScreenBase sb = setup(sn, null, true);
                return sb;
            }
            else
            {
                //スタックデータが見つからない
                return null;
            }
        }

        /// <summary>
        /// Common end of every transition: it looks up the prefab, records the previous and current
        /// names, instantiates the screen under parentTransform or the screen root, updates the
        /// menus, rewrites the stack and starts Init. The global menu is shown only for screen
        /// values above 20200 and the header from 20200 up, so a screen valued exactly 20200 gets
        /// the header without the menu. Returns null and leaves all state untouched when sn has no
        /// prefab.
        /// </summary>
        public ScreenBase setup(ScreenName sn, Transform parentTransform = null, bool arise = false)
        {
            ScreenBase prefab = GetScreenPrefabByScreenName(sn);
            if (prefab == null) return null;

            Resources.UnloadUnusedAssets();

            Input.multiTouchEnabled = false;
            // Order matters here: beforeScreenName has to take the old current name before it is
            // overwritten.
            this.beforeScreenName = this.currentScreenName;
            this.currentScreenName = sn;

            ScreenBase so = Instantiate(prefab);

            so.isArise = arise;
            so.name = prefab.name;
            // Assigned before the stack is edited; the arise branch below passes autoDeleteObject
            // false, which keeps this new instance alive even though its name matches the entry
            // being removed.
            currentScreen = so;

            if (parentTransform == null)
            {
                so.transform.SetParent(screenRoot.baseTransform);
            }
            else
            {
                so.transform.SetParent(parentTransform);
            }

            so.transform.localPosition = Vector3.zero;
            so.transform.localScale = Vector3.one;

            // グローバルメニュー
            globalMenu.SetActive((int)sn > 20200);

            // ヘッダー
            headerMenu.SetActive((int)sn >= 20200);
            // ヘッダー設定ボタン
            headerMenu.ViewSettingButton(sn == ScreenName.Home);

            // サイドメニュー
            sideMenu.SetActive(false);
            // フロント
            front.DestroyChildren();

            IXVEBEXManager.instance.SetPurchaseManager(false);

            // Copy of the previous top entry kept in a separate component, because in the arise
            // case that entry is destroyed just below; Init receives null when the stack was
            // empty.
            ScreenData oldScreen = null;
            if (lastScreenData != null)
            {
                oldScreen = this.gameObject.AddComponent<ScreenData>();

                oldScreen.screenName = lastScreenData.screenName;
                oldScreen.data = new Dictionary<string, object>(lastScreenData.data);
            }

            // Back has already made the target the top entry; it is removed here and re-added
            // below for the new instance, so the stack depth does not change.
            if (arise)
            {
                //stackから取り出すタイミングで処理するようにする
                deleteScreenData(null, false);
            }

            addScreenData(so);

            // StartCoroutine runs Init up to its first yield before returning, so that part of
            // Init runs before the battle layers below are cleared.
            StartCoroutine(so.Init(arise, oldScreen));

            screenRoot.battleTopTransform.DestroyChildren();
            screenRoot.battleMiddleTransform.DestroyChildren();

            return so;
        }

        /// <summary>
        /// 画面をクリア
        /// </summary>
        private void clearScreen(ScreenData screenData = null)
        {
            // Null removes every entry from the top down, ending the shown screen when the top
            // entry matches it; a given entry removes only that one.
            if (screenData == null)
            {
                while (stackList.Count > 0)
                {
                    deleteScreenData(lastScreenData);
                }
            }
            else
            {
                deleteScreenData(screenData);
            }
        }

        /// <summary>
        /// ホーム画面ヘッダー取得
        /// </summary>
        public Header GetHeaderHome()
        {
            return headerHome;
        }
        /// <summary>
        /// 右上ヘッダー取得
        /// </summary>
        public Header GetHeaderMenu()
        {
            return headerMenu;
        }

        /// <summary>
        /// Shows or hides the header outside a transition; refreshHeader runs only when the header
        /// is being shown.
        /// </summary>
        public void SetHeaderMenu(bool active)
        {
            headerMenu.SetActive(active);
            if (active) headerMenu.refreshHeader();
        }

        /// <summary>
        /// サイドメニュー
        /// </summary>
        public SideMenu GetSideMenu()
        {
            return sideMenu;
        }

        /// <summary>
        /// グローバルメニュー
        /// </summary>
        public GlobalMenu GetGlobalMenu()
        {
            return globalMenu;
        }

        /// <summary>
        /// フロント
        /// </summary>
        public Front GetFront()
        {
            return front;
        }

        /// <summary>
        /// Scene Title
        /// </summary>
        public SceneTitle GetSceneTitle()
        {
            return sceneTitle;
        }


        #region デバッグ処理
        /// <summary>
        /// Scale of debug widgets relative to a 1280-pixel-wide screen, e.g. 1.5 at 1920 pixels,
        /// applied to button widths.
        /// </summary>
        public float GuiDebugScale
        {
            get
            {
                return Screen.width / 1280f;
            }
        }

        /// <summary>
        /// Gate for the whole OnGUI panel; Start clears it and the Debug Kill button clears it
        /// again at run time.
        /// </summary>
        [SerializeField]
        private Boolean isDebug = false;
        private bool isDebugView = true;
        private bool isLogView = false;
        private Vector2 scrollPosition = Vector2.zero;
        private int screenNo;
        /// <summary>
        /// Frame-rate figure shown in brackets next to the live value, refreshed from a single
        /// frame whenever aveDT is a second or more old.
        /// </summary>
        private int ave;
        private System.DateTime aveDT;
        GUIStyle labelStyleRight;

        /// <summary>
        /// Debug用UIを構築する
        /// </summary>
        protected virtual void OnGUI()
        {
            // Immediate-mode panel rebuilt on every GUI event: a toolbar, the stack as a
            // breadcrumb, a screen picker with transition buttons, then either the log or the
            // current screen's own debug controls.
            if (!isDebug) return;

            GUILayout.BeginArea(new Rect(0, 0, Screen.width, Screen.height));

            // 非表示ボタン
            GUILayout.BeginHorizontal();
            if (GUILayout.Button(ScreenBase.SetStyle(isDebugView ? "DbgOff" : "DbgOn"), GUILayout.ExpandWidth(false)))
            {
                isDebugView = !isDebugView;
            }

            // 非表示なら終了
            if (!isDebugView)
            {
                // Layout groups opened above must be closed before returning early, or GUILayout
                // reports mismatched Begin and End calls.
                GUILayout.EndHorizontal();
                GUILayout.EndArea();
                return;
            }

            // デバッグメニューのボタン
            if (GUILayout.Button(ScreenBase.SetStyle("DbgMenu"), GUILayout.ExpandWidth(false)))
            {
                debugMenu.gameObject.SetActive(!(debugMenu.gameObject.activeInHierarchy));
            }
            // デバッグのログ表示切替ボタン
            if (GUILayout.Button(ScreenBase.SetStyle(isLogView ? "LogOn" : "LogOff"), GUILayout.ExpandWidth(false)))
            {
                isLogView = !isLogView;
            }
            // デバッグのログクリアボタン
            if (GUILayout.Button(ScreenBase.SetStyle("LogClear"), GUILayout.ExpandWidth(false)))
            {
                Debug.Logs = string.Empty;
            }
            // Whole frames per second padded with underscores to three characters, then two
            // fractional digits; for example a deltaTime of 0.0625 gives 16 and the text _16.00.
            string fps = string.Format("Ver:0.0.0 / fps:{0}.{1}({2})",
                ((int)(1f / Time.deltaTime)).ToString().PadLeft(3, '_'),
                string.Format("{0:D2}", (int)(1f / Time.deltaTime % 1 * 100)), ave);
            // TimeSpan.Seconds is the seconds component of the gap, so the bracketed value is
            // resampled roughly once per second.
            if ((System.DateTime.Now - aveDT).Seconds >= 1)
            {
                ave = (int)(1f / Time.deltaTime);
                aveDT = System.DateTime.Now;
            }
            GUILayout.Button(ScreenBase.SetStyle(fps));
            if (GUILayout.Button(ScreenBase.SetStyle("Debug Kill")))
            {
                isDebug = false;
            }
            if (GUILayout.Button(ScreenBase.SetStyle("ResetGame")))
            {
                SceneManager.LoadScene("Start");
            }
            if (GUILayout.Button(ScreenBase.SetStyle("Home"), GUILayout.Width(200 * GuiDebugScale)))
            {
                Reset(ScreenName.Home);
            }
            GUILayout.EndHorizontal();

            GUILayout.BeginHorizontal(GUILayout.Width(Screen.width * (Screen.width / 1280)));
            // デバッグのプライベート変数
            string nest = string.Empty;
            // Builds a breadcrumb such as "Home > Gacha > "; the trim below removes only the final
            // space, leaving "Home > Gacha >".
            foreach (var vn in stackList)
            {
                nest += vn.screenName.ToString() + " > ";
            }
            // ネスト掃除
            if (nest.Length > 0) nest = nest.Substring(0, nest.Length - 1);
            labelStyleRight = new GUIStyle("box");
            labelStyleRight.alignment = TextAnchor.MiddleLeft;

            GUILayout.Label(ScreenBase.SetStyle(nest), labelStyleRight);
            GUILayout.EndHorizontal();
            GUILayout.BeginHorizontal();
            // The slider picks an index into screenList; the four buttons then apply Reset,
            // ReplaceByScreenName, Next or Back to that screen.
            screenNo = (int)GUILayout.HorizontalSlider(screenNo, 0, screenList.Length - 1);
            ScreenName sn = screenList[screenNo].screenName;
            GUILayout.Button(ScreenBase.SetStyle(((int)sn) + " : " + GetScreenNameText(sn)), "box", GUILayout.Width(500 * GuiDebugScale));
            if (GUILayout.Button(ScreenBase.SetStyle("RESET"), GUILayout.Width(100 * GuiDebugScale)))
            {
                Reset(sn);
            }
            if (GUILayout.Button(ScreenBase.SetStyle("REPLACE"), GUILayout.Width(120 * GuiDebugScale)))
            {
                ReplaceByScreenName(sn);
            }
            if (GUILayout.Button(ScreenBase.SetStyle("ADD"), GUILayout.Width(80 * GuiDebugScale)))
            {
                Next(sn);
            }
            if (GUILayout.Button(ScreenBase.SetStyle("BACK"), GUILayout.Width(80 * GuiDebugScale)))
            {
                // Back is offered only with at least two entries, so it never reaches the
                // reset-to-Home branch; a target that is not stacked unwinds to the first entry.
                if (stackList.Count > 1) Back(sn);
            }
            GUILayout.EndHorizontal();

            // ログ用
            GUILayout.BeginHorizontal();
            if (isLogView)
            {
                scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.ExpandWidth(true), GUILayout.ExpandHeight(true));
                GUILayout.TextArea(Debug.Logs);
                GUILayout.EndScrollView();
            }
            else
            {
                // Without the log view, the current screen draws its own debug controls into the
                // panel.
                currentScreen.MyGUI();
            }
            GUILayout.EndHorizontal();

            GUILayout.EndArea();
        }
        #endregion

        /// <summary>
        /// Sets OtherData.isTokkouView from the screen on display: true on QuestEventBattleSelect,
        /// false on CardList, CharaDeckSelect, QuestBattleSelect and QuestTimeBattleSelect, and
        /// left as it is on any other screen.
        /// </summary>
        public void IsTokkouView()
        {
            if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestEventBattleSelect)
            {
                OtherData.instance.isTokkouView = true;
            }
            if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.CardList)
            {
                OtherData.instance.isTokkouView = false;
            }
            if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.CharaDeckSelect)
            {
                OtherData.instance.isTokkouView = false;
            }
            if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestBattleSelect)
            {
                OtherData.instance.isTokkouView = false;
            }
            if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestTimeBattleSelect)
            {
                OtherData.instance.isTokkouView = false;
            }
        }
    }
}
