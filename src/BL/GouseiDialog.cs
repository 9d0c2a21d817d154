/*
 * The yes/no confirmation step of item mixing. SetInformation copies the selected material chips
 * into a preview area, records their item ids and shows the money cost. Yes saves a copy of the
 * training card's stats, calls the mix API with those ids, shows the result dialog and effect, and
 * clears all selections. No clears the preview and the id list and hides the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BL;
using UnityEngine.UI;

namespace BL
{
	public class GouseiDialog : MonoBehaviour
	{

		[SerializeField]
		private Button yesbutton;

		[SerializeField]
		private Button nobutton;

		[SerializeField]
		private Text Textmoney;

		[SerializeField]
		private GameObject GouseiResultDialog;

		[SerializeField]
		private CharaMix charamix;

		[SerializeField]
		private GameObject Ensyutu;

		[SerializeField]
		private GameObject contentsitem;

		[SerializeField]
		private GameObject contentsozai;

		[SerializeField]
		private GameObject sozaizone;
		/// <summary>
		/// Each copied chip adds one entry, so an item chosen twice appears twice; only the yes and
		/// no paths clear the list.
		/// </summary>
		private List<int> matrials=new List<int>();

		void Awake()
		{
			// Passing false keeps the local layout values of the dialog instead of preserving its
			// world position under the new parent.
			transform.SetParent (SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
			yesbutton.onClick.AddListener (()=>{
				StartCoroutine(coMixItem());
			});
			nobutton.onClick.AddListener (()=>{
				sozaizone.GetComponent<Transform>().DestroyChildren();
				gameObject.SetActive(false);
				matrials.Clear();
			});

		}
		IEnumerator coMixItem(){
			//before card status copy
			var uc=Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.selectTrainingCardId);
			// The card is cloned before the API call so the result screen can compare the old
			// stats with the new ones.
			charamix.beforestatus=(UserCard)uc.Clone();
			//gouseiapi
			yield return StartCoroutine (SingletonMonoBehaviour<APIManager>.instance.APIMixItem (uc.uniqueId,matrials));
			GouseiResultDialog.SetActive(true);
			charamix.Calculation();
			charamix.SetBaseStatus(charamix.beforestatus);
			GouseiResultDialog.transform.SetParent (SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
			GameObject obj=Instantiate (Ensyutu.gameObject);
			obj.transform.SetParent (SingletonMonoBehaviour<ScreenManager>.instance.DialogBase, false);
			// The selection count labels on the item tiles are hidden once the mix is done.
			InVisible ();
			contentsozai.GetComponent<Transform> ().DestroyChildren ();
			sozaizone.GetComponent<Transform>().DestroyChildren();
			gameObject.SetActive (false);
			matrials.Clear ();
		}

		private void InVisible(){
			foreach (Transform child in contentsitem.transform) {
				var item=child.GetComponent<ItemInformation> ();
				item.ViewTextSelectNum (false);
			}
		}

		public void SetInformation(int moneycost)
		{
			// GetComponentInChildren checks the object itself first, so this is contentsozai's own
			// transform and the loop visits its direct children.
			var child = contentsozai.GetComponentInChildren<Transform> ();
			foreach(Transform ch in child)
			{
				var obj = Instantiate (ch.gameObject);
				matrials.Add (obj.GetComponent<DragObject>().itemid.itemId);
				obj.GetComponent<DragObject> ().ViewCloseImg (false);
				// The DragObject is removed from the copy so the preview chip cannot be tapped to
				// return stock.
				Destroy (obj.GetComponent<DragObject> ());
				obj.transform.SetParent(sozaizone.transform,false);
			}
			Debug.Log ("matrials "+matrials);
			Textmoney.text = string.Format ("{0}",moneycost);

		}
	}
}
