/*
 * Builds the gacha result screen. After a draw it lays out a tile for each card result inside a
 * content grid, and an icon for each item result unless the category is personal. Cards of rarity
 * 4 or higher get labels showing the change in maximum level from limit breaks, or exchange-item
 * counts, and every card tile can open a card detail view. ScreenStart runs first and calls
 * CreateResultCard, which ends by calling SetUpButtons to decide whether the continue button can
 * play the same gacha again; Update then shows the buttons once OtherData reports that the result
 * animation has finished. Draw results, owned cards and card master data come from the OtherData,
 * UserData and MasterData singletons, while PlayerPrefs holds the selected gacha category and
 * index used to look up the gacha entry in listgacha. CreatePresentResultCard is a separate public
 * entry that builds tiles from the stock, new-card, limit-break and exchange lists for the
 * present-box case.
 */
using UnityEngine;
using System.Collections;
using static BL.Utility;
using System.Collections.Generic;
using DG.Tweening;
using BL;
using System.Linq;
using UnityEngine.UI;

namespace BL
{

    /// <summary>
    /// The static fields below (gachatype, cardnum, isSkip) are shared by every instance of this
    /// screen, so values set through the setters stay available after the screen is replaced by a
    /// new result screen.
    /// </summary>
    public class GachaResult : ScreenBase
    {
        private List<GameObject> card = new List<GameObject>() ;
        private static GACHATYPE gachatype ;
        /// <summary>
        /// SetCardNum and SetPlaycount both write this one field, so GetPlaycount returns whichever
        /// value was set last.
        /// </summary>
        private static int cardnum ;
        [HideInInspector]
        public MD.GachaResult jsonData;

        /// <summary>
        /// Read through GetGachaAnimeSkip and set through SetGachaAnimeSkip; OnGachaButton resets
        /// it to false before leaving.
        /// </summary>
        private static bool isSkip ;
        private string method ;
        [SerializeField]
        private GameObject resuleanime ;
        [SerializeField]
        private GameObject resultcard ;
        [SerializeField]
        private Text Limitbreakinfo ;
        [SerializeField]
        private GameObject contents ;
        [SerializeField]
        private GameObject detail ;
        [SerializeField]
        private UnityEngine.UI.Button closebutton ;
        [SerializeField]
        private UnityEngine.UI.Button continuebutton ;
        [SerializeField]
        private UnityEngine.UI.Button limitbreakbutton ;
        [SerializeField]
        private GachaDialog gachadialog ;
        [SerializeField]
        private UnityEngine.UI.Image imagenew ;
        [SerializeField]
        private GameObject limitbreak ;
        [SerializeField]
        private GameObject exchangeitem ;
        [SerializeField]
        private GameObject mCantTouchArea ;
        [SerializeField]
        private GameObject mitemicon ;

        /// <summary>
        /// The animation and the tiles are built only when the current screen is GachaResult;
        /// otherwise no tiles are built here. In both cases the global menu, header and both
        /// buttons are hidden afterwards.
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            if( SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult )
            {
                GameObject gameobject = Instantiate( resuleanime.gameObject ) as GameObject;
                // Passing false to SetParent keeps the clone's local layout instead of its world
                // position, so it sits correctly inside the front canvas.
                gameobject.transform.SetParent( SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform , false ) ;
                // CreateResultCard calls SetUpButtons, which may activate buttons, but the two
                // SetActive(false) calls below run afterwards, so both buttons stay hidden until
                // Update turns them on.
                CreateResultCard() ;
            }

            SingletonMonoBehaviour<ScreenManager>.instance.GetGlobalMenu().GetComponent<GlobalMenu>().SetActive( false ) ;
            SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu( false ) ;
            // Draws of more than ten results set the grid's fixed constraint to 5; for example 11
            // results gives a constraint of 5, while 10 keeps the prefab's value.
            if (10 < Singleton<OtherData>.instance.gacharesults.Count)
            {
                contents.gameObject.GetComponent<GridLayoutGroup>().constraintCount = 5;
            }
            closebutton.gameObject.SetActive(false);
            continuebutton.gameObject.SetActive(false);
            yield break ;
        }

        /// <summary>
        /// Runs every frame. Once OtherData.isResultend is set it shows the close button and
        /// applies the per-category rules; on the present screen it forces close on and continue
        /// off on every frame, overriding anything set earlier.
        /// </summary>
        private void Update()
        {
            if( Singleton<OtherData>.instance.isResultend  )
            {
                closebutton.gameObject.SetActive(true);

                if( SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult )
                {
                    // Continue is activated only for the ticket category. If SetUpButtons moved it
                    // to a far-off position, it becomes active but stays out of view.
                    if (PlayerPrefs.GetInt( Define.PLAYERPREFS_GACHA_CATEGORY ) == (int)ARGUMENTCATEGORY.TICKET )
                    {
                        continuebutton.gameObject.SetActive(true);
                    }

                    // In the personal category a medal or friend-point first result hides close
                    // again in the same frame it was shown, so the blocker is removed but no close
                    // button appears.
                    if( PlayerPrefs.GetInt( Define.PLAYERPREFS_GACHA_CATEGORY ) == (int)ARGUMENTCATEGORY.PERSONAL ) 
                    {
                        //メダルだったら
                        if( Singleton<OtherData>.instance.gacharesults[0].type == (int)Utility.ItemType.MEDAL )
                        {
                            closebutton.gameObject.SetActive(false);
                        }
                        //フレンドポイントだったら
                        if( Singleton<OtherData>.instance.gacharesults[0].type == (int)Utility.ItemType.FRIENDPOINT )
                        {
                            closebutton.gameObject.SetActive(false);
                        }
                    }

                    // Destroying the blocker is what lets the tiles and buttons receive clicks
                    // once the results are ready.
                    Destroy( mCantTouchArea.gameObject ) ;
                }

            }

            if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
            {
                closebutton.gameObject.SetActive(true);
                continuebutton.gameObject.SetActive(false);
                Destroy(mCantTouchArea.gameObject);
            }
        }

        /// <summary>
        /// Item results in the personal category get no icon. In every other category an item icon
        /// is cloned into the grid and filled from the result.
        /// </summary>
        private void ResultItem( MD.GachaResult gr )
        {
            if( PlayerPrefs.GetInt( Define.PLAYERPREFS_GACHA_CATEGORY ) == (int)ARGUMENTCATEGORY.PERSONAL   )
            {
                return ;
            }

            GameObject icon = Instantiate( mitemicon ) as GameObject ;
            icon.transform.SetParent( contents.transform , false ) ;

            icon.GetComponent<ItemIcon>().GachaResultItem( gr ) ;
        }

