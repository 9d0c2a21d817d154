/*
 * Button-bound row for a held item. Setup attaches the given action to this object's Button.
 * SetInformation writes "/name/count" into the label and copies the item's sale price into
 * saleprice, where other code can read it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class ShopItemInformation : MonoBehaviour
	{
		[SerializeField] Text mTextLv = default;

		public int saleprice;
		public void Setup(System.Action action)
		{
			GetComponent<Button>().onClick.AddListener(() => action());
		}

		public void SetInformation(UserItem uc, MD.Item cd)
		{
			// For a held item named A with num 4, the label reads "/A/4".
			mTextLv.text = $"{ "/" + cd.name + "/" + uc.num }";
			saleprice = cd.salePrice;
		}

		public void SetInformation(UserItem uc)
		{
		}
	}
}
