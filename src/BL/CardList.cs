/*
 * Shows every owned card as a horizontally scrolling list, with sort and filter. On start it reads
 * the saved sort key and order, opens the sort/filter panel in the front layer, and builds the
 * stock cards. It adds them to UserData, sorts the user cards, and then either lists them at once
 * or first shows the sort dialog, depending on the tutorial step. Listing is a coroutine that
 * builds tiles over several frames and skips stock cards. Applying a sort stops it and rebuilds
 * the list. The horizontal scroll offset is saved and restored across screen changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using BL.MD;
using System.Linq;

namespace BL
{
	public class CardList : BL.ScreenBase
	{
		[SerializeField]
		private ScrollRect mScrollRect;
		[SerializeField]
		private GameObject mChara;
		[SerializeField]
		private Transform mContents;
		[SerializeField]
		private GameObject mSortFilter;
		[SerializeField]
		private Text sortfilter;
		[SerializeField]
		private GameObject mUserCardDetail;

		private List<UserCard> ucList;
		/// <summary>
		/// Sort/filter panel created in ScreenStart; OnButtonSortFilter needs it to exist.
		/// </summary>
		private CardSortFilter csf;
		/// <summary>
		/// The first listing run is kept here so OnButtonSortFilter can stop it.
		/// </summary>
		private IEnumerator coroutine;
		[SerializeField]
		private Button mButtonSortFilter;

		private bool isStockCreate = false;
		private List<int> rarecard = new List<int>();
		/// <summary>
		/// Stock cards built from pool data; the listing skips them and they are added to
		/// UserData.instance.mliststock.
		/// </summary>
		private List<UserCard> mlistStock = new List<UserCard>();
		private Dictionary<int,int> mDictionaryBasecardid = new Dictionary<int, int>();


		#region ScreenBaseメソッド

		protected override IEnumerator ScreenStart()
		{
			ScreenManager.instance.IsTokkouView();

			var scenename = "レポート一覧";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, scenename, () => {
				ScreenManager.instance.ReplaceByScreenName(ScreenName.Home);
			}, true);
			
			ScreenManager.instance.SetHeaderMenu (true);

			// Defaults when nothing is saved: sort by "orderget" in "descending" order.
			string sort = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_CARDLIST, "orderget");
			string order = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_ORDER, "descending");

			GameObject go = Utility.Instantiate(mSortFilter, ScreenManager.instance.GetFront().transform, false);
			csf = go.GetComponent<CardSortFilter>();
			csf.SetSortToggle(sort);
			csf.SetOrderToggle(order);
			csf.SetNarrowing();

			// The stock is cleared and rebuilt before sorting, so the sort sees the current stock.
			UserData.instance.DeleteStock(true);
			
			yield return StartCoroutine(CreateDataStcokCard());
			UserData.instance.mliststock.AddRange(mlistStock);
			
			// The last argument is true only when the saved order is exactly "ascending".
			ucList = UserData.instance.SortUserCard(sort, csf.GetRareList(), csf.GetAttributeList(), csf.GetEvolutionList(), 0, order == "ascending");
			
			csf.Test(ucList.Count);
			if(ucList.Count < 1)
			{
				ucList = UserData.instance.SortUserCard(sort, csf.GetRareList(), csf.GetAttributeList(), csf.GetEvolutionList(), 0, order == "ascending");
			}
			coroutine = coViewCardList();
			// Before tutorial step 99 the list is shown at once; after it, the sort dialog opens
			// first and its callback starts the listing.
			if(UserData.instance.tutorialStep < 99)
			{
				StartCoroutine(coroutine);
			}
			else
			{
				OnButtonSortFilter();
			}

			Localize();
			
			yield break;
		}

		public override Dictionary<string, object> ScreenSeal ()
		{
			Dictionary<string, object> seal = new Dictionary<string, object>();
			// Saves only the x offset of the content.
			seal["scrollFactor"] = mContents.GetComponent<RectTransform>().anchoredPosition.x;
			return seal;
		}

		public override IEnumerator ScreenArise (Dictionary<string, object> seal)
		{
			Vector2 move = mContents.GetComponent<RectTransform>().anchoredPosition;
			// Expects the seal made by ScreenSeal, with a float stored under "scrollFactor".
			move.x = (float)seal["scrollFactor"];
			mContents.GetComponent<RectTransform>().anchoredPosition = move;
			yield break;
		}

		IEnumerator coViewCardList()
		{
			// The sort button is disabled while tiles are built, and its listener is added back
			// only at the end.
			mButtonSortFilter.onClick.RemoveAllListeners();
			mButtonSortFilter.interactable = false;
			mContents.DestroyChildren();
			yield return Resources.UnloadUnusedAssets();
			
			// Time-slicing: after about 10 ms of work the loop yields a frame and starts a new 10
			// ms budget. A long list is therefore built over several frames instead of stalling
			// one.
			float goNextFrameTime = Time.realtimeSinceStartup + 0.01f;
			foreach(UserCard userCard in ucList)
			{
				if(Time.realtimeSinceStartup >= goNextFrameTime)
				{
					yield return null;
					goNextFrameTime = Time.realtimeSinceStartup + 0.01f;
				}

				// Contains uses UserCard's equality to recognise stock cards.
				if(mlistStock.Contains(userCard)) { continue; }

				GameObject go = Utility.Instantiate(mChara, mContents);
				CardListIconVertical ci = go.GetComponent<CardListIconVertical>();

				{
					ci.SetInformation(userCard, MasterData.instance.GetCardById(userCard.cardId) ,QuestDeckSelect.CharaViewType.Type2);
					for(int i = 0; i < UserData.instance.userDecks.Count; i++)
					{
						if(UserData.instance.userDecks[i].cards.Contains(userCard.uniqueId))
						{
							// Marks cards that sit in any deck. SetFreeText makes the tile's
							// button non-interactable, so the root Button is enabled again and
							// deck members stay tappable.
							ci.SetFreeText(CardListIconVertical.TypeSprite.DECKIN);
							go.GetComponent<Button>().interactable = true;
						}
					}
					// The id is copied into a local so the detail callback opens this card.
					int id = userCard.uniqueId;
					ci.Setup(() => {
						GameObject go2 = Utility.Instantiate(mUserCardDetail, ScreenManager.instance.GetFront().transform);
						go2.GetComponent<UserCardDetail>().SetCardDetail(id, userCard.evolution);
					});
					// The object is named after the card's unique id.
					go.name = string.Format("{0}", userCard.uniqueId);
				}
			}
			mButtonSortFilter.interactable = true;
			mButtonSortFilter.onClick.AddListener(OnButtonSortFilter);
			yield return null;
		}

		void ViewCardList()
		{
			StartCoroutine(coViewCardList());
		}

		#endregion

		#region イベント
		public void OnButtonSortFilter()
		{
			csf.gameObject.SetActive(true);
			csf.Setup(() => {
				
				// Stops the stored first run so two listings don't build into the same content.
				StopCoroutine(coroutine);
				mScrollRect.horizontalNormalizedPosition = 0;
				ucList = csf.GetSortFilterUserCard();
				// Passes the filtered count, this method and ViewCardList so the sort panel can
				// reopen itself or start a new listing.
				csf.CheckSortApplicable(ucList.Count, OnButtonSortFilter, ViewCardList);
			});
		}

		public void AreaRightButton()
		{
			SoundManager.instance.playSe(SE.ENTER);
			// Steps 10% of the scroll range and clamps it: 0.95 + 0.1 = 1.05 is set back to 1.
			mScrollRect.horizontalNormalizedPosition += 0.1f;
			if(mScrollRect.horizontalNormalizedPosition > 1){mScrollRect.horizontalNormalizedPosition = 1;}
		}

		public void AreaLeftButton()
		{
			SoundManager.instance.playSe(SE.ENTER);
			mScrollRect.horizontalNormalizedPosition -= 0.1f;
			if(mScrollRect.horizontalNormalizedPosition < 0){mScrollRect.horizontalNormalizedPosition = 0;}
		}
		#endregion
		
		private void Localize()
		{
			Utility.setText(sortfilter, TEXT.SORT);
		}

		/// <summary>
		/// Ex報酬からのストックカード用のデータ生成
		/// </summary>
		/// <returns>The ticket stock card.</returns>
		private IEnumerator CreateDataStcokCard()
		{
			// Builds the stock only once for each screen instance.
			if(isStockCreate == true) yield break;

			foreach(UserCard userCard in UserData.instance.userCards)
			{
				// Only cards of rarity 4 or higher take part.
				if(userCard.rarity < 4) continue;

				// 初回の場合はレアリティ保持リストに値を追加のみ
				if(rarecard.Contains(userCard.cardId))
				{
					// From the second owned copy of a cardId on, the pool cards for that id are
					// fetched. Each pool card becomes a UserCard with master defaults and its
					// serial as uniqueId.
					yield return StartCoroutine(APIManager.instance.APIGetPoolCard(userCard.cardId));
					foreach(var c in OtherData.instance.poolcards)
					{
						UserCard uc = new UserCard();
						Debug.Log("StockCard:" + c.cardId );
						uc.cardId = c.cardId;
						uc.level = c.defalutLv;
						uc.atk = c.defalutAtk;
						uc.def = c.defalutDef;
						uc.hp = c.defalutHp;
						uc.uniqueId = c.serial;
						uc.rarity = c.rarity;
						Card carddata = MasterData.instance.GetCardById (c.cardId);
						uc.partnerId = carddata.characterId;
						// 被りはスルー
						if(!mlistStock.Contains(uc))
						{
							mlistStock.Add(uc);
							// ベースカードのUniqIDを保存
							if(!mDictionaryBasecardid.ContainsKey(userCard.cardId))
							{
								// Only the first copy that triggered a fetch is recorded for each
								// cardId.
								mDictionaryBasecardid.Add(userCard.cardId, userCard.uniqueId);
							}
						}
					}
				}
				else
				{
					rarecard.Add(userCard.cardId);
				}

			}


			// Removes duplicates as UserCard's equality defines them.
			mlistStock = mlistStock.Distinct().ToList();

			isStockCreate = true;
			yield return null;
		}

	}
}
