/*
 * A selected-material chip in the mixing screen that holds its own copy of a user item. Tapping it
 * hands one unit back to the mix's working stock (tempitem), refreshes the matching item tile in
 * cons and the mix's button states, and then destroys the chip.
 */
using UnityEngine;
using BL;
using BL.MD;
using UnityEngine.UI;

namespace BL
{
	public class DragObject : MonoBehaviour
	{
		public UserItem itemid;
		[SerializeField]
		private Text Textsozainame;

		[SerializeField]
		private Image imageclose;

		[SerializeField]
		private GameObject cons;

		[SerializeField]
		private CharaMix charamix;

		public bool isDestroy;

		public void SetInformation(UserItem uc, Item cd)
		{
			// A clone is stored so later changes to the caller's item count do not alter the id
			// and count this chip was created with.
			itemid = (UserItem)uc.Clone ();
			Textsozainame.text = string.Format ("{0}", cd.name);
			gameObject.SetActive (true);
			var sprite = SingletonMonoBehaviour<AssetBundleManger> .instance.GetSpriteFromAssetBundle (cd.image);
			if (sprite != null) {
				gameObject.GetComponent<Image> ().sprite = sprite; 
			}
		}

		private void Modosu(){
			// Only the first tempitem entry with the same itemId gets its count raised, and only
			// by one; if none matches, nothing is returned.
			foreach (UserItem item in charamix.tempitem) {
				if (item.itemId == itemid.itemId) {
					item.num++;
					return;
				}
			}
		}

		public void OnButton()
		{
			//restore tempitem amount
			SoundManager.instance.playSe (SE.CANCEL);
			// The stock must be restored before Substraction2 runs, because that method derives
			// the selected count from the working count.
			Modosu ();
			foreach (Transform child in cons.transform) {
				var item=child.GetComponent<ItemInformation> ();
				if (item.item.itemId == itemid.itemId) {
					item.Substraction2();
					charamix.CheckItemButton(1);
					charamix.ViewDate ();
				}
			}
			// Unity's Destroy takes effect at the end of the frame, so the calls below still run
			// on a live CharaMix and the chip may still be counted.
			isDestroy=true;
			Destroy (gameObject);	
			charamix.ViewDate();
			charamix.JudgeOkButtonActive(1);
			charamix.JudgeClearButtonActive (1);
		}

		public UserItem GetUserItem()
		{
			return itemid;
		}

		public void ViewCloseImg(bool view)
		{
			imageclose.enabled = view;
		}
	}
}
