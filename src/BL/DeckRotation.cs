/*
 * Drives the horizontal deck carousel on the team screens and keeps the shown index (selectimg, 0
 * to 4) in step with UserData and the server. Before a move or a screen change, a ConfirmationDeck
 * variant compares the working copy tempUserDeck with the saved deck. When they differ, it writes
 * the copy into userDecks at selectimg and sends it through GetSetDeckData, then runs the
 * follow-up. Test re-syncs PlayerPrefs, selectdeck and tempUserDeck to the shown deck, and
 * UpdateDeckNumber refreshes the number, arrows and circles.
 */
namespace BL
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using UnityEngine.UI;

	public class DeckRotation : SwipeDetector
	{
		[SerializeField] private Text		DeckNumber;
		[SerializeField] private GameObject	RightArrow;
		[SerializeField] private GameObject	LeftArrow;
		[SerializeField] private CharaDeckSelect   deckselect;			// セレクトチーム選択
		[SerializeField] private QuestDeckSelect   qusstdeckselect;		// 探索チーム選択
		
		[SerializeField] private Button            Buttonok;

		[SerializeField] private List<GameObject>  mListSelectCircle;

		/// <summary>
		/// Index requested through the SetSelectimg override; it only reaches the base class when
		/// Start passes it on.
		/// </summary>
		private int AselectImg		= 0;
		private void Start()
		{
			base.Start();
			// With Min -1 and Max 5 the reachable indices are 0 to 4; interval matches the
			// 1050-unit x spacing QuestDeckSelect.ViewDecks uses for the deck panels.
			Min			= -1;
			Max			= 5;
			interval	= 1050;
			isLoop		= false;
			base.SetSelectimg(AselectImg);
			UpdateDeckNumber();
			// A stored index of 4 or more is clamped to the last deck and the scroll content is
			// placed there directly, e.g. selectimg 4 gives position (-4200, 0, 0).
			if(selectimg >= Max - 1)
			{
				selectimg = Max - 1;
				Debug.Log("3:" + scrollBase.transform.localPosition.y);
				scrollBase.transform.localPosition = Vector3.left * interval * selectimg;
				Debug.Log("4:" + scrollBase.transform.localPosition.y);
			}
		}

		public override void onUp()
		{
			base.onUp();
		}
		public override void RightArrowButton()
		{
			// Moves stay within 0..4 and are ignored until the tutorial step reaches 99. The base
			// move is handed to ConfirmationDeck as its action, so it runs only after a pending
			// edit is saved or found unchanged, and not at all while tempUserDeck is null.
			if(selectimg < Max - 1)
			{
				if(Singleton<UserData>.instance.tutorialStep < 99) return;
				SoundManager.instance.playSe (SE.ENTER, 0, false);
				ConfirmationDeck(base.RightArrowButton);
			}
		}
		public override void LeftArrowButton()
		{
			if(Min + 1 < selectimg)
			{
				if(Singleton<UserData>.instance.tutorialStep < 99) return;
				SoundManager.instance.playSe (SE.ENTER, 0, false);
				ConfirmationDeck(base.LeftArrowButton);
			}
		}
		

		// SelectImg を設定代入のみ
		public override void SetSelectimg(int number)
		{
			// Only records the index; unlike the base version it does not move the carousel.
			AselectImg = number;
		}
		// SendMsg用
		public void SetNumber(int number)
		{
			// Jumps to a deck without the bounds check, then saves any pending edit with no
			// follow-up action.
			AselectImg = number;
			base.SetSelectimgNoCheck(AselectImg);
			ConfirmationDeck(null);
		}

		private void UpdateDeckNumber()
		{
			if (DeckNumber != null)
			{
				DeckNumber.text = (this.selectimg + 1).ToString();
			}
			// Left hides at index 0 (Min + 1), right at index 4 (Max - 1).
			LeftArrow.SetActive(this.selectimg != (this.Min + 1));
			RightArrow.SetActive(this.selectimg != (this.Max - 1));

			mListSelectCircle.ForEach(elem =>
			{
				elem.SetActive(false);
			});
			// All circles go off first so only the one at selectimg stays lit; the list needs at
			// least selectimg + 1 entries.
			mListSelectCircle[selectimg].SetActive(true);
		}

		IEnumerator GetSetDeckData(string member, Action action = null)
		{
			// The deck id comes from PlayerPrefs, not from the caller; the get call finishes
			// before the action runs.
			string did = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID).ToString();
			yield return SingletonMonoBehaviour<APIManager>.instance.APISetDeckData(did, member);
			yield return SingletonMonoBehaviour<APIManager>.instance.APIGetDeckData();
			if (action != null)
			{
				action();
			}
		}

		// シーン移行時に現在のデッキを保存する為、現在の選択チームに上書き
		public void ConfirmationDeck(Action action)
		{
			// Nothing happens, not even the action, while tempUserDeck is null. The comparison
			// uses the current selectdeck, but a changed deck is written to the slot of the shown
			// index selectimg.
			if(Singleton<UserData>.instance.tempUserDeck != null)
			{
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck]);
				Debug.Log("equal:" + equal);
				if(!equal)
				{
					Debug.Log("selectimg:" + selectimg);
					Singleton<UserData>.instance.selectdeck = selectimg;
					Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
					// Two separate clones, so later edits to the working copy leave the saved deck
					// untouched.
					Singleton<UserData>.instance.tempUserDeck = (UserDeck)Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck].Clone();
					UserDeck ud = Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck];
					string member = String.Empty;
					// Card ids are joined with commas, e.g. cards 12, 0, 7 give "12,0,7" once
					// TrimEnd drops the last comma.
					foreach(int id in ud.cards)
					{
						member += id.ToString() + ",";
					}
					member = member.TrimEnd(',');

					// After a save, the action, refresh and Test wait for the server round trip;
					// when unchanged they run at once.
					StartCoroutine(GetSetDeckData(member, ()=>
					{
						if (action != null)
						{
							action();
						}
						this.UpdateDeckNumber();
						Test();
					}));
				}
				else
				{
					if (action != null)
					{
						action();
					}
						Test();
						this.UpdateDeckNumber();
				}
			}
		}
		
		// シーン移行時に現在のデッキを保存する為、現在の選択チームに上書き
		public void ConfirmationDeck2(ScreenName screen)
		{
			// Saves like ConfirmationDeck and then changes to screen. After a save it uses Replace
			// when the previous screen was one of the two deck-select screens, otherwise Next. An
			// unchanged or null working copy goes straight through Test and Next.
			if(Singleton<UserData>.instance.tempUserDeck != null)
			{
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck]);
				Debug.Log("equal:" + equal);
				if(!equal)
				{
					Singleton<UserData>.instance.selectdeck = selectimg;
					Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
					Singleton<UserData>.instance.tempUserDeck = (UserDeck)Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck].Clone();
					UserDeck ud = Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck];
					string member = String.Empty;
					foreach(int id in ud.cards)
					{
						member += id.ToString() + ",";
					}
					member = member.TrimEnd(',');

					StartCoroutine(GetSetDeckData(member, ()=>
					{
						this.UpdateDeckNumber();
						Test();
						if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.QuestDeckSelect
							|| SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaDeckSelect)
						{
							SingletonMonoBehaviour<ScreenManager>.instance.Replace(screen);
						}
						else
						{
							SingletonMonoBehaviour<ScreenManager>.instance.Next(screen);
						}
					}));
				}
				else
				{
					Test();
					SingletonMonoBehaviour<ScreenManager>.instance.Next(screen);

				}
			}
			else
			{
				Test();
				SingletonMonoBehaviour<ScreenManager>.instance.Next(screen);
				return;
			}
		}
		/// <summary>
		/// Saves like ConfirmationDeck and goes back; every branch ends in Back, and Test runs only
		/// after a save.
		/// </summary>
		public void ConfirmationDeck3()
		{
			if (Singleton<UserData>.instance.tempUserDeck != null)
			{
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck]);
				Debug.Log("equal:" + equal);
				if (!equal)
				{
					Singleton<UserData>.instance.selectdeck = selectimg;
					Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
					UserDeck ud = Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck];
					string member = String.Empty;
					foreach (int id in ud.cards)
					{
						member += id.ToString() + ",";
					}
					member = member.TrimEnd(',');

					StartCoroutine(GetSetDeckData(member, () =>
					{
						Test();
						SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
					}));
				}
				else
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
				}
			}
			else
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Back(ScreenName.None);
			}
		}

		/// <summary>
		/// The shown index passes through PlayerPrefs into selectdeck. tempUserDeck is then
		/// re-cloned from that deck so the next comparison starts equal, and the OK button is
		/// disabled.
		/// </summary>
		void Test()
		{
			PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_ID, selectimg);

			// 表示しているデッキFormのチームを反映
			Singleton<UserData>.instance.selectdeck = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID);	

			Singleton<UserData>.instance.tempUserDeck =  (UserDeck)Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck].Clone();

			if(Buttonok != null)
			{
				Buttonok.interactable = false;
			}
		}

		public void Test2()
		{
			Debug.Log("selectimg:" + selectimg);
			// The refresh below does not wait for the server call ConfirmationDeck4 may start.
			this.ConfirmationDeck4();
			this.UpdateDeckNumber();
		}

		/// <summary>
		/// Sends the saved deck at selectdeck without comparing it to the working copy and with no
		/// follow-up.
		/// </summary>
		public void AccessServer()
		{
			UserDeck ud = Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck];
			string member = String.Empty;
			foreach (int id in ud.cards)
			{
				member += id.ToString() + ",";
			}
			member = member.TrimEnd(',');

			StartCoroutine(GetSetDeckData(member));
		}


		/// <summary>
		/// Save-only variant: an unchanged or null working copy does nothing, and after a save only
		/// Test runs.
		/// </summary>
		public void ConfirmationDeck4()
		{
			if (Singleton<UserData>.instance.tempUserDeck != null)
			{
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck]);
				{
					Debug.Log("equal:" + equal);
					if (!equal)
					{
						Singleton<UserData>.instance.selectdeck = selectimg;
						Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
						UserDeck ud = Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck];
						string member = String.Empty;
						foreach (int id in ud.cards)
						{
							member += id.ToString() + ",";
						}
						member = member.TrimEnd(',');

						StartCoroutine(GetSetDeckData(member, () =>
						{
							Test();
						}));
					}
				}
			}
		}
	}
}
