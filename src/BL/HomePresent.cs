/*
 * Drives the present inbox screen. On start it fetches the user's presents from the server, copies
 * them into userPresents and builds a scrolling list of either unreceived presents or the received
 * history. Tapping a row or the all-receive button calls the present-get API and opens a single or
 * all-receive popup. When that popup closes, coPresentResult fetches presents and card/item data
 * again, plays a card effect for a single card present and rebuilds the list. The remaining
 * private helpers read gacha result lists held in OtherData and open limit-break dialogs for
 * matching owned cards.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;

namespace BL
{
    public class HomePresent : ScreenBase
    {
        /// <summary>
        /// Parent of the rows built by UpdateView; it is emptied on every rebuild.
        /// </summary>
        [SerializeField] GameObject mContents = default;
        /// <summary>
        /// Row prefabs: mPresent is used for unreceived entries and mPresentHistory for received
        /// ones.
        /// </summary>
        [SerializeField] GameObject mPresent = default;
        [SerializeField] GameObject mPresentHistory = default;
        [SerializeField] Text mTextPresntHistory = default;
        /// <summary>
        /// All-receive button, hidden while the history is shown.
        /// </summary>
        [SerializeField] GameObject mAllReceive = default;
        /// <summary>
        /// Shows the empty-list message, and is cleared whenever the list is rebuilt.
        /// </summary>
        [SerializeField] Text mTextNo = default;
        [SerializeField] GameObject mPresentReceiveSingle = default;
        [SerializeField] GameObject mPresentReceiveAll = default;

        /// <summary>
        /// Local copy of UserData's present list, taken again after each fetch and re-sorted by
        /// UpdateView.
        /// </summary>
        public List<UserPresent> userPresents = new List<UserPresent>();

        /// <summary>
        /// False shows unreceived presents and true shows received ones; UpdateView compares it
        /// with each present's received flag.
        /// </summary>
        bool isPresentHistory = default;
        /// <summary>
        /// Prefab for the limit-break dialog that every card search helper opens under DialogBase.
        /// </summary>
        [SerializeField] GameObject limitbreak;
        [SerializeField] GameObject mGetCardAnime;
        [SerializeField] GameObject mGachaFolder;
        [SerializeField] GameObject cardresult;
        /// <summary>
        /// The side menu's back action returns to Home. The list is fetched before the copy is
        /// taken, so the screen opens on server data and always in list mode.
        /// </summary>
        protected override IEnumerator ScreenStart()
        {
            string scenename = BL.MD.Localize.getText( TEXT.SCENENAME_PRESENT );
            ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.HOMEMENU, scenename, () => {
                ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
            });

                yield return APIManager.instance.APIPresentListGet();
                    userPresents = new List<UserPresent>(Singleton<UserData>.instance.userPresents);

                    isPresentHistory = false;
                    mTextNo.text = string.Empty;
                    UpdateView();
        }

        public void Receive(GameObject go)
        {
            // UpdateView names each row after its present id, so a row named "57" gives serial 57;
            // a non-numeric name returns at once, with no sound and no request.
            int serial = 0;
            if ( !int.TryParse( go.name, out serial ) ) return;
            SoundManager.instance.playSeByAssetBundlep( AB_SE.WINDOW_OPEN );
            StartCoroutine(coPresentGet(serial, go));
        }

        IEnumerator coPresentGet(int serial, GameObject receiveobj = null)
        {
            // The request goes out before any popup. Serial -1 is the value AllReceive passes, and
            // here it selects the all-receive popup.
            yield return APIManager.instance.APIPresentGet(serial);
            if (serial == -1)
            {
                GameObject obj = Utility.Instantiate(mPresentReceiveAll, ScreenManager.instance.GetFront().transform);
                obj.GetComponent<PresentReceiveAll>().Setup(() => { StartCoroutine(coPresentResult()); });
            }
            else
            {
                GameObject obj = Utility.Instantiate(mPresentReceiveSingle, ScreenManager.instance.GetFront().transform);
                // The row's PresentTitle supplies the item type, id and count for the popup, and
                // the row itself is passed on so the result step can play its card effect.
                UserPresent up = receiveobj.GetComponent<PresentTitle>().GetUserPresent();
                obj.GetComponent<PresentReceiveSingle>().Setup((Utility.ItemType)(int)up.itemType, up.itemId, up.item_count, () => { StartCoroutine(coPresentResult(receiveobj)); });
            }
 
        }

        IEnumerator coPresentResult(GameObject receiveobj = null)
        {
            // Runs only after the popup is dismissed. Both fetches finish before the copy, so the
            // rebuilt list and the card effect see the updated data.
            yield return APIManager.instance.APIPresentListGet();
            yield return StartCoroutine(APIManager.instance.APIGetCardDataAndItemData());
            userPresents = new List<UserPresent>(Singleton<UserData>.instance.userPresents);
            // The effect runs before UpdateView rebuilds the rows. The all-receive path passes no
            // object and skips it.
            if (receiveobj != null) yield return StartCoroutine(ReceiveCardEffect(receiveobj));
            UpdateView();
        }

        public void OnBackButton()
        {
            ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
        }

        public void AllReceive()
        {
            // Checks only the cached list. If every present is already received, nothing happens,
            // not even a sound.
            if( userPresents.Where( elem => !elem.received ).ToList().Count > 0 )
            {
                SoundManager.instance.playSeByAssetBundlep( AB_SE.WINDOW_OPEN );
                StartCoroutine(coPresentGet(-1));
            }
        }

        /// <summary>
        /// Clears the rows, sorts userPresents and creates one row for each present that matches
        /// the current mode, or shows the empty message when none match.
        /// </summary>
        public void UpdateView()
        {
            //部品をdestroy
            mContents.transform.DestroyChildren();

            bool is_empty_exec = true;
            mTextNo.text = string.Empty;

            //userPresent受信BOXのソート（新しい順）
            userPresents = userPresents.OrderByDescending( elem => elem.id ).ToList();

            foreach ( UserPresent up in userPresents )
            {
                // In list mode (false) only unreceived presents match; in history mode only
                // received ones.
                if ( up.received == isPresentHistory )
                {
                    //部品を生成
                    GameObject newPresent = Instantiate( isPresentHistory ? mPresentHistory : mPresent );
                    // The row is activated, and its scale and position are reset after reparenting
                    // because SetParent keeps the world transform.
                    newPresent.SetActive( true );
                    newPresent.transform.SetParent( mContents.transform );
                    newPresent.transform.localScale = Vector3.one;
                    newPresent.transform.transform.localPosition = Vector3.zero;
                    // This name is what Receive later parses back into a serial.
                    newPresent.name = $"{up.id}";
                    
                    //部品にメッセージを表示
                    newPresent.GetComponent<PresentTitle>().SetInformation( up, isPresentHistory );
                    is_empty_exec = false;
                }
            }

            //部品がない場合
            if ( is_empty_exec )
            {
                // The text depends on the mode: one message for no history, another for no
                // presents.
                mTextNo.text = isPresentHistory ? "プレゼント履歴がありません" : "プレゼントがありません";
            }
        }

        /// <summary>
        /// Returns to list mode and shows the all-receive button again.
        /// </summary>
        public void onPresentListButton()
        {
            isPresentHistory = false;
            mTextPresntHistory.text = "一覧";
            mAllReceive.SetActive( !isPresentHistory );
            UpdateView();
        }

        /// <summary>
        /// Switches to history mode; the all-receive button is hidden because received presents
        /// can't be taken again.
        /// </summary>
        public void onPresentHistoryButton()
        {
            SoundManager.instance.playSeByAssetBundlep( AB_SE.ENTER );
            isPresentHistory = true;
            mTextPresntHistory.text = "履歴";
            mAllReceive.SetActive( !isPresentHistory );
            UpdateView();
        }

        /// <summary>
        /// Only card presents get an effect; other item types just wait one frame. For a card, it
        /// plays the CardGet animation to the end, adds a present result overlay and starts the
        /// second CardGet animation without waiting. It then puts a gacha background in front and
        /// moves the animation onto it.
        /// </summary>
        IEnumerator ReceiveCardEffect(GameObject receiveobj)
        {
            //全受取じゃなくて、背景ボタンを押した場合
            UserPresent up = receiveobj.GetComponent<PresentTitle>().GetUserPresent();
            if (up.itemType == Utility.ItemType.CARD)
            {
                BL.MD.Card cd = Singleton<MasterData>.instance.GetCardById(up.itemId);
                GameObject obj = Instantiate(mGetCardAnime);
                yield return StartCoroutine(obj.GetComponent<CardGet>().SetInfromaiton(cd.id));
                GameObject result = Instantiate(cardresult.gameObject);
                result.transform.SetParent(ScreenManager.instance.GetFront().transform, false);
                result.SetActive(true);
                result.GetComponent<GachaResult>().CreatePresentResultCard();
                obj.GetComponent<CardGet>().GetBranchDestination(cd.id);
                StartCoroutine(obj.GetComponent<CardGet>().SetInfromaiton22(cd.id));
                GameObject background = Instantiate(mGachaFolder, ScreenManager.instance.GetFront().transform);
                background.GetComponent<GachaResultAnimation>().ViewAnimationEnd();
                //背景の上から階層してよこせ
                obj.transform.SetParent(background.transform);
                obj.transform.localScale = Vector3.one;
                // A tap on either the background or the card closes both and stops the playing
                // voice.
                background.AddComponent<Button>();
                background.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    Destroy(background);
                    SoundManager.instance.stopVoice();
                });
                obj.AddComponent<Button>();
                obj.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    Destroy(background);
                    SoundManager.instance.stopVoice();
                });
            }
            yield return null;

        }



        /// <summary>
        /// For each new gacha card, looks for owned cards with the same card id. When such a card
        /// has rarity 3 or lower, it removes the new-card entry at that index and then drops any
        /// null entries.
        /// </summary>
        private void DeleteLowRare()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.gachanewcards.Count; i++)
            {
                for (int j = 0; j < Singleton<UserData>.instance.userCards.Count; j++)
                {

                    if (Singleton<UserData>.instance.userCards[j].cardId == Singleton<OtherData>.instance.gachanewcards[i].cardId)
                    {


                        UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[j].uniqueId);
                        Debug.Log("uc.GetRarity() " + uc.GetRarity());
                        if (uc.GetRarity() <= 3)
                        {
                            Debug.Log("before cnt" + Singleton<OtherData>.instance.gachanewcards.Count);
                            Singleton<OtherData>.instance.gachanewcards.RemoveAt(i);
                            Singleton<OtherData>.instance.gachanewcards.RemoveAll(n => n == null);
                            Debug.Log("aftefore cnt" + Singleton<OtherData>.instance.gachanewcards.Count);

                        }

                    }
                }
            }
        }

        /// <summary>
        /// True when gachastock has at least one entry; a count of 0 gives false.
        /// </summary>
        private bool CheckResultCard()
        {
            int count = Singleton<OtherData>.instance.gachastock.Count;
            bool istrue = (0 < count) ? true : false;
            return istrue;
        }

        /// <summary>
        /// Passes each limit-break item card id to TestSearchLimitBreakCard.
        /// </summary>
        private void LimitBreakItem()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.limitBreakItemCard.Count; i++)
            {
                TestSearchLimitBreakCard(Singleton<OtherData>.instance.limitBreakItemCard[i].card_id);
            }
        }

        /// <summary>
        /// There is no break, so every owned card with a matching id opens its own Setup0 dialog.
        /// </summary>
        private void TestSearchLimitBreakCard(int id)
        {
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == id)
                {
                    Debug.Log(Singleton<UserData>.instance.userCards[i].cardId + " /" + id);
                    GameObject item = Instantiate(limitbreak);
                    item.transform.SetParent(ScreenManager.instance.DialogBase.transform, false);
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
                    item.GetComponent<LimitBreakDialog>().Setup0(card);
                }
            }
        }

        /// <summary>
        /// For each stocked card id, opens a Setup2 dialog for the first owned card with that id.
        /// </summary>
        private void LimitBreak()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.gachastock.Count; i++)
            {
                SearchLimitBreakCard(Singleton<OtherData>.instance.gachastock[i]);
            }
        }


        private void SearchLimitBreakCard(int id)
        {
            for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
            {
                if (Singleton<UserData>.instance.userCards[i].cardId == id)
                {
                    Debug.Log(Singleton<UserData>.instance.userCards[i].cardId + " /" + id);
                    GameObject item = Instantiate(limitbreak);

                    item.transform.SetParent(ScreenManager.instance.DialogBase.transform, false);
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
                    item.GetComponent<LimitBreakDialog>().Setup2(card);
                    break;
                }
            }
        }

        /// <summary>
        /// Opens one Setup1 dialog for each gachalimitbreak entry and passes its cardId straight to
        /// GetCardkById.
        /// </summary>
        private void SearchLimitBreakCard2()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.gachalimitbreak.Count; i++)
            {
                GameObject item = Instantiate(limitbreak);
                item.transform.SetParent(ScreenManager.instance.DialogBase.transform, false);
                UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<OtherData>.instance.gachalimitbreak[i].cardId);
                item.GetComponent<LimitBreakDialog>().Setup1(card);
            }
        }


        private void Stock()
        {
            for (int i = 0; i < Singleton<OtherData>.instance.gachastock.Count; i++)
            {
                SearchStockCard(Singleton<OtherData>.instance.gachastock[i]);
            }
        }

        /// <summary>
        /// Opens a Setup2 dialog for the first matching owned card whose uniqueId lookup returns a
        /// card with the same uniqueId.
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
                        GameObject item = Instantiate(limitbreak);
                        item.transform.SetParent(ScreenManager.instance.DialogBase.transform, false);
                        item.GetComponent<LimitBreakDialog>().Setup2(card);
                        break;
                    }
                }
            }
        }


        /// <summary>
        /// For each new gacha card id, opens a Setup3 dialog for the first owned card with that id.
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
                    Debug.Log(i + "回目" + Singleton<UserData>.instance.userCards[i].cardId + " /" + id);
                    GameObject item = Instantiate(limitbreak);
                    item.transform.SetParent(ScreenManager.instance.DialogBase.transform, false);
                    UserCard card = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.userCards[i].uniqueId);
                    item.GetComponent<LimitBreakDialog>().Setup3(card);
                    break;

                }
            }
        }

    }

}
