/*
 * Runs the quest team-selection screen: restores or resets the chosen deck on entry, builds one
 * DeckSetNew panel per deck, and starts a battle with that deck. Edits live in
 * UserData.tempUserDeck until DeckRotation or SetDeckData copies them into userDecks and sends
 * them to the server. The PlayerPrefs deck id is read here as a 1-based number, while selectdeck
 * and DeckNumber are 0-based. Before a battle, Syupatu checks expeditions, the first two slots and
 * the stage; BattleStart then loads the battle assets and swaps screens.
 */
namespace BL
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using com.ootii.Messages;
	using BL.MD;
	using UnityEngine;
	using UnityEngine.UI;
	
	public class QuestDeckSelect : ScreenBase
	{
		public enum CharaViewType
		{
			Type1,
			Type2,
		}
		
		// 再利用 Prefab
		[SerializeField] private GameObject mRecommended			= null;
		[SerializeField] private GameObject RightArrow				= null;
		[SerializeField] private GameObject LeftArrow				= null;
		[SerializeField] private GameObject mDeck					= null;
		[SerializeField] private GameObject ScrollBase				= null;
		[SerializeField] private DeckRotation	mDeckRotation		= null;
		[SerializeField] private Button			mButtonOk			= null;

		[SerializeField] private GameObject selectStartMemberWindow = null;
		[SerializeField] private GameObject mRaidAttackDialog		= null;
		[SerializeField] private GameObject mRescueRequestDialog	= null;
		[SerializeField] private GameObject mDeckPartnerLevelDialog = null; 
		
		DeckRecommended deckRecommended	= null;
		private CharaViewType      charaViewType;

		private int DeckNumber;
		
		private bool isTutorialDeck;
		
		protected override IEnumerator ScreenStart()
		{
			
			// サイドメニューのモード設定
			string scenename = "チーム編成";
			SingletonMonoBehaviour<ScreenManager>.instance.GetSideMenu().SetSideMenuType(SideMenu.SideMenuType.QUEST, scenename, () =>
			                                                                              {
				// 戻る
				SingletonMonoBehaviour<ScreenManager>.instance.ReplaceByScreenName(ScreenName.Home);
			});
			
			// おすすめチームビュー
			var gameObjectRecommended = Utility.Instantiate(
				mRecommended, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
			deckRecommended = gameObjectRecommended.GetComponent<DeckRecommended>();

			// 編集画面から戻った場合は選択しているチームデータを渡す
			if (SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaDeckEditList || 
				SingletonMonoBehaviour<ScreenManager>.instance.beforeScreenName == ScreenName.CharaDeckAllEditList)
			{
				// Returning from an edit list resumes on the deck stored in PlayerPrefs, so 1 is
				// subtracted for the rotation index and DeckNumber.
				mDeckRotation.SetSelectimg(PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID) - 1);
				DeckNumber = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID) - 1;
			}
			else
			{
				// Any other entry starts on deck 1 with the left arrow hidden and drops any
				// leftover working copy.
				PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_ID, 1);
				RightArrow.SetActive(true);
				LeftArrow.SetActive(false);
				DeckNumber = 0;

				// TEMPｺｰﾄﾞ簡易保存を取り崩す
				Singleton<UserData>.instance.tempUserDeck = null;
			}
			
			// UserDataに上書きしないで参照用レベルで上書き
			if(Singleton<UserData>.instance.tempUserDeck == null)
			{
				// 初回に入った場合対象チームを退避
				Singleton<UserData>.instance.selectdeck = 0;
				// A fresh working copy is cloned from deck 0 so later edits can be compared
				// against the saved deck.
				Singleton<UserData>.instance.tempUserDeck= (UserDeck)Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck].Clone();

				// 念のため同じ確認
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[Singleton<UserData>.instance.selectdeck]);
				Debug.Log("equal:" + equal);
			}
			else
			{
				// 一度編集に行ったリターン以降はこちら

				// 選択今選択しているチームであれば編集は無視して選択内容のみ反映
				// 変更無しチームはこちら
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[DeckNumber]);
			}
			
			// サーバ送信
			yield return SetDeckData();
			
			// チュートリアル開始チェック
			isTutorialDeck = SingletonMonoBehaviour<TutorialManager>.instance.StageSelect1(3);
			
			ViewDecks();
		}

		public void ViewDecks()
		{
			// 初期値用・元が変わってしまう為"退避"
			int temp = Singleton<UserData>.instance.selectdeck;
			// For the loop, selectdeck holds the PlayerPrefs id, which DeckSetNew.SetInformation
			// compares with its 1-based deckNumber to decide which panel shows the working copy;
			// the saved value is restored afterwards.
			Singleton<UserData>.instance.selectdeck = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID);
			// 重複表示を回避
			ScrollBase.DestroyChildren();

			for (int i = 1; i <= Define.MAX_DECK; ++i)
			{
				var gameObjectCharaDeck = Utility.Instantiate(mDeck, ScrollBase.transform, true);
				// Panels sit 1050 units apart, the interval DeckRotation scrolls by; deck 3 sits
				// at x 2100.
				gameObjectCharaDeck.transform.localPosition = new Vector3(1050 * (i - 1), 0, 0);
				gameObjectCharaDeck.name = $"{i}";
				var charaDeckIns = gameObjectCharaDeck.GetComponent<DeckSetNew>();
				charaDeckIns.SetInformation(i, isTutorialDeck);
			}
			// 元に戻す
			Singleton<UserData>.instance.selectdeck = temp;
		}
		
		public void ChangeView()
		{
			SoundManager.instance.playSe (SE.ENTER, 0, false);
			// Steps through the enum and wraps: with two values, Type1 goes to Type2 and Type2
			// back to Type1. The name string is broadcast for QuestDeckSelectChara to parse.
			charaViewType = (int)charaViewType + 1 == Enum.GetNames(typeof(CharaViewType)).Length
				? CharaViewType.Type1
				: charaViewType + 1;
			
			MessageDispatcher.SendMessage(this, "CardInformation_ChangeView", charaViewType.ToString(), 0);
		}
		
		/// <summary>
		/// リストのメンバーがボタンを押下されたとき、メンバーが決定されたらメッセージを飛ばしてもらって
		/// そのメッセージを配信して合成情報をチームに確認CardInformationに表示させる
		/// </summary>
		/// <param name="rMessage"></param>
		private void UpdateDeckNumber(IMessage rMessage)
		{
			// The message data must be a boxed int or the cast throws.
			DeckNumber = (int) rMessage.Data;
			mButtonOk.interactable = false;
		}
		
		// レコメンドに変更
		public void OnButtonRecommended()
		{
			deckRecommended.gameObject.SetActive(true);
			deckRecommended.Setup(()=>
			{
				Recommended();
			}, false);
		}

		// レコメンドの標準実装
		private void Recommended()
		{
			StartCoroutine(coRecommended());
		}

		/// <summary>
		/// カードのおすすめチームを表示
		/// </summary>
		/// <returns></returns>
		private IEnumerator coRecommended()
		{
			// The recommendation is requested for the 1-based deck number.
			deckRecommended.GetSortFilterUserDeck(Singleton<UserData>.instance.selectdeck + 1);

			// The saved deck is held in RetentionDeck, then the saved slot takes the working copy
			// and the working copy takes the held deck, so the two trade places between the two
			// redraws.
			Singleton<UserData>.instance.RetentionDeck		= (UserDeck)Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck].Clone();
			ViewDecks();
			
			Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck]	= (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
			Singleton<UserData>.instance.tempUserDeck	= (UserDeck)Singleton<UserData>.instance.RetentionDeck.Clone();
			
			ViewDecks();
			
			// SetDeckData sends the slot only when the two now differ.
			yield return SetDeckData();
		}
		

		// SelectStartMemberWindowを表示
		public void OnButtonOk()
		{
			SoundManager.instance.playSe (SE.ENTER, 0, false);
			if(Singleton<UserData>.instance.tempUserDeck != null)
			{
				// Test2 saves and re-syncs the shown deck; with no working copy only the sound
				// plays.
				mDeckRotation.Test2();
				mButtonOk.interactable = false;
			}
		}
		// レイドバトル出撃ボタン処理
		public void SetSelectStartMemberWindow()
		{
			if(Singleton<UserData>.instance.tempUserDeck != null)
			{
				// The pending edit is saved first and Syupatu runs as its callback, so the checks
				// see the saved deck.
				mDeckRotation.ConfirmationDeck(Syupatu);
			}
			else
			{
				Syupatu();
			}
		}
		private void Syupatu()
		{
			// 探索チームチェック、選択している探索メンバーが探索中でないかチェックする
			List<int> selectTemCardIds = new List<int>();
			UserDeck ud = Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck];
			// Any card whose partner matches either partner slot of an expedition record blocks
			// the sortie with a dialog.
			foreach(int cardID in ud.cards)
			{
				UserCard card = Singleton<UserData>.instance.GetCardkById(cardID);
				if(card != null)
				{
					if(Singleton<UserData>.instance.userExpeditionProgresses != null)
					{
						foreach(UserExpeditionProgress ued in Singleton<UserData>.instance.userExpeditionProgresses)
						{
							if(card.partnerId == ued.parnter_id1 || card.partnerId == ued.parnter_id2)
							{
								SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
									"チーム編成", "探索中のメンバーは戦闘に参加できません。", "OK", null,
									IXVEBEXManager.ModalDialogType.BROWSER, null);
								return;
							}
						}
					}
				}
			}
			// Slots 1 and 2 must both hold a card; a 0 id in either stops with the same message.
			if (ud.card1 == 0)
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
					"チーム編成", "戦闘に出るには、チームの1枠目と2枠目に\nレポートを選択してください。", "閉じる", null,
					IXVEBEXManager.ModalDialogType.BROWSER, null);
				return;
			}
			if (ud.card2 == 0)
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
					"チーム編成", "戦闘に出るには、チームの1枠目と2枠目に\nレポートを選択してください。", "閉じる", null,
					IXVEBEXManager.ModalDialogType.BROWSER, null);
				return;
			}
			// A closed stage shows a dialog that resets to Home instead of starting the battle.
			if(!Singleton<MasterData>.instance.IsOpenAreaByStageId(Singleton<UserData>.instance.selectStageId))
			{
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
					"バトル", "このイベントは終了しました。\nホームに戻ります。", "OK",
					() => { SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.Home); },
					IXVEBEXManager.ModalDialogType.OS);
			}
			else
			{
				StartCoroutine(BattleStart());
			}
		}

		IEnumerator BattleStart()
		{
			// The deck goes to the server as a 1-based number.
			yield return SingletonMonoBehaviour<APIManager>.instance.APIBattleStart(Singleton<UserData>.instance.selectdeck + 1, Singleton<UserData>.instance.selectStageId);

			// これより先は戦闘データが存在しているものとする
			Debug.Log("StartStartStartStartStartStartStartStartStartStartStartStart");
			int stopper = 0;
			List<string> enemylist = new List<string>();
			foreach (var item in Singleton<UserData>.instance.battleWave.totalWave)
			{
				foreach (var item2 in item.wave)
				{
					string name = item2.image;					// 名称直接参照だと特殊文字に入った場合置き換えができないので中継
					// The first eight characters of each image name are dropped, so names shorter
					// than that make Remove throw; the rest fills the path
					// spine/monster/name/name.
					name = name.Remove(0, 8);
					name = $"spine/monster/{name}/{name}";
					
					// The first path is always added and later ones only if not yet listed, so
					// each path appears once in first-seen order.
					if(stopper != 0)
					{
						bool add = false;
						foreach(string str in enemylist)
						{
							if(name == str)
							{
								add = true;
							}
						}
						if(!add)
						{
							Debug.Log("Add:" + name);
							enemylist.Add(name);
						}
					}
					else
					{
						Debug.Log("Add:" + name);
						enemylist.Add(name);
						stopper++;
					}
				}
			}
			// コマンド用に主人公ステータス保存 ※合成内容はサーバからの戦闘データで落とすのでセッションで保持しない
			var userData = Singleton<UserData>.instance;
			var masterData = Singleton<MasterData>.instance;
			UserDeck ud = Singleton<UserData>.instance.userDecks[ userData.selectdeck];
			// Slots 1 and 2 are kept as the battle's main card ids.
			Singleton<UserData>.instance.battleMain1Id = ud.card1;
			Singleton<UserData>.instance.battleMain2Id = ud.card2;

			BattleStage bs = Singleton<MasterData>.instance.GetBattleStageById(Singleton<UserData>.instance.battleWave.stageId);

			// 戦闘背景はAssetsアイテムの内容確認に使用するので先に積む
			SingletonMonoBehaviour<AssetBundleManger>.instance.AddResource(bs.battle_bg);
			// Each loading step is awaited in turn, and the screen reset comes only after the last
			// one.
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.BattleEnemyResourceData(enemylist));
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.BattleResourceList());
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.ResourceDownLoad());
			
			string csvname = SingletonMonoBehaviour<AssetBundleManger>.instance.new_battle;

			// 一部ファイルは手動ダウンロードを挟む 226
			yield return StartCoroutine(SingletonMonoBehaviour<AssetBundleManger>.instance.Test_AssetBundleDownLoad(csvname));
		
			SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.QuestBattleMain);
		}

		public void OnButtonAll()
		{
			Debug.Log("UserData.instance.selectdeck:" + Singleton<UserData>.instance.selectdeck);
			// The 0-based selectdeck is stored as a 1-based id, matching how ScreenStart reads it
			// on return.
			PlayerPrefs.SetInt(Define.PLAYERPREFS_DECK_SELECT_ID, Singleton<UserData>.instance.selectdeck + 1);
	
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.CharaDeckAllEditList);
		}

		// UI右押下
		public void OnClickRight()
		{
			mDeckRotation.RightArrowButton();
		}
		// UI左押下
		public void OnClickLeft()
		{
			mDeckRotation.LeftArrowButton();
		}

		public void OnClickPartnerLevel(int number)
		{
			var gameobjectDeckPartnerLevelDialog = Utility.Instantiate(mDeckPartnerLevelDialog, transform, true);
			var deckPartnerLevelDialog = gameobjectDeckPartnerLevelDialog.GetComponent<DeckPartnerLevelDialog>();
			// The dialog gets the 0-based deck index and the caller's number.
			deckPartnerLevelDialog.Setup(Singleton<UserData>.instance.selectdeck, number);
		}
		
		/// <summary>
		/// チームデータの反映とサーバへの送信
		/// </summary>
		/// <param name="action"></param>
		/// <returns></returns>
		private IEnumerator SetDeckData(Action action = null)
		{
			if (Singleton<UserData>.instance.tempUserDeck != null)
			{
				bool equal = Singleton<UserData>.instance.tempUserDeck.Equal(Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck]);
				Debug.Log("equal:" + equal);
				if(!equal)
				{
					string member = String.Empty;
					// The target slot is the PlayerPrefs id minus 1, which can differ from the
					// selectdeck used in the comparison; selectdeck moves to it.
					DeckNumber = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID) - 1;
					Singleton<UserData>.instance.selectdeck = DeckNumber;
					Debug.Log("DeckNumber:" + DeckNumber);
					Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck] = (UserDeck)Singleton<UserData>.instance.tempUserDeck.Clone();
					UserDeck ud = Singleton<UserData>.instance.userDecks[ Singleton<UserData>.instance.selectdeck];
					foreach(int id in ud.cards)
					{
						member += id.ToString() + ",";
					}
					member = member.TrimEnd(',');
					// The server gets the 1-based id and a comma-joined card list, and the deck
					// data is fetched again before the action runs.
					string did = PlayerPrefs.GetInt(Define.PLAYERPREFS_DECK_SELECT_ID).ToString();
					yield return SingletonMonoBehaviour<APIManager>.instance.APISetDeckData(did, member);
					yield return SingletonMonoBehaviour<APIManager>.instance.APIGetDeckData();
					if (action != null)
					{
						action();
					}
				}
			}
			yield break;
		}
	}
}
