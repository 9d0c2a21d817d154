/*
 * One tile in the mixing item list, showing a user item's name, icon and remaining count. Tapping
 * it, through the action set by SetUpSozai, can create a DragObject chip in the selected-material
 * area and lower the tile's working count. Substraction and Substraction2 both read this object's
 * name as an index into UserData.userItems and compare the stored count with the working count to
 * get how many are selected.
 */
using UnityEngine;
using BL;
using BL.MD;
using UnityEngine.UI;
using System;

namespace BL
{
	public class ItemInformation : MonoBehaviour
	{
		[SerializeField]
		private Text TextItemname;

		[SerializeField]
		private Text TextSelectNum;

		[SerializeField]
		private Text TextKosuu;

		public UserItem item;

		[SerializeField]
		private CharaMix charamix;

		[SerializeField]
		private GameObject sozai;

		[SerializeField]
		private GameObject Contentsozai;

		private int selectnum;

		void Awake()
		{
			// The selection count stays hidden until at least one unit is selected.
			TextSelectNum.enabled = false;
		}

		//item detail setup
		public void SetInformation(UserItem uc,Item cd){
			item = uc;
			gameObject.SetActive (true);
			TextItemname.text = string.Format ("{0}", cd.name);
			TextKosuu.text = string.Format ("{0}", Singleton<UserData>.instance.UpperLimit_Item (uc.num,ColorType.YELLOW));
			var sprite = SingletonMonoBehaviour<AssetBundleManger> .instance.GetSpriteFromAssetBundle (cd.image);
			if (sprite != null) {
				gameObject.GetComponent<Image> ().sprite = sprite; 
			}
		}

		/// <summary>
		/// Each call adds another listener, so calling it twice runs the action twice per tap.
		/// </summary>
		public void SetUpSozai(Action action){
			GetComponent<Button> ().onClick.AddListener (() => {
				action.Invoke();
			});
		}

		public void CreateSelectSozai(){
			// A chip is made only when CharaMix allows another material; the CharaMix refresh
			// calls below run either way.
			if(charamix.GetSozaiCount()){
				Substraction();
				var clon = Instantiate (sozai);
				clon.GetComponent<DragObject> ().SetInformation (item,Singleton<MasterData> .instance.GetItemById(item.itemId));
				clon.transform.SetParent (Contentsozai.transform,false);
				// The chip takes the tile's name, the same value that Substraction parses as the
				// userItems index.
				clon.name=gameObject.name;
			}
			charamix.CheckItemButton(0);
			charamix.JudgeOkButtonActive(0);
			charamix.ViewDate();
			charamix.SortSelectSozai ();
		}

		public void set(int n)
		{
			selectnum += n;
		}

		/// <summary>
		/// Example: userItems[n].num is 5 and item.num drops from 4 to 3, so selected is 2 and the
		/// label shows 2 selected; at 0 the tile's button is disabled.
		/// </summary>
		public void Substraction()
		{
			item.num--;
			if (item.num <= 0) {
				GetComponent<Button> ().interactable = false;
			}
			int n =int.Parse(gameObject.name);
			int selected = Singleton<UserData>.instance.userItems[n].num-item.num;
			TextKosuu.text = string.Format ("{0}", Singleton<UserData>.instance.UpperLimit_Item (item.num,ColorType.RED));
			if (0<selected) {
				SoundManager.instance.playSe (SE.ENTER,0f,false);
				TextSelectNum.enabled = true;
				TextSelectNum.text = string.Format ("{0}個 選択中",Singleton<UserData>.instance.userItems[n].num-item.num);
			}
			// The pink count marks stock still left while items are selected; white with a black
			// outline means none are left.
			if(item.num>0){
				TextKosuu.GetComponent<Text> ().color =Utility.GetRgbColor("#F80784");
				TextKosuu.GetComponent<Outline> ().effectColor = Color.white;
			} else {
				TextKosuu.GetComponent<Text> ().color =Color.white;
				TextKosuu.GetComponent<Outline> ().effectColor = Color.black;
			}
			// Reports tutorial step 4 of the training flow on every selection.
			SingletonMonoBehaviour<TutorialManager>.instance.TrainingChara (4);
		}

		/// <summary>
		/// Runs after DragObject has returned one unit to stock: it enables the tile again if stock
		/// is above zero and recomputes selected, for example 5 stored minus 4 working gives 1.
		/// </summary>
		public void Substraction2()
		{
			if(item.num>0){
				GetComponent<Button> ().interactable = true;
			}
			int n =int.Parse(gameObject.name);
			int selected = Singleton<UserData>.instance.userItems[n].num-item.num;
			if (selected>0) {
				TextKosuu.GetComponent<Text> ().color =Utility.GetRgbColor("#F80784");
				TextKosuu.GetComponent<Outline> ().effectColor = Color.white;
				TextKosuu.text = string.Format ("{0}", Singleton<UserData>.instance.UpperLimit_Item (item.num,ColorType.RED));
			} else {
				TextKosuu.GetComponent<Text> ().color =Color.white;
				TextKosuu.GetComponent<Outline> ().effectColor = Color.black;
				TextKosuu.text = string.Format ("{0}", Singleton<UserData>.instance.UpperLimit_Item (item.num,ColorType.YELLOW));
			}
			// With nothing selected the label is hidden and the method returns before the selected
			// materials are sorted.
			if (selected < 1) {
				TextSelectNum.enabled = false;
				return;
			}
			TextSelectNum.text = string.Format ("{0}個 選択中", Singleton<UserData>.instance.userItems [n].num - item.num);
			charamix.SortSelectSozai ();
		}

		public void ViewTextSelectNum(bool view)
		{
			TextSelectNum.enabled = view;
		}



	}

}
