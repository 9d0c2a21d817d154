/*
 * Item-shop screen. ScreenStart plays the shop BGM and sets the side menu to the GACHA type with a
 * localized title and a back action. It then downloads and plays a greeting voice clip, and fills
 * the contents container with one ProductItem clone per master-data shop entry. When the master
 * list is empty, it shows an OK dialog that goes back to the previous screen.
 */
using UnityEngine;
using System.Collections;
using BL.MD;
using System.Collections.Generic;

namespace BL
{
	public class ShopBuyItem : ScreenBase
	{
		/// <summary>
		/// Template row; it is never shown itself, only cloned for each shop entry.
		/// </summary>
		[SerializeField] ProductItem productitem = null;
		[SerializeField] GameObject contents = null;
		[SerializeField] GameObject shopkeeper = default;
		[SerializeField] UnityEngine.UI.Text serif = default;
		[SerializeField] string[] enter = default;

		protected override IEnumerator ScreenStart()
		{
			SoundManager.instance.playBgmByAudioClip(
				SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_shop"), null, true);

			string scenename = MD.Localize.getText(TEXT.SCENENAME_SHOP_ITEM);
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.GACHA, scenename, () =>
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
			}, true);

			SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource("voice/21_09_0001");
			// The voice must finish downloading before GetAudioClipFromAssetBundle can return it.
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
			SoundManager.instance.playVoiceByAudioClip(
				SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("voice/21_09_0001"),0,false);


			if (Singleton<MasterData>.instance.shopitemlist.Count > 0)
			{
				CreateProductItem();
			}
			else
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("アイテム購入", "現在販売しているアイテムはありません", "OK", () => { SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None); }, IXVEBEXManager.ModalDialogType.BROWSER);
			}
		}

		void CreateProductItem()
		{
			foreach (MD.ShopItemList s in Singleton<MasterData>.instance.shopitemlist)
			{
				// Clones are activated explicitly, so the template itself can stay inactive, and
				// are parented with false so they keep their local layout under contents.
				GameObject go = Instantiate(productitem.gameObject) as GameObject;
				go.gameObject.SetActive(true);
				go.transform.SetParent(contents.transform, false);
				go.GetComponent<ProductItem>().SetInformation(s);
			}
		}

		private void Leaving()
		{
		}
	}
}
