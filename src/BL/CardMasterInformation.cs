/*
 * Shows a card's rarity as a star-prefixed label, taking the card directly or looking it up in the
 * master data by the card id on a user card or the master card id on a friend entry.
 */
using UnityEngine;
using BL.MD;
using UnityEngine.UI;

namespace BL
{
    public class CardMasterInformation : MonoBehaviour
    {
        [SerializeField] private Text mTextRare;

        public void SetInformation(UserCard uc, Card cd)
        {
            mTextRare.text = string.Format("★{0}", cd.rarity);
        }

        public void SetInformation(UserCard uc)
        {
            var cd = Singleton<MasterData>.instance.GetCardById(uc.cardId);
            SetInformation(uc, cd);
        }

        public void SetInformation(UserFriend uf)
        {
            var cd = Singleton<MasterData>.instance.GetCardById(uf.masterCardId);
            mTextRare.text = string.Format("★{0}", cd.rarity);
        }
    }
}
