/*
 * Acts as a top-level how-to-play button that either toggles a list of middle-entry buttons or,
 * when it has none, opens a detail panel for its own entry. CreateMiddle builds one hidden
 * MiddleMenu per middle entry under the contents object and marks the menu as having middles.
 * After that, each click flips every middle button's visibility and turns the triangle indicator.
 * Entry ids are read from object names, so those names must be plain integers.
 */
namespace BL
{
	using System;
	using System.Collections.Generic;
	using System.Text.RegularExpressions;
	using DG.Tweening;
	using UnityEngine;
	using UnityEngine.UI;
	public class ParentMenu : MonoBehaviour
	{
		#region SerializeField
		[SerializeField]
		private Text buttonname;
		[SerializeField]
		private GameObject contents;
		[SerializeField]
		private GameObject middlemenu;
		private bool isHabeMiddleinfo;
		[SerializeField]
		private GameObject stillpanels;
		[SerializeField]
		private GameObject stilldetail;
		private Vector2 firstpos;
		[SerializeField]
		private Transform mTransFormTriangle;

		[SerializeField]private GameObject mScroolView;
		#endregion
		private bool isOpen;
		private List<GameObject> listmiddles = new List<GameObject>();

		#region public
		public void CreateMiddle(GameObject obj)
		{
			int id = 0;
			// A non-integer name returns before anything is built, leaving the menu in
			// detail-panel mode.
			if (!int.TryParse(obj.name, out id))
				return;
		
			for (int i = 0; i < Singleton<OtherData>.instance.GetHowToPlayById(id).middleinfo.Count; i++)
			{
				var go = UnityEngine.Object.Instantiate(middlemenu);
				go.transform.SetParent(contents.transform, false);
				// The index is written into the name and read straight back, so idd equals i;
				// MiddleMenu later parses the same name to find its own index.
				go.name = "MiddleInfo" + i.ToString();
				Regex regexx = new Regex("[^0-9]");
				int idd = 0;
				if (!int.TryParse(regexx.Replace(go.name, string.Empty), out idd))
					return;
				
				go.GetComponent<MiddleMenu>().Set(id);
				go.GetComponent<MiddleMenu>().SetMiddleButtonName(Singleton<OtherData>.instance.GetHowToPlayById(id).middleinfo[idd]);
				go.SetActive(false);
				listmiddles.Add(go);
			}
			buttonname.gameObject.SetActive(true);
			GetSetHaveMiddle = true;
		}
		public void OnClickButton()
		{
			// isOpen flips on every click, including in detail-panel mode where it has no visible
			// effect.
			isOpen = !isOpen;
			if(GetSetHaveMiddle)
			{
				SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER);

				foreach (var obj in listmiddles)
				{
					obj.SetActive(!obj.activeSelf);
				}
				buttonname.gameObject.SetActive(true);
				// The triangle sits at 90 degrees while closed and 0 while open; isOpen starts
				// false, so the first click opens the list and sets 0.
				mTransFormTriangle.localRotation = Quaternion.Euler(0f, 0f, !isOpen ? 90f : 0f);
			}

			else
			{
				int id = 0;
				if (!int.TryParse(this.name, out id))
					return;
				CreateParentDialog(id);
			}
		}
		private void CreateParentDialog(int id)
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);

			var desriptionObject = Utility.Instantiate(stilldetail, ScreenManager.instance.GetFront().transform, true);
			// The scroll view stays hidden while the panel is up, and the close callback shows it
			// again.
			mScroolView.SetActive(false);
			desriptionObject.GetComponent<DescriptionDetail>().SetInformation(Singleton<OtherData>.instance.GetHowToPlayById(id), ()=>{
				mScroolView.SetActive(true);
			});
			
		}
		#endregion
		#region public
		private bool GetSetHaveMiddle
		{
			get{return isHabeMiddleinfo;}
			set{isHabeMiddleinfo = value;}
		}

		public void SetParentButtonName(HowToPlay on)
		{
			buttonname.text = string.Format("{0}",on.title);
		}
		#endregion

	}
}
