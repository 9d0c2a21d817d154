/*
 * Fills one shop row from either a ShopItemList or a PointExchange entry. It takes the sprite,
 * name, description, owned count and price from master and user data, and shows or removes the
 * recommend badge. It also wires the purchase button to open a copy of the PurchaseItemDialog
 * under the screen's modal transform. The click handler reads the number field when clicked, so a
 * later SetItemNum call changes the quantity sent to the dialog.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BL;
using DG.Tweening;
using BL.MD;

namespace BL
{
	public class ProductItem : MonoBehaviour
	{
		[SerializeField]
		private Image recommendicon = null;

		[SerializeField]
		private Image itemgra = null;

		[SerializeField]
		private Image cardgra = null;

		[SerializeField]
		private GameObject imageBase = null;

		[SerializeField]
		private Text recommendtxt = null;

		[SerializeField]
		private Text textDescription = null;

		[SerializeField]
		private Text itemname = null;

		[SerializeField]
		private Text charaName = null;

		[SerializeField]
		private Text possess = null;

		[SerializeField]
		private Text possessnum = null;

		[SerializeField]
		private Text textPrice = null;
		private int Price;

		[SerializeField]
		private Button purchasebtn = null;

		[SerializeField]
		private PurchaseItemDialog dialog = null;

		[SerializeField]
		private Dropdown dropdown = null;

		/// <summary>
		/// Quantity passed to the purchase dialog; starts at 1 and changes only through SetItemNum.
		/// </summary>
		private int number = 1;
		private enum RECOMMENDTYPE { NONE = 0, RECOMMEND, NEW, LIMITED }

		//おすすめの文字の色定義
		private Color green = (new Color32(114, 208, 192, 255));　//水色

		private const float COLORMAX = 255f;

		/// <summary>
		/// Branches on the entry type: ITEM shows flavor text and the capped owned count, and CARD
		/// shows the card name and the number of owned copies. For CARD the dropdown is rebuilt
		/// with the single option "1" and then hidden, so that option is the only choice offered.
		/// Other types only get the sprite, price and badge.
		/// </summary>
		public void SetInformation(ShopItemList sil)
		{
			//アイテムテクスチャ
			Image itemgra = GetComponent<Image>();
			itemgra.sprite = Utility.AssetBundle.GetSprite(sil.item_id, (Utility.ItemType)sil.type);

			switch((Utility.ItemType)sil.type)
			{
				case Utility.ItemType.ITEM:
					Item item = Singleton<MasterData>.instance.GetItemById(sil.item_id);

					textDescription.text = item.flavor;
					itemname.text = item.name;
					int num = 0;
					// The loop does not stop at a match, so the last entry with this id sets the
					// count; zero if none match.
					foreach (UserItem userItem in Singleton<UserData>.instance.userItems)
					{
						if (userItem.itemId == sil.item_id)
						{
							num = userItem.num;
						}
					}

					possessnum.text = string.Format("{0}", Singleton<UserData>.instance.UpperLimit_Item(num, ColorType.BULE));
					break;

				case Utility.ItemType.CARD:
					dropdown.ClearOptions();

					Card card = Singleton<MasterData>.instance.GetCardById(sil.item_id);
					if (card != null)
					{
						// Renames the GameObject itself to the card name, separate from the label
						// text.
						name = card.name;
						itemname.text = card.name;
						textDescription.text = string.Empty;
					}

					List<UserCard> userCards = Singleton<UserData>.instance.GetCardsByCardId(sil.item_id);
					if (userCards != null)
					{
						possessnum.text = userCards.Count.ToString();
					}
					else
					{
						possessnum.text = "0";
					}

					List<string> numList = new List<string>();
					numList.Add("1");
					dropdown.AddOptions(numList);
					dropdown.gameObject.SetActive(false);
					break;

				default:
					break;
			}

			// Needs a child named exactly "ItemIcon"; Find does not search deeper descendants.
			Image itemicon =transform.Find("ItemIcon").GetComponent<Image>();
			itemicon.sprite = Utility.AssetBundle.GetSprite(sil.item_id, (Utility.ItemType)sil.type);

			//アイテム価格
			Price = sil.cash;
			textPrice.text = Price.ToString();

			//おすすめアイコン色　白ならおすすめ非表示
			if (sil.recommend == 1)
			{
				recommendicon.color = (green);
				recommendtxt.text = string.Format("{0}", "Recommend");
			}
			if (sil.recommend == 0)
			{
				Destroy(recommendicon.gameObject);
			}

			// AddListener adds to any existing listeners, so each call to SetInformation adds one
			// more handler to the button.
			purchasebtn.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.ENTER);

				GameObject obj = Instantiate(dialog.gameObject);
				obj.SetActive(true);
				obj.transform.SetParent( SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform, false );
				obj.GetComponent<PurchaseItemDialog>().SetInfromation(sil, number);
			});

			Price = sil.cash;
		}

		/// <summary>
		/// Type 3 is shown as an item with its capped owned count. Any other type shows the owned
		/// card count, with "00" when there is no list, and SetCardTexture then draws type 4 as a
		/// card. The price is exchange_point followed by the medal suffix. The item lookup runs for
		/// every type but is read only on the type 3 path.
		/// </summary>
		public void SetInformation(PointExchange sil)
		{
			Item item = Singleton<MasterData>.instance.GetItemById(sil.item_id);

			//PointExchange price
			Price = sil.exchange_point;
			textPrice.text = string.Format ("{0}メダル", Price);

			if (sil.type == 3)
			{
				itemgra.sprite = Utility.AssetBundle.GetSprite(sil.item_id, (Utility.ItemType)sil.type);

				itemname.text = string.Format("{0}", item.name);
				textDescription.text = item.flavor;
				int num = 0;
				UserItem userItem = Singleton<UserData>.instance.GetItemkByItemId(sil.item_id);
				if (userItem != null)
				{
					num = userItem.num;
				}
				possessnum.text = string.Format("{0}", Singleton<UserData>.instance.UpperLimit_Item(num, ColorType.BULE));
			}
			else
			{
				List<UserCard> userCards = Singleton<UserData>.instance.GetCardsByCardId(sil.item_id);
				if (userCards != null)
				{
					possessnum.text = userCards.Count.ToString();
				}
				else
				{
					possessnum.text = "00";
				}
			}


			//おすすめアイコン色　白ならおすすめ非表示
			if (sil.recommend == 1)
			{
				recommendicon.color = (green);
				recommendtxt.text = string.Format("{0}", "Recommend");
			}
			if (sil.recommend == 0)
			{
				Destroy(recommendicon.gameObject);
			}

			SetCardTexture(sil.type, sil.item_id);

			purchasebtn.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.ENTER);

				GameObject obj = Instantiate(dialog.gameObject);
				obj.SetActive(true);
				obj.transform.SetParent( SingletonMonoBehaviour<ScreenRoot>.instance.modalTransform, false );
				obj.GetComponent<PurchaseItemDialog>().SetInfromation(sil, number);
			});
		}

		/// <summary>
		/// Only type 4 acts: it destroys the itemgra object, fills the card and character names,
		/// and builds an imageBase copy under cardgra that is drawn and scaled to fit it.
		/// </summary>
		private void SetCardTexture(int n, int itemId)
		{
			if (n == 4)
			{
				Destroy(itemgra.gameObject);
				Card card = Singleton<MasterData>.instance.GetCardById(itemId);
				Character chacter = Singleton<MasterData>.instance.GetCharacterById(card.characterId);
				itemname.text = card.name;
				charaName.text = chacter.GetFullName();
				GameObject cardObj = Utility.Instantiate(imageBase, cardgra.gameObject.transform, true, string.Empty);
				cardObj.GetComponent<ImageBaseCard>().SetCardGraphic_Nomal(card, cardgra.gameObject);
				cardObj.GetComponent<ImageBaseCard>().SetImageBaseScale(cardgra.gameObject);
			}
		}

		/// <summary>
		/// int.Parse throws if the caption is not a whole number, so dropdown options must be
		/// numeric strings such as "1".
		/// </summary>
		public void SetItemNum()
		{

				number = int.Parse(dropdown.captionText.text);


		}
	}
}
