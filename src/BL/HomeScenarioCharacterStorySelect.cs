/*
 * Character story screen: pages through released non-player characters, lists the user's cards of
 * the current character, and for a chosen card lists its viewable stories and plays them in the
 * scenario engine. ScreenStart loads user scenario state, builds the character list and opens
 * either the card list or, when coming back from the grow tree with a stored card, that card's
 * story list. The current character and card are kept in UserData (scenarioCharacterId,
 * scenarioCardUniqueId), which the views read and the buttons write. Story visibility, episode
 * labels and the induction flag all depend on card rarity and the story's sort number.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
    public class HomeScenarioCharacterStorySelect : ScreenBase
    {
        [SerializeField] private GameObject mCardContents;       //!< スクロールビューの参照        
        [SerializeField] private Image mImageFade;              //!< 隠し用
        [SerializeField] private Button mButtonRight;           //!< 右ボタン
        [SerializeField] private Button mButtonLeft;            //!< 左ボタン
        [SerializeField] private GameObject mImagePageLeft;      //!< ページが一つしかない時表示

        [SerializeField] private Image imageMember;             //!< メンバー画像
        [SerializeField] private Text textMemberName;           //!< メンバー名
        [SerializeField] private Text textMemberNameRuby;       //!< メンバー名ルビ
        [SerializeField] private GameObject noCard;             //!< カードがない場合
        [SerializeField] private GameObject cardTemplate;       //!< カードのボタンを一時的に保管
        [SerializeField] private GameObject cardBase;
        [SerializeField] private Image imageCard;               //!< 右上に表示されるカード画像

        [SerializeField] private GameObject mCharacterScenarioButton;
        [SerializeField] private Transform mContentsScenarioList;

        private const float MEMO_OPEN_X = 227;               //!< フッターメモリー開いた時の座標
        private const float MEMO_OPEN_Y = -38;               //!< フッターメモリー開いた時の座標
        private const float MEMO_CLOSE_X = 339;              //!< フッターメモリー閉じた時の座標
        private const float MEMO_CLOSE_Y = -634;             //!< フッターメモリー閉じた時の座標

        private const float MEMO_CARD_CLOSE_X = 595;                //!< フッターメモリーのカードをタッチ戻ってきた時の座標
        private const float MEMO_CARD_CLOSE_Y = -634;               //!< フッターメモリーのカードをタッチ戻ってきた時の座標

        [SerializeField] private GameObject mCardList;
        [SerializeField] private GameObject mScenarioList;

        /// <summary>
        /// Card ids already listed in the current card view; a card id is expanded once even if
        /// several card scenarios point to it.
        /// </summary>
        private List<int> listCardId = new List<int>();     //!<画面内で使用しているIDかぶり防ぎ用

        /// <summary>
        /// Index into listCharacterId of the character shown; maxPage is the last valid index, or 0
        /// when the list is empty.
        /// </summary>
        private int page = 0;
        private int maxPage = 0;
        /// <summary>
        /// Sort numbers compared with CardScenario.sort: the side story sort for rarity 4 and up,
        /// and for rarity 2 or 3.
        /// </summary>
        private const int SIDE_RARITY_4 = 7;           //!< ☆4以上のサイド
        private const int SIDE_RARITY_2OR3 = 5;        //!< ☆3以下のサイド
        /// <summary>
        /// Sort numbers of stories that IsInductionScenario flags; rarity 4 and up has two of them,
        /// rarity 2 or 3 has one.
        /// </summary>
        private const int INDUCTION_RARITY_4_1 = 4;    //!< ☆4以上の親密度ソーシャルMAXストーリー
        private const int INDUCTION_RARITY_4_2 = 6;    //!< ☆4以上の親密度ソシャゲスタートストーリー
        private const int INDUCTION_RARITY_2OR3 = 4;    //!< ☆3以下の親密度ストーリー
        private List<int> listCharacterId = new List<int>();     //!<Sortするようのキャラクター

        protected override IEnumerator ScreenStart()
        {
            string scenename = "物語";
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.SCENARIO, scenename, () => ScreenManager.instance.ReplaceByScreenName(ScreenManager.instance.beforeScreenName), true);
            SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f, 56.47f, 11.294f), true);

            imageMember.gameObject.SetActive(false);

            // User scenario records are fetched before anything is drawn, because card alerts and
            // story flags read userScenarioPartner.
            yield return APIManager.instance.APIGetUserScenario();

            //シナリオで使用可能なキャラクターを取得
            listCharacterId = new List<int>();
            foreach (var characterData in Singleton<MasterData>.instance.characters)
            {
                // Player characters and characters not released for the user are left out, so
                // paging reaches only released partners, in master data order.
                if (!characterData.isPlayer && Singleton<UserData>.instance.IsCharacterRelease(characterData.id))
                {
                    listCharacterId.Add(characterData.id);
                }
            }

            if (listCharacterId.Count > 0)
            {
                // The page starts at the stored character; e.g. with four characters and the
                // stored one third, page is 2 and maxPage 3, so both arrows show.
                page = listCharacterId.IndexOf(Singleton<UserData>.instance.scenarioCharacterId);
                maxPage = listCharacterId.Count - 1;
            }
            else
            {
                page = 0;
                maxPage = 0;
            }

            ViewArrow();

            // The story list reopens only when a card was stored and the previous screen was the
            // grow tree, where story buttons lead; otherwise the card list shows.
            if (Singleton<UserData>.instance.scenarioCardUniqueId != 0 && ScreenManager.instance.beforeScreenName == ScreenName.CharaGrowTree)
            {
                ViewScenarioList();
            }
            else
            {
                ViewCardList();
            }
            yield break;
        }
        /// <summary>
        /// カード一覧を表示する
        /// </summary>
        private void ViewCardList()
        {
            // Listed ids and the back action are reset first so the view is rebuilt from scratch;
            // ViewScenarioList later sets the back action to return here.
            listCardId.Clear();
            ScreenManager.instance.GetSideMenu().SetBackAction(null);
            mCardList.SetActive(true);
            mScenarioList.SetActive(false);

            TransformExtentions.DestroyChildren(mCardContents.transform);

            imageMember.gameObject.SetActive(true);

            // The character comes from scenarioCharacterId, which CharacterChange writes when
            // paging.
            var character = Singleton<MasterData>.instance.GetCharacterById(Singleton<UserData>.instance.scenarioCharacterId);
            imageMember.sprite = Utility.AssetBundle.GetSpriteStand(character.resourceId);

            textMemberName.text = character.GetFullName();
            textMemberNameRuby.text = character.GetFullNameRuby();

            // For each card scenario of this partner, the card is skipped when the user owns none
            // of it or it is already listed, so each owned card id is expanded once.
            foreach (var cardScenario in Singleton<MasterData>.instance.GetCardScenariosByPartnerId(character.id))
            {
                //カード持ってない時
                if (Singleton<UserData>.instance.GetCountCardByCardId(cardScenario.m_partner_card_id) <= 0 || listCardId.Contains(cardScenario.m_partner_card_id)) { continue; }
                listCardId.Add(cardScenario.m_partner_card_id);

                // One button per owned copy: each UserCard gets a template slot holding a card
                // image with an alert badge, and a click stores that copy's unique id and opens
                // its story list.
                foreach (UserCard userCard in Singleton<UserData>.instance.GetCardsByCardId(cardScenario.m_partner_card_id))
                {
                    //カードボタン追加
                    var cb = Utility.Instantiate(cardTemplate, mCardContents.transform, true, string.Empty);
                    var image = Utility.Instantiate(cardBase, cb.transform, true, string.Empty);
                    AlertSet(image, userCard);
                    image.GetComponent<ImageBaseCard>().SetCardGraphic_User(userCard, cb);
                    image.GetComponent<ImageBaseCard>().SetImageBaseScale(cb);

                    image.AddComponent<Button>();
                    // userCard is the foreach variable, which C# captures freshly on each
                    // iteration, so each button keeps its own copy.
                    image.GetComponent<Button>().onClick.AddListener(() =>
                    {
                        Singleton<UserData>.instance.scenarioCardUniqueId = userCard.uniqueId;
                        ViewScenarioList();
                    });

                    MouseHover mouseHover = image.AddComponent<MouseHover>();
                    mouseHover.IsAnother = true;
                }
            }

            // The no-card notice shows when no card id was listed, including when the character
            // has no card scenarios at all.
            noCard.SetActive(listCardId.Count == 0);
        }

        // カードにアラートが必要か
        private void AlertSet(GameObject cb, UserCard uc)
        {

            // Counts the card's stories that this copy can view (by rarity and evolution), that
            // the user has a record for, and whose record count is 0; any such story turns on the
            // child named ImageAlert, which the card base prefab must contain.
            var card = Singleton<MasterData>.instance.GetCardById(uc.cardId);
            var count = 0;

            foreach (var cardScenario in Singleton<MasterData>.instance.GetCardScenariosByCardId(card.id))
            {
                if (!this.IsViewScenario(cardScenario.sort, card.rarity, uc.evolution))
                {
                    continue;
                }

                var hasScenario = Singleton<UserData>.instance.userScenarioPartner.Count(elem => elem.m_scenario_id == cardScenario.id) > 0;
                var notRead = Singleton<UserData>.instance.userScenarioPartner.Count(elem => elem.count == 0 && elem.m_scenario_id == cardScenario.id) > 0;
                if (hasScenario && notRead)
                {
                    count++;
                }
            }
            Debug.Log("count:" + count);
            cb.transform.Find("ImageAlert").gameObject.SetActive(count > 0);
        }

        /// <summary>
        /// シナリオ一覧表示
        /// </summary>
        private void ViewScenarioList()
        {
            // Back from the story list returns to the card list instead of leaving the screen.
            ScreenManager.instance.GetSideMenu().SetBackAction(ViewCardList);

            mCardList.SetActive(false);
            mScenarioList.SetActive(true);

            TransformExtentions.DestroyChildren(mContentsScenarioList.transform);
            // Reads the copy stored in scenarioCardUniqueId, set by a card button or kept from
            // before the grow tree.
            var userCard = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.scenarioCardUniqueId);
            var card = Singleton<MasterData>.instance.GetCardById(userCard.cardId);



            // Running episode number, advanced only for stories that pass IsViewScenario, so
            // labels stay consecutive when sorts are skipped.
            int count = 1;


            if (card != null)
            {
                // 追加
                var cardBaseImaga = Utility.Instantiate(cardBase, imageCard.transform, true, string.Empty);
                cardBaseImaga.GetComponent<ImageBaseCard>().SetCardGraphic_User(userCard, imageCard.gameObject);
                cardBaseImaga.GetComponent<ImageBaseCard>().SetImageBaseScale(imageCard.gameObject);

                foreach (var cardScenario in Singleton<MasterData>.instance.GetCardScenariosByCardId(card.id))
                {
                    if (!IsViewScenario(cardScenario.sort, card.rarity, userCard.evolution))
                    {
                        continue;
                    }

                    // isGet marks a story the user has a record for; isNew marks one whose record
                    // count is 0.
                    var isGet = Singleton<UserData>.instance.userScenarioPartner.Count(elem => elem.m_scenario_id == cardScenario.id) > 0;
                    var isNew = Singleton<UserData>.instance.userScenarioPartner.Count(elem => elem.count == 0 && elem.m_scenario_id == cardScenario.id) > 0;

                    var obj = Utility.Instantiate(mCharacterScenarioButton, mContentsScenarioList, true, string.Format("{0}", cardScenario.m_partner_card_id));
                    var component = obj.GetComponent<CharacterScenarioButton>();
                    // The callback given to Set stores the card for training and opens the grow
                    // tree; the play action is attached separately by AddButtonEvent.
                    component.Set(cardScenario.title, isGet, isNew, cardScenario.group_id, GetTextCount(count, cardScenario.sort, card.rarity), () =>
                    {
                        Singleton<UserData>.instance.selectTrainingCardId = Singleton<UserData>.instance.scenarioCardUniqueId;
                        ScreenManager.instance.Next(ScreenName.CharaGrowTree);
                    });

                    var isInduction = this.IsInductionScenario(card.rarity, cardScenario.sort);

                    // Incremented after GetTextCount has used it, so the first visible story is
                    // episode 1.
                    ++count;

                    this.AddButtonEvent(component.ButtonScenario,cardScenario.sheet,cardScenario.id,isInduction);
                }
            }
        }

        // 親密度更新に使うストーリーか
        private bool IsInductionScenario(int rarity, int sort)
        {
            // e.g. rarity 5 with sort 6 gives true, rarity 3 with sort 4 gives true, and rarity 1
            // gives false for every sort.
            if (rarity >= 4)
            {
                // 第4話 or 第6話
                if (sort == INDUCTION_RARITY_4_1 || sort == INDUCTION_RARITY_4_2)
                {
                    return true;
                }
            }
            if (rarity == 2 || rarity == 3)
            {
                if (sort == INDUCTION_RARITY_2OR3)
                {
                    return true;
                }
            }
            return false;
        }

        //話数と_side_が入り混じるため補正
        private string GetTextCount(int count, int sort, int rarity)
        {
            // The label defaults to the running episode number, and the side sort replaces it with
            // "Side"; e.g. a rarity 4 card showing sorts 1, 2, 7 in that order gets 1話, 2話, Side,
            // and the count still advances for the Side entry.
            string side = string.Empty;
            side = string.Format("{0}話", count);
            if (rarity >= 4)
            {
                if (sort == SIDE_RARITY_4)
                {
                    side = "Side";
                }
            }
            else if (rarity == 2 || rarity == 3)
            {
                if (sort == SIDE_RARITY_2OR3)
                {
                    side = "Side";
                }
            }
            return side;
        }

        private bool IsViewScenario(int sort, int rarity, EVOLUTION evolution)
        {
            // Only rarity 4 and up filters by evolution: normal copies see sorts 1, 2 and side 7,
            // the uke branch adds 3 and 4, and the seme branch adds 5 and 6; lower rarities and
            // any other evolution value see every story.
            if (rarity >= 4)
            {
                switch (evolution)
                {
                    case EVOLUTION.NORMAL: return sort == 1 || sort == 2 || sort == SIDE_RARITY_4;
                    case EVOLUTION.UKE_BEFORE:
                    case EVOLUTION.UKE: return sort == 1 || sort == 2 || sort == 3 || sort == 4 || sort == SIDE_RARITY_4;
                    case EVOLUTION.SEME_BEFORE:
                    case EVOLUTION.SEME: return sort == 1 || sort == 2 || sort == 5 || sort == 6 || sort == SIDE_RARITY_4;
                    default: break;
                }

            }

            return true;
        }


        /// <summary>
        /// ボタンクリック
        /// </summary>
        public void OnCardButton(GameObject go)
        {
            int n;
            // Objects whose name is not an integer are ignored; the parsed value is not used
            // further.
            if (!int.TryParse(go.name, out n)) { return; }

            // コントロール
            go.GetComponent<ChildrenManager>().OnActiveButton();
        }

        //左右ボタン制御
        private void ViewArrow()
        {
            // The right arrow hides on the last page and the left arrow on the first, so with a
            // single character both hide.
            mButtonRight.gameObject.SetActive((page != maxPage));
            mButtonLeft.gameObject.SetActive((page != 0));
        }

        /// <summary>
        /// シナリオ再生
        /// </summary>
        public void OnPlayButton(GameObject go)
        {
            int n;
            // The object's name is the card scenario id, whose sheet is the scenario label to
            // play.
            if (!int.TryParse(go.name, out n)) { return; }
            SoundManager.instance.playSe(SE.ENTER);
            string scenarioLabel = Singleton<MasterData>.instance.GetCardScenarioById(n).sheet;
            StartCoroutine(coStartScenario(scenarioLabel, n, go));
        }

        private IEnumerator coStartScenario(string scenarioLabel, int scenarioId, GameObject button, bool isInduction = false)
        {
            // Stops with a dialog when the engine has no scenario data for the label.
            if (IXVEBEXManager.instance.advEngine.DataManager.FindScenarioData(scenarioLabel) == null)
            {
                IXVEBEXManager.instance.CreateOkDialog("物語", "存在しない物語です", "OK", null);
                yield break;
            }

            // Without the R18 flag, a label containing any entry of Define.RATING_WORDS is refused
            // before anything is marked as read.
            if (!APIManager.instance.isR18)
            {
                // NGワードを含んだら再生しない
                foreach (var NG in Define.RATING_WORDS)
                {
                    if (scenarioLabel.Contains(NG))
                    {
                        IXVEBEXManager.instance.CreateOkDialog("物語", "再生できない物語です", "OK", null);
                        yield break;
                    }
                }
            }

            // BGM停止し、既読
            SoundManager.instance.stopBgm();
            // Read is reported before playback, then the button's New badge is hidden, so the
            // button must have a child named ImageNew.
            yield return APIManager.instance.APIScenarioRead(scenarioId, 3);

            button.transform.Find("ImageNew").gameObject.SetActive(false);

            // Canvasの無効化
            IXVEBEXManager.instance.screenRootCanvas.enabled = false;
            // シナリオ再生
            IXVEBEXManager.instance.advEngine.JumpScenario(scenarioLabel);

            // 終了まで待つ
            while (!IXVEBEXManager.instance.advEngine.IsEndScenario)
            {
                yield return null;
            }
            // After the scenario ends, user scenario state is fetched again, then the canvas and
            // home music are restored; the story list is not rebuilt here.
            yield return APIManager.instance.APIGetUserScenario();

            // Canvasの復活
            IXVEBEXManager.instance.screenRootCanvas.enabled = true;
            SoundManager.instance.playBgmByAudioClip(AssetBundleManger.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0f, 56.47f, 11.294f), true);
            // 誘導ダイアログが必要か
            if (isInduction && InductionData.IsViewInduction(InductionData.TYPE.SCENARIO))
            {
                // Shown only for induction stories, and only when InductionData allows this dialog
                // type.
                InductionData.SetDialog(InductionData.TYPE.SCENARIO, InductionData.GetURL(), IXVEBEXManager.ModalDialogType.OS);
            }
        }

        /// <summary>
        /// カードの切り替え
        /// </summary>
        private void CardChange(int _cardId)
        {

            // Fades the overlay in, rebuilds the card list under it, then fades out; raycastTarget
            // on the overlay blocks input through both tweens and is cleared only when the
            // fade-out completes.
            SoundManager.instance.playSeByAssetBundlep(AB_SE.PAGE);
            // Canvasの無効化
            mImageFade.raycastTarget = true;

            // DOTween
            DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 1F, Define.SCENARIO_FADE).OnComplete(() =>
            {
                listCardId.Clear();
                ViewCardList();

                DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 0F, Define.SCENARIO_FADE).OnComplete(() =>
                {
                    mImageFade.raycastTarget = false;
                });
            });
        }
        /// <summary>
        /// キャラクターの切り替え
        /// </summary>
        private void CharacterChange(int _characterId)
        {
            SoundManager.instance.playSeByAssetBundlep(AB_SE.PAGE);
            // The new character is stored before the fade, so ViewCardList, which runs once the
            // screen is covered, draws it; the arrows update at once from page, which callers set
            // first.
            Singleton<UserData>.instance.scenarioCharacterId = _characterId;
            // Canvasの無効化
            mImageFade.raycastTarget = true;
            ViewArrow();

            // DOTween
            DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 1F, Define.SCENARIO_FADE).OnComplete(() =>
            {
                ViewCardList();
                listCardId.Clear();

                DOTween.ToAlpha(() => mImageFade.color, color => mImageFade.color = color, 0F, Define.SCENARIO_FADE).OnComplete(() =>
                {
                    mImageFade.raycastTarget = false;
                });
            });
        }

        /// <summary>
        /// 左右キャラ切り替え
        /// </summary>
        public void RightButton()
        {
            // Bounds come from listCharacterId, so with an empty list neither button does
            // anything.
            if (page >= (listCharacterId.Count - 1)) { return; }
            ++page;
            CharacterChange(listCharacterId[page]);
        }
        public void LeftButton()
        {
            if (page <= 0) { return; }
            --page;
            CharacterChange(listCharacterId[page]);
        }

        private void StartScenario(string sheet, int scenarioId, GameObject button, bool isInduction)
        {
            StartCoroutine(coStartScenario(sheet, scenarioId, button, isInduction));
        }

        private void AddButtonEvent(Button button, string sheet, int scenarioId, bool isInduction)
        {
            // sheet, scenarioId and isInduction are captured per button, so each story button
            // plays its own scenario; the button's own GameObject is passed so its New badge can
            // be hidden.
            button.onClick.AddListener(() =>
             {
                 SoundManager.instance.playSe(SE.ENTER);

                 StartScenario(sheet, scenarioId, button.gameObject, isInduction);
             });
        }
        private void AddButtonEvent(Button button, int _characterId)
        {
            button.onClick.AddListener(() =>
             {
                 //カードボタンをおしたら
                 this.page = listCharacterId.IndexOf(_characterId);
                 // page is synced to the character's index before switching, so the arrows match
                 // the new character.
                 this.CharacterChange(_characterId);
             });
        }
        private void AddButtonEventCardId(Button button, int _cardId)
        {
            button.onClick.AddListener(() =>
            {
                this.CardChange(_cardId);
            });
        }

    }

}
