/*
 * Sets up a movie menu screen: on start it sets the side menu title with a back action and hides
 * the header. Each play method clones a player prefab under the dialog base and starts it with a
 * video type and a null URL.
 */
namespace BL
{
	using System.Collections;
	using UnityEngine;

	/// <summary>
	/// Sub menu movie.
	/// </summary>
	public class SubMenuMovie : ScreenBase
	{
        #region SerializeField
		[SerializeField]
		private GameObject moviePlayer;
		[SerializeField]
		private GameObject moviePlayer_r18;
		[SerializeField]
		private GameObject movieUrlDirect;
        #endregion

		protected override IEnumerator ScreenStart()
		{
			var title = "ムービー";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, title, () =>
			{
				ScreenManager.instance.Back();
			});
			ScreenManager.instance.SetHeaderMenu(false);

            yield break;
		}

        /// <summary>
        /// Plays the prologue.
        /// </summary>
		public void PlayPrologue()
		{
			// The prologue always uses the direct-URL prefab, whatever the R18 flag is.
			var go = Utility.Instantiate(movieUrlDirect, ScreenManager.instance.DialogBase, true);
			go.GetComponent<MoviePlayer>().SetPlayURL_Direct(null, true, MoviePlayer.VIDEOTYPE.PROLOG);
		}

		/// <summary>
		/// Plays the opening.
		/// </summary>
		public void PlayerOpening()
		{
			// The opening picks a separate prefab when the R18 flag is set; both branches pass the
			// same arguments, so only the prefab differs.
			if (APIManager.instance.isR18)
			{
				var go = Utility.Instantiate(moviePlayer_r18, ScreenManager.instance.DialogBase, true);
				go.GetComponent<MoviePlayer>().SetPlayURL_Direct(null, true, MoviePlayer.VIDEOTYPE.OPENING);
			}
			else
			{
				var go = Utility.Instantiate(moviePlayer, ScreenManager.instance.DialogBase, true);
				go.GetComponent<MoviePlayer>().SetPlayURL_Direct(null, true, MoviePlayer.VIDEOTYPE.OPENING); 
			}
		}

	}
}
