/*
 * Opens a dialog listing the guaranteed cards of one gacha. A button click reads this object's
 * name as an index into gacha category 2, asks the API for that gacha's lineup, and keeps only the
 * entries whose fix_count is not zero. It then creates the lineup dialog on the front screen with
 * the gacha's name and the filtered list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BL;
using BL.MD;

namespace BL
{
	public class DefiniteLineup : MonoBehaviour
	{

		[SerializeField]
		private Button mDefineLinenupButton;

		[SerializeField]
		private GameObject mLineupDialog;

		List<GachaLineup> definitelineup=new List<GachaLineup>();


		private void Start()
		{
			if (mDefineLinenupButton != null)
			{
				mDefineLinenupButton.onClick.AddListener(() => {
					SS();
				});
			}
		}

		//fixed gacha card list creation
		private void SS()
		{
			//gacha category 2 fixed
			int n = 2;
			//num gacha card index
			int m = int.Parse(gameObject.name);
			// The object's name must parse as an integer or int.Parse throws before the coroutine
			// starts; the same category and index are used to look up both the API id and the
			// dialog title.
			StartCoroutine(coDefiniteLineup(n,m));
		}
			
		//gacha api
		private IEnumerator coDefiniteLineup(int category,int num)
		{
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetGachaList(Singleton<OtherData>.instance.listgacha[category][num].id);
			//definite card list creation
			definitelineup = new List<GachaLineup>();
			// The lineups list is read only after the API call has returned, and the list is
			// rebuilt on each click, so entries from a previous gacha do not carry over.
			foreach(GachaLineup g1 in Singleton<OtherData>.instance.lineups)
			{
				if(g1.fix_count!=0){
					definitelineup.Add (g1);
				}
			}
			var dialog = Utility.Instantiate (mLineupDialog, SingletonMonoBehaviour<ScreenManager>.instance.GetFront ().transform);
			dialog.GetComponent<LineUp> ().SetDefineLineup (Singleton<OtherData>.instance.listgacha[category][num].name,definitelineup);
			yield return null;
		}

	}
}
