/*
 * Fills in and shows an item detail dialog. Each SetInfromation overload reads the name, icon,
 * owned count and text from the master and user data singletons. ChangeDialogType then picks one
 * of two frames, moves the detail content and this object under the screen's dialog base, and
 * scales the frame in. The close button's listener calls ScalingDeleate, which scales the frame
 * out and destroys the object. coExchangeDialogButton instead asks the API for an exchange list
 * and opens the list prefab unless the callback reports missing data.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using DG.Tweening;

namespace BL
{
public class ItemDetail : MonoBehaviour
{

	[SerializeField] GameObject detailobj;
	[SerializeField] Text itemname;
	[SerializeField] Text descripition;
	[SerializeField] Image line;
	[SerializeField] Image background;
	[SerializeField] Image itemimg;
	[SerializeField] Button closebtn;
	[SerializeField] Text closetxt;
	[SerializeField] Button closebtn2;
	[SerializeField] Text closetxt2;
	[SerializeField] GameObject dialognoamal;
	[SerializeField] GameObject dialogblack;
	[SerializeField] Text description;
	[SerializeField] GameObject detail;
	[SerializeField] List<Sprite> scenarioicons = new List<Sprite> ();
	[SerializeField] Button mOkButton;
	[SerializeField] Button mCancleButton;
	[SerializeField] GameObject mExchangeList;


	/// <summary>
	/// The values are used as indices into scenarioicons, so that list needs at least three sprites
	/// in the order MAIN, SUB, EVENT.
	/// </summary>
	private enum SCENARIO
	{
		MAIN,
		SUB,
		EVENT
	}


	public enum DialogType
	{
		BROWSER,
		OS
	}

	/// <summary>
	/// The name and description text take this color when the OS frame is used.
	/// </summary>
	Color colorOSText = Color.white;

	/// <summary>
	/// Both buttons are hidden here, and no method in this class shows them again.
	/// </summary>
	void Awake ()
	{
		mOkButton.gameObject.SetActive (false);
		mCancleButton.gameObject.SetActive (false);
	}

	/*** アイテム詳細　アイテム ***/
	public void SetInfromation (int itemid ,  DialogType dialogtype = DialogType.BROWSER)
	{
		// Both close labels are set because only one of the two frames is shown later.
		closetxt.text = string.Format ("{0}", "OK");
		closetxt2.text = string.Format ("{0}", "OK");

		BL.MD.Item item = Singleton<MasterData> .instance.GetItemById (itemid);

		itemimg.sprite = Utility.AssetBundle.GetSprite (itemid, Utility.ItemType.ITEM);

		// Plays the open sound and starts the scale-in, so the dialog is already animating while
		// its text is filled in.
		ChangeDialogType (dialogtype);
		int itemnum = 0;
		// Entries without a master item are skipped. If several entries match, the last one's
		// count wins. If the item is not owned, the count stays 0.
		foreach (UserItem useritem in Singleton<UserData> .instance.userItems) {
			if (useritem.masterItem != null) {
				if (itemid == useritem.masterItem.id) {
					itemnum = useritem.num;
				}
			}
		}
		itemname.text = string.Format ("『{0}』(所持数 {1})", item.name, Singleton<UserData> .instance.UpperLimit_Item (itemnum, ColorType.YELLOW));
		descripition.text = string.Format ("{0}", item.flavor);
	}

	/*** アイテム詳細　種別指定 ***/
	public void SetInfromation (int itemid, Utility.ItemType itemtype, DialogType dialogtype = DialogType.BROWSER)
	{
		closetxt.text = string.Format ("{0}", "OK");
		closetxt2.text = string.Format ("{0}", "OK");
		BL.MD.Item item = Singleton<MasterData> .instance.GetItemById (itemid);

		itemimg.sprite = Utility.AssetBundle.GetSprite (itemid, itemtype);
		ChangeDialogType (dialogtype);
		// The quantity defaults to "0", so an unowned ITEM still shows a count. isquantity decides
		// whether the count suffix appears; CARD and CARD_SCENARIO leave it false.
		string quantity = "0";
		string name = string.Empty;
		string flavor = string.Empty;
		bool isquantity = false;
		switch (itemtype) {

		case Utility.ItemType.CP:
			name = "マニー";
			quantity = Singleton<UserData>.instance.UpperLimit_Money (Singleton<UserData>.instance.gold, ColorType.YELLOW);
			isquantity = true;
			break;

		case Utility.ItemType.WP:
			quantity = Singleton<UserData>.instance.UpperLimit_Ruby (Singleton<UserData>.instance.stone, ColorType.YELLOW);
			name = "ルビー";
			isquantity = true;
			break;

		case Utility.ItemType.ITEM:
			// This matches on itemId rather than masterItem.id, and the first match is used.
			var useritem = Singleton<UserData>.instance.userItems.FirstOrDefault(elem => elem.itemId == itemid);
			var item_master = Singleton<MasterData>.instance.GetItemById (itemid);
			if (useritem != null) {
				quantity = Singleton<UserData>.instance.UpperLimit_Item (useritem.num, ColorType.YELLOW);
			}

			if (item_master != null) {
				name = item_master.name;
				flavor = item_master.flavor;
			}
			isquantity = true;
			break;

		case Utility.ItemType.CARD:
			BL.MD.Card card = Singleton<MasterData>.instance.GetCardById (itemid);
			if (card != null) {
				name = card.name;
				flavor = string.Empty;
			}
			break;

		case Utility.ItemType.CARD_SCENARIO:
			// The id is treated as a scenario id, and the description stays empty.
			BL.MD.StoryScenario cardscenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId (itemid);
			if (cardscenario != null) {
				name = cardscenario.title;
			}
			break;

		case Utility.ItemType.COIN:
			quantity = Singleton<UserData>.instance.UpperLimit_Medal (Singleton<UserData>.instance.chip, ColorType.YELLOW);
			name = "メダル";
			isquantity = true;
			break;

		// For any other type, the name and flavor stay empty, so the title shows only the empty
		// brackets.
		default:
			break;
		}
		if (isquantity) {
			itemname.text = string.Format ("『{0}』(所持数 {1})", name, quantity);
		} else {
			itemname.text = string.Format ("『{0}』", name);
		}
		descripition.text = string.Format ("{0}", flavor);
	}


	/*** アイテム詳細　報酬画面から　***/
	public void SetInfromation (MD.TrophyReward tr, DialogType dialogtype = DialogType.OS)
	{
		closetxt.text = string.Format ("{0}", "OK");
		closetxt2.text = string.Format ("{0}", "OK");

		ChangeDialogType (dialogtype);
		// Type 3 is treated as an item, using the same lookup as the first overload. Type 5 is
		// treated as a scenario. Any other type still opens the dialog but leaves the texts
		// unchanged.
		if (tr.type == 3) {
			BL.MD.Item item = Singleton<MasterData> .instance.GetItemById (tr.item_id);

			itemimg.sprite = Utility.AssetBundle.GetSprite (tr.item_id, Utility.ItemType.ITEM);

	        int itemnum = 0;
	        foreach (UserItem useritem in Singleton<UserData> .instance.userItems) {
	            if (useritem.masterItem != null) {
	                if (tr.item_id == useritem.masterItem.id) {
	                    itemnum = useritem.num;
	                }
	            }
	        }
	        itemname.text = string.Format ("『{0}』(所持数 {1})", item.name, Singleton<UserData> .instance.UpperLimit_Item (itemnum, ColorType.YELLOW));
	        descripition.text = string.Format ("{0}", item.flavor);
		} else if (tr.type == 5) {
			Debug.Log ("type " + tr.type + " " + tr.item_id);

			string flavor = string.Empty;
			string scenarioname = string.Empty;

			BL.MD.StoryScenario scenario = Singleton<MasterData> .instance.GetAllScenarioByScenarioId (tr.item_id);
			if (scenario != null) {
				// MAIN uses icon index 0 and EVENT uses index 2. SUB, BATTLE and CARD all share
				// index 1. An unlisted type keeps the previous sprite and leaves the scenario name
				// empty.
				switch (scenario.type) {

				case MD.Scenario.Type.MAIN:
					itemimg.sprite = scenarioicons [(int)SCENARIO.MAIN];
					scenarioname = "メインシナリオ";
					break;

				case MD.Scenario.Type.SUB:
					itemimg.sprite = scenarioicons [(int)SCENARIO.SUB];
					scenarioname = "バッジ報酬シナリオ";
					break;

				case MD.Scenario.Type.BATTLE:
					itemimg.sprite = scenarioicons [(int)SCENARIO.SUB];
					scenarioname = "バトルミッションシナリオ";
					break;
				
				case MD.Scenario.Type.EVENT:
					itemimg.sprite = scenarioicons [(int)SCENARIO.EVENT];
					scenarioname = "イベントシナリオ";
					break;
				
				case MD.Scenario.Type.CARD:
					itemimg.sprite = scenarioicons [(int)SCENARIO.SUB];
					scenarioname = "レポートシナリオ";
					break;
				default:
					break;
				}
				flavor = scenario.title;
			} else {
				// When no scenario is found, the error is logged and both texts end up empty.
				Debug.LogError ("No Scenario ID:" + tr.item_id);
			}

			itemname.text = string.Format ("{0}", scenarioname);
			descripition.text = string.Format ("{0}", flavor);
		}
	}


	void ChangeDialogType (DialogType dialogtype)
	{
		SoundManager.instance.playSe (SE.WINDOW_OPEN);
		// The BROWSER branch shows the normal frame; every other value gets the OS frame.
		if (dialogtype == DialogType.BROWSER) {
			dialognoamal.SetActive (true);
			dialogblack.SetActive (false);
			closebtn.onClick.AddListener (() => {
				ScalingDeleate (dialognoamal);
			});
			// Passing false keeps the local layout, so the same content fits whichever frame is
			// active.
			detail.transform.SetParent (dialognoamal.transform, false);
			gameObject.transform.SetParent (ScreenManager.instance.DialogBase, false);
			RectTransform rect = dialognoamal.GetComponent<RectTransform> ();
			// The scale starts at zero and grows to one over 0.2 seconds.
			rect.localScale = Vector2.zero;
			rect.DOScale (Vector2.one, 0.2f).SetEase (Define.EASE_OUT);
			
		} else {
			// The OS frame keeps x, sets the content's y to 20.2, and turns the line grey.
			detailobj.transform.localPosition = new Vector2 (detailobj.transform.localPosition.x, 20.2f);
			line.GetComponent<Image> ().color = new Color (0.4f, 0.4f, 0.4f);
			dialognoamal.SetActive (false);
			dialogblack.SetActive (true);

			itemname.color = colorOSText;
			description.color = colorOSText;
			closebtn2.onClick.AddListener (() => {
				ScalingDeleate (dialogblack);
			});
			detail.transform.SetParent (dialogblack.transform, false);
			gameObject.transform.SetParent (ScreenManager.instance.DialogBase, false);
			RectTransform rect = dialogblack.GetComponent<RectTransform> ();
			rect.localScale = Vector2.zero;
			rect.DOScale (Vector2.one, 0.2f).SetEase (Define.EASE_OUT);
		}
	}

	/// <summary>
	/// Plays the enter sound, then resets the scale to one and shrinks it to zero over 0.2 seconds.
	/// Only after the tween completes is the whole object destroyed, including both frames.
	/// </summary>
	void ScalingDeleate (GameObject obj)
	{
		SoundManager.instance.playSe (SE.ENTER);
		RectTransform rect = obj.GetComponent<RectTransform> ();
		rect.localScale = Vector2.one;
		rect.DOScale (Vector2.zero, 0.2f).SetEase (Define.EASE_OUT).OnComplete (() => {
			Destroy (gameObject);
		});
	}
    /*** 交換リスト ***/
    public IEnumerator coExchangeDialogButton (int itemid)
	{
		// The exchange list is not opened when the callback reports an expired item.
		bool expired = false;
		// Waits for the API coroutine to finish. The callback sets expired and shows an OK dialog
		// only for DB_DATA_NOTHING; any other code lets the list open.
		yield return StartCoroutine (SingletonMonoBehaviour<APIManager>.instance.APIGetExchangeList ((int)itemid, (error) => {
			switch (error) {
			case APIErrorCode.DB_DATA_NOTHING:
				expired = true;
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("アイテム使用", "使用期限が切れています。", "OK", () => {
				}, IXVEBEXManager.ModalDialogType.OS);
				break;
			default:
				break;
			}
		}));

		if (expired) {
			yield break;
		}

		// SetParent is called without false, so the world transform is kept; scale and position
		// are then reset to fit under DialogBase.
		GameObject obj = Instantiate (mExchangeList);        
		obj.transform.SetParent (SingletonMonoBehaviour<ScreenManager>.instance.DialogBase);
		obj.transform.localScale = Vector2.one;
		obj.transform.localPosition = Vector2.zero;
		// The list-building coroutine runs on this component, so it stops if this dialog is
		// destroyed.
		StartCoroutine (obj.GetComponent<LineUp> ().CreateExchangeList (itemid));
		obj.SetActive (true);
		yield return null;
	}

}
}