        /// <summary>
        /// Counts the draw results of the given type; for example results of types CARD, ITEM, CARD
        /// give 2 for CARD.
        /// </summary>
        private int ConditionCount(ItemType itemtype)
        {
            int cardCount = 0;
            foreach (MD.GachaResult result in Singleton<OtherData>.instance.gacharesults)
            {
                if (result.type != (int)itemtype)
                {
                    continue;
                }

                cardCount++;
            }

            return cardCount;
        }


        /// <summary>
        /// Used when the draw is exactly one card. It enlarges the tile by 1.5, so a scale of (1,1)
        /// becomes (1.5,1.5), lowers both buttons to y = -230, and turns off the grid so the tile
        /// keeps its own placement.
        /// </summary>
        private void CardPositionCenter(GameObject obj)
        {
            obj.transform.localScale = new Vector2(obj.transform.localScale.x * 1.5f, obj.transform.localScale.y * 1.5f);
            closebutton.transform.localPosition = new Vector2(closebutton.transform.localPosition.x, -230);
            continuebutton.transform.localPosition = new Vector2(continuebutton.transform.localPosition.x, -230);
            contents.GetComponent<GridLayoutGroup>().enabled = false;
        }

        /// <summary>
        /// Walks the draw results once. Items go to ResultItem; each card gets a tile with sprite,
        /// rarity and attribute, a label chosen by rarity and limit-break state, exchange icons,
        /// and a click listener that opens the detail view. The order of label calls matters
        /// because later SetInfo calls replace earlier ones.
        /// </summary>
        private void CreateResultCard()
        {
            // Counts only rarity-4-plus tiles, whose names become counter plus card id; for
            // example the second such tile for card 1203 is named "11203". Test later finds tiles
            // by these names.
            int cardcnt = 0;
            Singleton<OtherData>.instance.gacharesults.Reverse();
            // The shared list is left reversed, while this local copy is reversed back, so the
            // tiles follow the order the list had before this method ran.
            List<MD.GachaResult> gacharesults =  Singleton<OtherData>.instance.gacharesults.Reverse<MD.GachaResult>().ToList<MD.GachaResult>() ;
            foreach (MD.GachaResult gr in gacharesults)
            {
                if (gr.type != (int)ItemType.CARD)
                {
                    ResultItem( gr ) ;
                    continue;
                }

                GameObject obj = Instantiate(resultcard) as GameObject;
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(contents.transform , false);
                MD.Card card = Singleton<MasterData>.instance.GetCardById(gr.cardId);
                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                // Captured by the click listener below and passed to the detail view, so it must
                // be set before the listener is added.
                bool isExchange = false;

                obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);
                // Centering happens only when the whole draw is a single result and that result is
                // a card.
                if (ConditionCount(ItemType.CARD) == 1 && (Singleton<OtherData>.instance.gacharesults.Count == 1))
                {
                    CardPositionCenter(obj);
                }

                //カードがレアリティ4以上だったら
                if ( 4 <= card.rarity)
                {
                    // Only these tiles get counter-based names; lower-rarity tiles keep the
                    // default clone name, so Test cannot find them by name.
                    obj.name = cardcnt.ToString() + card.id;
                    cardcnt++;
                    // True when the first or second owned copy of this card is still below the
                    // maximum rebirth for its rarity; that gives the red label, otherwise a white
                    // "." label.
                    if (GetBranchDestination(card.id))
                    {
                        obj.GetComponent<ResultCard>().SetInfo("限界突破可能01", (int)Define.ResultCard.INFOCOLOR.RED, false);
                    }
                    else
                    {
                        obj.GetComponent<ResultCard>().SetInfo(".", (int)Define.ResultCard.INFOCOLOR.WHITE, false);
                    }

                    // An empty string means there is no exchange entry for this card. Otherwise
                    // isExchange is set for this card's detail button.
                    string limitbreakcondition = LimitBreakItem(card.id);
                    if( limitbreakcondition != string.Empty )
                    {
                        bool flag = limitbreakcondition != string.Empty ? false : true ;
                        obj.GetComponent<ResultCard>().SetInfo(string.Empty, (int)Define.ResultCard.INFOCOLOR.BLUE, flag );
                        isExchange = true;
                    }

                    // Adds one exchange icon for each item row of the first matching exchange
                    // entry; it does nothing when the card has no entry.
                    ExchangeItem(card.id, obj);
                }

                // Runs after the rarity labels, so a new card's cleared label or its level-change
                // label replaces them.
                NewIconOrRevirthIcon(card, obj);
                // The loop below does not break, so when several owned copies share this card id,
                // the last one supplies the levels.
                int index = 0;

                //転生条件に達していたら
                if (gr.rebirth < 4)
                {
                    // Reached when the result's rebirth value is below 4; any other value falls to
                    // the red label in the else branch.
                    for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
                    {
                        if (Singleton<UserData>.instance.userCards[i].cardId == card.id)
                        {
                            index = i;
                        }
                    }

                    int materials = 0;
                    bool isMatch = false;
                    // Uses the first limit-break entry for this card that is not marked as a
                    // sample and stops there. Entries are changed in place, so repeat copies of
                    // the same card in one draw step through the counter.
                    foreach (MD.GachaResult data in Singleton<OtherData>.instance.gachalimitbreak)
                    {
                        if (isMatch)
                        {
                            break;
                        }

                        if (data.cardId == card.id)
                        {
                            // A material of -1 marks the entry as a sample, so it skips the level
                            // display and takes the exchange-label branch.
                            if (data.material == -1)
                            {
                                data.isSample = true;
                            }

                            //レアリティ4以上の限界突破のOldMaxLvとNewMaxLvの表示
                            if (!data.isSample)
                            {
                                if (data.rebirthcnt == 0)
                                {
                                    // The counter is seeded from material on first use. Example
                                    // with material 3 and a current maximum of 90: the first tile
                                    // shows 75 ⇒ 80, the second 80 ⇒ 85, and the third 85 ⇒
                                    // GetMaxLevel().
                                    data.rebirthcnt = data.material;
                                }

                                materials = data.rebirthcnt;
                                isMatch = true;
                                // Each remaining step takes 5 levels off the maximum for the
                                // current rebirth count, which gives the level before this copy
                                // was applied.
                                int oldMaxLv = Singleton<UserData>.instance.userCards[index].GetMaxLevelByRebirthCount(Singleton<UserData>.instance.userCards[index].rebirthCount) - (materials * 5);
                                data.rebirthcnt--;
                                int newMaxLv = new int();
                                if (data.rebirthcnt == 0)
                                {
                                    //ガチャ後カードの最大レベル
                                    newMaxLv = Singleton<UserData>.instance.userCards[index].GetMaxLevel();
                                    // maxribirth is indexed by rarity minus one, so a rarity-4
                                    // card reads entry 3. When the counter reaches zero, the entry
                                    // becomes a sample if its rebirth value equals that maximum.
                                    int genkai_toppa_max = Singleton<OtherData>.instance.maxribirth[Singleton<UserData>.instance.userCards[index].rarity - 1].rebirth;
                                    data.isSample = genkai_toppa_max == data.rebirth ? true : false;
                                }
                                else if (0 < data.rebirthcnt)
                                {
                                    //最大レベルを表示する
                                    newMaxLv = Singleton<UserData>.instance.userCards[index].GetMaxLevelByRebirthCount(Singleton<UserData>.instance.userCards[index].rebirthCount) - (data.rebirthcnt * 5);
                                }
                                string oldNewMaxLv = string.Format("MAXLv{0} ⇒ {1}", oldMaxLv.ToString(), newMaxLv.ToString());
                                obj.GetComponent<ResultCard>().SetInfo(oldNewMaxLv.ToString(), (int)Define.ResultCard.INFOCOLOR.RED, true);

                                // Reached when the counter started at zero, for example a material
                                // of 0: the counter is seeded with 0 and then decremented to -1.
                                // In that case the exchange label replaces the level text when one
                                // exists, and exchange icons are added.
                                if (data.rebirthcnt < 0 )
                                {
                                    string limitbreakcondition = LimitBreakItem(card.id) ;
                                    if ( limitbreakcondition != string.Empty )
                                    {
                                        oldNewMaxLv = limitbreakcondition ;
                                        bool flag = limitbreakcondition != string.Empty ? false : true ;
                                        obj.GetComponent<ResultCard>().SetInfo(oldNewMaxLv.ToString(), (int)Define.ResultCard.INFOCOLOR.BLUE, flag);
                                    }

                                    ExchangeItem(card.id, obj);
                                }
                            }
                            else if (data.isSample)
                            {
                                // Sample entries show only the exchange count in blue, and still
                                // add their exchange icons.
                                string limitbreakcondition = LimitBreakItem(card.id);
                                if (limitbreakcondition != string.Empty)
                                {
                                    string oldNewMaxLv = limitbreakcondition;
                                    bool flag = limitbreakcondition != string.Empty ? false : true;
                                    obj.GetComponent<ResultCard>().SetInfo(oldNewMaxLv.ToString(), (int)Define.ResultCard.INFOCOLOR.BLUE, flag);
                                }
                                ExchangeItem(card.id, obj);
                            }

                        }

                    }
                }
                else
                {
                    // Results whose rebirth value is 4 or more show this red label and skip the
                    // level display.
                    obj.GetComponent<ResultCard>().SetInfo("限界突破可能", (int)Define.ResultCard.INFOCOLOR.RED, false);
                }

                // Ends up holding the last owned card with this card id, or a new UserCard when
                // none matches; the click listener reads its uniqueId.
                UserCard tmp_user_card = new UserCard();
                foreach( UserCard user_card in Singleton<UserData>.instance.userCards )
                {
                    if( user_card.cardId != card.id )
                    {
                        continue ;
                    }
                    tmp_user_card = user_card ;
                }
                // Each click plays the enter sound, clones the detail view under the front layer
                // and gives it the tile's name.
                obj.GetComponent<Button>().onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER, 0, false);
                    GameObject detail_obj = Instantiate(detail) as GameObject;
                    detail_obj.GetComponent<UserCardDetail>().SetCardDetailForRebirth( tmp_user_card.uniqueId, EVOLUTION.NORMAL, false , isExchange , null ) ;
                    detail_obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform , false);
                    detail_obj.name = obj.name;
                });



            }

            // Button setup reads gacharesults and PlayerPrefs, so it runs after all tiles exist.
            SetUpButtons() ;
        }
        /// <summary>
        /// Chooses the button layout by category and gacha type. Personal and convertible
        /// categories hide continue and center close. Step-up gachas return early after their own
        /// stock check. Other gachas keep continue only when the gacha has a limit and is not
        /// buy-only.
        /// </summary>
        private void SetUpButtons()
        {
            limitbreakbutton.gameObject.SetActive(false);
            // Close always returns to the Gacha screen; Update decides whether the button is
            // visible.
            closebutton.onClick.AddListener(() =>
            {
                SingletonMonoBehaviour<ScreenManager>.instance.Back( ScreenName.Gacha ) ;
            });


            if ( PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == (int)ARGUMENTCATEGORY.PERSONAL )
            {
                // Takes a snapshot of owned cards before any later draw so later screens can tell
                // which cards are new.
                GetUserCardsBeforeGacha();
                continuebutton.gameObject.SetActive(false);
                closebutton.transform.localPosition = new Vector2(0, closebutton.transform.localPosition.y);
            }

            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == (int)ARGUMENTCATEGORY.CONVERTIBLE )
            {
                continuebutton.gameObject.SetActive(false);
                // A friend-point first result hides close in the convertible category, matching
                // the personal-category rule in Update.
                if (Singleton<OtherData>.instance.gacharesults[0].type == (int)ItemType.FRIENDPOINT )
                {
                    closebutton.gameObject.SetActive(false);
                }
                closebutton.transform.localPosition = new Vector2(0, closebutton.transform.localPosition.y);
            }

            //ステップアップガチャ用 一回目の表示は問答無用で表示されない
            if (isStepUpGacha())
            {
                // The category and index read here are the same keys used by CheckLimit and the
                // other type checks.
                int category = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY);
                int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID);
                // Example: a limit_count of 5 gives a stock of 4; once multiple_play_count reaches
                // 4, continue is moved away, otherwise the step-up data is fetched first.
                int stock = Singleton<OtherData>.instance.listgacha[category][num].limit_count - 1;

                Debug.Log(stock + "<=" + Singleton<OtherData>.instance.listgacha[category][num].multiple_play_count);

                //ガチャ回数 = ストック数 だったら
                if (stock <= Singleton<OtherData>.instance.listgacha[category][num].multiple_play_count)
                {
                    // Moving the button instead of deactivating it keeps it out of view even after
                    // Update calls SetActive(true) on it.
                    continuebutton.transform.position = new Vector2(9999, 999);
                    closebutton.transform.localPosition = new Vector2(0, closebutton.transform.localPosition.y);
                }
                else
                {
                    //ステップアップステップをアルゴリズム処理
                    StartCoroutine(OnceGachaData());
                }

                return;
            }

            //ストック数の判定をする
            if ( false == CheckLimit() || isBuyOnlyGacha() )
            {
                // Taken when CheckLimit is false, meaning a non-zero limit_count, or when the
                // gacha type is buy-only; in both cases no continue listener is added.
                continuebutton.transform.position = new Vector2(9999, 999);
                closebutton.transform.localPosition = new Vector2(0, closebutton.transform.localPosition.y);
            }
            else
            {
                // The listener acts only in the ticket category. It takes the owned-card snapshot
                // before OnceAgain opens the confirmation dialog.
                continuebutton.onClick.AddListener(() =>
                {
                    if (continuebutton.gameObject == null)
                    {
                        return;
                    }

                    SoundManager.instance.playSe(SE.ENTER, 0, false);
                    if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == (int)ARGUMENTCATEGORY.TICKET )
                    {
                        GetUserCardsBeforeGacha();
                        StartCoroutine(OnceAgain());
                    }

                });
            }
        }

        /// <summary> ステップアップガチャの初期処理 </summary>
        private IEnumerator OnceGachaData()
        {
            // The continue listener is added only after APIGetGachaType finishes, so clicks during
            // the request do nothing.
            Debug.Log( "StartCorutine" ) ;
            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetGachaType());
            Debug.Log( "EndCorutine" ) ;

            continuebutton.onClick.AddListener(() =>
            {
                if (continuebutton.gameObject == null)
                {
                    return;
                }

                SoundManager.instance.playSe(SE.ENTER, 0, false);
                if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) == (int)ARGUMENTCATEGORY.TICKET)
                {
                    GetUserCardsBeforeGacha();
                    StartCoroutine(OnceAgain());
                }

            });

        }


        /// <summary>
        /// Hides continue only when CheckLimit is true and the gacha is not step-up; in every other
        /// case it leaves the buttons unchanged.
        /// </summary>
        private void DeleteCotinueButton()
        {
            if ( !CheckLimit() || isStepUpGacha() )
            {
                return ;
            }
            continuebutton.gameObject.SetActive(false);
            closebutton.transform.localPosition = new Vector2(0, closebutton.transform.localPosition.y);
        }

        private bool CheckLimit()
        {
            //Master由来の数値でStockをしており
            //ガチャテーブルの中にいるLimit情報 を使用。
            //無制限ストックは 0

            int personalCategory = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) ;
            int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID) ;

            // A limit_count of 0 means unlimited and returns true; any other value returns false.
            int limit_cnt = Singleton<OtherData>.instance.listgacha[ personalCategory ][num].limit_count ;
            return limit_cnt == 0 ? true : false ;
        }

        private bool isStepUpGacha()
        {

            //Master由来のステップアップ式ガチャのストック表示をしている
            int personalCategory = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) ;
            int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID) ;

            // Looks up the current gacha with the same PlayerPrefs category and index pair; only
            // the STEPUP type returns true.
            TESTGACHA type = Singleton<OtherData>.instance.listgacha[ personalCategory ][ num ].type ;
            return type == TESTGACHA.STEPUP ? true : false ;
        }

        private bool isBuyOnlyGacha()
        {
            int personalCategory = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY) ;
            int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID) ;

            // Only the BUYONLY type returns true; SetUpButtons uses this to keep continue out of
            // view.
            TESTGACHA type = Singleton<OtherData>.instance.listgacha[ personalCategory ][ num ].type ;
            return type == TESTGACHA.BUYONLY ? true : false ;
        }

        /// <summary>
        /// Each new-card entry with this card id is handled; the loop does not stop at the first
        /// match.
        /// </summary>
        private void NewIconOrRevirthIcon(MD.Card card, GameObject obj)
        {
            //新規ガチャカードを検索する
            for (int i = 0; i < Singleton<OtherData>.instance.gachanewcards.Count; i++)
            {
                if (Singleton<OtherData>.instance.gachanewcards[i].cardId != card.id)
                {
                    continue;
                }

                //転生がfalseだったら
                if (!Singleton<OtherData>.instance.gachanewcards[i].isRebirth)
                {
                    // A first-time card shows the NewIcon child and clears the label text in
                    // white.
                    Image img = obj.transform.Find("NewIcon").GetComponent<Image>();
                    img.enabled = true;
                    obj.GetComponent<ResultCard>().SetInfo(string.Empty, (int)Define.ResultCard.INFOCOLOR.WHITE, false);
                }
                else if (Singleton<OtherData>.instance.gachanewcards[i].isRebirth)
                {
                    // Entries already marked as rebirth get the level-change label instead of the
                    // new icon.
                    NewCardLimitBreak(i, card, obj);
                }

                //前回転生したカードだったら
                if (0 < Singleton<OtherData>.instance.gachanewcards[i].material)
                {
                    // Marking the entry after it is displayed makes the next tile of the same card
                    // in this draw take the level-change path. Example with material 1: the first
                    // copy shows NEW, the second shows the level change.
                    Singleton<OtherData>.instance.gachanewcards[i].isRebirth = true;
                }
            }


        }

        ///<summary>新規ガチャレアリティ4以上限界突破カード</summary>        
        private void NewCardLimitBreak(int a, MD.Card cd, GameObject obj)
        {
            // As in CreateResultCard, the last owned copy with this card id supplies the levels,
            // and index stays 0 when there is no match.
            int index = 0;
            //カードの番号を取得してくる
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == cd.id)
                {
                    index = i;
                }
            }

            // Example with rebirthcnt 0 and material 2: the first call shows max(0) ⇒ max(1), the
            // second max(1) ⇒ max(2), and the third, no longer below material, shows max(2) ⇒
            // GetMaxLevel().
            int oldRebirthCnt = Singleton<OtherData>.instance.gachanewcards[a].rebirthcnt;
            int oldMaxLv = Singleton<UserData>.instance.userCards[index].GetMaxLevelByRebirthCount(oldRebirthCnt);
            int newMaxLv = 0;
            if (Singleton<OtherData>.instance.gachanewcards[a].rebirthcnt < Singleton<OtherData>.instance.gachanewcards[a].material)
            {
                Singleton<OtherData>.instance.gachanewcards[a].rebirthcnt++;
                newMaxLv = Singleton<UserData>.instance.userCards[index].GetMaxLevelByRebirthCount(Singleton<OtherData>.instance.gachanewcards[a].rebirthcnt);
            }
            else
            {
                //新規かつ 限界突破済みのたたの新規ガチャカードだった時
                newMaxLv = Singleton<UserData>.instance.userCards[index].GetMaxLevel();
            }

            string oldNewMaxLv = string.Format("MAXLv{0} ⇒ {1}", oldMaxLv.ToString(), newMaxLv.ToString());
            obj.GetComponent<ResultCard>().SetInfo(oldNewMaxLv.ToString(), (int)Define.ResultCard.INFOCOLOR.RED, true);

            //新規ガチャレアリティ4以上限界突破カード交換アイテム
            for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
            {
                if (Singleton<OtherData>.instance.limitBreakItemCard[i].card_id == cd.id )
                {
                    GameObject item = Instantiate( exchangeitem ) as GameObject;
                    item.GetComponent<LimitBreakItem>().SetItemIcon(i, 0, cd.id, obj.GetComponent<ResultCard>().GetContents());
                }
            }
        }

        /// <summary>
        /// Only the first exchange entry matching the card id is used; it produces one icon for
        /// each of its item rows, so an entry with 3 rows adds 3 icons to the tile.
        /// </summary>
        private void ExchangeItem(int cardid, GameObject obj)
        {

            bool isFlag = false;
            //限界突破交換アイテムカード
            for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
            {
                if (Singleton<OtherData>.instance.limitBreakItemCard[i].card_id == cardid && !isFlag)
                {
                    for (int j = 0; j < Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData.Count; j++)
                    {
                        GameObject item = Instantiate( exchangeitem ) as GameObject ;
                        item.GetComponent<LimitBreakItem>().SetItemIcon(i, j, cardid, obj.GetComponent<ResultCard>().GetContents());
                    }
                    isFlag = true;
                }
            }
        }

        /// <summary>
        /// Collects the owned copies of the card in list order. The caller must own at least one
        /// copy, because entry 0 is read without a check. The result is true when the first or
        /// second copy is still below the rarity's rebirth maximum.
        /// </summary>
        private bool GetBranchDestination( int cardId )
        {
            //同種の枚数が違うカードの検索
            List<UserCard> usercardkanles = new List<UserCard>();
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == cardId)
                {
                    usercardkanles.Add(Singleton<UserData>.instance.userCards[i]);
                }
            }

            // For example a rarity-5 card reads maxribirth[4].
            int maxribirth = Singleton<OtherData>.instance.maxribirth[usercardkanles[0].GetRarity() - 1].rebirth;
            if (usercardkanles[0].rebirthCount < maxribirth || (1 < usercardkanles.Count && usercardkanles[1].rebirthCount < maxribirth))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Same check as GetBranchDestination, but it returns false when no copy is owned and
        /// always compares against maxribirth[0], whatever the rarity.
        /// </summary>
        private bool GetBranchDestination2(int cardId)
        {
            //同種の枚数が違うカードの検索
            List<UserCard> usercardkanles = new List<UserCard>();
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == cardId)
                {
                    usercardkanles.Add(Singleton<UserData>.instance.userCards[i]);
                }
            }

            if (usercardkanles.Count < 1)
            {
                return false;
            }

            int maxribirth = Singleton<OtherData>.instance.maxribirth[0].rebirth;
            if (usercardkanles[0].rebirthCount < maxribirth || (1 < usercardkanles.Count && usercardkanles[1].rebirthCount < maxribirth))
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Clears the static skip flag before returning to the Gacha screen, so the next draw shows
        /// its animation unless the flag is set again.
        /// </summary>
        public void OnGachaButton()
        {
            isSkip = false;
            SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.Gacha);
        }

        #region プレゼントから起動したガチャ結果
        /// <summary>
        /// Builds tiles from four lists in turn: stock card ids, new cards, limit-break results and
        /// exchange-item cards. Every tile is enlarged by 1.5 with the grid turned off and the
        /// buttons lowered, then the method leaves only a centered close button.
        /// </summary>
        public void CreatePresentResultCard()
        {
            // Names rarity-4-plus stock tiles as counter plus card id, like CreateResultCard, so
            // Test can find them later.
            int cardcnt = 0;
            Singleton<OtherData>.instance.gacharesults.Reverse();
            //ガチャストックカードだったら
            for (int i = 0; i < Singleton<OtherData>.instance.gachastock.Count; i++)
            {
                GameObject obj = Instantiate(resultcard) as GameObject;
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(contents.transform, false);
                MD.Card card = Singleton<MasterData>.instance.GetCardById(Singleton<OtherData>.instance.gachastock[i]);
                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.transform.localScale = new Vector2(obj.transform.localScale.x * 1.5f, obj.transform.localScale.y * 1.5f);
                closebutton.transform.localPosition = new Vector2(closebutton.transform.localPosition.x, -230);
                continuebutton.transform.localPosition = new Vector2(continuebutton.transform.localPosition.x, -230);
                contents.GetComponent<GridLayoutGroup>().enabled = false;
                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);



                //カードがレアリティ4以上だったら
                if (4 <= card.rarity)
                {
                    obj.name = cardcnt.ToString() + card.id;
                    cardcnt++;
                    // Uses the rarity-independent check, so the red label depends only on
                    // maxribirth[0].
                    if (GetBranchDestination2(card.id))
                    {
                        obj.GetComponent<ResultCard>().SetInfo("限界    突破\n可能02", (int)Define.ResultCard.INFOCOLOR.RED, false);
                    }
                    else
                    {
                        obj.GetComponent<ResultCard>().SetInfo(".", (int)Define.ResultCard.INFOCOLOR.WHITE, false);
                    }

                    obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);

                }

                UserCard tmp_user_card = new UserCard();
                foreach( UserCard user_card in Singleton<UserData>.instance.userCards )
                {
                    if( user_card.cardId != card.id )
                    {
                        continue ;
                    }
                    tmp_user_card = ( UserCard )user_card.Clone() ;
                }

                obj.GetComponent<Button>().onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER, 0, false);
                    GameObject detail_obj = Instantiate(detail) as GameObject;
                    tmp_user_card.evolution = EVOLUTION.NORMAL ;
                    detail_obj.GetComponent<UserCardDetail>().SetCardDetailForRebirth( tmp_user_card.uniqueId, EVOLUTION.NORMAL, false , false , null); 
                    detail_obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform , false);
                    detail_obj.name = obj.name;
                });
            }

            //新規の果頂点に達していないカードだったら
            for (int i = 0; i < Singleton<OtherData>.instance.gachanewcards.Count; i++)
            {
                GameObject obj = Instantiate(resultcard) as GameObject;
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(contents.transform, false);
                MD.Card card = Singleton<MasterData>.instance.GetCardById(Singleton<OtherData>.instance.gachanewcards[i].cardId);
                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.transform.localScale = new Vector2(obj.transform.localScale.x * 1.5f, obj.transform.localScale.y * 1.5f);
                closebutton.transform.localPosition = new Vector2(closebutton.transform.localPosition.x, -230);
                continuebutton.transform.localPosition = new Vector2(continuebutton.transform.localPosition.x, -230);
                contents.GetComponent<GridLayoutGroup>().enabled = false;

                if (Singleton<OtherData>.instance.gachanewcards[i].cardId == card.id)
                {
                    // New-card tiles always show the new icon and a cleared white label before
                    // rarity and attribute are applied.
                    Image img = obj.transform.Find("NewIcon").GetComponent<Image>();
                    img.GetComponent<Image>().enabled = true;
                    obj.GetComponent<ResultCard>().SetInfo(string.Empty, (int)Define.ResultCard.INFOCOLOR.WHITE, false);
                    obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);
                }

                UserCard tmp_user_card = new UserCard();
                foreach( UserCard user_card in Singleton<UserData>.instance.userCards )
                {
                    if( user_card.cardId != card.id )
                    {
                        continue ;
                    }
                    tmp_user_card = user_card ;
                }

                obj.GetComponent<Button>().onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER, 0, false);
                    GameObject detail_obj = Instantiate(detail) as GameObject;
                    detail_obj.GetComponent<UserCardDetail>().SetCardDetailForRebirth( tmp_user_card.uniqueId, EVOLUTION.NORMAL, false , false , null); 
                    detail_obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform , false);
                    detail_obj.name = obj.name;
                });
            }


            //新規限界突破ガチャカードだったら
            for (int i = 0; i < Singleton<OtherData>.instance.gachalimitbreak.Count; i++)
            {
                GameObject obj = Instantiate(resultcard) as GameObject;
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(contents.transform, false);
                MD.Card card = Singleton<MasterData>.instance.GetCardById(Singleton<OtherData>.instance.gachalimitbreak[i].cardId);
                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.transform.localScale = new Vector2(obj.transform.localScale.x * 1.5f, obj.transform.localScale.y * 1.5f);
                closebutton.transform.localPosition = new Vector2(closebutton.transform.localPosition.x, -230);
                continuebutton.transform.localPosition = new Vector2(continuebutton.transform.localPosition.x, -230);
                contents.GetComponent<GridLayoutGroup>().enabled = false;

                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);

                //所持か否か
                int usercardIndex = -1;
                for (int j = 0; j < Singleton<UserData>.instance.userCards.Count; j++)
                {
                    if (Singleton<UserData>.instance.userCards[j].cardId == card.id)
                    {
                        usercardIndex = j;
                    }
                }

                if (usercardIndex != -1)
                {
                    int materials = 0;
                    bool isMatch = false;
                    foreach (MD.GachaResult data in Singleton<OtherData>.instance.gachalimitbreak)
                    {
                        if (isMatch)
                        {
                            break;
                        }

                        if (data.cardId == card.id)
                        {
                            // Example with a current maximum of 90 and material 2: the label reads
                            // "MAXLv80⇒" followed by GetMaxLevel(). Unlike CreateResultCard, this
                            // label has no spaces around the arrow.
                            materials = data.material;
                            isMatch = true;
                            int oldMaxLv = Singleton<UserData>.instance.userCards[usercardIndex].GetMaxLevelByRebirthCount(Singleton<UserData>.instance.userCards[usercardIndex].rebirthCount) - (materials * 5);
                            string oldNewMaxLv = string.Format("MAXLv{0}⇒{1}", oldMaxLv.ToString(), Singleton<UserData>.instance.userCards[usercardIndex].GetMaxLevel().ToString());
                            obj.GetComponent<ResultCard>().SetInfo(oldNewMaxLv.ToString(), (int)Define.ResultCard.INFOCOLOR.RED, true);
                            obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);

                            // An exchange entry replaces the level text with its count in blue.
                            string limitbreakcondition = LimitBreakItem(card.id);
                            if (limitbreakcondition != string.Empty)
                            {
                                oldNewMaxLv = limitbreakcondition;
                                bool flag = limitbreakcondition != string.Empty ? false : true;
                                obj.GetComponent<ResultCard>().SetInfo(oldNewMaxLv.ToString(), (int)Define.ResultCard.INFOCOLOR.BLUE, flag);
                            }

                            ExchangeItem(card.id, obj);

                        }
                    }

                    UserCard tmp_user_card = new UserCard();
                    foreach( UserCard user_card in Singleton<UserData>.instance.userCards )
                    {
                        if( user_card.cardId != card.id )
                        {
                            continue ;
                        }
                        tmp_user_card = user_card ;
                    }
                    obj.GetComponent<Button>().onClick.AddListener(() => {
                        SoundManager.instance.playSe(SE.ENTER, 0, false);
                        GameObject detail_obj = Instantiate(detail) as GameObject;
                        detail_obj.GetComponent<UserCardDetail>().SetCardDetailForRebirth( tmp_user_card.uniqueId, EVOLUTION.NORMAL, false , false , null);
                        detail_obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform , false);
                        detail_obj.name = obj.name;

                    });
                }
            }
            //レアリティ4以上限界突破カード交換アイテム
            for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
            {
                // Each exchange entry gets a tile whose detail view is opened with the exchange
                // flag set to true.
                GameObject obj = Instantiate(resultcard) as GameObject;
                obj.gameObject.SetActive(true);
                obj.transform.SetParent(contents.transform, false);
                MD.Card card = Singleton<MasterData>.instance.GetCardById(Singleton<OtherData>.instance.limitBreakItemCard[i].card_id);
                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.transform.localScale = new Vector2(obj.transform.localScale.x * 1.5f, obj.transform.localScale.y * 1.5f);
                closebutton.transform.localPosition = new Vector2(closebutton.transform.localPosition.x, -230);
                continuebutton.transform.localPosition = new Vector2(continuebutton.transform.localPosition.x, -230);
                contents.GetComponent<GridLayoutGroup>().enabled = false;

                obj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(card.id, ItemType.CARD, CardType.MIDDLE, EVOLUTION.NORMAL);
                obj.GetComponent<ResultCard>().SetCardInfo(card.rarity, (int)card.attribute);

                string limitbreakcondition = LimitBreakItem(card.id);
                if (limitbreakcondition != string.Empty)
                {
                    bool flag = limitbreakcondition != string.Empty ? false : true;
                    obj.GetComponent<ResultCard>().SetInfo(string.Empty, (int)Define.ResultCard.INFOCOLOR.BLUE, flag);

                }

                ExchangeItem(card.id, obj);
                UserCard tmp_user_card = new UserCard();
                foreach( UserCard user_card in Singleton<UserData>.instance.userCards )
                {
                    if( user_card.cardId != card.id )
                    {
                        continue ;
                    }
                    tmp_user_card = user_card ;
                }
                obj.GetComponent<Button>().onClick.AddListener(() => {
                    SoundManager.instance.playSe(SE.ENTER, 0, false);
                    GameObject detail_obj = Instantiate(detail) as GameObject;
                    detail_obj.GetComponent<UserCardDetail>().SetCardDetailForRebirth( tmp_user_card.uniqueId, EVOLUTION.NORMAL, false , true , null);

                    detail_obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform , false);
                    detail_obj.name = obj.name;

                });
            }

            limitbreakbutton.gameObject.SetActive(false);
            continuebutton.gameObject.SetActive(false);
            closebutton.transform.localPosition = new Vector2(0, closebutton.transform.localPosition.y);
            // This close listener restores the global and header menus and destroys everything
            // under the front layer, which also removes this screen when it was placed there.
            closebutton.onClick.AddListener(() =>
            {
                SingletonMonoBehaviour<ScreenManager>.instance.GetGlobalMenu().GetComponent<GlobalMenu>().SetActive( true ) ;
                SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu( true );
                //ホームに戻ったら
                SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform.DestroyChildren();
            });
        }
        #endregion プレゼントから起動したガチャ結果

        /// <summary>
        /// Returns the count of the last item row of the last entry matching the card id, as text.
        /// Rows with counts 3 and 5 give "5"; no match or no rows gives an empty string.
        /// </summary>
        private string LimitBreakItem(int n)
        {
            string limitbreakcondition = string.Empty;
            for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
            {
                if (Singleton<OtherData>.instance.limitBreakItemCard[i].card_id == n)
                {
                    for (int j = 0; j < Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData.Count; j++)
                    {
                        limitbreakcondition = string.Format("{0}", Singleton<OtherData>.instance.limitBreakItemCard[i].limitBreakItemData[j].count.ToString());
                    }
                }
            }

            return limitbreakcondition;
        }

        /// <summary>
        /// Opens a Setup0 dialog for every owned copy of each card in the exchange list.
        /// </summary>
        private void LimitBreakItem()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
            {
                TestSearchLimitBreakCard(Singleton<OtherData>.instance.limitBreakItemCard[i].card_id);
            }
        }

        private void TestSearchLimitBreakCard(int id)
        {
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == id)
                {
                    Debug.Log(Singleton<UserData>.instance.userCards[i].cardId + " /" + id);
                    GameObject item = Instantiate(limitbreak) as GameObject;
                    item.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
                    item.GetComponent<LimitBreakDialog>().Setup0(card);
                }


            }
        }
        /// <summary>
        /// Opens a Setup1 dialog for every owned copy of each limit-break card; a card listed twice
        /// opens its dialogs twice.
        /// </summary>
        public void LimitBreak()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.gachalimitbreak.Count; i++)
            {
                SearchLimitBreakCard(Singleton<OtherData>.instance.gachalimitbreak[i].cardId);
            }
        }

        private void SearchLimitBreakCard(int id)
        {
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == id)
                {
                    GameObject item = Instantiate(limitbreak) as GameObject;
                    item.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
                    item.GetComponent<LimitBreakDialog>().Setup1(card);
                }
            }
        }

        /// <summary>
        /// Opens one Setup2 dialog for the first matching copy whose lookup by unique id returns
        /// the same card, and names the dialog after the list position.
        /// </summary>
        private void SearchStockCard(int id)
        {
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count - 1; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == id)
                {
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);

                    if (Singleton<UserData>.instance.userCards[i].uniqueId == card.uniqueId)
                    {
                        Debug.Log(Singleton<UserData>.instance.userCards[i].cardId + " /" + id);
                        GameObject item = Instantiate(limitbreak) as GameObject;
                        item.name = i.ToString();
                        item.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);
                        item.GetComponent<LimitBreakDialog>().Setup2(card);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// The stored play count maps to ONE only when it equals ONE, and any other value to TEN. A
        /// ticket-used setting equal to COUNT opens the play-count dialog with a non-item play;
        /// otherwise the ticket is checked through the API before the ticket dialog opens.
        /// </summary>
        private IEnumerator OnceAgain()
        {
            int category = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY);
            int num = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID);
            GachaDialog.PLAY playcnt = (GachaDialog.PLAY)(PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, (int)GachaDialog.PLAY.ONE) == (int)GachaDialog.PLAY.ONE ? GachaDialog.PLAY.ONE : GachaDialog.PLAY.TEN);

            if (PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_TICKET_USED) == (int)GachaDialog.GACHA.COUNT)
            {
                GameObject obj = Instantiate(gachadialog.gameObject) as GameObject;
                obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
                obj.GetComponent<GachaDialog>().SetInformationWp(playcnt, category, num, () =>
                {
                    // The callback reads the gacha id again when the dialog confirms, using the
                    // category and index captured when OnceAgain started.
                    int gasyaId =  Singleton<OtherData>.instance.listgacha[category][num].id  ;
                    int playcount = PlayerPrefs.GetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, (int)GachaDialog.PLAY.ONE) == (int)GachaDialog.PLAY.ONE ? (int)GachaDialog.PLAY.ONE : (int)GachaDialog.PLAY.TEN ;
                    StartCoroutine(GachaPlay( gasyaId , ( int )ITEMUSETYPE.NOITEMUNUSE, playcount ));
                });
            }
            else
            {
                int ticketid = Singleton<OtherData>.instance.listgacha[category][num].id ;
                yield return StartCoroutine( SingletonMonoBehaviour<APIManager>.instance.APIGachaCheckTicket(ticketid)) ;

                GameObject obj = Instantiate(gachadialog.gameObject) as GameObject;
                obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
                obj.GetComponent<GachaDialog>().SetInformationTicket(category, num, () =>
                {
                    int gasyaId =  Singleton<OtherData>.instance.listgacha[category][num].id ;
                    int playcount = Singleton<OtherData>.instance.listgacha[category][num].multiple_count ;
                    StartCoroutine(TicketGachaPlay(gasyaId, (int)ITEMUSETYPE.ITEMUSE, 1));
                });
            }
            yield return null;
        }

        /// <summary>
        /// Opens a Setup3 dialog for the first owned copy of each new card.
        /// </summary>
        private void NewCard()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.gachanewcards.Count; i++)
            {
                SearchNewCard(Singleton<OtherData>.instance.gachanewcards[i].cardId);
            }
        }

        private void SearchNewCard(int id)
        {
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == id)
                {
                    GameObject item = Instantiate(limitbreak) as GameObject;
                    item.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
                    item.GetComponent<LimitBreakDialog>().Setup3(card);
                    break;
                }
            }

        }

        private void GetUserCardsBeforeGacha()
        {
            //所持カード新規判定
            Singleton<UserData>.instance.tempuserCards.Clear();
            // The new list holds the same UserCard references, but adding or removing cards in
            // userCards afterwards leaves this snapshot unchanged.
            Singleton<UserData>.instance.tempuserCards = new List<UserCard>(Singleton<UserData>.instance.userCards);

        }

        /// <summary>
        /// Plays the gacha, refreshes cards and items, then replaces the screen with a fresh
        /// GachaResult built from the new data; -1 is passed as the ticket id.
        /// </summary>
        public IEnumerator GachaPlay(int id, int consumetype, int playcount)
        {

            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGachaPlay(id, consumetype, playcount, -1));
            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());

            SingletonMonoBehaviour<ScreenManager>.instance.Replace( ScreenName.GachaResult, null );

            yield return null;
        }

        /// <summary>
        /// Passes a play count of 0 and the ticket item id from OtherData.gachaticket to
        /// GachaPlayTicket.
        /// </summary>
        private IEnumerator TicketGachaPlay(int id, int consumetype, int playcount)
        {
            // GachaPlayTicket already refreshes the cards and items and opens the next result.
            yield return StartCoroutine(GachaPlayTicket(id, (int)ITEMUSETYPE.ITEMUSE, 0 , Singleton<OtherData>.instance.gachaticket.itemId ));
        }

        public IEnumerator GachaPlayTicket(int id, int consumetype, int playcount , int ticket_id )
        {
            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGachaPlay(id, consumetype, playcount , ticket_id ));
            yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());
            // Unlike GachaPlay, this opens the next result through Next rather than Replace.
            SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.GachaResult, null, null);
        }

        /// <summary>
        /// Returns true for zero or more; for example 0 gives true and -1 gives false.
        /// </summary>
        private bool Accounting(int n)
        {
            //商品が余っているか
            bool f = 0 <= n ? true : false ;
            return f ;
        }

        public void SetCardNum(int n)
        {
            cardnum = n;
        }
        public void SetGachaCategory(GACHATYPE n)
        {
            gachatype = n;
        }
        public bool GetGachaAnimeSkip(  )
        {
            return isSkip;
        }
        public void SetGachaAnimeSkip( bool f )
        {
            isSkip = f;
        }

        public void SetPlaycount(int cnt)
        {
            cardnum = cnt;
        }
        public int GetPlaycount()
        {
            return cardnum;
        }

        public void SetGachaType(GACHATYPE type)
        {
            gachatype = type;
        }
        public GACHATYPE GetGachaType()
        {
            return gachatype;
        }

        /// <summary> ガチャ結果鑑賞画面に移行　カードの画像を変更</summary>
        public void Test(int id, int uniqueId, string name)
        {
            // Finds the tile by name under a fixed hierarchy path that depends on the current
            // screen, and does nothing when it is not found. It then shows the LARGE sprite for
            // the owned card matching both card id and unique id.
            GameObject gacharesult = null;
            if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
            {
                gacharesult = GameObject.Find("ScreenRoot/Base/GachaResult/GetCards/Viewport/Content/" + name);
            }
            else if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
            {
                gacharesult = GameObject.Find("ScreenRoot/Front/GachaResult(Clone)/GetCards/Viewport/Content/" + name);
            }

            if (gacharesult != null)
            {
                MD.Card card = Singleton<MasterData>.instance.GetCardById(id);
                UserCard tmp_user_card = new UserCard() ;
                foreach( UserCard user_card in Singleton<UserData>.instance.userCards )
                {
                    if( ( user_card.cardId != card.id ) || ( user_card.uniqueId != uniqueId ) )
                    {
                        continue ;
                    }
                    tmp_user_card = user_card ;
                }

                gacharesult.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(tmp_user_card.cardId, ItemType.CARD, CardType.LARGE, tmp_user_card.evolution);

                // Removing the earlier listener makes a click open one detail view, now with the
                // third argument set to true.
                gacharesult.GetComponent<Button>().onClick.RemoveAllListeners();
                gacharesult.GetComponent<Button>().onClick.AddListener(() =>
                {
                    SoundManager.instance.playSe(SE.ENTER, 0, false);
                    GameObject detail_obj = Instantiate(detail) as GameObject;

                    //★★★ 限界突破連続防止のため今は強制的に転生は表示させない
                    detail_obj.GetComponent<UserCardDetail>().SetCardDetailForRebirth(tmp_user_card.uniqueId, EVOLUTION.NORMAL, true , false , null);
                    detail_obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
                    detail_obj.name = gacharesult.name;
                });
            }
        }
        /// <summary>
        /// Shows or hides both buttons together; Update may change them again on the next frame.
        /// </summary>
        public void ViewButton(bool view)
        {
            closebutton.gameObject.SetActive(view);
            continuebutton.gameObject.SetActive(view);
        }
    }
}
