/*
 * Runs the shop screen: on start it sets the side menu title and back action, fills the stone and
 * card-capacity counts and localizes the purchase labels, then refreshes the two counts on each
 * update. The buy buttons move on to the stone and item shop screens.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;

namespace BL
{
	/// <summary>
	/// Shop.
	/// </summary>
	public class Shop : ScreenBase
	{
		[SerializeField] PurchaseDialog purchasedialog;

		[SerializeField] Text stonepossession;//所持ハート
		[SerializeField] Text maxcardnum;//最大所持枚数

		[SerializeField] Text stone;
		[SerializeField] Text stamina;
		[SerializeField] Text extension;
		[SerializeField] Text item;
		/// <summary>
		/// シーン遷移後の初期化処理
		/// </summary>
		/// <returns>The start.</returns>
		override protected IEnumerator ScreenStart()
		{
			//共通UI初期化-----------------

			string title = MD.Localize.getText(MD.TEXT.SCENENAME_SHOP);
			ScreenManager.instance.GetSideMenu().SetSideMenuType(BL.SideMenu.SideMenuType.NONE,
				title,() => {
					// When Gacha was the previous screen the back action uses Replace to Gacha;
					// otherwise it uses Back.
					if (ScreenManager.instance.beforeScreenName == ScreenName.Gacha)
					{
						ScreenManager.instance.Replace(ScreenName.Gacha,null);
					}
					else
					{
						ScreenManager.instance.Back();
					}
			});

			//固有UI初期化-----------------
			stonepossession.text = Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone, ColorType.YELLOW);
			maxcardnum.text = Singleton<UserData>.instance.maxCard.ToString();
			Localize();
			yield break;
		}
			
		/// <summary>
		/// 更新処理
		/// </summary>
		override protected void ScreenUpdate()
		{
			// Repeats the start values each update so purchases made on this screen show without
			// reopening it.
			stonepossession.text = Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone, ColorType.YELLOW);
			maxcardnum.text = Singleton<UserData>.instance.maxCard.ToString();
		}

		/// <summary>
		/// ジェムを獲得しに行く
		/// </summary>
		public void OnBuyStone()
		{
			ScreenManager.instance.Next(ScreenName.ShopBuyStone);
		}

		/// <summary>
		/// アイテムを獲得しに行く
		/// </summary>
		public void OnBuyItem()
		{
			ScreenManager.instance.Next(ScreenName.ShopBuyItem);
		}

		void Localize()
		{
			// Label texts come from the localization table, so they are set once at start rather
			// than each update.
			Utility.setText(stone, MD.TEXT.SHOP_PURCHASE_STONE);
			Utility.setText(stamina, MD.TEXT.SHOP_PURCHASE_AP);
			Utility.setText(extension, MD.TEXT.SHOP_PURCHASE_EXTENSION);
			Utility.setText(item, MD.TEXT.SHOP_PURCHASE_ITEM);
		}
	}
}
