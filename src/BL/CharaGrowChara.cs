/*
 * Drives the character training screen for the partner stored in UserData.selectpartnerId: it
 * lists that partner's cards as icons split into pages of 30, and shows the chosen card's stats,
 * images and limit-break markers. ScreenStart builds the list from a saved sort and order, then
 * runs ViewBaseCardList before ViewPage, because paging reads icon names and pageMax. Tapping an
 * icon leads through SetDetail and SetBaseStatus to the SetUerCardStatus coroutine. That coroutine
 * saves the selected card and page in UserData so that returning from the tree or mix screen can
 * restore them. Sort/filter results rebuild the list through ViewSortResult.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.ootii.Messages;

namespace BL
{

    public class CharaGrowChara : ScreenBase
    {

        /// <summary>
        /// A copy of every user card, taken in ScreenStart. It is only read to decide whether the
        /// "no cards" text shows after sorting, so that text reflects the unfiltered collection
        /// rather than the filtered ucList.
        /// </summary>
        private List<UserCard> userCards = new List<UserCard>();
        /// <summary>
        /// The CardTraining components of the icons built by the last ViewBaseCardList, across all
        /// pages. SetSelect walks this list to move the highlight, so it is cleared whenever the
        /// icons are rebuilt.
        /// </summary>
        private List<CardTraining> listCardInformation = new List<CardTraining>();


        [SerializeField] private Button mButtonTree = null;
        [SerializeField] private Button mButtonMix = null;

        [SerializeField] private GameObject selectChara = null;

        [SerializeField] private Image selectCharaImage = null;

        [SerializeField] private Text charaName = null;
        [SerializeField] private Text charaNameRuby = null;

        [SerializeField] private Button mButtonBack = null;
        [SerializeField] private GameObject mCardIcon = null;
        [SerializeField] private Transform mContents = null;

        [SerializeField] private GameObject mSortFilter = null;

        [SerializeField] private Image mImageBaseCard = null;
        /// <summary>
        /// Card artwork overlay filled from the selected UserCard by SetUerCardStatus, next to the
        /// large image in mImageBaseCard.
        /// </summary>
        [SerializeField] private ImageBaseCard mImageBaseCards = null;

        [SerializeField] private Text mTextMaterial = null;

        [SerializeField] private Text mTextBaseLevel = null;
        [SerializeField] private Text mTextBaseHp = null;
        [SerializeField] private Text mTextBaseAtk = null;
        [SerializeField] private Text mTextBaseDef = null;
        [SerializeField] private Text TextSkillLv = null;
        [SerializeField] private List<GameObject> mListLimitBreak = null;
        [SerializeField] private Button mButtonLimitBreak = null;
        [SerializeField] private GameObject LimitBreakDialog = null;

        // レポート名
        [SerializeField]
        private Text TextName = null;

        /// <summary>
        /// Sort/filter component on the panel instance created in ScreenStart. It is null until
        /// then, so OnButtonSortFilter only works after ScreenStart has run.
        /// </summary>
        private CardSortFilter csf = null;

        [SerializeField] private Text mTextPage = null;

        /// <summary>
        /// page is 1-based. pageMax is recomputed by every ViewBaseCardList from the number of
        /// icons built.
        /// </summary>
        private int pageMax = 1;
        private int page = 1;

        /// <summary>
        /// Icons per page. It is also the start value of the icon-name counter, so an icon's name
        /// divided by it gives its 1-based page.
        /// </summary>
        private const int PAGE_MAX_CARD = 30;
        [SerializeField] private Text mTextNo = null;

        [SerializeField] private GameObject mButtonRight = null;

        [SerializeField] private GameObject mButtonLeft = null;

        [SerializeField] private Sprite[] icons = null;

        /// <summary>
        /// Current card view mode. ChangeView cycles it and broadcasts the new value to the icons
        /// by message.
        /// </summary>
        private QuestDeckSelect.CharaViewType charaViewType = QuestDeckSelect.CharaViewType.Type1;

        [SerializeField]
        private ScrollRect mScrollRect = null;

        /// <summary>
        /// True while either tutorial step checked in ScreenStart is active. It caps the list at
        /// five cards and skips restoring a previous selection.
        /// </summary>
        private bool isTutorial = false;

        public void OnGrowTreeButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaGrowTree);
        }

        public void OnGouseiButton()
        {
            SoundManager.instance.playSe(SE.ENTER);
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaMix);

        }

        /// <summary>
        /// Opens the limit-break dialog for the card, named after this screen and attached to the
        /// front layer without keeping its world position.
        /// </summary>
        public void OnLimitBreak(UserCard uc)
        {
            var obj = Instantiate<GameObject>(LimitBreakDialog);
            obj.GetComponent<LimitBreakDialog>().Setup(uc);
            obj.name = name;
            obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform.transform, false);
        }

        protected override IEnumerator ScreenStart()
        {
            string selecter = "強化";

            SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu(true);
            // The side-menu callback reloads this same screen by name, so ScreenStart runs again
            // from scratch.
            SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.TRAINING, selecter, () =>
            {
                // 強化選択キャラ確認リロード
                SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.CharaGrowChara);
            });

            // The back button returns to the character select screen. OnBackButton, by contrast,
            // goes to Home.
            mButtonBack.onClick.AddListener(() =>
            {
                SoundManager.instance.playSe(SE.CANCEL);
                SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaGrowCharaSelect);
            });

            SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_mixed"), null, true);

            //  左ボックスの初期設定
            var master_c = Singleton<MasterData>.instance.GetCharacterById(Singleton<UserData>.instance.selectpartnerId);
            charaName.text = master_c.GetFullName();
            charaNameRuby.text = master_c.GetFullNameRuby();

            // Artwork files are numbered from the character id minus one, padded to two digits.
            // For example, id 3 loads chara_reinforce_02.
            selectCharaImage.sprite = Utility.GetSprite(string.Format("Textures/Character/Grow/chara_reinforce_{0:D2}",master_c.id - 1));

            // The instruction text is prepared but stays hidden until SetDetail enables it on the
            // first selection.
            mTextMaterial.enabled = false;
            mTextMaterial.text = "強化方法を\n選択してください";

            // The sort panel is instantiated hidden on the front layer and kept through csf for
            // the whole screen.
            var sort = Instantiate<GameObject>(mSortFilter);
            sort.SetActive(false);
            sort.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);
            sort.transform.localScale = Vector3.one;
            sort.transform.localPosition = Vector3.zero;

            // The sort key and order saved in PlayerPrefs. "orderget" and "descending" are used
            // when nothing is saved.
            string desiredSort = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_CARDLIST, "orderget");
            string desiredOrder = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_ORDER, "descending");

            csf = sort.GetComponent<CardSortFilter>();
            csf.SetSortToggle(desiredSort);
            csf.SetOrderToggle(desiredOrder);
            csf.resetFilterButton();

            userCards = new List<UserCard>(Singleton<UserData>.instance.userCards);
            // Sorts all user cards. Narrowing to the selected partner happens later, in
            // ViewBaseCardList.
            ucList = Singleton<UserData>.instance.SortUserCard(desiredSort, null, null, null, 0, desiredOrder == "ascending");

            csf.Test(ucList.Count);
            // With no cards, the view type is taken from the filter and the list is requested
            // again with the same arguments.
            if (ucList.Count < 1)
            {
                // 前提になる育成対象キャラが所持していない場合
                charaViewType = csf.GetSortType();
                ucList = Singleton<UserData>.instance.SortUserCard(desiredSort, 
                                                                    null, null, null, 
                                                                    0, desiredOrder == "ascending");
            }

            // A stored page of 0 means none was saved, so page keeps its initial value of 1.
            if (Singleton<UserData>.instance.selectTrainingPage != 0) page = Singleton<UserData>.instance.selectTrainingPage;

            bool iscs = SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(1);
            bool ise1 = false;

            if (!iscs)
            {
                // The second tutorial step is only queried when the first one is not active.
                ise1 = SingletonMonoBehaviour<TutorialManager>.instance.Tree1(0);
            }
           
            isTutorial = iscs || ise1;
            // Order matters: icons must exist and pageMax must be set before ViewPage hides icons
            // by name and prints the page count.
            ViewBaseCardList();

            ViewPage(page);

            // 前画面がツリーと合成の場合
            if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaGrowTree
                || SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaMix)
            {
                if (isTutorial == false)
                {

                    if (Singleton<UserData>.instance.selectTrainingCardId != 0)
                    {
                        SetDetail(Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId));
                    }
                    else
                    {
                        mButtonTree.interactable = false;
                        mButtonMix.interactable = false;
                    }
                    yield break;
                }
            }

            // 選択1枚目
            Singleton<UserData>.instance.selectTrainingCardId = 0;
            Singleton<UserData>.instance.selectTrainingPage = 0;
            //  ボタンは非活性
            mButtonTree.interactable = false;
            mButtonMix.interactable = false;
        }
        /// <summary>
        /// Cards as last sorted, and possibly filtered, across all partners. ViewBaseCardList keeps
        /// only the selected partner's.
        /// </summary>
        private List<UserCard> ucList;

        /// <summary>
        /// Rebuilds every icon for the selected partner from ucList. Each icon is named by a
        /// running counter so ViewPage can tell its page, and tapping it calls SetDetail for that
        /// card.
        /// </summary>
        private void ViewBaseCardList()
        {
            listCardInformation.Clear();

            TransformExtentions.DestroyChildren(mContents);

            var partnerId = Singleton<UserData>.instance.selectpartnerId;


            // The counter starts at 30, so the first 30 icons are named 30 to 59 (page 1), the
            // next 30 are named 60 to 89 (page 2), and so on.
            int cnt = PAGE_MAX_CARD;
            foreach (UserCard uc in ucList)
            {
                // In a tutorial, cards are skipped once the counter reaches 35, so at most five
                // icons are built.
                if (isTutorial && cnt >= PAGE_MAX_CARD + 5) continue;

                if (uc.partnerId != partnerId) continue;

                Debug.Log("USERCARDnum:" + uc.partnerId);

                GameObject item = Utility.Instantiate(mCardIcon, mContents, true, cnt.ToString());

                var ct = item.GetComponent<CardTraining>();
                ct.SetInformation(uc, Singleton<MasterData>.instance.GetCardById(uc.cardId));

                item.GetComponent<CardTraining>().Setup(() =>
                {
                    SetDetail(uc);

                }, null);

                listCardInformation.Add(ct);


                cnt++;
            }
            // The last icon's name is cnt - 1. With 31 cards, cnt ends at 61, and 60 / 30 gives
            // pageMax 2.
            pageMax = (cnt - 1) / PAGE_MAX_CARD;
        }

        /// <summary>
        /// Handles a tap on a card icon. It advances the tutorial steps, shows the name and
        /// instruction texts, enables the tree button, and hands the card to SetBaseStatus.
        /// </summary>
        private void SetDetail(UserCard userCard)
        {
            SoundManager.instance.playSe(SE.ENTER);

            // 育成結果
            bool ise2 = SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara(2);

            // ツリー
            bool ise3 = false;
            // The tree tutorial step is only checked when the training-result step did not fire.
            if (ise2 == false) { ise3 = SingletonMonoBehaviour<TutorialManager>.instance.Tree1(1); }

            //  テキスト活性
            TextName.enabled = true;
            mTextMaterial.enabled = true;
            // ツリーボタン活性
            mButtonTree.interactable = true;
            SetBaseStatus(userCard);

        }

        /// <summary>
        /// Saves the given id in PlayerPrefs under the tree-select key.
        /// </summary>
        public void SelectCharacter(int id)
        {
            PlayerPrefs.SetInt(Define.PLAYERPREFS_TREE_SELECT_CARD_ID, id);
        }
       

        // 右ボックスの設定
        private void SetBaseStatus(UserCard baseUserCard)
        {
            if (baseUserCard != null)
            {
                StartCoroutine(SetUerCardStatus(baseUserCard));
            }
            else
            {
                Singleton<UserData>.instance.selectTrainingCardId = 0;
                Singleton<UserData>.instance.selectTrainingPage = 1;
                //  ✕ 左ボックスの枠設定
                SetSelect(0);
                mImageBaseCard.gameObject.SetActive(false);
                mButtonTree.interactable = false;
                mButtonMix.interactable = false;
                TextName.text = string.Format(string.Format(""));
                mTextBaseLevel.text = string.Format(string.Format(""));
                mTextBaseHp.text = string.Format(string.Format(""));
                mTextBaseAtk.text = string.Format(string.Format(""));
                mTextBaseDef.text = string.Format(string.Format(""));
                TextSkillLv.text = string.Format(string.Format(""));
                // Expects at least four limit-break markers in mListLimitBreak.
                for (int i = 0; i < 4; i++)
                {
                    mListLimitBreak[i].SetActive(false);
                }
            }
        }
        /// <summary>
        /// Fills the right box for a card and records it as the current selection in UserData, so
        /// ScreenStart can restore it.
        /// </summary>
        private IEnumerator SetUerCardStatus(UserCard baseUserCard)
        {

            // ユーザーカードがレア泥カードの場合、現在のストック数を取得しておく
            if (baseUserCard.rarity >= 4)
            {
                yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetPoolCard(baseUserCard.cardId));
            }
            Debug.Log(string.Format("UserCardID:{0},StockCard:{1}", baseUserCard.cardId, Singleton<OtherData>.instance.poolcards.Count));

            // ✕ 左ボックスの枠設定
            SetSelect(baseUserCard.uniqueId);
            // The selected card and current page are saved here and read back by ScreenStart when
            // returning from the tree or mix screen.
            Singleton<UserData>.instance.selectTrainingCardId = baseUserCard.uniqueId;
            Singleton<UserData>.instance.selectTrainingPage = page;

            // The large image loads asynchronously. The rest of the box is filled without waiting
            // for it.
            StartCoroutine(Utility.AssetBundle.coSetSprite(mImageBaseCard, baseUserCard.cardId, Utility.CardType.LARGE, baseUserCard.evolution));

            mImageBaseCards.gameObject.SetActive(true);
            mImageBaseCards.SetCardGraphic_User(baseUserCard, mImageBaseCards.gameObject);

            var master = Singleton<MasterData>.instance.GetCardById(baseUserCard.cardId);
            mButtonTree.interactable = true;
            // Mixing is only offered while the card is below its maximum level. The tree button is
            // enabled in every case.
            if (baseUserCard.level != baseUserCard.GetMaxLevel())
            {
                mButtonMix.interactable = true;

            }
            else
            {
                mButtonMix.interactable = false;
            }



            TextName.text = string.Format("{0}\nID:{1}", master.name, master.id);

            // Shows the level as current over maximum, with the current value at size 27.
            mTextBaseLevel.text = string.Format("<size=27>{0}</size>/ {1}", baseUserCard.GetLevel(), baseUserCard.GetMaxLevel());
            mTextBaseHp.text = string.Format("{0}", baseUserCard.GetHp());
            mTextBaseAtk.text = string.Format("{0}", baseUserCard.GetAtk());
            mTextBaseDef.text = string.Format("{0}", baseUserCard.GetDef());
            TextSkillLv.text = string.Format("{0}", baseUserCard.skillLevel);

            // One marker per completed limit break. For example, rebirthCount 2 turns on markers 0
            // and 1 and hides markers 2 and 3.
            for (int i = 0; i < 4; i++)
            {
                mListLimitBreak[i].SetActive(i < baseUserCard.rebirthCount);
            }

            //限界突破
            if (baseUserCard.rarity >= 4 && baseUserCard.rebirthCount < 4) //レア泥の場合、かつ4回限界突破済は表示しない
            {
                // Old listeners are removed first, so selecting cards one after another never
                // stacks handlers for earlier cards.
                mButtonLimitBreak.onClick.RemoveAllListeners();
                mButtonLimitBreak.gameObject.SetActive(true);
                mButtonLimitBreak.onClick.AddListener(() =>
                {
                    // The stock count is read at click time, from the fetch done when this card
                    // was selected.
                    if (Singleton<OtherData>.instance.poolcards.Count > 0)
                    {
                        OnLimitBreak(baseUserCard); //限界突破ボタンリスナー登録
                    }
                    else
                    {

                        SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
                            "ストック不足",
                            string.Format("このレポートのストックを所持していません。\nストックは同名★4レポートを\n3枚以上入手した際に入手できます。"),
                            "OK", () =>
                            {
                            },
                        IXVEBEXManager.ModalDialogType.BROWSER
                        );
                    }
                });
            }
            else
            {
                mButtonLimitBreak.gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// Advances the view mode to the next enum position and wraps to the first after the last.
        /// For example, with three names, position 2 goes back to 0.
        /// </summary>
        public void ChangeView()
        {
            charaViewType = (QuestDeckSelect.CharaViewType)((int)charaViewType + 1 == System.Enum.GetNames(typeof(QuestDeckSelect.CharaViewType)).Length ? 0 : (int)charaViewType + 1);
            // Icons listening for CardInformation_ChangeView receive the new mode's name, with no
            // delay.
            MessageDispatcher.SendMessage(this, "CardInformation_ChangeView", charaViewType.ToString(), 0);
        }

        //ソートボタンを押したら表示する。
        public void OnButtonSortFilter()
        {
            csf.gameObject.SetActive(true);
            csf.Setup(new System.Action(() =>
            {
                mScrollRect.verticalNormalizedPosition = 1;
                ucList = csf.GetSortFilterUserCard(Singleton<UserData>.instance.selectpartnerId);
                // Uses the unfiltered userCards, so a filter that matches nothing does not show
                // the "no cards" text.
                mTextNo.gameObject.SetActive(userCards.Count <= 0);
                // Passes both reopening this panel and rebuilding the list; CheckSortApplicable
                // decides which runs from the result count.
                csf.CheckSortApplicable(ucList.Count, OnButtonSortFilter, ViewSortResult);
            }), true);
        }
      
        /// <summary>
        /// Applies a confirmed sort/filter. It rebuilds the icons, drops the current selection, and
        /// returns to page 1.
        /// </summary>
        private void ViewSortResult()
        {
            // ソートフィルタでOKが押された時にキャラリストを作り直す
            // オブジェクトの削除
            TransformExtentions.DestroyChildren(mContents);


            ViewBaseCardList();

            // Passing null clears the right box and the saved selection, since the selected card
            // may no longer be listed.
            SetBaseStatus(null);
            // ページ数の設定
            page = 1;
            ViewPage(page);
        }



        public void OnBackButton()
        {
            SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
        }



        /// <summary>
        /// ページの右ボタン押下時
        /// </summary>
        public void onClickRight()
        {
            // Moves forward only while below pageMax.
            if (pageMax > page)
            {
                page++;
                ViewPage(page);
            }
        }



        /// <summary>
        /// ページの左ボタン押下時
        /// </summary>
        public void onClickLeft()
        {
            // Moves back only while above page 1.
            if (1 < page)
            {
                page--;
                ViewPage(page);
            }
        }

        /// <summary>
        /// ページ切り替え
        /// </summary>
        /// <param name="_page"></param>
        public void ViewPage(int _page)
        {
            // Shows only the icons whose name divided by 30 equals the page. Children whose names
            // are not integers are left as they are.
            int num = 0;
            foreach (Transform child in mContents)
            {
                if (int.TryParse(child.name, out num))
                {
                    // Integer division maps names to pages. For example, 59 / 30 is page 1 and 60
                    // / 30 is page 2.
                    child.gameObject.SetActive(((num) / PAGE_MAX_CARD) == _page);
                }
            }
            // The sound plays on every call, including the first page shown by ScreenStart and
            // ViewSortResult.
            SoundManager.instance.playSe(SE.ENTER);
            mTextPage.text = string.Format("{0}/{1}", _page, pageMax);
            SetArrowButton();
        }


        /// <summary>
        /// ✕選択中の表示
        /// </summary>
        /// <param name="id"></param>
        private void SetSelect(int id)
        {
            // Highlights only the icon whose UniqueId equals id and clears every other one.
            foreach (CardTraining item in listCardInformation)
            {
                item.SetSelect(item.UniqueId == id);
            }
        }

        private void SetArrowButton()
        {
            // The left arrow is hidden on page 1 and the right arrow on the page equal to pageMax.
            mButtonLeft.SetActive(page != 1);
            mButtonRight.SetActive(page != pageMax);
        }



    }
}
