/*
 * One character row in the partner-level dialog: it shows a deck member's name, link level and
 * icon, and on click asks the owning dialog to refocus on that member's deck slot.
 */
using UnityEngine;
using UnityEngine.UI;
using BL;
using BL.MD;
using DG.Tweening;

namespace BL
{
    public class DeckPartnerLevelChara : MonoBehaviour
    {
        [SerializeField]
        private Text textName;

        [SerializeField]
        private Text textPartnerLevel;

        [SerializeField]
        private Image imageChara;

        private DeckPartnerLevelDialog deckPartnerLevelDialog;

        private int deckNumber;

        /// <summary>
        /// Deck slot index of this row's card, passed back as the new selection.
        /// </summary>
        private int selectNumber;


        public void Setup(int characterId, int partnerLevel, DeckPartnerLevelDialog _deckPartnerLevelDialog,
            int _deckNumber, int _selectNumber)
        {
            deckPartnerLevelDialog = _deckPartnerLevelDialog;
            deckNumber = _deckNumber;
            selectNumber = _selectNumber;

            var character = Singleton<MasterData>.instance.GetCharacterById(characterId);
            textName.text = character.GetFullName();
            // The level number is wrapped in a rich-text colour tag.
            textPartnerLevel.text = string.Format("Lv<color=#FFFFC0>{0}</color>", partnerLevel);
            // Icon files are numbered from zero, so character 5 loads chara_icon_04.
            imageChara.sprite = Utility.GetSprite(string.Format("Textures/Character/Battle/chara_icon_{0:D2}", characterId - 1));
        }

        public void OnClickButton()
        {
            deckPartnerLevelDialog.SetCharacter(deckNumber, selectNumber);
        }
    }
}
