/*
 * Drives the global footer menu. On Start it fills the labels from master text keys, and the menu
 * button toggles the drawer mOpen. Each destination button calls ConfirmationDeck and then closes
 * the drawer. ConfirmationDeck checks, in order: a cached DeckRotation, a "Deck" object, a
 * "CheckDeckEdit" object, a previous deck-select screen, and Home. The first match decides how the
 * screen changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL {
    public class GlobalMenu : SingletonMonoBehaviour<GlobalMenu>
    {
        //変数
        [SerializeField]
        GameObject mOpen;

        //テキスト
        [SerializeField]
        Text menu;
        [SerializeField]
        Text home;
        [SerializeField]
        Text chara;
        [SerializeField]
        Text grow;
        [SerializeField]
        Text scenario;
        [SerializeField]
        Text shop;
        [SerializeField]
        Text gacha;
        [SerializeField]
        Text other;

        /// <summary>
        /// Cached after the first time a "Deck" object is found, and used directly from then on.
        /// </summary>
        DeckRotation dr;

        /// <summary>
        /// Looked up again by name on every call that reaches the CheckDeckEdit branch; it is not
        /// read from this field first.
        /// </summary>
        CheckDeckEdit cde;

        void Start()
        {
            //テキスト変更
            Utility.setText(menu, MD.TEXT.GLOBAL_MENU);
            Utility.setText(home, MD.TEXT.GLOBAL_HOME);
            Utility.setText(chara, MD.TEXT.GLOBAL_CHARA);
            Utility.setText(grow, MD.TEXT.GLOBAL_GROW);
            Utility.setText(scenario, MD.TEXT.GLOBAL_SCENARIO);
            Utility.setText(shop, MD.TEXT.GLOBAL_SHOP);
            Utility.setText(gacha, MD.TEXT.GLOBAL_GACHA);
            Utility.setText(other, MD.TEXT.GLOBAL_OTHER);
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        /// <summary>
        /// The footer's menu button (text GLOBAL_MENU): opens or closes the drawer whose buttons
        /// below move to each screen (Home included) and close it again.
        /// </summary>
        public void onGlobalMenu()
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
            MenuOpen();
        }

        public void onHomeButton()
        {
            ConfirmationDeck(ScreenName.Home);
            mOpen.SetActive(false);

        }

        public void onCharaButton()
        {
            ConfirmationDeck(ScreenName.Chara);
            mOpen.SetActive(false);
        }

        public void onTrainingButton()
        {
            ConfirmationDeck(ScreenName.CharaGrowCharaSelect);
            mOpen.SetActive(false);
        }

        public void onScenarioButton()
        {
            ConfirmationDeck(ScreenName.HomeScenarioMainChapterSelect);
            mOpen.SetActive(false);
        }

        public void onShopButton()
        {
            ConfirmationDeck(ScreenName.Shop);
            mOpen.SetActive(false);
        }

        public void onGachaButton()
        {
            ConfirmationDeck(ScreenName.Gacha);
            mOpen.SetActive(false);
        }

        public void onMenuButton()
        {
            ConfirmationDeck(ScreenName.SubMenu);
            mOpen.SetActive(false);
        }

        /// <summary>
        /// デッキ遷移判定.
        /// </summary>
        private void ConfirmationDeck(ScreenName screen)
        {
            // The order of the checks matters: any deck editor found takes over the transition,
            // and only without one does ScreenManager change the screen directly.
            if (dr != null)
            {
                Debug.Log("1");
                dr.ConfirmationDeck2(screen);
            }
            else if (GameObject.Find("Deck") != null)
            {
                // Finds the object a second time by name, now to take its DeckRotation and cache
                // it in dr.
                dr = GameObject.Find("Deck").GetComponent<DeckRotation>();
                Debug.Log("2");
                dr.ConfirmationDeck2(screen);
            }
            else if (GameObject.Find("CheckDeckEdit") != null)
            {
                cde = GameObject.Find("CheckDeckEdit").GetComponent<CheckDeckEdit>();
                Debug.Log("3");
                cde.ConfirmationDeck(screen);
            }
            else if (ScreenManager.instance.beforeScreenName == ScreenName.QuestDeckSelect || ScreenManager.instance.beforeScreenName == ScreenName.CharaDeckSelect)
            {
                // Coming back from quest or character deck selection replaces the current screen.
                Debug.Log("4");
                ScreenManager.instance.Replace(screen);
                
            }
            else if(screen == ScreenName.Home)
            {
                Debug.Log("5");
                // Home without any deck context resets the screen stack to Home.
                ScreenManager.instance.Reset(screen);
            }
            else
            {
                Debug.Log("6");
                // Every other destination is pushed on top of the current screen with no extra
                // data.
                ScreenManager.instance.Next(screen,null);
            }
        }

        private void MenuOpen()
        {
            // Flips the drawer's current active state, so the same button both opens and closes
            // it.
            mOpen.SetActive(!mOpen.activeSelf);
        }
    }
}
