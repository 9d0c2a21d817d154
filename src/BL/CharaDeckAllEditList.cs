/*
 * Edits all five slots of the temporary deck on one screen. ScreenStart copies the deck's card
 * unique ids and character ids into two local lists that stay parallel by slot index, with 0
 * marking an empty slot. It then sorts the user's cards using the saved sort settings and builds
 * the card list. A slot must first be chosen through Deselect. After that, tapping a card runs
 * SetTempDeck to place or swap it, then refreshes every icon and the slot previews. onClickOk
 * writes the local lists back to the temp deck and saves each slot; leaving any other way discards
 * the edits.
 */
using System.Collections;
using com.ootii.Messages;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using System;

namespace BL
{
	public class CharaDeckAllEditList : ScreenBase
	{
		[SerializeField]
		private GameObject mChara;

		[SerializeField]
		private Transform mContents;

		[SerializeField]
		private GameObject mSortFilter;

		[SerializeField]
		private Text changeview;

		[SerializeField]
		private Text sortfilter;

		[SerializeField]
		private Button mButtonOk;

		[SerializeField]
		private GameObject mTextAlert;

		private CardSortFilter csf;

		private QuestDeckSelect.CharaViewType charaViewType;

		[SerializeField]
		private List<Image> listSelectImage;

		[SerializeField]
		private List<Image> listSelectFrame;

		[SerializeField]
		private GameObject mUserCardDetail;

		[SerializeField]
		private ScrollRect mScrollRect;

		/// <summary>
		/// Holds the current sorted and filtered cards that coViewCardList turns into icons.
		/// </summary>
		public List<UserCard> userCards = new List<UserCard>();

		/// <summary>
		/// Holds five card unique ids, where index i is deck slot i and 0 means the slot is empty.
		/// </summary>
		private List<int> listTempDeckUniqueId = new List<int>();

		/// <summary>
		/// Holds the character id for each slot of listTempDeckUniqueId, kept at the same index.
		/// </summary>
		private List<int> listTempDeckCharacterId = new List<int>();

		/// <summary>
		/// Stores the icons built by coViewCardList so ReViewCardList can restyle them without
		/// rebuilding.
		/// </summary>
		private List<CardListIconVertical> listCardInformation = new List<CardListIconVertical>();

		/// <summary>
		/// Kept so the sort/filter callback can stop a list build that is still running.
		/// </summary>
		private IEnumerator coroutine;

		[SerializeField]
		private List<Image> mListImageCircleSelect = new List<Image>();

		/// <summary>
		/// Stays -1 until Deselect picks a slot; while it is -1, SetTempDeck ignores card taps.
		/// </summary>
		public int selectDeckNumber = -1;

		[SerializeField]
		private Button mButtonSortFilter;

