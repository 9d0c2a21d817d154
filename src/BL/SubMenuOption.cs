/*
 * Sound-volume screen whose code only sets the localized side-menu title with a back action and
 * hides the header.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BL.MD;

namespace BL
{
	/// <summary>
	/// サブメニュー/ボリューム設定
	/// </summary>
	public class SubMenuOption : ScreenBase
	{
		protected override IEnumerator ScreenStart()
		{
			string scenename = BL.MD.Localize.getText (BL.MD.TEXT.SCENENAME_MENU_SOUND);

			ScreenManager.instance.GetSideMenu ().SetSideMenuType (SideMenu.SideMenuType.NONE, scenename, () => {
				ScreenManager.instance.Back (ScreenName.None);
			});

			ScreenManager.instance.SetHeaderMenu (false);

			yield break;
		}
	}
}
