/*
 * Runs the team-formation deck selection screen. On start it sets up the side menu, spawns the
 * recommended-deck panel and restores or resets the selected slot from PlayerPrefs. It also makes
 * sure UserData holds a working copy of the selected deck in tempUserDeck. SetDeckData compares
 * that copy with the stored deck and, when they differ, writes it back and sends it through
 * APIManager, after which ViewDecks rebuilds one page per slot. The PlayerPrefs deck id is 1-based
 * while selectdeck and DeckNumber are 0-based, so values are shifted by one when moving between
 * them. Arrow and OK presses are forwarded to the DeckRotation component.
 */
using System.Collections;
using com.ootii.Messages;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class CharaDeckSelect : ScreenBase
    {
		/// <summary>
		/// ChangeView cycles through these values in declaration order, so an added value joins the
		/// cycle with no other change.
		/// </summary>
		public enum CharaViewType
		{
			Type1,
			Type2,
			Type3,
		}

		[SerializeField]
		private GameObject mRecommended;

		[SerializeField]
		private GameObject RightArrow;
		[SerializeField]
		private GameObject LeftArrow;
		[SerializeField]
        GameObject mDeck;
        [SerializeField]
        GameObject ScrollBase;
        [SerializeField]
        private DeckRotation mDeckRotation;
		[SerializeField]
		private GameObject mDeckPartnerLevelDialog;

		DeckRecommended deckRecommended;

		CharaViewType charaViewType;

		/// <summary>
		/// Zero-based slot index, normally the PlayerPrefs deck id minus one; UpdateDeckNumber can
		/// also overwrite it from message data.
		/// </summary>
		int DeckNumber;

		protected override IEnumerator ScreenStart ()
		{
			ScreenManager.instance.IsTokkouView ();
			string scenename = "チーム編成";
			ScreenManager.instance.GetSideMenu ().SetSideMenuType (SideMenu.SideMenuType.CHARACTER, scenename,
			                                                       () => {
				ScreenManager.instance.ReplaceByScreenName (ScreenName.Home, null);
			}, true);

			Debug.Log ("1:" + ScrollBase.transform.localPosition.y);
			GameObject gameObjectRecommended = Utility.Instantiate (mRecommended, ScreenManager.instance.GetFront ().transform, false, string.Empty);
			deckRecommended = gameObjectRecommended.GetComponent<DeckRecommended> ();
			// Coming back from either edit list keeps the saved slot and any working copy edited
			// there. For example, a saved id of 3 gives SetSelectimg(2) and DeckNumber 2. Any
			// other entry resets the id to 1 and drops the working copy.
			if (ScreenManager.instance.beforeScreenName == ScreenName.CharaDeckEditList || ScreenManager.instance.beforeScreenName == ScreenName.CharaDeckAllEditList) {
				mDeckRotation.SetSelectimg (PlayerPrefs.GetInt (Define.PLAYERPREFS_DECK_SELECT_ID) - 1);
				DeckNumber = PlayerPrefs.GetInt (Define.PLAYERPREFS_DECK_SELECT_ID) - 1;
			} else {
				PlayerPrefs.SetInt (Define.PLAYERPREFS_DECK_SELECT_ID, 1);
				RightArrow.SetActive (true);
				LeftArrow.SetActive (false);
				DeckNumber = 0;
				Singleton<UserData>.instance.tempUserDeck = null;
			}
			// With no working copy, deck 0 is cloned so edits stay apart from userDecks until
			// SetDeckData writes them back.
			if (Singleton<UserData>.instance.tempUserDeck == null) {
				Singleton<UserData>.instance.selectdeck = 0;
				Singleton<UserData>.instance.tempUserDeck = (UserDeck)Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck].Clone ();
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal (Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck]);
				Debug.Log ("equal:" + equal);
			} else {
				Debug.Log ("DeckNumber:" + DeckNumber);
				// This only logs whether the carried-over working copy still matches the stored
				// deck for the restored slot.
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal (Singleton<UserData>.instance.userDecks [DeckNumber]);
				Debug.Log ("equal:" + equal);
			}
			// SetDeckData must finish before ViewDecks so the pages are built from the updated
			// userDecks.
			yield return SetDeckData ();
			ViewDecks ();
			Debug.Log ("2:" + ScrollBase.transform.localPosition.y);
		}

		public void SetButtonArrow ()
		{
            // Old listeners are cleared first; otherwise each rebuild would add another handler
            // and one click would call RightArrowButton or LeftArrowButton several times.
            RightArrow.GetComponent<Button>().onClick.RemoveAllListeners();
            LeftArrow.GetComponent<Button>().onClick.RemoveAllListeners();
            RightArrow.GetComponent<Button>().onClick.AddListener(() => 
            {
                OnClickRight();
			});

            LeftArrow.GetComponent<Button>().onClick.AddListener(() => 
            {
                OnClickLeft();
            });
        }

		public void ViewDecks ()
		{
			// selectdeck holds the 1-based PlayerPrefs id only while the pages are built, then
			// gets its previous value back.
			int rememberingDeck = Singleton<UserData>.instance.selectdeck;
			Singleton<UserData>.instance.selectdeck = PlayerPrefs.GetInt (Define.PLAYERPREFS_DECK_SELECT_ID);
			GameObjectExtentions.DestroyChildren (ScrollBase);
			for (int i = 1; i <= Define.MAX_DECK; ++i) {
				var go = Utility.Instantiate (mDeck, ScrollBase.transform, true, string.Empty);
				// Pages are laid side by side 1050 units apart, so slot 1 sits at x=0 and slot 3
				// at x=2100. Each page is named by its 1-based slot number.
				go.transform.localPosition = new Vector3 (1050 * (i - 1), 0, 0);
				go.name = string.Format ("{0}", i);
				go.GetComponent<DeckSetNew> ().SetInformation (i, false);
			}
			Singleton<UserData>.instance.selectdeck = rememberingDeck;
			// Called on every rebuild; the arrow button listeners are replaced each time.
			SetButtonArrow ();
		}

		/// <summary>
		/// キャラ選択 / 表示変更ボタン
		/// </summary>
		public void ChangeView ()
		{
			// When the next value would equal the count of names (3), it wraps back to Type1, so
			// the order is Type1, Type2, Type3, Type1. The new value's name is then broadcast as a
			// string.
			charaViewType = (int)charaViewType + 1 == System.Enum.GetNames (typeof (CharaViewType)).Length ? 0 : charaViewType + 1;
			MessageDispatcher.SendMessage (this, "CardInformation_ChangeView", charaViewType.ToString (), 0);
		}

		private void UpdateDeckNumber (com.ootii.Messages.IMessage rMessage)
		{
			// Data must hold a boxed int; any other type makes this cast throw.
			DeckNumber = (int)rMessage.Data;
		}

		public void OnButtonRecommended ()
		{
			deckRecommended.gameObject.SetActive (true);
			// Recommended runs as the panel's callback, which starts coRecommended.
			deckRecommended.Setup (() => {Recommended ();}, false, false);	
		}

		private void Recommended ()
		{
			StartCoroutine (coRecommended ());
		}

		private IEnumerator coRecommended ()
		{
			// The panel takes the 1-based deck id, hence the +1.
			deckRecommended.GetSortFilterUserDeck (Singleton<UserData>.instance.selectdeck + 1);
			// The stored deck and the working copy trade places through RetentionDeck. The stored
			// deck is cloned aside, the working copy is cloned into userDecks, and the set-aside
			// clone becomes the new tempUserDeck. The pages are rebuilt after each half, then
			// SetDeckData runs.
			Singleton<UserData>.instance.RetentionDeck = (UserDeck)Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck].Clone ();
			ViewDecks ();
			Singleton<UserData>.instance.userDecks [Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone ();
			Singleton<UserData>.instance.tempUserDeck = (UserDeck)Singleton<UserData>.instance.RetentionDeck.Clone ();
			ViewDecks ();
			yield return SetDeckData ();
		}

		public void OnButtonAll ()
		{
			
			SoundManager.instance.playSe (SE.ENTER);
			// Saving selectdeck+1 lets ScreenStart subtract one on return and land on the same
			// slot.
			PlayerPrefs.SetInt (Define.PLAYERPREFS_DECK_SELECT_ID, Singleton<UserData>.instance.selectdeck + 1);
			ScreenManager.instance.Next (ScreenName.CharaDeckAllEditList, null);
		}

		public void OnButtonOk ()
		{
			SoundManager.instance.playSe (SE.ENTER);
			// OK does nothing until a working copy exists.
			if (Singleton<UserData>.instance.tempUserDeck != null) {
				mDeckRotation.Test2 ();
			}
		}

		/// <summary>
		/// デッキ右矢印ボタン
		/// </summary>
		public void OnClickRight ()
		{
			mDeckRotation.RightArrowButton ();
		}

		/// <summary>
		/// デッキ左矢印ボタン
		/// </summary>
		public void OnClickLeft ()
		{
			mDeckRotation.LeftArrowButton ();
		}

		/// <summary>
		/// The dialog is parented to this screen and receives the current 0-based selectdeck plus
		/// the caller's number.
		/// </summary>
		public void OnClickPartnerLevel (int number)
		{
			var dialog = Utility.Instantiate (mDeckPartnerLevelDialog, transform, true, string.Empty);
			dialog.GetComponent<DeckPartnerLevelDialog> ().Setup (Singleton<UserData>.instance.selectdeck, number);
		}

		/// <summary>
		/// This ends at once, without running action, when there is no working copy or when the
		/// copy equals the stored deck. Otherwise it writes the copy, sends it and refetches the
		/// decks before running the optional callback.
		/// </summary>
		private IEnumerator SetDeckData (System.Action action = null)
		{
            if (Singleton<UserData>.instance.tempUserDeck == null)
            {
                yield break;
            }
            else
            {
                // The comparison uses the current selectdeck, but the write below targets a slot
                // read fresh from PlayerPrefs.
                bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck]);
                Debug.Log("equal:" + equal);
                if (equal)
                {

                }
                else
                {
                    string member = string.Empty;
                    DeckNumber = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID) - 1;
                    Singleton<UserData>.instance.selectdeck = DeckNumber;
                    Debug.Log("DeckNumber:" + DeckNumber);
                    Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
                    UserDeck ud = Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck];

                    // Card ids are joined with commas: cards 12, 40 and 7 give "12,40,7". A deck
                    // with no cards sends an empty string.
                    foreach (var m in ud.cards)
                    {
                        member += m.ToString() + ",";
                    }
                    member = member.TrimEnd(',');
                    // The server call uses the 1-based id as a string, not the 0-based index.
                    string did = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID).ToString();
                    yield return APIManager.instance.APISetDeckData(did, member);
                    // The deck data is fetched again after the save; action runs only after both
                    // calls finish.
                    yield return APIManager.instance.APIGetDeckData();
                    if (action != null)
                    {
                        action();
                    }
                }
            }
		}
	}
}
