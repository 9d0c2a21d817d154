/*
 * Builds the scrollable list of owned cards for filling one deck slot, using the deck id, slot
 * number and selected card id kept in PlayerPrefs. ScreenStart restores the saved sort and order
 * through the CardSortFilter panel. It then either starts coViewCardList or, once tutorialStep is
 * 99 or more, opens the filter panel first. coViewCardList rebuilds every icon, labels cards that
 * are on expedition, already in the deck or share a character type, and binds callbacks that write
 * the card into the slot through SetDeckById and go back. Remove empties the slot, and the filter
 * panel's apply callback rebuilds the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using com.ootii.Messages;

namespace BL
{
	public class CharaDeckEditList : ScreenBase
	{
		[SerializeField] GameObject mChara; //アバター自体
		[SerializeField] Transform mContents;
		[SerializeField] GameObject mSortFilter;//ソートフィルター
		[SerializeField]Text changeview;//ビュー変更（編成画面で利用）
		[SerializeField]Text sortfilter;//ソートフィルター

        [SerializeField]
        Button mButtonRemove;//削除するか

		[SerializeField]
		Button mButtonSortFilter;

		[SerializeField]
		ScrollRect mScrollRect;

		CardSortFilter csf;
		QuestDeckSelect.CharaViewType charaViewType;
		/// <summary>
		/// Master card of the card chosen for the slot, set by SelectCharacterId; it is left unset
		/// when no card is selected, and coViewCardList reads it only behind the same PlayerPrefs
		/// check.
		/// </summary>
		BL.MD.Card cardnum;
		[SerializeField] GameObject mUserCardDetail;
		public List<UserCard> userCards = new List<UserCard>();
		/// <summary>
		/// Character type ids of the temp deck's members, used to mark cards whose type is already
		/// in the deck.
		/// </summary>
		List<int> listid = new List<int>();
		/// <summary>
		/// Sorted and filtered cards that coViewCardList renders; replaced by ScreenStart and by
		/// the filter panel's apply callback.
		/// </summary>
		List<UserCard> ucList;
		bool isTutorial = false;
		/// <summary>
		/// Handle of the first list build, kept so the filter apply callback can stop it before
		/// rebuilding.
		/// </summary>
		IEnumerator coroutine;

		protected override IEnumerator ScreenStart()
		{
			string headerTitleText = "レポート選択";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.CHARACTER, headerTitleText, () =>
			{
				SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
			},true);

			//チュートリアル中かどうか
			isTutorial = SingletonMonoBehaviour<TutorialManager>.instance.Deck1(1);

			GameObject sortobj = Utility.Instantiate(mSortFilter, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false, string.Empty);
			csf = sortobj.GetComponent<CardSortFilter>();

			userCards = new List<UserCard>(Singleton<UserData>.instance.userCards);

			SelectCharacterId();
			SetDeckCharacterId();

			//前回の編成状況を確認
			string sort = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_CARDLIST, "orderget");
			string order = PlayerPrefs.GetString(Define.PLAYERPREFS_SORT_ORDER, "descending");

			csf.SetSortToggle(sort);
			csf.SetOrderToggle(order);

			csf.SetNarrowing();

			ucList = Singleton<UserData>.instance.SortUserCard(sort, csf.GetRareList(), csf.GetAttributeList(),csf.GetEvolutionList(),0,order == "ascending");

			csf.Test(ucList.Count);
			

			

			// When the filter leaves no cards, the view type is taken from the panel and the list
			// is sorted again with the same arguments.
			if(ucList.Count < 1){
				charaViewType = csf.GetSortType();

				//絞り込み条件を何もしていない状態にする
				ucList = Singleton<UserData>.instance.SortUserCard(sort, csf.GetRareList(), csf.GetAttributeList(), csf.GetEvolutionList(),0, order == "ascending");
			}
			coroutine = coViewCardList();
			// Below tutorial step 99 the list is built at once; otherwise the filter panel opens
			// first and its apply callback builds the list.
			if(Singleton<UserData>.instance.tutorialStep < 99)base.StartCoroutine(coroutine);
            else OnButtonSortFilter();

			Localize();
			yield break;
		}
		/// <summary>
		/// タッチした所のuniqueIdを取得するんじゃ
		/// </summary>
		private void SelectCharacterId()
		{
			var userdata = Singleton<UserData>.instance;
			if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_CARD_ID) == 0) //値が0だと処理を止めるわよ♪(涙)
			{
				return;
			}
			// Scans every card; if several matched, the last one would win, and no match leaves
			// cardnum unchanged.
			foreach (UserCard card in userCards)
			{
				if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_CARD_ID) == card.uniqueId)
				{
					cardnum = Singleton<MasterData>.instance.GetCardById(card.cardId); //masterdataからuserdataを参照   
				}
			}
		}

		/// <summary>
		/// 編成できないアバター選択のやつ
		/// </summary>
		private void SetDeckCharacterId()
		{
			listid.Clear();
			// Clear empties the old list, then the field is replaced by the list taken from the
			// temp deck.
			listid = Singleton<UserData>.instance.tempUserDeck.GetCharacterIdList();
		}

		IEnumerator coViewCardList()
		{
			// The sort button is re-enabled only after the last icon is created.
			mButtonSortFilter.interactable = false;
			mContents.DestroyChildren();

			//削除するか判定
			List<int> cards = Singleton<UserData>.instance.tempUserDeck.cards;
			// Counts filled slots among the first MAX_DECK_CARD entries, where 0 marks an empty
			// slot.
			int cnt = 0;
			//編成したユニーク番号全部読み取るのよ♪
			for (int id = 0; id < Define.MAX_DECK_CARD; id++)
			{
				if (cards[id] != 0) cnt++;
			}

			// Removal is only ever disabled here: with two or fewer members, with no selected
			// card, or for slot numbers 1 and 2. E.g. a deck of 12, 0, 5 gives cnt 2, so Remove
			// stays off.
			if (cnt <= 2) mButtonRemove.interactable = false;
			if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_CARD_ID, 0) == 0) mButtonRemove.interactable = false;
			if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER, 0) == 1) mButtonRemove.interactable = false;
			if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER, 0) == 2) mButtonRemove.interactable = false;

			int count = 1;

            // Once 0.01 s of real time has passed since the last yield, the loop waits one frame,
            // spreading a long list over several frames.
            var goNextFrameTime = Time.realtimeSinceStartup + 0.01f;

			foreach (var userCard in ucList)
			{
                // 指定時間以上の時、次のフレームを待つ
                if (Time.realtimeSinceStartup >= goNextFrameTime)
                {
                    yield return null;
                    goNextFrameTime = Time.realtimeSinceStartup + 0.01f;
                }

				//アバター製造
				GameObject go = Utility.Instantiate(mChara, mContents, true, string.Empty);
				var ci = go.GetComponent<CardListIconVertical>();//CardListIcon
				ci.SetInformation(userCard, Singleton<MasterData>.instance.GetCardById(userCard.cardId), QuestDeckSelect.CharaViewType.Type2);

				// The icon name carries the unique id, which onClickCard parses back.
				go.name = string.Format("{0}", userCard.uniqueId);

				BL.MD.Card cardid = Singleton<MasterData>.instance.GetCardById(userCard.cardId);
				// Stays true only if no check below blocks the card; it decides whether the detail
				// popup gets a confirm action.
				bool detailDecide = true;


				//遠征中→優先度高
				if (Singleton<UserData>.instance.userExpeditionProgresses != null)
				{
					foreach (UserExpeditionProgress c in Singleton<UserData>.instance.userExpeditionProgresses)
					{
						if (c.parnter_id1 == userCard.partnerId || c.parnter_id2 == userCard.partnerId)
						{
							ci.SetFreeText(CardListIconVertical.TypeSprite.EXPEDITION, true);
							detailDecide = false;
						}
					}
				}

				//他に同じキャラがいるなら拒否る（冒険者種類が同じ場合）
				if (listid.Contains(cardid.GetCharaTypeId()))
				{
					ci.SetFreeText(CardListIconVertical.TypeSprite.CANT_SELECT, true);
					detailDecide = false;
				}


				//クエスト編成の枠にいるならcurrentにする
				if (Singleton<UserData>.instance.tempUserDeck.cards.Contains(userCard.uniqueId))
				{  //もしアバターidがデッキの配列にあったら
					ci.SetFreeText(CardListIconVertical.TypeSprite.DECKIN, true);
					detailDecide = false;
				}
				//編成に何か選んであるなら
				if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_CARD_ID) != 0)
				{
					//同じ人だった場合
					if (cardnum.GetCharaTypeId() == cardid.GetCharaTypeId())
					{
						//同じ場所だと人がいないよ
						if (PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_CARD_ID) != userCard.uniqueId)
						{
							// For another card of the selected card's character type, NONE
							// replaces any label set above, while detailDecide is not reset.
							ci.SetFreeText(CardListIconVertical.TypeSprite.NONE, true);
						}
						else //同じアバターを選んでいたらcurrentを表示しておこう、あと押しても反応ないように\(^o^)/
						{
							ci.SetFreeText(CardListIconVertical.TypeSprite.DECKIN, true);
							detailDecide = false;
						}
					}
				}

				//各ボタンが押されたらやること
				int uniqeId = userCard.uniqueId;

				// The tap action writes the card into the slot and runs OnCardEdit without
				// checking detailDecide; only the detail popup's confirm path is gated.
				ci.Setup(() =>
				{	//チュートリアル終了
					SingletonMonoBehaviour<TutorialManager>.instance.Deck1(2);
					SoundManager.instance.playSe(SE.ENTER);
					Singleton<UserData>.instance.SetDeckById(PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID), PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER), uniqeId);
					base.StartCoroutine(OnCardEdit(uniqeId, userCard.partnerId));

				}, () =>
				{
					if (isTutorial == false)
					{
						// Outside the tutorial the detail popup opens for every card; blocked
						// cards get it with a null confirm action.
						GameObject obj = Utility.Instantiate(mUserCardDetail, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true, string.Empty);
						if (detailDecide)//詳細表示ガード
						{
							obj.GetComponent<UserCardDetail>().SetCardDetail(uniqeId, userCard.evolution, () =>
							{
								SoundManager.instance.playSe(SE.ENTER);
								Singleton<UserData>.instance.SetDeckById(PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID), PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER), uniqeId);
								SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.EDIT, userCard.partnerId);
								SingletonMonoBehaviour<ScreenManager>.instance.Back();
							});
						}
						else
						{
							obj.GetComponent<UserCardDetail>().SetCardDetail(uniqeId, userCard.evolution, null);
						}
					}

				});
				count++;
			}
			mButtonSortFilter.interactable = true;
		}

		void ViewCardList()
		{
			base.StartCoroutine(coViewCardList());
		}

        /// <summary>
        /// クエスト編成の枠から削除
        /// </summary>
        public void Remove()
        {
            SoundManager.instance.playSe(SE.ENTER);
            // Writing 0 empties the slot, the same value coViewCardList counts as empty.
            Singleton<UserData>.instance.SetDeckById(PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID), PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_NUMBER), 0);
			SingletonMonoBehaviour<ScreenManager>.instance.Back();
        }

		public void ChangeView()
		{
			SoundManager.instance.playSe(SE.ENTER);

			// Cycles the view type: with three enum names, value 2 plus 1 equals the count, so it
			// wraps to 0. This relies on the values running from 0 without gaps.
			charaViewType = ((int)charaViewType + 1 == System.Enum.GetNames(typeof(QuestDeckSelect.CharaViewType)).Length) ? 0 : charaViewType + 1;
			MessageDispatcher.SendMessage(this, "CardInformation_ChangeView", charaViewType.ToString(), 0.0f);
	

		}

		/// <summary>
		/// 詳細画面のやつ
		/// </summary>
		/// <param name="go"></param>
		public void onClickCard(GameObject go)
		{
			
			int id = 0;

			// go.name holds the unique id set in coViewCardList; a non-numeric name returns early.
			if (!int.TryParse(go.name, out id)) return;
		}


		public void OnButtonSortFilter()
		{
			csf.gameObject.SetActive(true);
			csf.Setup(() =>
			{
				// Stops the build started by ScreenStart before the list is replaced, and the
				// scroll goes back to the left edge.
				StopCoroutine(coroutine);
				mScrollRect.horizontalNormalizedPosition = 0.0f;

				ucList = csf.GetSortFilterUserCard();
				charaViewType = csf.GetSortType();
				
				//絞り込み結果が０の時、OnButtonSortFilterを起動
				//それ以外だとViemCardListが起動するんじゃよ♪
                csf.CheckSortApplicable(ucList.Count, OnButtonSortFilter, ViewCardList);
				
				
			},false);
		}




		void Localize()
		{
			Utility.setText(changeview, MD.TEXT.CHANGE_VIEW);
			Utility.setText(sortfilter, MD.TEXT.SORT);
		}


		/// <summary>
		/// Waits for the resource list edit and the download for the chosen card before playing its
		/// edit voice and going back.
		/// </summary>
		IEnumerator OnCardEdit(int id,int partnerId)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.EditResourceList(id));
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
			SoundManager.instance.PlayVoiceByAssetBundle(SoundManager.VOICETYPE.EDIT, partnerId);
			SingletonMonoBehaviour<ScreenManager>.instance.Back();
			yield return null;
		}
	}
}
