/*
 * Opens a detail panel for one middle entry of a parent how-to-play item when clicked. The middle
 * index comes from the digits in this object's name, and the parent id comes from Set, which must
 * run first. The scroll view is hidden while the panel is open and shown again by the panel's
 * close callback.
 */
namespace BL
{
	using System;
	using System.Text.RegularExpressions;
	using UnityEngine;
	using UnityEngine.UI;
	public class MiddleMenu : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private Text buttonname;
		[SerializeField]
		private GameObject stillpanels;
		[SerializeField]
		private GameObject stilldetail;
		[SerializeField]
		private GameObject mScroolView;
		#endregion

		private int parentid;
		private Vector2 firstpos;

		public void OnClickButton()
		{
			CreateMiddleDialog();
		}

		private void CreateMiddleDialog()
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);

			// Strips every non-digit, so a name like MiddleInfo3 gives index 3; a name with no
			// digits leaves an empty string, TryParse fails and nothing opens.
			Regex regex = new Regex("[^0-9]");
			int middleid = 0;
			if (!int.TryParse(regex.Replace(this.name, string.Empty), out middleid))
				return;
			
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			var desriptionObject = Utility.Instantiate(stilldetail, ScreenManager.instance.GetFront().transform, true);
			mScroolView.SetActive(false);
			desriptionObject.GetComponent<DescriptionDetail>().SetInformation(Singleton<OtherData>.instance.GetHowToPlayById(parentid).middleinfo[middleid], ()=>{
				mScroolView.SetActive(true);
			});
		}
		public void Set(int num)
		{
			parentid = num;
		}
		public void SetMiddleButtonName(MiddleInfo on)
		{
			buttonname.text = string.Format("{0}",on.mtitle);
		}
	}
}
