/*
 * Fills one row of the bonus dialog. Set fetches the card by id, places a card image instance
 * under mImageCard drawn at normal evolution and scaled to that slot, and writes the percent (30
 * becomes "30%") and the bonus label.
 */
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
	public class DialogTokkouTemplate : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private Image mImageCard = null;
		[SerializeField]
		private Text mTextPercent = null;
		[SerializeField]
		private Text mTextTokkou = null;
		[SerializeField]
		private GameObject imageBase = null;
		#endregion
		#region method
		public void Set(int cardId, int percent, string tokkou)
		{
			Card card = MasterData.instance.GetCardById(cardId);
			GameObject cardImage = Utility.Instantiate(imageBase,mImageCard.gameObject.transform,true, string.Empty);
			cardImage.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(card,mImageCard.gameObject,EVOLUTION.NORMAL);
			cardImage.GetComponent<ImageBaseCard>().SetImageBaseScale(mImageCard.gameObject);
			mTextPercent.text = string.Format("{0}%", percent);
			mTextTokkou.text = tokkou;
		}
		#endregion
	}
}