		protected override IEnumerator ScreenStart()
		{
			string text = "まとめて編成";
			ScreenManager.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, text, delegate
			{
				ScreenManager.instance.ReplaceByScreenName(ScreenName.Home, null);
			}, true);
			// The lists are built anew, so edits stay local until onClickOk assigns them back.
			this.listTempDeckUniqueId = new List<int>();
			foreach (int num in Singleton<UserData>.instance.tempUserDeck.cards)
			{
				this.listTempDeckUniqueId.Add(num);
			}
			this.listTempDeckCharacterId = new List<int>();
			foreach (int num2 in Singleton<UserData>.instance.tempUserDeck.GetCharacterIdList())
			{
				this.listTempDeckCharacterId.Add(num2);
			}
			this.SetSelectCard();
			GameObject gameObject = Utility.Instantiate(this.mSortFilter, ScreenManager.instance.GetFront().transform, false, string.Empty);
			this.csf = gameObject.GetComponent<CardSortFilter>();
			// The defaults are "orderget" and "descending". The ascending flag is true only when
			// the saved order is exactly "ascending".
			string @string = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_CARDLIST, "orderget");
			string string2 = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_ORDER, "descending");
			this.csf.SetSortToggle(@string);
			this.csf.SetOrderToggle(string2);
			this.csf.SetNarrowing();
			this.userCards = Singleton<UserData>.instance.SortUserCard(@string, this.csf.GetRareList(), this.csf.GetAttributeList(), this.csf.GetEvolutionList(), 0, string2 == "ascending");
			this.coroutine = this.coViewCardList();
			// When tutorialStep is below 99, the list is built at once. Otherwise the sort/filter
			// panel opens first, and its callback builds the list.
			if (Singleton<UserData>.instance.tutorialStep < 99)
			{
				base.StartCoroutine(this.coroutine);
			}
			else
			{
				this.OnButtonSortFilter();
			}
			this.Localize();
			yield break;
		}

		/// <summary>
		/// Shows the preview image and frame only for occupied slots, loading each one's small
		/// sprite. OK is enabled only when slots 0 and 1 are both filled; otherwise the alert is
		/// shown instead.
		/// </summary>
		private void SetSelectCard()
		{
			for (int i = 0; i < 5; i++)
			{
				this.listSelectImage[i].gameObject.SetActive(this.listTempDeckUniqueId[i] != 0);
				this.listSelectFrame[i].gameObject.SetActive(this.listTempDeckUniqueId[i] != 0);
				if (this.listTempDeckUniqueId[i] != 0)
				{
					UserCard cardkById = Singleton<UserData>.instance.GetCardkById(this.listTempDeckUniqueId[i]);
					this.listSelectImage[i].sprite = Utility.AssetBundle.GetSprite(cardkById.cardId, Utility.ItemType.CARD, Utility.CardType.SMALL, cardkById.evolution);
				}
			}
			this.mButtonOk.interactable = (this.listTempDeckUniqueId[0] != 0 && this.listTempDeckUniqueId[1] != 0);
			this.mTextAlert.SetActive(this.listTempDeckUniqueId[0] == 0 || this.listTempDeckUniqueId[1] == 0);
		}

		/// <summary>
		/// Rebuilds every icon from userCards. The sort button stays disabled until the build
		/// finishes, so a second build cannot start over this one.
		/// </summary>
		private IEnumerator coViewCardList()
		{
			this.mButtonSortFilter.interactable = false;
			this.listCardInformation.Clear();
			this.mContents.DestroyChildren();
			int count = 1;
			float goNextFrameTime = Time.realtimeSinceStartup + 0.01f;
			using (List<UserCard>.Enumerator enumerator = this.userCards.GetEnumerator())
			{
				for (;;)
				{
					if (!enumerator.MoveNext())
					{
						break;
					}
					UserCard userCard = enumerator.Current;
					// Instantiation is spread over frames. Once 0.01 s of real time has passed
					// since the last yield, the coroutine waits one frame and restarts the budget.
					if (Time.realtimeSinceStartup >= goNextFrameTime)
					{
						yield return null;
						goNextFrameTime = Time.realtimeSinceStartup + 0.01f;
					}
					GameObject go = Utility.Instantiate(this.mChara, this.mContents, true, string.Empty);
					CardListIconVertical ci = go.GetComponent<CardListIconVertical>();
					ci.SetInformation(userCard, Singleton<MasterData>.instance.GetCardById(userCard.cardId), QuestDeckSelect.CharaViewType.Type1);
					this.listCardInformation.Add(ci);
					// The object name is the card's unique id, which onClickCard parses back to an
					// int.
					go.name = string.Format("{0}", userCard.uniqueId);
					this.SetCardIcon(ci);
					// Copies the id into a per-iteration local, so each tap handler keeps its own
					// card's id.
					int uniqeId = userCard.uniqueId;
					// A tap places or swaps the card, then restyles all icons and updates the slot
					// previews. A long press opens the card detail view.
					ci.Setup(delegate
					{
						this.SetTempDeck(uniqeId);
						this.ReViewCardList();
						this.SetSelectCard();
					}, delegate
					{
						GameObject gameObject2 = Utility.Instantiate(this.mUserCardDetail, ScreenManager.instance.GetFront().transform, true, string.Empty);
						gameObject2.GetComponent<UserCardDetail>().SetCardDetail(uniqeId, userCard.evolution, null);
					});
					count++;
				}
			}
			this.mButtonSortFilter.interactable = true;
			yield break;
		}

		private void ViewCardList()
		{
			this.coroutine = this.coViewCardList();
			base.StartCoroutine(this.coroutine);
		}

		private void ReViewCardList()
		{
			foreach (CardListIconVertical cardInformation in this.listCardInformation)
			{
				this.SetCardIcon(cardInformation);
			}
		}

		/// <summary>
		/// Resets the icon, then applies states in order. A card whose character is already in the
		/// deck is marked unselectable. If this exact card sits in a slot, it shows that slot as a
		/// 1-based number and the mark is cleared. An expedition mark is checked last, so it wins
		/// even for a card in the deck.
		/// </summary>
		private void SetCardIcon(CardListIconVertical cardInformation)
		{
			cardInformation.SetInteractable(true);
			cardInformation.SetFreeText(CardListIconVertical.TypeSprite.NONE, true);
			int num = this.listTempDeckCharacterId.IndexOf(cardInformation.CharacterId);
			if (num != -1)
			{
				cardInformation.SetFreeText(CardListIconVertical.TypeSprite.CANT_SELECT, true);
			}
			int num2 = this.listTempDeckUniqueId.IndexOf(cardInformation.UniqueId);
			if (num2 != -1)
			{
				cardInformation.SetAllNumber(true, num2 + 1);
				cardInformation.SetInteractable(true);
				cardInformation.SetFreeText(CardListIconVertical.TypeSprite.NONE, true);
			}
			else
			{
				cardInformation.SetAllNumber(false, 1);
			}
			if (Singleton<UserData>.instance.userExpeditionProgresses != null)
			{
				foreach (UserExpeditionProgress userExpeditionProgress in Singleton<UserData>.instance.userExpeditionProgresses)
				{
					if (userExpeditionProgress.parnter_id1 == cardInformation.CharacterId || userExpeditionProgress.parnter_id2 == cardInformation.CharacterId)
					{
						cardInformation.SetFreeText(CardListIconVertical.TypeSprite.EXPEDITION, true);
					}
				}
			}
		}

		/// <summary>
		/// Returns the first empty slot index, or -1 when all five slots are filled.
		/// </summary>
		private int GetEmptyTempDeck()
		{
			for (int i = 0; i < 5; i++)
			{
				if (this.listTempDeckUniqueId[i] == 0)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Returns -1 when no slot is chosen. Tapping the card already in the chosen slot empties
		/// that slot and returns -2. If the card sits in another slot, the two slots swap: with
		/// [A,B,0,0,0], slot 1 chosen and A tapped, the result is [B,A,0,0,0]. Otherwise the card
		/// overwrites the chosen slot and its previous occupant is dropped. In every case except -1
		/// and -2, the chosen slot index is returned.
		/// </summary>
		private int SetTempDeck(int uniqueId)
		{
			if (this.selectDeckNumber == -1)
			{
				return -1;
			}
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			int num = this.listTempDeckUniqueId.IndexOf(uniqueId);
			if (num != -1)
			{
				if (this.selectDeckNumber == num)
				{
					this.listTempDeckUniqueId[num] = 0;
					this.listTempDeckCharacterId[num] = 0;
					return -2;
				}
				int num2 = this.listTempDeckUniqueId[this.selectDeckNumber];
				int num3 = this.listTempDeckCharacterId[this.selectDeckNumber];
				this.listTempDeckUniqueId[this.selectDeckNumber] = uniqueId;
				this.listTempDeckCharacterId[this.selectDeckNumber] = Singleton<UserData>.instance.GetCardkById(uniqueId).GetCharaTypeId();
				this.listTempDeckUniqueId[num] = num2;
				this.listTempDeckCharacterId[num] = num3;
			}
			this.listTempDeckUniqueId[this.selectDeckNumber] = uniqueId;
			this.listTempDeckCharacterId[this.selectDeckNumber] = Singleton<UserData>.instance.GetCardkById(uniqueId).GetCharaTypeId();
			return this.selectDeckNumber;
		}

		public void Remove()
		{
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			// Clears the deck slot whose deck id and slot number are stored in PlayerPrefs, then
			// leaves the screen.
			Singleton<UserData>.instance.SetDeckById(PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID), PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER), 0);
			ScreenManager.instance.Back(ScreenName.None);
		}

		public void ChangeView()
		{
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			// Advances the view type. When the next value equals the number of enum names, it
			// wraps back to Type1. The new type is then broadcast to the icons by message.
			this.charaViewType = (((int)(this.charaViewType + 1) != Enum.GetNames(typeof(QuestDeckSelect.CharaViewType)).Length) ? (this.charaViewType + 1) : QuestDeckSelect.CharaViewType.Type1);
			MessageDispatcher.SendMessage(this, "CardInformation_ChangeView", this.charaViewType.ToString(), 0f);
		}

		public void onClickCard(GameObject go)
		{
			int num = 0;
			// Reads the unique id from the object name set in coViewCardList and returns when the
			// name is not numeric.
			if (!int.TryParse(go.name, out num))
			{
				return;
			}
		}

		/// <summary>
		/// Opens the sort/filter panel. On confirm, it stops the current build, scrolls back to the
		/// start and fetches the filtered cards. It then passes their count to CheckSortApplicable,
		/// with callbacks to reopen the panel or rebuild the list through ViewCardList.
		/// </summary>
		public void OnButtonSortFilter()
		{
			this.csf.gameObject.SetActive(true);
			this.csf.Setup(delegate
			{
				base.StopCoroutine(this.coroutine);
				this.mScrollRect.horizontalNormalizedPosition = 0f;
				this.userCards = this.csf.GetSortFilterUserCard(0);
				this.csf.CheckSortApplicable(this.userCards.Count, new Action(this.OnButtonSortFilter), new Action(this.ViewCardList));
			}, false);
		}

		private void Localize()
		{
			Utility.setText(this.changeview, BL.MD.TEXT.CHANGE_VIEW);
			Utility.setText(this.sortfilter, BL.MD.TEXT.SORT);
		}

		public void AllDeselect()
		{
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			// Empties all five slots in both lists. selectDeckNumber is kept, so the chosen slot
			// stays active.
			this.listTempDeckUniqueId = new List<int>
			{
				0,
				0,
				0,
				0,
				0
			};
			this.listTempDeckCharacterId = new List<int>
			{
				0,
				0,
				0,
				0,
				0
			};
			this.ReViewCardList();
			this.SetSelectCard();
		}

		/// <summary>
		/// Indexes outside 0–4 are ignored. Tapping the already chosen slot empties it and
		/// refreshes the view. Tapping any other slot moves the highlight circle to it and makes it
		/// the chosen slot.
		/// </summary>
		public void Deselect(int number)
		{
			if (number >= 5 || number < 0)
			{
				return;
			}
			if (this.selectDeckNumber == number)
			{
				this.listTempDeckUniqueId[number] = 0;
				this.listTempDeckCharacterId[number] = 0;
				this.ReViewCardList();
				this.SetSelectCard();
				return;
			}
			this.mListImageCircleSelect.ForEach(delegate(Image elem)
			{
				elem.gameObject.SetActive(false);
			});
			this.mListImageCircleSelect[number].gameObject.SetActive(true);
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			this.selectDeckNumber = number;
		}

		public void onClickOk()
		{
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			// The temp deck receives this list instance itself. Slots are then saved with 1-based
			// numbers, 1 through 5, under the deck id stored in PlayerPrefs.
			Singleton<UserData>.instance.tempUserDeck.cards = this.listTempDeckUniqueId;
			int num = 1;
			foreach (int num2 in this.listTempDeckUniqueId)
			{
				Singleton<UserData>.instance.SetDeckById(PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID), num, num2);
				num++;
			}
			ScreenManager.instance.Back(ScreenName.None);
		}

		public void RightButton()
		{
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			// Each press moves the scroll position by a tenth of the normalized range, clamped at
			// 1.
			this.mScrollRect.horizontalNormalizedPosition += 0.1f;
			if (this.mScrollRect.horizontalNormalizedPosition > 1f)
			{
				this.mScrollRect.horizontalNormalizedPosition = 1f;
			}
		}

		public void LeftButton()
		{
			SoundManager.instance.playSe(SE.ENTER, 0f, false);
			// Each press moves the scroll position back by a tenth, clamped at 0.
			this.mScrollRect.horizontalNormalizedPosition -= 0.1f;
			if (this.mScrollRect.horizontalNormalizedPosition < 0f)
			{
				this.mScrollRect.horizontalNormalizedPosition = 0f;
			}
		}
	}
}
