/*
 * Fills a detail panel's title and body text from either a HowToPlay entry or a MiddleInfo entry,
 * and keeps the close callback given with that data. Closing runs that callback and then destroys
 * the panel; the home button instead plays a sound and resets the screen manager to Home.
 */
namespace BL
{
	using System;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	public class DescriptionDetail : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private Text title;
		[SerializeField]
		private Text moji;
		#endregion

		private Action closeAction;

		public void OnCloseButton()
		{
			if(closeAction != null)
			{
				closeAction();
			}
			// The callback runs before destruction, so the menus that opened this panel can show
			// their scroll view again; a null callback is skipped.
			Destroy(this.gameObject);
		}
		public void OnHomeButton()
		{
             SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);
             ScreenManager.instance.Reset(ScreenName.Home);
		}
		public void SetInformation(HowToPlay on,Action action)
		{
			closeAction = action;
			title.text = string.Format("{0}",on.title);
			moji.text = string.Format("{0}", on.text);
		}
		public void SetInformation(MiddleInfo on, Action action)
		{
			closeAction = action;
			title.text = string.Format("{0}",on.mtitle);
			moji.text = string.Format("{0}",on.mtext);
		}
	}
}
