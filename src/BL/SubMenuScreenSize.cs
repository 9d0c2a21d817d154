/*
 * Sets the side menu title and back action, hides the header, and after an enter sound passes the
 * chosen type to ModalScreenSizeDialog.SetScreenSize.
 */
namespace BL
{
	using System.Collections;
	using UnityEngine;

	public class SubMenuScreenSize : ScreenBase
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


		public void ChangeScreenSize(int type)
		{
			SoundManager.instance.playSe(SE.ENTER);
			ModalScreenSizeDialog.SetScreenSize(type);
		}
	}
}
