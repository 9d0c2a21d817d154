/*
 * Shop hub screen. ScreenStart sets the side menu to the TRAINING type with the title 調達, plays
 * the shop BGM and runs tutorial step ShopTop(1). The four click handlers each play an enter sound
 * and move to the next screen: gacha, item shop, ruby shop or point exchange.
 */
using UnityEngine;
using System.Collections;
using BL.MD;

namespace BL
{
	public class ShopTop : ScreenBase
	{

		protected override IEnumerator ScreenStart()
		{
			string scenename = "調達";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.TRAINING, scenename, () =>
			{
				// Back from the hub goes to Home through ReplaceByScreenName, not through
				// ScreenManager.Back.
				SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home, null);
			}, true);

			SoundManager.instance.playBgmByAudioClip(
				SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_shop"), null, true);
			SingletonMonoBehaviour<TutorialManager>.instance.ShopTop(1);

			yield break;
		}

		public void OnClickGacha()
		{
			SoundManager.instance.playSe(SE.ENTER);
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.Gacha);
		}

		public void OnClickItem()
		{
			SoundManager.instance.playSe(SE.ENTER);
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyItem);
		}


		public void OnClickCurrency()
		{
			SoundManager.instance.playSe(SE.ENTER);
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone);
		}
		
		public void OnPointExchangeButton()
		{
			// Unlike the other handlers, this one plays its sound through the asset-bundle sound
			// call.
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.HomePointExchange);
		}
		 
	}
}
