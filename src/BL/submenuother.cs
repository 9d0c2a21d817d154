/*
 * Handles privacy and contact actions: the privacy button shows the configured privacy URL in a
 * web-view OK dialog. The contact button opens the mailer addressed to the configured support
 * address, passing the user's link_id.
 */
namespace BL
{
	using System.Collections;
	using BL.MD;
	using UnityEngine;

	public class SubMenuOther : ScreenBase
	{
		protected override IEnumerator ScreenStart()
		{
			var title = "画面サイズ設定";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, title, () =>
				{
					ScreenManager.instance.Back();
				});
			ScreenManager.instance.SetHeaderMenu(false);
			yield break;
		}


		public void OnPrivacyProtection()
		{
            var url = Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.URL_PERSONAL_INFORMATION_PROTECTION_LAW);
            SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog("個人情報保護", url, "閉じる",
                null, IXVEBEXManager.ModalDialogType.WEBVIEW);
		}

		public void OnContact()
		{
            var mailAddress = Singleton<MasterData>.instance.GetConfigByType(Config.TYPE.MAILADDRESS_SUPPORT);
            // link_id is passed along with the address so the mail can be matched to this user's
            // account.
            Utility.OpenMailer(mailAddress, Singleton<UserData>.instance.link_id);
		}
	}
}
