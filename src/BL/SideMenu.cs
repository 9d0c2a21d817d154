/*
 * Drives the shared side menu. SetSideMenuType turns the panel on and writes localized labels for
 * the chosen section. It then shows that section's group, clears its highlight entries, lights the
 * one matching ScreenManager's current screen, and finally sets the page title and back button.
 * The highlight lists are indexed by the private enums, so list order in the inspector must follow
 * enum order. The public On*Button handlers play the enter sound and ask ScreenManager for the
 * next screen, while the back button is wired either inside SetSideMenuType, where an object named
 * Deck takes priority over the given action, or through SetBackAction.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DG.Tweening;
using System.Collections.Generic;

namespace BL
{
	/// <summary>
	/// Each section has one group object to show and, except training and friend, a list of
	/// highlight entries to light.
	/// </summary>
	public class SideMenu : SingletonMonoBehaviour<SideMenu>
	{
		/// <summary>
		/// NONE, like any value without a case, skips the section step; the panel, title and back
		/// button are still handled.
		/// </summary>
		public enum SideMenuType
		{
			NONE,
			CHARACTER,
			TRAINING,
			QUEST,
			SCENARIO,
			HOMEMENU,
			GACHA,
			FRIEND
		}

		/// <summary>
		/// Values index SideCharacter: CardList lights entry 0, CharaDeckSelect entry 1 and
		/// CharaList entry 2, whatever the member names say.
		/// </summary>
		private enum SIDECHARACTER
		{
			CHARALIST,
			DECKEDIT,
			CHARAINFO
		}

		/// <summary>
		/// Values index SideQuest; EXPEDITION is 3 and TIMEBATTLE is 2, so the fourth list entry
		/// must be the expedition highlight.
		/// </summary>
		private enum SIDEQUEST
		{
			NORMALBATTLE,
			EVENTBATTLE,
			TIMEBATTLE,
			EXPEDITION,
		}

		/// <summary>
		/// Values index SideScenario; MEMBER (2) is lit for the character scenario screen.
		/// </summary>
		private enum SIDESCENARIO
		{
			MAIN,
			EVENT,
			MEMBER,
			OTHER,
		}

		/// <summary>
		/// Values index SideGacha; WP (2) is lit for the stone shop screen and POINTEXCHANGE (3)
		/// for the point exchange screen.
		/// </summary>
		private enum SIDEGACHA
		{
			GACHA,
			ITEM,
			WP,
			POINTEXCHANGE,
		}

		/// <summary>
		/// Values index SideHome; with three members only entries 0 to 2 are cleared and lit.
		/// </summary>
		private enum SIDEHOME
		{
			NEWS,
			PRESENT,
			MISSION
		}

		/// <summary>
		/// Each list needs at least as many entries as its enum has members, or OtherSideMenuOFF
		/// throws ArgumentOutOfRangeException; entries beyond that count are never touched.
		/// </summary>
		[SerializeField]
		private List<GameObject> SideCharacter = new List<GameObject>();

		[SerializeField]
		private List<GameObject> SideQuest = new List<GameObject>();

		[SerializeField]
		private List<GameObject> SideScenario = new List<GameObject>();

		[SerializeField]
		private List<GameObject> SideGacha = new List<GameObject>();

		[SerializeField]
		private List<GameObject> SideHome = new List<GameObject>();

		/// <summary>
		/// Section groups: the View* methods only turn one on, and only SetActive(false) turns them
		/// off again.
		/// </summary>
		[SerializeField]
		private GameObject mCharacter;

		[SerializeField]
		private GameObject mTraining;

		[SerializeField]
		private GameObject mQuest;

		[SerializeField]
		private GameObject mScenario;


		[SerializeField]
		private GameObject mHomeMenu;
		[SerializeField]
		private GameObject mGacha;
		[SerializeField]
		private GameObject mFriend;
		/// <summary>
		/// Its listeners are replaced by SetSideMenuType when an action is given, and by
		/// SetBackAction.
		/// </summary>
		[SerializeField]
		private Button mButtonBack;

		[SerializeField]
		private Text mTextTitle;

		[SerializeField]
		private GameObject mPageTitle;

		/// <summary>
		/// The label fields from here on are filled by the Localize* method of the section being
		/// shown.
		/// </summary>
		[SerializeField]
		private Text cardlist;

		[SerializeField]
		private Text charasell;

		[SerializeField]
		private Text deckselect;

		[SerializeField]
		private Text charalist;

		[SerializeField]
		private Text charamix;

		[SerializeField]
		private Text charagrow;

		[SerializeField]
		private Text battleareaselect;

		[SerializeField]
		private Text eventlist;

		[SerializeField]
		private Text expedition;

		[SerializeField]
		private Text scenariomain;

		[SerializeField]
		private Text scenariochara;

		[SerializeField]
		private Text scenarioevent;

		[SerializeField]
		private Text scenarioOther;

		[SerializeField]
		private Text news;

		[SerializeField]
		private Text present;

		[SerializeField]
		private Text mission;

		[SerializeField]
		private Text exchange;

		[SerializeField]
		private Text normalgacha;

		[SerializeField]
		private Text moneygacha;

		[SerializeField]
		private Text eventgacha;

		[SerializeField]
		private Text freegacha;

		[SerializeField]
		private Text allfriend;

		[SerializeField]
		private Text approvalfriend;

		[SerializeField]
		private Text anapprovalfriend;

		[SerializeField]
		private Text searchfriend;
		
		// デッキ編成用
		private DeckRotation dr;

		/// <summary>
		/// Back button label, set again on every SetSideMenuType call.
		/// </summary>
		[SerializeField]
		private Text back;

		/// <summary>
		/// Updated only when the quest section is opened; other sections leave it as it was.
		/// </summary>
		[SerializeField]
		private GameObject eventAlert;
		
		private CheckDeckEdit cde;

		// Use this for initialization
		void Awake()
		{
			// Moves the page title under the scene title object once; passing false keeps its
			// local position, rotation and scale rather than its world ones.
			mPageTitle.transform.SetParent(ScreenManager.instance.GetSceneTitle().transform, false);

		}

		/// <summary>
		/// Setting true shows every section group together, whereas SetSideMenuType shows only the
		/// chosen one; setting false is the only place groups, title and back button get hidden.
		/// </summary>
		public void SetActive(bool active)
		{
			gameObject.SetActive(active);

			mCharacter.SetActive(active);
			mTraining.SetActive(active);
			mQuest.SetActive(active);
			mScenario.SetActive(active);
			mHomeMenu.SetActive(active);
			mGacha.SetActive(active);
			mFriend.SetActive(active);

			mTextTitle.gameObject.SetActive(active);

			mButtonBack.gameObject.SetActive(active);

			mPageTitle.SetActive(active);
		}

		/// <summary>
		/// サイドメニューのタイプ選択
		/// </summary>
		/// <param name="sudeMenuType">サイドメニュータイプ</param>
		/// <param name="title">タイトル名</param>
		/// <param name="action">ボタンのイベントメソッド</param>
		public void SetSideMenuType(SideMenuType sudeMenuType, string title = "", Action action = null, bool isViewTitle = false)
		{
			// Only the panel root is forced on here; groups shown by an earlier call stay active
			// because nothing below hides them.
			gameObject.SetActive(true);

			Utility.setText(back, MD.TEXT.SIDEMENU_BACK);

			switch (sudeMenuType)
			{

				case SideMenuType.CHARACTER:
					LocalizeCharacter();
					ViewCharacter();
					// Clears all three character highlights (the enum has three names) before
					// lighting the one for the current screen; lighting first would be undone by
					// the clear.
					OtherSideMenuOFF(SideCharacter, Enum.GetNames(typeof(SIDECHARACTER)).Length);
					ActiveSideCharaMenu();
					break;
				// Training and friend have no highlight list, so only their labels and group are
				// shown.
				case SideMenuType.TRAINING:
					LocalizeTraing();
					ViewTraining();
					break;
				case SideMenuType.QUEST:
					LocalizeQuest();
					ViewQuest();
					OtherSideMenuOFF(SideQuest, Enum.GetNames(typeof(SIDEQUEST)).Length);
					ActiveSideQuestMenu();
					// The alert follows MasterData each time the quest section is opened.
					if (Singleton<MasterData>.instance.IsEventsByType())
					{
						eventAlert.SetActive(true);
					}
					else
					{
						eventAlert.SetActive(false);
					}
					break;
				case SideMenuType.SCENARIO:
					LocalizeScenario();
					ViewScenario();
					OtherSideMenuOFF(SideScenario, Enum.GetNames(typeof(SIDESCENARIO)).Length);
					ActiveSideScenarioMenu();
					break;
				case SideMenuType.HOMEMENU:
					LocalizeHomeMenu();
					ViewHomeMenu();
					OtherSideMenuOFF(SideHome, Enum.GetNames(typeof(SIDEHOME)).Length);
					ActiveSideHomeCharaMenu();
					break;
				case SideMenuType.GACHA:
					LocalizeGacha();
					ViewGacha();
					OtherSideMenuOFF(SideGacha, Enum.GetNames(typeof(SIDEGACHA)).Length);
					ActiveSideGachaMenu();
					break;
				case SideMenuType.FRIEND:
					LocalizeFriend();
					ViewFriend();
					break;
        default:
					break;
			}

			// When isViewTitle is false the title and page title keep whatever state they had, and
			// the title argument is ignored.
			if (isViewTitle)
			{
				mPageTitle.SetActive(true);

				mTextTitle.gameObject.SetActive(true);

				mTextTitle.text = title;
			}
			

			// With a null action the back button keeps its previous listeners, so an earlier
			// handler still runs.
			if (action != null)
			{
				mButtonBack.gameObject.SetActive(true);

				// Clearing first keeps repeated calls from stacking handlers; RemoveAllListeners
				// drops only listeners added from code, not those set in the inspector.
				mButtonBack.onClick.RemoveAllListeners();
				// On click: play the cancel sound, then confirm the deck on the cached
				// DeckRotation, else on the component of an active object named Deck, which is
				// cached for later clicks; action runs only when neither exists.
				mButtonBack.onClick.AddListener(() =>
				{
					SoundManager.instance.playSeByAssetBundlep(AB_SE.CANCEL, 0f, false);
					if(dr != null)
					{
						dr.ConfirmationDeck3();
					}
					else if(GameObject.Find("Deck") != null)
					{
						dr = GameObject.Find("Deck").GetComponent<DeckRotation>();
						dr.ConfirmationDeck3();
					}else{
						action();
					}
				});
			}
		}
		
		/// <summary>
		/// Replaces every code-added back listener; unlike SetSideMenuType it plays no sound and
		/// skips the deck check, and a null argument makes the button call ScreenManager.Back with
		/// ScreenName.None.
		/// </summary>
		public void SetBackAction(Action _backAction = null)
		{
			mButtonBack.onClick.RemoveAllListeners();
			
			if (_backAction != null)
			{
				mButtonBack.onClick.AddListener(() =>
					{
						_backAction();
					}
				);
			}
			else
			{
				mButtonBack.onClick.AddListener(() =>
					{
						ScreenManager.instance.Back(ScreenName.None);
					}
				);
			}
		}


		private void ViewCharacter()
		{
			mCharacter.SetActive(true);
		}

		private void ViewTraining()
		{
			mTraining.SetActive(true);
		}
		private void ViewQuest()
		{
			mQuest.SetActive(true);
		}

		private void ViewScenario()
		{
			mScenario.SetActive(true);
		}

		private void ViewHomeMenu()
		{
			mHomeMenu.SetActive(true);
		}
		private void ViewGacha()
		{
			mGacha.SetActive(true);
		}

		private void ViewFriend()
		{
			mFriend.SetActive(true);
		}

		/// <summary>
		///  カードリスト
		/// </summary>
		private void ConfirmationDeck(ScreenName screen)
		{
			// Only forwards to ScreenManager.Next; the character and quest buttons route through
			// here, the others call Next directly.
			SingletonMonoBehaviour<ScreenManager>.instance.Next(screen);

		}


		/************************************************************************************************************************************/
		/// <summary>
		/// カード一覧
		/// </summary>
		public void OnCardListButton()
		{
			// Each handler in this block plays the enter sound before asking ScreenManager for the
			// next screen.
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.CardList);
		}

		/// <summary>
		/// デッキ選択
		/// </summary>
		public void OnDeckSelectButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.CharaDeckSelect);
		}

		/// <summary>
		/// キャラ一覧
		/// </summary>
		public void OnCharaListButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.CharaList);
		}

		/// <summary>
		/// 通常バトル
		/// </summary>
		public void OnNormalBattleButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.QuestBattleSelect);
		}

		/// <summary>
		/// イベントバトル
		/// </summary>
		public void OnEventButtleButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.QuestEventBattleSelect);
		}

		/// <summary>
		/// 探索
		/// </summary>
		public void OnJourneyButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.QuestExpeditionAreaSelect);
		}

		/// <summary>
		/// 時限バトル
		/// </summary>
		public void OnTimeButtleButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ConfirmationDeck(ScreenName.QuestTimeBattleSelect);
		}

		/// <summary>
		/// メインシナリオ
		/// </summary>
		public void OnMainScenarioButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);

			ScreenManager.instance.Next(ScreenName.HomeScenarioMainChapterSelect);
		}
		/// <summary>
		/// キャラクターシナリオ
		/// </summary>
		public void OnCharacterScenarioButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomeScenarioCharacterSelect);
		}
		/// <summary>
		/// イベントシナリオ
		/// </summary>
		public void OnEventScenarioButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomeScenarioEventSelect);
		}
		/// <summary>
		/// その他シナリオ
		/// </summary>
		public void OnOtherScenarioButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomeScenarioOtherSelect);
		}
		/// <summary>
		/// お知らせ一覧
		/// </summary>
		public void OnNewsButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomeNewsList);
		}
		/// <summary>
		/// プレゼント
		/// </summary>
		public void OnPresentButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomePresent);
		}
		/// <summary>
		/// ミッション
		/// </summary>
		public void OnMissionButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomeMissoin);
		}
		/// <summary>
		/// ポイント交換
		/// </summary>
		public void OnPointExchangeButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.HomePointExchange);
		}
		/// <summary>
		/// 通常ガチャ
		/// </summary>
		public void OnNormalGachaButton()
		{
			// Tapping while already on the gacha screen does nothing, not even the sound, so Next
			// is not called for the screen already shown.
			if(ScreenManager.instance.GetCurrentScreenName() == ScreenName.Gacha){
				return;
			}
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.Gacha);
		}
		/// <summary>
		/// 課金ガチャ
		/// </summary>
		public void OnMoneyGachaButton()
		{
			// Same guard for the stone shop screen, which the gacha section lights as its WP
			// entry.
			if(ScreenManager.instance.GetCurrentScreenName() == ScreenName.ShopBuyStone){
				return;
			}
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.ShopBuyStone);
		}

		public void OnEventGachaButton()
		{
			// Opens the item shop, the screen ActiveSideGachaMenu lights as ITEM.
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			ScreenManager.instance.Next(ScreenName.ShopBuyItem);
		}

		/// <summary>
		/// フリーガチャ
		/// </summary>
		public void OnFreeGachaButton()
		{
			SoundManager.instance.playSeByAssetBundlep(AB_SE.ENTER, 0f, false);
			// Goes to the same point exchange screen as OnPointExchangeButton, without an
			// already-there guard.
			ScreenManager.instance.Next(ScreenName.HomePointExchange);
		}

		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeFriend()
		{
			Utility.setText(allfriend, MD.TEXT.SCENENAME_MENU_FRIEND_LIST);
			Utility.setText(approvalfriend, MD.TEXT.SCENENAME_MENU_FRIEND_APPROVAL);
			Utility.setText(anapprovalfriend, MD.TEXT.SCENENAME_MENU_FRIEND_UNAPPROVAL);
			Utility.setText(searchfriend, MD.TEXT.SCENENAME_MENU_FRIEND_SEARCH);
		}
		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeCharacter()
		{
			Utility.setText(cardlist, MD.TEXT.SIDEMENU_CARDLIST);
			Utility.setText(charasell, MD.TEXT.SIDEMENU_CHARASELL);
			Utility.setText(deckselect, MD.TEXT.SIDEMENU_DECKSELECT);
			Utility.setText(charalist, MD.TEXT.SIDEMENU_CHARALIST);
		}
		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeTraing()
		{
			Utility.setText(charamix, MD.TEXT.SIDEMENU_CHARA_CHARAMIX);
			Utility.setText(charagrow, MD.TEXT.SIDEMENU_CHARA_CHARAGROW);
		}
		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeQuest()
		{
			Utility.setText(battleareaselect, MD.TEXT.SIDEMENU_QUEST_BATTLEAREASELECT);
			Utility.setText(eventlist, MD.TEXT.SIDEMENU_QUEST_EVENTLIST);
			// The expedition label is assigned a fixed string directly instead of going through
			// Utility.setText with an MD.TEXT key.
			expedition.text = "探索";
		}
		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeScenario()
		{
			Utility.setText(scenariomain, MD.TEXT.SIDEMENU_SCENARIO_MAINCHAOTER);
			Utility.setText(scenariochara, MD.TEXT.SIDEMENU_SCENARIO_CHARA);
		}

		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeHomeMenu()
		{
			Utility.setText(news, MD.TEXT.SIDEMENU_NEWSLIST);
			Utility.setText(present, MD.TEXT.SIDEMENU_PRESENT);
			Utility.setText(mission, MD.TEXT.SIDEMENU_MISSION);
			Utility.setText(exchange, MD.TEXT.SIDEMENU_POINTEXCHANGE);
		}

		/// <summary>
		/// ローカライズ
		/// </summary>
		private void LocalizeGacha()
		{
			Utility.setText(normalgacha, MD.TEXT.GLOBAL_GACHA);
			Utility.setText(moneygacha, MD.TEXT.SCENENAME_SHOP_STONE);
			Utility.setText(eventgacha, MD.TEXT.SCENENAME_SHOP_ITEM);
			// The free gacha label reuses the point exchange text, matching the screen
			// OnFreeGachaButton opens.
			Utility.setText(freegacha, MD.TEXT.SIDEMENU_POINTEXCHANGE);
		}

		/// <summary>
		/// 画面に合わせてサイドメニューを点灯させる。
		/// </summary>
		private void ActiveSideCharaMenu()
		{
			// Lights at most one entry; on a screen not listed here every entry stays off after
			// the clear in SetSideMenuType. For example, on CharaList entry 2 (CHARAINFO) is lit.
			if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.CardList)
			{
				SideCharacter[(int)SIDECHARACTER.CHARALIST].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.CharaDeckSelect)
			{
				SideCharacter[(int)SIDECHARACTER.DECKEDIT].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.CharaList)
			{
				SideCharacter[(int)SIDECHARACTER.CHARAINFO].SetActive(true);
			}
		}
		/// <summary>
		/// 画面に合わせてサイドメニューを点灯させる。
		/// </summary>
		private void ActiveSideQuestMenu()
		{
			// QuestExpeditionAreaSelect lights entry 3 and QuestTimeBattleSelect entry 2,
			// following the enum values, not the order of these checks.
			if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestBattleSelect)
			{
				SideQuest[(int)SIDEQUEST.NORMALBATTLE].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestEventBattleSelect)
			{
				SideQuest[(int)SIDEQUEST.EVENTBATTLE].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestExpeditionAreaSelect)
			{
				SideQuest[(int)SIDEQUEST.EXPEDITION].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.QuestTimeBattleSelect)
			{
				SideQuest[(int)SIDEQUEST.TIMEBATTLE].SetActive(true);
			}
		}
		/// <summary>
		/// 画面に合わせてサイドメニューを点灯させる。
		/// </summary>
		private void ActiveSideScenarioMenu()
		{
			// The character scenario screen lights MEMBER, entry 2.
			if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomeScenarioMainChapterSelect)
			{
				SideScenario[(int)SIDESCENARIO.MAIN].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomeScenarioEventSelect)
			{
				SideScenario[(int)SIDESCENARIO.EVENT].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomeScenarioCharacterSelect)
			{
				SideScenario[(int)SIDESCENARIO.MEMBER].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomeScenarioOtherSelect)
			{
				SideScenario[(int)SIDESCENARIO.OTHER].SetActive(true);
			}
		}

		/// <summary>
		/// 画面に合わせてサイドメニューを点灯させる。
		/// </summary>
		private void ActiveSideGachaMenu()
		{
			// ShopBuyStone lights WP (2) and HomePointExchange lights POINTEXCHANGE (3), the
			// screen both point exchange buttons open.
			if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.Gacha)
			{
				SideGacha[(int)SIDEGACHA.GACHA].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.ShopBuyItem)
			{
				SideGacha[(int)SIDEGACHA.ITEM].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.ShopBuyStone)
			{
				SideGacha[(int)SIDEGACHA.WP].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomePointExchange)
			{
				SideGacha[(int)SIDEGACHA.POINTEXCHANGE].SetActive(true);
			}
		}

		/// <summary>
		/// 画面に合わせてサイドメニューを点灯させる。
		/// </summary>
		private void ActiveSideHomeCharaMenu()
		{
			// Only three screens map here; the point exchange screen, though labeled in
			// LocalizeHomeMenu, lights nothing in this section.
			if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomeNewsList)
			{
				SideHome[(int)SIDEHOME.NEWS].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomePresent)
			{
				SideHome[(int)SIDEHOME.PRESENT].SetActive(true);
			}
			else if (ScreenManager.instance.GetCurrentScreenName() == ScreenName.HomeMissoin)
			{
				SideHome[(int)SIDEHOME.MISSION].SetActive(true);
			}
		}

		/// <summary>
		/// ほかの点灯しているサイドメニューを消す
		/// </summary>
		/// <param name="menu">List<GameObject>のSideメニュー</param>
		/// <param name="length">enumの数分回す。</param>
		private void OtherSideMenuOFF(List<GameObject> menu, int length)
		{
			// Loops by the enum count, not menu.Count: with SIDEQUEST's four names it turns off
			// indices 0 to 3.
			for (int i = 0; i < length; i++)
			{
				menu[i].SetActive(false);
			}
		}
	}
}
