/*
 * Handles a shop button press: DialogSwitching picks a confirmation text for the button's type and
 * opens a yes/no dialog, and choosing yes runs Purchase. Purchase checks the stone balance through
 * Accounting, changes UserData, refreshes the cached header and shows an OK dialog with the
 * result. The fields moji and dialogtitle carry text between these steps, so each step overwrites
 * what the next dialog shows. Stamina and extension purchases go through updateStaminaData and
 * updateExtensionData, which spend a held item matching useItemId when one is found and stones
 * otherwise.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	/// <summary>
	/// ショップの購入ボタン
	/// </summary>
	public class PurchaseButton : MonoBehaviour
	{

		/// <summary>
		/// ボタンの種類
		/// </summary>
		public enum PurchaseType
		{
			Stone,
			Stamina,
			Extension,
			Item
		}

		/// <summary>
		/// Chooses both the confirmation text and, through the yes callback, which purchase branch
		/// runs.
		/// </summary>
		public PurchaseType btntype; //BtnのType

		[SerializeField] ShopBuyStone shopbuystone;
		[SerializeField] Text firsttext;
		[SerializeField] ShopBuyItem shopbuyitem;
		[SerializeField] int productnum; //プロダクトの数
		[SerializeField] int productprice; //プロダクトの値段
		/// <summary>
		/// -1 means no held item is chosen; only checkStaminaStr sets it, and the stamina and
		/// extension updates spend the matching item instead of stones when it is set.
		/// </summary>
		[HideInInspector] int useItemId = -1; //アイテムID
		[SerializeField] Text stoneNumber;
		Header header;
		string dialogtitle;
		string moji;

		[SerializeField] Text productnametext;
		void Start()
		{
			// Cached here because Purchase refreshes the header after each successful purchase; a
			// purchase before Start runs would find it null.
			header = ScreenManager.instance.GetHeaderHome();
		}

		static Action chr;
		/// <summary>
		/// Raises the click event.
		/// </summary>
		public void OnClick()
		{
			DialogSwitching(btntype);
		}

		/// <summary>
		/// ボタンによってダイアログを切り替える
		/// </summary>
		/// <param name="type">Type.</param>
		public void DialogSwitching(PurchaseType type)
		{
			// The text stored in moji is what PurchaseDialog shows, so it is set before the dialog
			// opens; the default branch reuses whatever moji held from an earlier press, and
			// Extension opens no dialog.
			switch (type)
			{
				case PurchaseType.Stone:
					moji = MD.Localize.getText(MD.TEXT.SHOP_CONFIRMATION_PURCHASE_STONE);
					PurchaseDialog();
					break;

				case PurchaseType.Stamina:
					// Stamina hands off to the manager's own heal dialog instead of the
					// confirmation below.
					IXVEBEXManager.instance.CreateApHealDialog(999);
					break;

				case PurchaseType.Extension:
					break;

				case PurchaseType.Item:
					moji = MD.Localize.getText(MD.TEXT.SHOP_CONFIRMATION_PURCHASE_ITEM);
					PurchaseDialog();
					break;

				default:
					PurchaseDialog();
					break;
			}
		}

		/// <summary>
		/// 購入用のダイアログ作成
		/// </summary>
		void PurchaseDialog()
		{
			string y = MD.Localize.getText(MD.TEXT.YES);
			string n = MD.Localize.getText(MD.TEXT.NO);
			// The yes callback reads btntype when it is pressed, not the type passed to
			// DialogSwitching; the no callback only logs.
			IXVEBEXManager.instance.CreateYesNoDialog(
				string.Empty, 
				moji, y, () => 
			{
				Debug.Log("はいが押された");
				Purchase(btntype);
			}, n, () => {
				Debug.Log("いいえが押された");
			});
		}

		/// <summary>
		/// 購入成功、失敗時の処理
		/// </summary>
		/// <param name="type">Type.</param>
		public void Purchase(PurchaseType type)
		{
			UserData data = Singleton<UserData>.instance;
			int accnum = 0;
			// Each listed branch leaves dialogtitle and moji set for the OK dialog at the end; the
			// default branch leaves them as they were.
			switch (type)
			{
				case PurchaseType.Stone:
					// accnum is the balance after paying: 100 stones and a price of 30 give 70,
					// which Accounting accepts.
					accnum = data.stone;
					accnum -= productprice;

					if (Accounting(accnum) == true)
					{
						data.stone += productnum;
						header.refreshHeader();

						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION_MESSAG);
					}
					else
					{
						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE_MESSAG);
					}
					break;

				case PurchaseType.Stamina:
					accnum = data.stone;
					accnum -= productprice;

					// A full stamina bar fails before any balance check, so nothing is spent.
					if (data.stamina == data.maxStamina)
					{
						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE_AP_MESSAG);
					}
					else
					{
						// A chosen held item lets the purchase go through even when stones would
						// go negative.
						if (Accounting(accnum) || useItemId != -1)
						{
							updateStaminaData();
							header.refreshHeader();
							dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION_AP);
							moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION_AP_MESSAG);
						}
						else
						{
							dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE_AP);
							moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE_AP_MESSAG);
						}
					}
					break;

				case PurchaseType.Extension:
					if (Accounting(accnum))
					{
						updateExtensionData();
						header.refreshHeader();
						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION_MESSAG);
					}
					else
					{
						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE_MESSAG);
					}
					print(data.maxCard);
					break;

				case PurchaseType.Item:
					accnum = data.stone;
					accnum -= productprice;
					if (Accounting(accnum))
					{
						// Only this branch writes the checked balance back as the new stone count.
						data.stone = accnum;
						header.refreshHeader();
						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_COMPLETION_MESSAG);
					}
					else
					{
						dialogtitle = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE);
						moji = MD.Localize.getText(MD.TEXT.SHOP_PURCHASE_FAILURE_MESSAG);
					}
					break;

				default:
					break;

			}
			IXVEBEXManager.instance.CreateOkDialog(dialogtitle, moji, string.Empty);
		}

		/// <summary>
		/// True when the balance after paying is zero or more: 100 stones and a price of 120 give
		/// -20 and fail, while a price of exactly 100 gives 0 and passes.
		/// </summary>
		bool Accounting(int n)
		{
			bool boo = (0 <= n) ? true : false;
			return boo;
		}

		/// <summary>
		/// The set product date.
		/// </summary>
		/// <param name="msg">Message.</param>
		public void SetProductDate(string msg)
		{
			productnametext.text = msg;
		}

		/// <summary>
		/// Gets the AP recovery string.
		/// </summary>
		/// <returns>The AP recovery string.</returns>
		string checkStaminaStr()
		{
			// Also records the found item id in useItemId, which later decides whether
			// updateStaminaData and updateExtensionData spend an item or stones.
			int itemid = Singleton<UserData>.instance.checkHaveItem(MD.Item.Type.STAMINA);
			if (itemid != -1)
			{
				useItemId = itemid;
				return "【" + Singleton<MasterData>.instance.GetItemById(useItemId).name + "】を使用して\nスタミナ回復をしますか？";
			}
			else
			{
				useItemId = -1;
				return MD.Localize.getText(MD.TEXT.SHOP_CONFIRMATION_PURCHASE_AP);
			}
		}

		/// <summary>
		/// Updates the AP data.
		/// </summary>
		void updateStaminaData()
		{
			UserItem item;
			foreach(var itemData in Singleton<UserData>.instance.userItems)
			{
				if (itemData.itemId == useItemId)
				{
					item = itemData;
					// The item value is a percentage of max stamina, rounded up: max 30 and value
					// 25 give 7.5, so 8 is added.
					int recovery = (int)Math.Ceiling(
						Singleton<UserData>.instance.maxStamina * (Singleton<MasterData>.instance.GetItemById(item.itemId).value * 0.01f));
					Singleton<UserData>.instance.stamina += recovery;
					Singleton<UserData>.instance.checkMaxStamina();
					item.num -= productprice;
					return;
				}
			}
			// Reached when no held item matches useItemId, including when it is -1: stamina is
			// filled to max and the price is taken in stones.
			Singleton<UserData>.instance.stamina = Singleton<UserData>.instance.maxStamina;
			Singleton<UserData>.instance.stone -= productprice;
		}

		/// <summary>
		/// Updates the extension data.
		/// </summary>
		void updateExtensionData()
		{
			UserItem item;
			foreach(var itemData in Singleton<UserData>.instance.userItems)
			{
				if (itemData.itemId == useItemId)
				{
					item = itemData;
					item.num -= productprice;
					// With an item, the item's value is added to card capacity; without one,
					// productnum is added below and stones pay instead.
					Singleton<UserData>.instance.maxCard += Singleton<MasterData>.instance.GetItemById(item.itemId).value;
					return;
				}
			}
			Singleton<UserData>.instance.stone -= productprice;
			Singleton<UserData>.instance.maxCard += productnum;
		}
	}
}
