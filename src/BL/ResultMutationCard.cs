/*
 * Shows one deck card in the mutation result list: its small image and name, with the mutation
 * marker on for mutated cards. After the given delay the marker is hidden and the Animation object
 * is shown, but only for mutated cards.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace BL
{
    public class ResultMutationCard : MonoBehaviour
    {
		#region inspector
		[SerializeField]
		private Image imageCard;
		[SerializeField]
		private Text textName;
		[SerializeField]
		private GameObject mutation;
		[SerializeField]
		private GameObject Animation;
		#endregion

		public void Set(int cardId, string name, bool isMutation, float delay)
		{
			var y = Singleton<UserData>.instance.GetCardkById(cardId);
			imageCard.sprite = Utility.AssetBundle.GetSprite(y.cardId,Utility.ItemType.CARD,Utility.CardType.SMALL,y.evolution);
			textName.text = name;
			mutation.SetActive(isMutation);
			Animation.SetActive(false);
			DOVirtual.DelayedCall(delay, () => {
				mutation.SetActive(false);
				Animation.SetActive(isMutation);
			});
		}
	}
}
