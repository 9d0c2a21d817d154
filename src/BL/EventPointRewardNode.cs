/*
 * Shows one point-reward row. SetUp writes the required points, creates the first item icon and
 * sets the received, expired and time-limit marks. AddItem appends further icons to the same
 * container. Each icon opens the item detail for its own id and type when tapped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// ポイント到達報酬
	/// </summary>
	public class EventPointRewardNode : MonoBehaviour
	{
		/// <summary>
		/// 必要ポイント
		/// </summary>
		[SerializeField]
		Text mTextPoint = null;
		/// <summary>
		/// アイテム
		/// </summary>
		[SerializeField]
		Transform mItems = null;
		/// <summary>
		/// アイテムコンテナ
		/// </summary>
		[SerializeField]
		GameObject mItem = null;
		/// <summary>
		/// 獲得済みスタンプ
		/// </summary>
		[SerializeField]
		GameObject mReceived = null;
		/// <summary>
		/// 受取期限切れ
		/// </summary>
		[SerializeField]
		GameObject mTimeOver = null;
		/// <summary>
		/// ノードの点滅
		/// </summary>
		[SerializeField]
		BaseMeshEffect mGradientColor = null;
		[SerializeField]
		GameObject	mLimit = null;
		[SerializeField]
		Text	mTextLimit = null;
		bool	isLimit;
		public bool IsLimit { get { return isLimit; } }
		public void SetUp(int point, int itemType, int itemId, int itemCount, bool isReceived,string textLimit = "",bool isTimeOver = false )
		{
			// A non-empty textLimit marks the reward as time-limited; with the default empty
			// string the limit panel and the gradient are turned off.
			isLimit = (textLimit.Length > 0);
			mLimit.SetActive(isLimit);
			mGradientColor.enabled = isLimit;
			mTextLimit.text = string.Format("獲得制限時間:<color=#efedaa>{0}</color> まで", textLimit);
			if(isLimit)
			{
				// Only a limited reward recolors the point text; otherwise it keeps the color it
				// already has.
				mTextPoint.color = Color.white;
			}
			mTextPoint.text = point.ToString();
			var item = Utility.Instantiate(mItem, mItems, true, string.Empty);
			item.transform.Find("Item").GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemId, (Utility.ItemType)itemType, Utility.CardType.SMALL);
			item.transform.Find("Text").GetComponent<Text>().text = itemCount.ToString();
			item.transform.GetComponent<Button>().onClick.AddListener(() =>
			{
				IXVEBEXManager.instance.CreateItemDetail(itemId, (Utility.ItemType)itemType,ItemDetail.DialogType.OS);
			});
			mReceived.SetActive(isReceived);
			// The expired mark shows only for an unreceived reward, so a received one shows just
			// the stamp.
			mTimeOver.SetActive((!isReceived) && isTimeOver == true);
		}
		public void AddItem(int itemType, int itemId, int itemCount,int limit)
		{
			// This overwrites the gradient state SetUp chose, so the last call decides: SetUp with
			// no limit text followed by AddItem with limit 3 leaves the gradient on.
			mGradientColor.enabled = limit > 0;
			var item = Utility.Instantiate(mItem, mItems, true, string.Empty);
			item.transform.Find("Item").GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(itemId, (Utility.ItemType)itemType, Utility.CardType.SMALL);
			item.transform.GetComponent<Button>().onClick.AddListener(() =>
			{
				IXVEBEXManager.instance.CreateItemDetail(itemId, (Utility.ItemType)itemType, ItemDetail.DialogType.OS);
			});
			item.transform.Find("Text").GetComponent<Text>().text = itemCount.ToString();
		}
	}
}
