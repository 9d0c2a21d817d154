/*
 * Item catalogue screen with type filter tabs, per-item drop search and a "use" button for
 * exchange items. ScreenStart plays the home BGM, sets the side menu and creates five tabs, then
 * shows the full list. ViewItemList rebuilds every row from MasterData. It shows the owned count
 * from UserData and counts the normal or timed stages that drop the item. The search button is
 * kept only when at least one such stage exists. OnItemView runs last for each row and may turn
 * that same button into a "use" button for owned exchange items. Toggling a tab on rebuilds the
 * list with that tab's type codes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;
using BL.MD;

namespace BL
{
	public class SubMenuItemList : ScreenBase
	{
		[SerializeField]
		GameObject mItem;
		[SerializeField]
		GameObject mContents;
		[SerializeField]
		GameObject mItemSearchWindow;
		/// <summary>
		/// Reset for every item in ViewItemList; the count of qualifying drop stages decides
		/// whether the search button stays.
		/// </summary>
		private int stageCount;

		[SerializeField]
		GameObject mItemDetail;
		[SerializeField]
		private Transform mItemTab;
		[SerializeField]
		private Toggle mItemTabToggle;

		/// <summary>
		/// Reused buffer for the one item passed to the search dialog; OnSearch clears it before
		/// and after use.
		/// </summary>
		private List<Item> searchItems = new List<Item>();

		protected override IEnumerator ScreenStart()
		{
			string scenename = BL.MD.Localize.getText(BL.MD.TEXT.SCENENAME_MENU_ITEM_LIST);

			SoundManager.instance.playBgmByAudioClip(SingletonMonoBehaviour<AssetBundleManger>.instance.GetAudioClipFromAssetBundle("bgm/bgm_home"), new BgmDefine(0, 56.47f, 11.294f));

			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.NONE, scenename, () =>
			{
				ScreenManager.instance.Back(ScreenName.None);
			}
		);
			ScreenManager.instance.SetHeaderMenu (false);

			// The "all" tab passes null, which ViewItemList treats as no filter; each later tab
			// lists the integer item type codes it keeps.
			CreateTab("全て", true,null);
			CreateTab("解放素材", false, new int[] { 5, 6, 7, 8 });
			CreateTab("強化素材", false, new int[] { 4 });
			CreateTab("チケット", false, new int[] { 1, 9 });
			CreateTab("回復", false, new int[] { 2, 3 });

			ViewItemList ();

			yield break;
		}

		/// <summary>
		/// アイテム一覧を表示
		/// </summary>
		private void ViewItemList(int[] itemType = null)
		{
			// Old rows are removed first, so switching tabs never stacks two lists.
			mContents.transform.DestroyChildren ();
			List<Item> view_items = new List<Item>();

			if (itemType == null || itemType.Length == 0)
			{	// 全表示
				view_items = Singleton<MasterData>.instance.items;
			}
			else
			{
				// Keeps items whose type, cast to int, is in the array; with { 5, 6, 7, 8 } an
				// item of type 6 stays and one of type 4 is dropped.
				view_items = Singleton<MasterData>.instance.items.FindAll(elem => Array.IndexOf(itemType, (int)elem.type) >= 0);
			}

			foreach (var elem in view_items)
			{
				stageCount = 0;

				foreach (var elem2 in Singleton<MasterData>.instance.GetDropItemListByItemId(elem.id))//elemid=一覧の中に表示されているidの数
				{
					var stageId = elem2.m_battle_stage_id;//stageid=データで入力されているのstageおid数　dropitem見つける
					var stage = Singleton<MasterData>.instance.GetBattleStageById(stageId);

					if (stage != null)
					{
						//データで入力されているのstageのタイプ。通常と時間攻略だけ表示する
						if (stage.type == AreaType.NORMAL || stage.type == AreaType.TIME)
						{
							BattleArea area = Singleton<MasterData>.instance.GetBattleAreaById(stage.areaId);
							BattleBlock block = Singleton<MasterData>.instance.GetBattleBlockById(stage.blockId);

							// A stage counts only when both its area and block exist in
							// MasterData.
							if (block != null && area != null)
							{
								stageCount++;
							}

						}
					}
				}


				var userItem = Singleton<UserData>.instance.GetItemkByItemId(elem.id);
				var item = mItem.Instantiate(mContents.transform,true);

				if (userItem != null)
				{
					item.transform.Find("TextName").GetComponent<Text>().text = elem.name + string.Format("　　×{0}", Singleton<UserData>.instance.UpperLimit_Item(userItem.num, ColorType.YELLOW));
				}
				else {
					// No user record for the item shows a count of 0.
					item.transform.Find("TextName").GetComponent<Text>().text = elem.name + string.Format("　　×{0}", 0);
				}
				item.transform.Find("TextInfo").GetComponent<Text>().text = elem.flavor;
				item.transform.Find("ImageIcon/Image").GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(elem.id, Utility.ItemType.ITEM, Utility.CardType.SMALL);

				if (stageCount > 0)
				{
					// Each listener captures its own elem, so every row searches for its own item
					// id.
					item.transform.Find("SearchButton").GetComponent<Button>().onClick.AddListener(() => OnSearch(elem.id));
				}
				else {
					item.transform.Find("SearchButton").gameObject.SetActive(false);
				}

				// Runs after the search wiring on purpose: for owned exchange items it re-shows
				// the button and replaces its listener.
				OnItemView (elem, item);
			}

			// A normalized position of 1 scrolls the list back to the top after each rebuild.
			mContents.transform.parent.GetComponent<ScrollRect> ().verticalNormalizedPosition = 1f;
		}


		public void OnSearch(int itemId)
		{
			searchItems.Clear();

			var item = Singleton<MasterData>.instance.GetItemById(itemId);

			searchItems.Add(item);

			// The search dialog is created under DialogBase and receives a one-item list.
			GameObject obj = mItemSearchWindow.Instantiate(ScreenManager.instance.DialogBase, true);
			obj.GetComponent<MissingItemDialog>().SetUp(searchItems);

			searchItems.Clear();
		}


		//交換アイテムとかを使用するボタン作成
		private void OnItemView(Item item,GameObject go)
		{
			// Anything other than an exchange item keeps the search setup from ViewItemList.
			if (item.type != Item.Type.EXCHANGE) {
				return;
			}

			var userItem = Singleton<UserData>.instance.GetItemkByItemId(item.id);

			if (userItem == null) {
				return;
			}

            // Zero or fewer owned means the row keeps its search setup or hidden button.
            if (userItem.num <= 0) { 
				return;
			}

			go.transform.Find("SearchButton").gameObject.SetActive(true);
			go.transform.Find("SearchButton/Text").GetComponent<Text>().text = string.Format("{0}", "使用する");

			//addButton
			go.transform.Find ("SearchButton").GetComponent<Button>().onClick.RemoveAllListeners();
			go.transform.Find ("SearchButton").GetComponent<Button>().onClick.AddListener(() =>
				{
				StartCoroutine(CreateExchangeDialog(item.id));
				}
			);
		}

		//交換アイテム詳細
		IEnumerator CreateExchangeDialog(int itemid)
		{
			GameObject obj = Instantiate(mItemDetail);


			obj.transform.Find("DialogBlack/Text").GetComponent<Text>().text = string.Format("{0}", "アイテムを使用する");
			// After parenting, the local scale and position are zeroed, so the dialog sits at
			// DialogBase's origin with zero scale.
			obj.transform.SetParent(ScreenManager.instance.DialogBase);
			obj.transform.localScale = Vector2.zero;
			obj.transform.localPosition = Vector2.zero;

			// Waits for the ItemDetail dialog coroutine to finish before this one ends.
			yield return StartCoroutine(obj.GetComponent<ItemDetail>().coExchangeDialogButton(itemid));

			yield return null;
		}

		//ここから下はタブの作成です
		private void CreateTab(string text, bool defaultIsOn, int[] itemType = null)
		{
			// Each tab is a copy of the template toggle under mItemTab, made active.
			Toggle item = Instantiate(mItemTabToggle, mItemTab);
			item.gameObject.SetActive(true);
			item.onValueChanged.AddListener(delegate (bool isOn)
			{
				// Only the tab being switched on rebuilds the list; the one switching off does
				// nothing.
				if (isOn)
				{
					ViewItemList(itemType);
				}
			});
			item.transform.Find("Background/Label").GetComponent<Text>().text = text;
			// Set after the listener is added, so a change of value here can already rebuild the
			// list.
			item.isOn = defaultIsOn;
		}
	}
}
