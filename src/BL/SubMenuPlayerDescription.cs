/*
 * Builds a how-to-play screen: on start it creates one ParentMenu per how-to-play entry under the
 * contents object. Each clone is named with its entry id, which ParentMenu parses back later.
 * Entries that have middle entries also get their middle buttons built.
 */
namespace BL
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	public class SubMenuPlayerDescription : ScreenBase
	{
		#region SerializeField
		[SerializeField]
		private GameObject parentmenu;
		[SerializeField]
		private GameObject contents;
		#endregion

		protected override IEnumerator ScreenStart()
		{
			var title = MD.Localize.getText(MD.TEXT.SCENENAME_MENU_PLAY);
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, title, () =>
				{
					ScreenManager.instance.Back();
				});
			ScreenManager.instance.SetHeaderMenu(false);

			Create();
            yield break;
		}

		void Create()
		{
			foreach (var item in Singleton<OtherData>.instance.howtoplays)
			{
				var go = UnityEngine.Object.Instantiate(parentmenu);
				go.SetActive(true);
				go.transform.SetParent(contents.transform, false);
				go.name = item.id.ToString();

				int id = 0;
				// On a parse failure, return ends the whole build rather than skipping just this
				// entry.
				if (! int.TryParse(go.name, out id))
					return;
				go.GetComponent<ParentMenu>().SetParentButtonName(Singleton<OtherData>.instance.GetHowToPlayById(id));

				if(item.middleinfo.Count > 0)
				{
					go.GetComponent<ParentMenu>().CreateMiddle(go);
				}
			}
		}

	}
}
