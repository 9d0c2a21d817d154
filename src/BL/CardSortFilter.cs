/*
 * Runs a sort and filter panel for the player's card list. The panel builds sort settings and
 * rarity, attribute and evolution filters from UI toggles and passes them to
 * UserData.SortUserCard. The choices are saved in PlayerPrefs and restored when the panel opens
 * again. The CharaGrowChara screen keeps its own copy of the filter in memory instead. A caller
 * normally calls Setup, then GetSortFilterUserCard, then CheckSortApplicable with the result
 * count. That last call saves the choices only when the result count is at least 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.EventSystems;

namespace BL
{
	public class CardSortFilter : MonoBehaviour
	{
		[SerializeField] 
		ToggleGroup mSortToggleGroup;
        
        [SerializeField] 
		ToggleGroup mOrderToggleGroup;

		[SerializeField]
		List<Toggle> mRareToggleList;

		[SerializeField]
		List<Toggle> mAttributeToggleList;

		[SerializeField]
		List<Toggle> mEvolutionToggleList;
        
		[SerializeField]
		Button okButton;

		[SerializeField]
		Button mButtonClose;

		[SerializeField]
		Image baseImage;

		/// <summary>
		/// Picks how closeAction hides the panel: true destroys the GameObject, false only
		/// deactivates it so it can be reused. It starts as false.
		/// </summary>
		bool isCloseDestory = false;
		/// <summary>
		/// Filter digit strings kept for the CharaGrowChara screen, so that screen does not read
		/// the PlayerPrefs copy. SetTemporarySortData fills them, and SetNarrowing reads them.
		/// </summary>
		string temporaryrare = string.Empty;
		string temporaryattrubute = string.Empty;
		string temporatyevolution = string.Empty;
		/// <summary>
		/// On CharaGrowChara, Setup resets the toggles only while this is true. It starts as true,
		/// so the first open resets. The close button and the empty-result dialog set it again.
		/// </summary>
		bool isCharaGrowReset = true;
        bool isMutain = false;


		[SerializeField]
		Text rarety;
		[SerializeField]
		Text level;
		[SerializeField]
		Text atk;
		[SerializeField]
		Text def;
		[SerializeField]
		Text orderget;
		[SerializeField]
		Text hp;
		[SerializeField]
		Text conditions;
		[SerializeField]
		Text attributered;
		[SerializeField]
		Text attributeblue;
		[SerializeField]
		Text attributegreen;
		[SerializeField]
		Text attributeyellow;
		[SerializeField]
		Text decision;
		[SerializeField]
		Text reset;
		private static bool isNarrowingview = false;

		/// <summary>
		/// The lists are static, so every instance of the panel shares them. They hold the integers
		/// parsed from the names of the active toggle objects.
		/// </summary>
		private static List<int> rareList = new List<int> ();
		/// <summary>
		/// The same values as rareList joined as digits. For example, toggles named "1" and "3"
		/// give "13". CheckSortApplicable saves this string to PlayerPrefs.
		/// </summary>
		private string rare;
		private static List<int> attributeList = new List<int> ();
		private string attribute;
		private static List<int> evolutionList = new List<int> ();
		private string evolution;
		/// <summary>
		/// The OK button sets this. Outside CharaGrowChara it decides whether the close button
		/// shows, so the panel cannot be closed without confirming on the first open.
		/// </summary>
		bool isFirstOpened = false;
		/// <summary>
		/// When true, the next Setup on CharaGrowChara restores toggles through SetNarrowing. It is
		/// set after a successful CheckSortApplicable, by the close button and by the empty-result
		/// dialog.
		/// </summary>
		private bool isCharaGrowSetNarrowing = false;


		/// <summary>
		/// Clears both groups, then turns on the saved sort and order toggles. A missing key reads
		/// as an empty string, which selects "orderget" and "descending".
		/// </summary>
		void Start ()
		{
			mSortToggleGroup.SetAllTogglesOff ();
            mOrderToggleGroup.SetAllTogglesOff ();
			string Typename = PlayerPrefs.GetString (Define.PLAYERPREFS_SORT_CARDLIST);
			SetSortToggle (Typename);
			string Ordername = PlayerPrefs.GetString (Define.PLAYERPREFS_SORT_ORDER);
            Debug.Log("order:" + Ordername);
			SetOrderToggle (Ordername);
			Localize ();

		}

		/// <summary>
		/// Rebuilds the static lists and digit strings from the current toggle states, then returns
		/// the sorted and filtered cards. Both toggle groups must have an active toggle, because
		/// the names of their objects are read directly. CheckSortApplicable later saves the
		/// strings this method fills.
		/// </summary>
		public List<UserCard> GetSortFilterUserCard (int partnerId = 0)
		{
			var sortToggle = mSortToggleGroup.ActiveToggles ().FirstOrDefault ();
            
            var orderToggle = mOrderToggleGroup.ActiveToggles().FirstOrDefault();
				rareList.Clear ();
				attributeList.Clear ();
				evolutionList.Clear ();
				rare = string.Empty;
				attribute = string.Empty;
				evolution = string.Empty;
				isNarrowingview = true;
				// Only active toggles whose GameObject name parses as an integer add to the
				// filter. Toggles are read in list order, so "rare" follows that order.
				foreach (var t in mRareToggleList) {
					if (t.isOn) {
						int value = 0;
						if (int.TryParse (t.gameObject.name, out value)) {
							rareList.Add (value);
							rare += value.ToString ();
						}
					}
				}

				foreach (var t in mAttributeToggleList) {
					if (t.isOn) {
						int value = 0;
						if (int.TryParse (t.gameObject.name, out value)) {
							attributeList.Add (value);
							attribute += value.ToString ();
						}
					}
				}

				foreach (var t in mEvolutionToggleList) {
					if (t.isOn) {
						int value = 0;
						if (int.TryParse (t.gameObject.name, out value)) {
							evolutionList.Add (value);
							evolution += value.ToString ();
						}
					}
				}

     
          
                // The sort key is the name of the active toggle object. Any order name except
                // "ascending" sorts descending.
                return Singleton<UserData>.instance.SortUserCard (sortToggle.gameObject.name, rareList, attributeList, evolutionList, partnerId, orderToggle.gameObject.name == "ascending");
         

        }

		/// <summary>
		/// Falls back to "orderget" when no sort toggle is active. Through GetSortTypeByName it
		/// also writes that name to PlayerPrefs.
		/// </summary>
		public QuestDeckSelect.CharaViewType GetSortType ()
		{
			Debug.Log("mSortToggleGroup.ActiveToggles():" + mSortToggleGroup.ActiveToggles().Count());
			var toggle = mSortToggleGroup.ActiveToggles ().FirstOrDefault ();


            string Typename = "orderget";
            if (toggle != null)
            {
                Typename = toggle.gameObject.name;
            }
			QuestDeckSelect.CharaViewType sortType = QuestDeckSelect.CharaViewType.Type1;
			sortType = GetSortTypeByName (Typename);
			return sortType;
		}

		/// <summary>
		/// Every branch, the default included, returns Type1. The name is written to PlayerPrefs
		/// first, but PlayerPrefs.Save is not called here.
		/// </summary>
		public QuestDeckSelect.CharaViewType GetSortTypeByName (string name)
		{
			Debug.Log("name:"+name);
			PlayerPrefs.SetString (Define.PLAYERPREFS_SORT_CARDLIST, name);
			switch (name) {
			case "rare":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "level":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "atk":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "def":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "hp":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "orderget":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "character":
                    return QuestDeckSelect.CharaViewType.Type1;
			case "type":
                    return QuestDeckSelect.CharaViewType.Type1;
			default:
                    Debug.Log("default");
                    return QuestDeckSelect.CharaViewType.Type1;
			}
		}

		/// <summary>
		/// Finds the child toggle at "Type/&lt;name&gt;" under the group. An empty or unknown name
		/// selects "orderget". Nothing is saved to PlayerPrefs here.
		/// </summary>
		public void SetSortToggle (string name)
		{
			Debug.Log("name:"+name);
			mSortToggleGroup.SetAllTogglesOff ();
			switch (name) {
			case "rare":
				mSortToggleGroup.transform.Find ("Type/rare").GetComponent<Toggle> ().isOn = true;
				break;
			case "level":
				mSortToggleGroup.transform.Find ("Type/level").GetComponent<Toggle> ().isOn = true;
				break;
			case "atk":
				mSortToggleGroup.transform.Find ("Type/atk").GetComponent<Toggle> ().isOn = true;
				break;
			case "def":
				mSortToggleGroup.transform.Find ("Type/def").GetComponent<Toggle> ().isOn = true;
				break;
			case "hp":
				mSortToggleGroup.transform.Find ("Type/hp").GetComponent<Toggle> ().isOn = true;
				break;
			case "orderget":
				mSortToggleGroup.transform.Find ("Type/orderget").GetComponent<Toggle> ().isOn = true;
				break;
			case "character":
				mSortToggleGroup.transform.Find ("Type/character").GetComponent<Toggle> ().isOn = true;
				break;
			case "type":
                    mSortToggleGroup.transform.Find ("Type/type").GetComponent<Toggle> ().isOn = true;
                    break;
                default:
                    Debug.Log("default");
                    mSortToggleGroup.transform.Find ("Type/orderget").GetComponent<Toggle> ().isOn = true;
				break;
			}
		}
        /// <summary>
        /// Saves only a recognised name. An empty or unknown name turns on "descending" but leaves
        /// PlayerPrefs unchanged, which is how resetButton shows descending without overwriting the
        /// saved order.
        /// </summary>
        public void SetOrderToggle (string name)
        {
            Debug.Log("name:"+name);
            mOrderToggleGroup.SetAllTogglesOff();
            switch (name)
            {
                case "ascending":
                    mOrderToggleGroup.transform.Find("Type/ascending").GetComponent<Toggle>().isOn = true;
                    PlayerPrefs.SetString(Define.PLAYERPREFS_SORT_ORDER, name);
                    PlayerPrefs.Save();
                    break;
                case "descending":
                    mOrderToggleGroup.transform.Find("Type/descending").GetComponent<Toggle>().isOn = true;
                    PlayerPrefs.SetString(Define.PLAYERPREFS_SORT_ORDER, name);
                    PlayerPrefs.Save();
                    break;
                default:
                    Debug.Log("default");
                    mOrderToggleGroup.transform.Find("Type/descending").GetComponent<Toggle>().isOn = true;
                    break;
            }
        }
		/// <summary>
		/// Restores the saved sort and order, then turns on the filter toggles from a digit string,
		/// one list at a time. This method only turns toggles on and never off, so callers that
		/// need a clean state call resetButton first.
		/// </summary>
		public void SetNarrowing ()
		{
		mSortToggleGroup.SetAllTogglesOff ();
        mOrderToggleGroup.SetAllTogglesOff ();
		string Typename = PlayerPrefs.GetString (Define.PLAYERPREFS_SORT_CARDLIST);
		SetSortToggle (Typename);
        string Ordername = PlayerPrefs.GetString (Define.PLAYERPREFS_SORT_ORDER);
        SetOrderToggle (Ordername);
            rareList.Clear ();
			// On CharaGrowChara the in-memory copy is used; every other screen uses the
			// PlayerPrefs copy, which defaults to empty.
			string rarecode = SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName () == ScreenName.CharaGrowChara ? temporaryrare : PlayerPrefs.GetString (Define.SORT_CARD_RARE_LIST, String.Empty);
			Debug.Log ("rare:" + rarecode);
			if (0 < rarecode.Length) {
				for (int i = 0; i < rarecode.Length; i++) {
					// Each character must be a digit from 1 up to the number of toggles, because
					// the digit is used as a 1-based index. For example, "13" turns on toggles 0
					// and 2 and gives rareList {1, 3}.
					var key = int.Parse (rarecode [i].ToString ());
					mRareToggleList [key - 1].isOn = true;
					rareList.Add (key);
				}
			}
        	attributeList.Clear ();
			var attributecode = SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName () == ScreenName.CharaGrowChara ? temporaryattrubute : PlayerPrefs.GetString (Define.SORT_CARD_ATTRIBUTE_LIST, String.Empty);
			Debug.Log ("attribute:" + attributecode);
			if (0 < attributecode.Length) {
				for (int i = 0; i < attributecode.Length; i++) {
					var key = int.Parse (attributecode [i].ToString ());
					mAttributeToggleList [key - 1].isOn = true;
					attributeList.Add (key);
				}
			}
        	evolutionList.Clear ();
			var evolutioncode = SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName () == ScreenName.CharaGrowChara ? temporatyevolution : PlayerPrefs.GetString (Define.SORT_CARD_EVOLUTION_LIST, String.Empty);
			Debug.Log ("evolution:" + evolutioncode);
			if (0 < evolutioncode.Length) {
				for (int i = 0; i < evolutioncode.Length; i++) {
					var key = int.Parse (evolutioncode [i].ToString ());
					mEvolutionToggleList [key - 1].isOn = true;
					evolutionList.Add (key);
				}
			}

		}

        public void Setup (System.Action yesAction, bool isFilterOff = false)
		{
			// On CharaGrowChara the reset and restore happen only while their flags are set. On
			// other screens every open resets and then reloads from PlayerPrefs.
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName () == ScreenName.CharaGrowChara) {
				if (isCharaGrowReset) {
					isCharaGrowReset = false;
					resetButton ();
				}
				if (isCharaGrowSetNarrowing) {
					isCharaGrowSetNarrowing = false;
					SetNarrowing ();
				} 
			}else {
				mButtonClose.gameObject.SetActive (isFirstOpened); 
				resetButton ();
				SetNarrowing ();
			}

			SoundManager.instance.playSe (SE.WINDOW_OPEN);
			
			// Clearing the listeners first keeps repeated Setup calls from stacking handlers.
			// Without it, yesAction would run once for each time the panel was opened.
			okButton.onClick.RemoveAllListeners();
			okButton.onClick.AddListener (() => {
				isFirstOpened = true;
				closeAction (yesAction);
			});
	
			mButtonClose.onClick.RemoveAllListeners();
			// Cancel empties the filter lists and sets both flags, so the next open on
			// CharaGrowChara resets and restores. It passes no callback to closeAction.
			mButtonClose.onClick.AddListener (() => {
				SoundManager.instance.playSe (SE.CANCEL);
				rareList.Clear();
				attributeList.Clear();
				evolutionList.Clear();
				isCharaGrowReset = true;
				isCharaGrowSetNarrowing = true;
				closeAction(null);
			});

			// The panel starts at zero scale and grows to full size over 0.2 s.
			RectTransform rect = baseImage.GetComponent<RectTransform> ();
			rect.DOScale (Vector3.one, 0.2f).SetEase (Define.EASE_OUT);
			rect.localScale = Vector3.zero;
        }
        /// <summary>
        /// Shrinks the panel to zero over 0.2 s. Only when that finishes does it run the callback,
        /// if there is one, and then destroy or deactivate the panel.
        /// </summary>
        void closeAction (System.Action action)
        {
			RectTransform rect = baseImage.GetComponent<RectTransform> ();
			rect.DOScale (Vector3.zero, 0.2f).SetEase (Define.EASE_IN).OnComplete (() => {
				if (action != null) {
					action ();
				}
				if (isCloseDestory) {
					Destroy (this.gameObject);
				} else {
					gameObject.SetActive (false);
				}
			});

        }
        
		/// <summary>
		/// Sets the default sort and order and turns every filter toggle off. The static lists and
		/// digit strings are left as they are.
		/// </summary>
		public void resetButton(){
			SetSortToggle ("orderget");
            SetOrderToggle (string.Empty);
			foreach (var t in mRareToggleList) {
				t.isOn = false;
			}
			foreach (var t in mAttributeToggleList) {
				t.isOn = false;
			}
			foreach (var t in mEvolutionToggleList) {
				t.isOn = false;
			}


		}

        /// <summary>
        /// Clears the three filter lists and their toggles. Sort, order and the digit strings stay
        /// unchanged.
        /// </summary>
        public void resetFilterButton()
        {
            rareList.Clear();
            foreach (var t in mRareToggleList)
            {
                t.isOn = false;
            }
            attributeList.Clear();
            foreach (var t in mAttributeToggleList)
            {
                t.isOn = false;
            }
            evolutionList.Clear();
            foreach (var t in mEvolutionToggleList)
            {
                t.isOn = false;
            }
        }

        /// <summary>
        /// The four attribute labels are set from literal text. The other labels use MD.TEXT keys.
        /// </summary>
        void Localize ()
		{
			Utility.setText(rarety, MD.TEXT.SORT_RARETY);
            Utility.setText(level, MD.TEXT.SORT_LEVEL);
            Utility.setText(atk, MD.TEXT.SORT_ATK);
            Utility.setText(def, MD.TEXT.SORT_DEF);
            Utility.setText(orderget, MD.TEXT.SORT_ORDERGET);
            Utility.setText(hp, MD.TEXT.SORT_HP);
            Utility.setText(conditions, MD.TEXT.SORT_CONDITONS);
            Utility.setText(attributered, "獣");
            Utility.setText(attributeblue, "魔");
            Utility.setText(attributegreen, "鬼");
            Utility.setText(attributeyellow, "神");
            Utility.setText(decision, MD.TEXT.DECISION);

            Utility.setText(reset, MD.TEXT.RESET);
		}

        public void ValueChange (Toggle toggle)
        {
            SoundManager.instance.playSe(SE.ENTER);
        }
        
		/// <summary>
		/// Each getter returns a new list, so callers cannot change the shared static list.
		/// </summary>
		public List<int> GetRareList ()
		{
			return rareList.ToList<int> ();
		}
		public List<int> GetAttributeList ()
		{
			return  attributeList.ToList<int> ();
		}
		public List<int> GetEvolutionList ()
		{
			return  evolutionList.ToList<int> ();
		}
		/// <summary>
		/// If the result count is below 1, a dialog is shown and nothing is saved. The flags are
		/// set, and action runs, only when action is not null. Otherwise the digit strings from the
		/// last rebuild are saved along with the active sort and order names, and then action2
		/// runs.
		/// </summary>
		public void CheckSortApplicable (int sortresult, System.Action action,System.Action action2 = null)
		{
			if (sortresult < 1) {
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog (
					"ソート結果",
					"該当のレポートを所持していません。",
					string.Empty,
					() => {
						if (action != null) {
							isCharaGrowReset = true;
							isCharaGrowSetNarrowing = true;
							action ();
						}
					},
					IXVEBEXManager.ModalDialogType.BROWSER,
					null,
					TextAnchor.MiddleCenter);
			} else {
				// These strings come from the last GetSortFilterUserCard or PreciousSort, so one
				// of those must have run first.
				PlayerPrefs.SetString (Define.SORT_CARD_RARE_LIST, rare);
				PlayerPrefs.SetString (Define.SORT_CARD_ATTRIBUTE_LIST, attribute);
				PlayerPrefs.SetString (Define.SORT_CARD_EVOLUTION_LIST, evolution);
				// On CharaGrowChara the accepted filter is also copied into memory for
				// SetNarrowing to use next time.
				if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName () == ScreenName.CharaGrowChara) {
					SetTemporarySortData ();
				}
				isCharaGrowSetNarrowing = true;
				var sortToggle = mSortToggleGroup.ActiveToggles ().FirstOrDefault ();
                // Each name is written only when its group has an active toggle, so an empty group
                // keeps the earlier saved value.
                string sortName = "orderget";
                if (sortToggle != null)
                {
                    sortName = sortToggle.gameObject.name;
                    PlayerPrefs.SetString(Define.PLAYERPREFS_SORT_CARDLIST, sortName);
                }
                var orderToggle = mOrderToggleGroup.ActiveToggles().FirstOrDefault();
                if (orderToggle != null)
                {
                    sortName = orderToggle.gameObject.name;
                    PlayerPrefs.SetString(Define.PLAYERPREFS_SORT_ORDER, sortName);
                }
                if (action2 != null)
				{
					action2();	
				}
			}

		}

		/// <summary>
		/// Copies the current digit strings into the CharaGrowChara fields.
		/// </summary>
		void SetTemporarySortData ()
		{
			temporaryrare = rare; 
			temporaryattrubute = attribute;
			temporatyevolution = evolution;
		}
		
		/// <summary>
		/// When the result is empty, this restores the saved toggles and recomputes the lists from
		/// them. A result of 1 or more does nothing.
		/// </summary>
		public void Test (int sortresult)
		{
			if (sortresult < 1) {
				SetNarrowing ();
				PreciousSort ();
			} 
		}

		/// <summary>
		/// Runs SetNarrowing, then rebuilds the lists and digit strings from the toggles the same
		/// way GetSortFilterUserCard does, but without sorting.
		/// </summary>
		void PreciousSort ()
		{
			SetNarrowing ();
			rareList.Clear ();
			attributeList.Clear ();
			evolutionList.Clear ();
			rare = string.Empty;
			attribute = string.Empty;
			evolution = string.Empty;
			isNarrowingview = true;
			foreach (var t in mRareToggleList) {
				if (t.isOn) {
					int value = 0;
					if (int.TryParse (t.gameObject.name, out value)) {
						rareList.Add (value);
						rare += value.ToString ();
					}
				}
			}

			foreach (var t in mAttributeToggleList) {
				if (t.isOn) {
					int value = 0;
					if (int.TryParse (t.gameObject.name, out value)) {
						attributeList.Add (value);
						attribute += value.ToString ();
					}
				}
			}

			foreach (var t in mEvolutionToggleList) {
				if (t.isOn) {
					int value = 0;
					if (int.TryParse (t.gameObject.name, out value)) {
						evolutionList.Add (value);
						evolution += value.ToString ();
					}
				}
			}

		}

        private static Dictionary<string, int> cet;
        private static Dictionary<string, int> ceu;
    }
}
