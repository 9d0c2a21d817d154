/*
 * Lists the user's cards so one can be picked for an expedition slot. ScreenStart sets the side
 * menu and header, reads the saved sort key and order from PlayerPrefs, creates a hidden
 * CardSortFilter on the front layer and builds ucList. When tutorialStep is below 99 it starts
 * coViewCardList directly; otherwise it opens the sort filter first. coViewCardList rebuilds the
 * icons over several frames and marks each card's status, and tapping a card stores its uniqueId
 * in the slot chosen by selectExpeditionNumber. ScreenSeal and ScreenArise save and restore the
 * horizontal scroll offset.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class QuestExpeditionPossessionCharaList : ScreenBase
	{
		//-------------------------Cache--------------------------
		[SerializeField] ScrollRect mScrollRect;
		[SerializeField] GameObject mChara;
		[SerializeField] Transform mContents;
		[SerializeField] GameObject mSortFilter;
		[SerializeField] Text changeview;
		[SerializeField] Text sortfilter;
		[SerializeField] GameObject mUserCardDetail;

		List<UserCard> ucList;
		CardSortFilter csf;
		IEnumerator coroutine;
		//--------------------------------------------------------

		protected override IEnumerator ScreenStart()
		{
			string txt = "レポート選択";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, txt, () => {
				SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
			});
			SingletonMonoBehaviour<ScreenManager>.instance.SetHeaderMenu(true);

			string sort = (PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_CARDLIST, "orderget"));
			string order = (PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_ORDER, "descending"));

			var obj = GameObject.Instantiate<GameObject>(mSortFilter);
			obj.SetActive(false);
			obj.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);
			obj.transform.localScale = Vector3.one;
			obj.transform.localPosition = Vector3.zero;

			csf = obj.GetComponent<CardSortFilter>();
			csf.SetSortToggle(sort);
			csf.SetOrderToggle(order);
			csf.SetNarrowing();

			// The last argument is true only when the saved order is exactly "ascending".
			ucList = Singleton<UserData>.instance.SortUserCard(sort, csf.GetRareList(), csf.GetAttributeList(), csf.GetEvolutionList(), 0, order == "ascending");
			// The enumerator is kept so the filter callback can stop this first build.
			coroutine = coViewCardList();

			if (Singleton<UserData>.instance.tutorialStep < 99) {
				StartCoroutine(coroutine);
			} else {
				OnButtonSortFilter();
			}

			this.Localize();

			yield break;
		}

		IEnumerator coViewCardList()
		{
			mButtonSortFilter.interactable = false;
			mContents.DestroyChildren();
			int characterid1 = 0;
			int characterid2 = 0;
			// While slot 1 is being chosen, the character in slot 2 is recorded as characterid2,
			// and vice versa, so that character is marked unselectable below.
			if (Singleton <UserData>.instance.selectExpeditionNumber == 1)
            {
				UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.serialExpedition2);
				if (uc != null)
				{
					characterid2 = uc.GetCharaTypeId();
				}
			}
			else
            {
				UserCard uc = Singleton<UserData>.instance.GetCardkById(Singleton<UserData>.instance.serialExpedition1);
				if (uc != null)
				{
					characterid1 = uc.GetCharaTypeId();
				}
			}

			// Work is spread across frames: once 10 ms of real time have passed since the last
			// yield, the loop yields before the next icon, so a 25 ms build yields about twice.
			float goNextFrameTime = Time.realtimeSinceStartup + 0.01f;

			foreach (var uc in ucList)
			{
				if (Time.realtimeSinceStartup >= goNextFrameTime)
				{
					yield return null;
					goNextFrameTime = Time.realtimeSinceStartup + 0.01f;
				}

				GameObject go = Utility.Instantiate(mChara, mContents, true);
				CardListIconVertical ci = go.GetComponent<CardListIconVertical>();
				ci.SetInformation(uc, Singleton<MasterData>.instance.GetCardById(uc.cardId), QuestDeckSelect.CharaViewType.Type2);
				bool isDeckIn = false;
				// There is no break, so a card found in several decks is marked once per deck.
				for (int i = 0; i < Singleton<UserData>.instance.userDecks.Count; i++)
				{
					if (Singleton<UserData>.instance.userDecks[i].cards.Contains(uc.uniqueId))
					{
						isDeckIn = true;
						ci.SetFreeText(CardListIconVertical.TypeSprite.DECKIN);
						ci.SetInteractable(true);
                    }
                }
				// SetFreeText may be called several times for one card, in this order: deck,
				// expedition partner character, card already on an expedition, character in the
				// other slot, then the current choice of either slot.
				foreach (UserExpeditionProgress uep in Singleton<UserData>.instance.userExpeditionProgresses)
				{
					if(uep.parnter_id1 == uc.GetCharaTypeId() || uep.parnter_id2 == uc.GetCharaTypeId())
                    {
						ci.SetFreeText(CardListIconVertical.TypeSprite.CANT_SELECT);
					}
					if (uep.card_serial1 == uc.uniqueId || uep.card_serial2 == uc.uniqueId)
					{
						ci.SetFreeText(CardListIconVertical.TypeSprite.EXPEDITION);
					}
				}
				if (uc.GetCharaTypeId() == characterid1 || uc.GetCharaTypeId() == characterid2)
				{
					ci.SetFreeText(CardListIconVertical.TypeSprite.CANT_SELECT);
				}
				if (Singleton<UserData>.instance.serialExpedition1 == uc.uniqueId || Singleton<UserData>.instance.serialExpedition2 == uc.uniqueId)
                {
					if(isDeckIn)
                    {
						ci.SetFreeText(CardListIconVertical.TypeSprite.DECKIN_CHOOSING);
					}
					else
                    {
						ci.SetFreeText(CardListIconVertical.TypeSprite.CHOOSING);
					}
				}
				int id = uc.uniqueId;
				{
					// Selecting writes id into slot 1 when selectExpeditionNumber is 1 and into
					// slot 2 otherwise, then goes back; the second callback opens a card detail
					// view on the front layer.
					ci.Setup(() =>
					{
						if (Singleton<UserData>.instance.selectExpeditionNumber == 1)
						{
							Singleton<UserData>.instance.serialExpedition1 = id;
						}
						else
						{
							Singleton<UserData>.instance.serialExpedition2 = id;
						}
						SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);

					}, () =>
					{
						var uci = Utility.Instantiate(mUserCardDetail, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true);
						uci.GetComponent<UserCardDetail>().SetCardDetail(id, uc.evolution);
					});
				}
				go.name = string.Format("{0}", uc.uniqueId);
			}
			mButtonSortFilter.interactable = true;
		}

		public override Dictionary<string, object> ScreenSeal()
		{
			return new Dictionary<string, object>() {
				{"scrollFactor", mContents.GetComponent<RectTransform>().anchoredPosition.x},
			};
		}

		public override IEnumerator ScreenArise(Dictionary<string, object> seal)
		{
			Vector2 c = mContents.GetComponent<RectTransform>().anchoredPosition;
			// The cast needs the float that ScreenSeal stored under scrollFactor; a missing key or
			// a value of another type throws.
			c.x = (float)seal["scrollFactor"];
			mContents.GetComponent<RectTransform>().anchoredPosition = c;

			yield break;
		}

		void ViewCardList()
		{
			StartCoroutine(coViewCardList());
		}

		[SerializeField] Button mButtonSortFilter;
		public void OnButtonSortFilter()
		{
			csf.gameObject.SetActive(true);
			// On apply, the stored first build is stopped, scrolling resets to the start and
			// ucList takes the filtered cards; CheckSortApplicable then gets the count along with
			// OnButtonSortFilter and ViewCardList as callbacks.
			csf.Setup(() =>
			{
				this.StopCoroutine(coroutine);
				mScrollRect.horizontalNormalizedPosition = 0f;
				ucList = csf.GetSortFilterUserCard();
				QuestDeckSelect.CharaViewType viewType = QuestDeckSelect.CharaViewType.Type1;
				viewType = csf.GetSortType ();
				csf.CheckSortApplicable(ucList.Count, OnButtonSortFilter, ViewCardList);
			}, false);
		}

		public void AreaRightButton()
		{
			SoundManager.instance.playSe(SE.ENTER);

			// Each press moves a tenth of the scroll range and clamps at 1, e.g. 0.95 becomes 1.
			mScrollRect.horizontalNormalizedPosition += 0.1f;
			if (mScrollRect.horizontalNormalizedPosition > 1f)
			{
				mScrollRect.horizontalNormalizedPosition = 1f;
			}
		}

		public void AreaLeftButton()
		{
			SoundManager.instance.playSe(SE.ENTER);

			// Same step to the left, clamped at 0.
			mScrollRect.horizontalNormalizedPosition -= 0.1f;
			if (mScrollRect.horizontalNormalizedPosition < 0f)
			{
				mScrollRect.horizontalNormalizedPosition = 0f;
			}
		}

		void Localize()
		{
			Utility.setText(changeview, MD.TEXT.CHANGE_VIEW);
			Utility.setText(sortfilter, MD.TEXT.SORT);
		}
	
	}

}
