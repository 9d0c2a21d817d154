/*
 * A window that lists the names of the current deck's five members and lets the player choose two
 * main members, marked by the main1 and main2 markers. In NO mode each tap toggles a slot into or
 * out of main1 or main2, and the Yes button is enabled only while both are set. In YES mode both
 * markers start out shown; a first tap marks a slot, and a second tap moves or swaps a main
 * marker. main1Id and main2Id are slot indexes shared by basePosList, characterIdList and the
 * deck's cards, and BattleStart uses them to look up the chosen cards' unique ids.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BL;

namespace BL
{
	public class SelectStartMemberWindow : MonoBehaviour {
        public enum StartSelect{
            YES,
            NO,
        }

        [SerializeField]
        private List<Text> nameList;
        [SerializeField]
        private List<Transform> basePosList;
        [SerializeField]
        private GameObject select;
        [SerializeField]
        private GameObject main1;
        [SerializeField]
        private GameObject main2;

        [SerializeField]
        private Button buttonYes;
        [SerializeField]
        private Text startmember;
        [SerializeField]
        private Text back;

        /// <summary>
        /// In YES mode, whether a first tap is waiting and which slot it marked.
        /// </summary>
        private bool isSelect = false;
        private int selectId = 0;

        /// <summary>
        /// -1 means no slot is chosen.
        /// </summary>
        private int main1Id = -1;
        private int main2Id = -1;

        /// <summary>
        /// Used only in NO mode, to track which main slots are filled.
        /// </summary>
        private bool isSelectMain1 = false;
        private bool isSelectMain2 = false;

        /// <summary>
        /// One character id per deck slot; 0 marks an empty slot, and taps on such a slot are
        /// ignored.
        /// </summary>
        private List<int> characterIdList = new List<int>();

        private StartSelect startSelect;

        /// <summary>
        /// Reads the five cards of the currently selected deck; a missing card shows the
        /// placeholder name.
        /// </summary>
        void SetCharacterNames()
        {
            var deck = Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck];
            var card1 = Singleton<UserData>.instance.GetCardkById(deck.card1);
            var card2 = Singleton<UserData>.instance.GetCardkById(deck.card2);
            var card3 = Singleton<UserData>.instance.GetCardkById(deck.card3);
            var card4 = Singleton<UserData>.instance.GetCardkById(deck.card4);
            var card5 = Singleton<UserData>.instance.GetCardkById(deck.card5);
            characterIdList = deck.GetCharacterIdList();

            nameList[0].text = card1 != null ? Singleton<MasterData>.instance.GetCardById(card1.cardId ).name.ToString() : "キャラ";
            nameList[1].text = card2 != null ? Singleton<MasterData>.instance.GetCardById(card2.cardId ).name.ToString() : "キャラ";
            nameList[2].text = card3 != null ? Singleton<MasterData>.instance.GetCardById(card3.cardId ).name.ToString() : "キャラ";
            nameList[3].text = card4 != null ? Singleton<MasterData>.instance.GetCardById(card4.cardId ).name.ToString() : "キャラ";
            nameList[4].text = card5 != null ? Singleton<MasterData>.instance.GetCardById(card5.cardId ).name.ToString() : "キャラ";
        }

        /// <summary>
        /// Stores a 1-based deck number: selectdeck 0 becomes 1.
        /// </summary>
        public void SetDeckMainDeck()
        {
            Singleton<UserData>.instance.mainDeckId = Singleton<UserData>.instance.selectdeck + 1;

        }


		/// <summary>
		/// Hides every marker and fills in the names. In YES mode both main markers are placed at
		/// slots main1Id and main2Id, which must be valid basePosList indexes. In NO mode Yes stays
		/// disabled until two members are picked.
		/// </summary>
		public void SetUp(int _deckId, StartSelect _startSelect = StartSelect.NO)
		{
            startSelect = _startSelect;

            select.SetActive(false);
            main1.SetActive(false);
            main2.SetActive(false);

            UserData us = Singleton<UserData>.instance;
            MasterData ms = Singleton<MasterData>.instance;

            SetCharacterNames();

            if(startSelect == StartSelect.YES)
            {
                main1.SetActive(true);
                main2.SetActive(true);

                main1.transform.localPosition = basePosList[main1Id].transform.localPosition;
                main2.transform.localPosition = basePosList[main2Id].transform.localPosition;
            }
            else
            {
                buttonYes.interactable = false;
            }

            Localize();
        }

        public void Close()
		{
            Destroy(this.gameObject);
        }

        public void GoBattle()
        {
            StartCoroutine (BattleStart ());
        }

        /// <summary>
        /// Waits for the battle start call, using the 1-based deck number. It then maps main1Id and
        /// main2Id through the deck's card list to user cards, stores their unique ids as the
        /// battle main members, and resets to the battle screen.
        /// </summary>
        private IEnumerator BattleStart()
        {
            yield return APIManager.instance.APIBattleStart (Singleton<UserData>.instance.selectdeck + 1, Singleton<UserData>.instance.selectStageId);
            UserData userData = Singleton<UserData>.instance;
            MasterData masterData = Singleton<MasterData>.instance;
            UserDeck ud = Singleton<UserData> .instance.userDecks[Singleton<UserData>.instance.selectdeck];
            UserCard uc1 = Singleton<UserData> .instance.GetCardkById(ud.cards[main1Id]);
            UserCard uc2 = Singleton<UserData> .instance.GetCardkById(ud.cards[main2Id]);
            Singleton<UserData> .instance.battleMain1Id = uc1.uniqueId  ;
            Singleton<UserData> .instance.battleMain2Id =  uc2.uniqueId;
            ScreenManager.instance.Reset(ScreenName.QuestBattleMain, null);
        }
        /// <summary>
        /// The shop dialog's callback starts the battle.
        /// </summary>
        public void ShopBuyYes()
        {
            IXVEBEXManager.instance.CreateShopDialog ("課金石購入", "閉じる", () => {
                GoBattle();
            }, null);
        }
        /// <summary>
        /// Each button passes its slot index and that slot's character id, so characterIdList needs
        /// at least five entries.
        /// </summary>
        public void Select1()
        {
            Select (0,characterIdList[0]);
        }
        public void Select2()
        {
            Select(1, characterIdList[1]);
        }
        public void Select3()
        {
            Select(2, characterIdList[2]);
        }
        public void Select4()
        {
            Select(3, characterIdList[3]);
        }
        public void Select5()
        {
            Select(4, characterIdList[4]);
        }

        /// <summary>
        /// In NO mode the Yes button is re-evaluated after every tap.
        /// </summary>
        private void Select(int id,int num)
        {
            if(startSelect == StartSelect.YES)
            {
                SelectStartYes(id, num);
            }
            else
            {
                SelectStartNo(id, num);

                if (isSelectMain1 && isSelectMain2)
                {
                    buttonYes.interactable = true;
                }
                else
                {
                    buttonYes.interactable = false;
                }
            }
        }

        /// <summary>
        /// A two-tap exchange. The first tap marks a slot, and the second decides the move. For
        /// example, with main1Id=0 and main2Id=1: tapping 3 then 0 moves main1 to 3, tapping 1 then
        /// 0 swaps the two, and tapping 0 then 4 moves main1 to 4.
        /// </summary>
        private void SelectStartYes(int id,int num)
        {
            if (isSelect)
            {
                // If neither the tapped slot nor the waiting slot is a main slot, the mark simply
                // moves to the new slot.
                if (id != main1Id && id != main2Id && selectId != main1Id && selectId != main2Id)
                {
                    isSelect = true;
                    selectId = id;
                    select.SetActive(true);
                    select.transform.localPosition = basePosList[id].localPosition;
                }
                else
                {
                    isSelect = false;
                    select.SetActive(false);


                    // Tapping the same slot twice, or involving an empty slot, only cancels the
                    // mark.
                    if (id == selectId)
                    {
                        return;
                    }
                    else if (num == 0 || characterIdList[selectId] == 0)
                    {
                        return;
                    }
                    else if (id == main1Id)
                    {
                        if (selectId == main2Id)
                        {
                            main1Id = main2Id;
                            main2Id = id;
                            main1.transform.localPosition = basePosList[main1Id].transform.localPosition;
                            main2.transform.localPosition = basePosList[main2Id].transform.localPosition;
                        }
                        else
                        {
                            main1Id = selectId;
                            main1.transform.localPosition = basePosList[main1Id].transform.localPosition;
                        }
                    }
                    else if (id == main2Id)
                    {
                        if (selectId == main1Id)
                        {
                            main2Id = main1Id;
                            main1Id = id;
                            main1.transform.localPosition = basePosList[main1Id].transform.localPosition;
                            main2.transform.localPosition = basePosList[main2Id].transform.localPosition;
                        }
                        else
                        {
                            main2Id = selectId;
                            main2.transform.localPosition = basePosList[main2Id].transform.localPosition;
                        }
                    }
                    else if (selectId == main1Id)
                    {
                        main1Id = id;
                        main1.transform.localPosition = basePosList[main1Id].transform.localPosition;
                    }
                    else if (selectId == main2Id)
                    {
                        main2Id = id;
                        main2.transform.localPosition = basePosList[main2Id].transform.localPosition;
                    }
                }
            }
            else
            {
                isSelect = true;
                selectId = id;
                select.SetActive(true);
                select.transform.localPosition = basePosList[id].localPosition;
            }
        }

        /// <summary>
        /// Checks run in a fixed order. An unset main1 is filled first, unless the tapped slot is
        /// main2. Tapping main1 again clears it. Otherwise an unset main2 is filled. Tapping main2
        /// again clears it. For example, tapping 2 sets main1=2, tapping 4 sets main2=4, tapping 2
        /// again clears main1, and tapping 3 then sets main1=3. With both set, tapping a third slot
        /// changes nothing.
        /// </summary>
        private void SelectStartNo(int id,int num)
        {
            if (num == 0)
            {
                return;
            }

            if (!isSelectMain1 && id != main2Id)
            {
                isSelectMain1 = true;
                main1Id = id;
                main1.SetActive(true);
                main1.transform.localPosition = basePosList[main1Id].transform.localPosition;
                Debug.Log("main1 " + main1Id);
            }
            else if (id == main1Id)
            {
                isSelectMain1 = false;
                main1Id = -1;
                main1.SetActive(false);
            }
            else if (!isSelectMain2)
            {
                isSelectMain2 = true;
                main2Id = id;
                main2.SetActive(true);
                main2.transform.localPosition = basePosList[main2Id].transform.localPosition;
                Debug.Log("main2 " + main2Id);
            }
            else if (id == main2Id)
            {
                isSelectMain2 = false;
                main2Id = -1;
                main2.SetActive(false);
            }
        }

        /// <summary>
        /// Sets the start-member and back labels from the localized text table.
        /// </summary>
        void Localize()
        {
            Utility.setText(startmember , MD.TEXT.START_MEMBER);
            Utility.setText (back, MD.TEXT.BACK);
        }
	}
}
