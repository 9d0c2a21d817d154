/*
 * Pop-up that lists, for one card in a deck, the partner level between its character and each
 * other character in the same deck. Setup builds the list through SetCharacter and animates the
 * panel in beside the chosen slot. Rows call SetCharacter again to move the focus to another slot
 * without reopening the dialog. The deck used is the temporary deck when one exists, otherwise the
 * saved deck at deckNumber.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
    public class DeckPartnerLevelDialog : MonoBehaviour
    {
        #pragma warning disable 649

        [SerializeField] private Image baseImage;

        /// <summary>
        /// One pointer per deck slot; only the one at the selected index is shown.
        /// </summary>
        [SerializeField] List<GameObject> listHukidashi = new List<GameObject>();

        [SerializeField] private Text textCharaName;

        [SerializeField] private DeckPartnerLevelChara deckPartnerLevelChara;

        [SerializeField]
        private Transform chara;

        #pragma warning restore 649

        public void Setup(int deckNumber, int selectNumber)
        {
            // An empty selected slot closes the dialog at once, with no sound or animation.
            var result = SetCharacter(deckNumber, selectNumber);
            if (!result)
            {
                Destroy(gameObject);
                return;
            }

            SoundManager.instance.playSe(SE.WINDOW_OPEN);

            RectTransform trans = baseImage.GetComponent<RectTransform>();

            // The scale and position set just after each tween call become the tweens' start
            // values, because DOTween reads them when the tween begins on a later frame.
            trans.DOScale(new Vector3(1f, 1f, 1f), 0.2f).SetEase(Define.EASE_OUT);
            trans.localScale = new Vector3(0f, 0f, 0f);

            trans.DOLocalMove(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
            Debug.Log("selectNumber:" + selectNumber);
            // The panel starts 150 units further right for each slot (slot 0 at x -300, slot 2 at
            // x 0) and then moves to (1,1,1).
            trans.localPosition = new Vector3(-300 + 150 * selectNumber, 200, 0f);
        }


        public void Close()
        {
            SoundManager.instance.playSe(SE.CANCEL);

            Destroy(gameObject);
        }

        public bool SetCharacter(int deckNumber, int selectNumber)
        {
            // Old rows and pointers are cleared first, so repeated calls replace the list instead
            // of adding to it.
            chara.DestroyChildren();
            listHukidashi.ForEach((elem) =>
            {
                elem.SetActive(false);
            });
            listHukidashi[selectNumber].SetActive(true);

            // userDecks[deckNumber] is read even when the temporary deck overrides it, so
            // deckNumber must be a valid index.
            var deck = Singleton<UserData>.instance.userDecks[deckNumber];

            if (Singleton<UserData>.instance.tempUserDeck != null)
            {
                deck = Singleton<UserData>.instance.tempUserDeck;
            }

            var selectCardId = deck.cards[selectNumber];
            Debug.Log("selectCardId:" + selectCardId);
            // A card id of 0 marks an empty slot.
            if (selectCardId == 0)
            {
                return false;
            }

            var charaId_1 = Singleton<UserData>.instance.GetCardkById(selectCardId).GetCharaTypeId();
            textCharaName.text = string.Format("■{0}リンクLv", Singleton<MasterData>.instance.GetCharacterById(charaId_1).GetFullName());

            int count = 0;
            // count tracks the slot index, counting empty and selected slots too, so each row
            // keeps its own slot position.
            foreach (var cardId in deck.cards)
            {
                if (cardId != 0 && cardId != selectCardId)
                {
					var charaId_2 = Singleton<UserData>.instance.GetCardkById(cardId).GetCharaTypeId();
					// Link level between this card's character and the selected card's character.
					var partnerLv = Singleton<UserData>.instance.GetUserPartnerValue(charaId_2, charaId_1);

                    var dcc = Utility.Instantiate(deckPartnerLevelChara.gameObject, chara);

                    dcc.GetComponent<DeckPartnerLevelChara>().Setup(charaId_2, partnerLv, this, deckNumber, count);
                }

                count++;
            }
            return true;
        }
    }
}
