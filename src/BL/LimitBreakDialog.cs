/*
 * Runs a limit-break dialog in which one stocked (pool) card is spent to raise the rebirth count,
 * and so the level cap, of one of two owned copies of the same card. A Setup variant stores
 * basecard and starts a coroutine; the main path asks APIManager for pool cards and fills
 * limitbreaklist2 with the owned copies of basecard.cardId. It then wires buttons A and B to
 * copies 0 and 1. A choice sets resultcard and selectIndex, fills confirmation panel C and adds a
 * start listener; start runs Gentotu0, which updates the cap on the server, reloads card data and
 * shows result panel F. limitbreaklist2 must be filled before anything reads entries 0 and 1, and
 * resultcard must be set before the start listener fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class LimitBreakDialog : MonoBehaviour
	{
		#region 候補選択
		/// <summary>
		/// Root of the selection panel; coGetPoolCard and coGetPoolCard2 show it, and onCheckView
		/// and Result hide it.
		/// </summary>
		[SerializeField]
		private GameObject B;
		[SerializeField]
		private Image cardB1;
		[SerializeField]
		private Image cardB2;
		[SerializeField]
		private Image cardB3;
		[SerializeField]
		private Image cardB1_release;
		[SerializeField]
		private Image cardB3_release;
		[SerializeField]
		private Text mTextStockNum;
		[SerializeField]
		private Button limitbreakButtonA;
		[SerializeField]
		private Button limitbreakButtonB;
		[SerializeField]
		private Button stockButton;

		/// <summary>
		/// Index, 0 or 1, into limitbreaklist2 for the chosen copy; the start listener and Result
		/// read it when they run, not when it was assigned.
		/// </summary>
		private int resultcard;
		/// <summary>
		/// Copy index used for sprite lookups in onCheckView, Result's rarity-below-4 branch and
		/// Destory; Level and coGetPoolCard2 set it.
		/// </summary>
		private int selectIndex;
		/// <summary>
		/// Set by the first start press to block later presses; only OnAgainLimitBreak clears it.
		/// </summary>
		private bool isclick;
		#endregion

		#region 確認画面
		/// <summary>
		/// Confirmation panel; onCheckView shows it and onLimitiBreakCancelButton hides it again.
		/// </summary>
		[SerializeField]
		private GameObject C;

		[SerializeField]
		private Image cardC;
		[SerializeField]
		private Image cardC_release;
		[SerializeField]
		private Button startButton;
		[SerializeField]
		private Text beforelevel;
		[SerializeField]
		private Text beforelevelmax;
		[SerializeField]
		private Text afterlevel;
		[SerializeField]
		private Text afterlevelmax;
		/// <summary>
		/// Rebirth icons, one per count; Level clears entries up to the rarity cap and enables up
		/// to rebirthCount + 1, so the list needs at least that many.
		/// </summary>
		[SerializeField]
		private List<Image> beforelimitnum = new List<Image>();
		[SerializeField]
		private List<Image> afterlimitnum = new List<Image>();
		#endregion

		#region 適用画面

		[SerializeField]
		private GameObject E;
		[SerializeField]
		private Text titleE;
		[SerializeField]
		private Image cardE;
		[SerializeField]
		private Image cardE2;

		#endregion

		/// <summary>
		/// Result panel; Result shows it and OnAgainLimitBreak hides it.
		/// </summary>
		[SerializeField]
		private GameObject F;
		[SerializeField]
		private Image cardF;
		[SerializeField]
		private Image cardF_release;
		[SerializeField]
		private Button mOnceButton;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Text beforelevelF;
		[SerializeField]
		private Text beforemaxlevelF;
		/// <summary>
		/// OnAgainLimitBreak clears the first four entries of this list and of limitnum, so both
		/// need at least four.
		/// </summary>
		[SerializeField]
		private List<Image> beforelimitnumF = new List<Image>();
		[SerializeField]
		private Text level;
		[SerializeField]
		private Text maxlevel;
		[SerializeField]
		private List<Image> limitnum = new List<Image>();

		/// <summary>
		/// Prefab instantiated by onLimitBreakAnimeButton.
		/// </summary>
		[SerializeField]
		private GameObject limitbreakanime;

		/// <summary>
		/// Fixed cap of four level-cap raises. LBCheck_SetListener, coGetPoolCard2 and Level
		/// shadow it with the cap per rarity from maxribirth.
		/// </summary>
		private const int LimitBreakMAX = 4;

		/// <summary>
		/// Card passed to a Setup method; its cardId selects the copies gathered into
		/// limitbreaklist2 and the sprites shown.
		/// </summary>
		private UserCard basecard;

		// 限界突破系に使ってるはな札候補リスト
		List<UserCard> limitbreaklist2 = new List<UserCard>();
		[SerializeField]
		private GameObject imageBaseCard;

		/// <summary>
		/// 属性、テンプレートを設定
		/// </summary>
		IEnumerator Start()
		{
			if (Singleton<OtherData>.instance.maxribirth.Count < 1)
			{
			}
			yield return null;
		}

		/// <summary>
		/// 上限に達してるカードから限界突破に使うカードを選ぶ
		/// </summary>
		public void Setup(UserCard uc)
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			basecard = uc;
			// Interactive entry point: plays the open sound and then fetches pool cards before
			// showing the selection panel.
			StartCoroutine(coGetPoolCard(uc.cardId));
		}
		public void Setup0(UserCard uc)
		{
			basecard = uc;
			StartCoroutine(coGetPoolCard0(uc.cardId));
		}
		public void Setup1(UserCard uc)
		{
			basecard = uc;
			// coGetPoolCard1 only destroys this dialog.
			StartCoroutine(coGetPoolCard1(uc, uc.cardId));

		}
		public void Setup2(UserCard uc)
		{
			basecard = uc;
			// Checks gachastock first and may raise a copy with no confirmation step.
			StartCoroutine(coGetPoolCard2(uc.cardId));
		}
		public void Setup3(UserCard uc)
		{
			basecard = uc;
			// Keeps the dialog only when basecard rarity is 4 or more and gachanewcards is not
			// empty.
			StartCoroutine(coGetPoolCard3(uc.cardId));
		}

		/// <summary>
		/// ストック済を取得
		/// </summary>
		IEnumerator coGetPoolCard(int cardid)
		{
			// Waits for the API call that fills OtherData.poolcards for this card id before
			// counting it.
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetPoolCard(cardid));

			// With no pool cards the dialog closes through OnCloseDialog instead of showing panel
			// B.
			if (0 < Singleton<OtherData>.instance.poolcards.Count)
			{
				B.SetActive(true);

				// Must come before LBCheck_SetListener and the loops below, which read
				// limitbreaklist2[0] and [1].
				GetBranchDestination();

				LBCheck_SetListener();
				for (int i = 0; i < Singleton<OtherData>.instance.poolcards.Count; i++)
				{
					foreach (var user in Singleton<UserData>.instance.userCards)
					{

						// Copy 0 is drawn in cardB1, copy 1 in cardB3, and cardB2 between them
						// shows the NORMAL evolution sprite.
						if (user.uniqueId == limitbreaklist2[0].uniqueId)
						{

							cardB1.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
							// A release icon is set only while its sprite is empty; nothing in
							// this class clears the B icons, so they are set once per dialog.
							if (cardB1_release.sprite == null)
							{
								SetReleaseType(cardB1_release, user.GetUkeSeme());
							}

						}
						if (user.uniqueId == limitbreaklist2[1].uniqueId)
						{
							cardB3.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
							if (cardB3_release.sprite == null)
							{
								SetReleaseType(cardB3_release, user.GetUkeSeme());
							}
						}
					}
					mTextStockNum.text = string.Format("ストック所持数：{0}", Singleton<OtherData>.instance.poolcards.Count);
					cardB2.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, EVOLUTION.NORMAL);
				}
			}
			else
			{
				Debug.Log("該当なし");
				OnCloseDialog();
			}

			yield return null;
		}

		/// <summary>
		/// カードから抜粋。
		/// </summary>
		private void GetBranchDestination()
		{
			// Clearing first keeps repeated calls, such as those through OnAgainLimitBreak, from
			// adding duplicates; entries follow the order of UserData.userCards.
			limitbreaklist2.Clear();
			for (int i = 0; i < Singleton<UserData>.instance.userCards.Count; i++)
			{
				if (Singleton<UserData>.instance.userCards[i].cardId == basecard.cardId)
				{
					limitbreaklist2.Add(Singleton<UserData>.instance.userCards[i]);
				}
			}
		}

		/// <summary>
		/// さらに、分岐
		/// </summary>
		private void LBCheck_SetListener()
		{
			// Reads entries 0 and 1, so at least two matching copies must be present.
			Debug.Log(limitbreaklist2[0].rebirthCount + ","+ limitbreaklist2[1].rebirthCount);
			// 上限に達したなら、ボタンを押せないようにする
			int LimitBreakMAX = Singleton<OtherData>.instance.maxribirth[limitbreaklist2[0].GetRarity() - 1].rebirth;
			// A button is disabled once its copy's rebirthCount reaches the cap, e.g. cap 4 and
			// count 4.
			if (LimitBreakMAX <= limitbreaklist2[0].rebirthCount)
			{
				limitbreakButtonA.GetComponent<Button>().interactable = false;
			}
			if (LimitBreakMAX <= limitbreaklist2[1].rebirthCount)
			{
				limitbreakButtonB.GetComponent<Button>().interactable = false;
			}
			// The LimitBreakCardStatus component on each card image receives its copy's data.
			cardB1.GetComponent<LimitBreakCardStatus>().SetInformation(limitbreaklist2[0]);
			cardB3.GetComponent<LimitBreakCardStatus>().SetInformation(limitbreaklist2[1]);

			// Old handlers are removed because this method runs again on every coGetPoolCard pass.
			limitbreakButtonA.onClick.RemoveAllListeners();
			limitbreakButtonB.onClick.RemoveAllListeners();
			stockButton.onClick.RemoveAllListeners();

			// 確認画面ボタンActionリスナー A
			limitbreakButtonA.onClick.AddListener(() =>
			{
				// resultcard is set before CheckLimitBreak so the start handler finds it, and
				// Level runs before onCheckView because it sets the selectIndex that onCheckView
				// reads.
				resultcard = 0;
				SoundManager.instance.playSe(SE.ENTER);
				CheckLimitBreak();
				Level(resultcard);
				onCheckView();
			});

			// 確認画面ボタンActionリスナー B
			limitbreakButtonB.onClick.AddListener(() =>
			{
				resultcard = 1;
				SoundManager.instance.playSe(SE.ENTER);
				CheckLimitBreak();
				Level(resultcard);
				onCheckView();
			});
			// Stock leaves the pool card unused and closes the dialog.
			stockButton.onClick.AddListener(() =>
			{
				OnCloseDialog();
			});
		}

		/// <summary>
		/// ×ボタンandストックボタンの処理
		/// </summary>
		private void OnCloseDialog()
		{
			SoundManager.instance.playSe(SE.ENTER);
			// Marks this card's entry in the gacha result list, when one is found, with the
			// stocked message and view off.
			SetLimitbreakStatus("ストックしました", false);
			// Removes every child of the front layer except an instance named GachaResult(Clone).
			foreach (Transform t in SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform)
			{
				if (t.name != "GachaResult(Clone)")
				{
					Destroy(t.gameObject);
				}
			}
			// Only CardList, CharaDeckEditList and CharaGrowChara are reloaded by Replace; on
			// other screens only the front layer changes.
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CardList)
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CardList);
			}
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CharaDeckEditList)
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CharaDeckEditList);
			}
			// 使用した画面だけ指定する方法に変更
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CharaGrowChara)
			{
				SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CharaGrowChara);
			}
		}
		/// <summary>
		/// 確認画面ボタンActionリスナー
		/// </summary>
		private void CheckLimitBreak()
		{
			// The handler reads resultcard at click time; onLimitiBreakCancelButton is what
			// removes handlers added here.
			startButton.onClick.AddListener(() =>
			{
				SoundManager.instance.playSe(SE.ENTER);
				// isclick stops a second request while the first is still running.
				if (isclick)
				{
					return;
				}
				isclick = true;
				startButton.interactable = false;

				 // Spends the first pool card's serial as material on the chosen copy; the
				 // coroutine is started without waiting, so DeleteStock below runs before the
				 // request ends.
				 StartCoroutine(Gentotu0(limitbreaklist2[resultcard].uniqueId, Singleton<OtherData>.instance.poolcards[0].serial, limitbreaklist2[resultcard].cardId));
				if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CardList)
				{
					// The stock list is only updated when the current screen is CardList.
					Singleton<UserData>.instance.DeleteStock(); // ShowList更新
				}
				return;
			});
		}

		IEnumerator Gentotu0(int basecard, int marialcard, int id)
		{
			Debug.Log("限界突破 ");

			// Server order is fixed: raise the cap using the copy's unique id and the material
			// serial, then reload card and item data, and only then draw the result.
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIUpdateCardLevelCap(basecard, marialcard));

			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());

			Result();
		}

		private void Result()
		{
			// Switches to the result panel alone.
			B.SetActive(false);
			C.SetActive(false);
			E.SetActive(false);
			F.SetActive(true);

			// With one pool card or none, the button that raises another copy is disabled.
			if (Singleton<OtherData>.instance.poolcards.Count <= 1)
			{
				mOnceButton.interactable = false;
			}
			// Hides the description for rarity 1 and shows it otherwise.
			description.enabled = basecard.GetRarity() == 1 ? false : true;

			// レア度1のレポートは説明文をだしたくない。
			if (basecard.GetRarity() < 4)
			{
				int a = 0;
				// rebirthが4以下の時、0になっていて　この処理では１多い表示になる。
				foreach (var rf in Singleton<OtherData>.instance.gachalimitbreak)
				{
					if (rf.cardId == basecard.cardId)
					{
						a = rf.material;
					}
				}
				// Both before and after lines show basecard's level, since raising the cap does
				// not change the level.
				beforelevelF.text = string.Format("Lv {0}/", basecard.GetLevel());
				// This branch reads limitbreaklist2[resultcard], the copy that was raised.
				int beforemax = limitbreaklist2[resultcard].GetMaxLevelByRebirthCount(limitbreaklist2[resultcard].rebirthCount) - (a * 5);

				beforemaxlevelF.text = string.Format("{0}", beforemax);

				// Before icons count rebirthCount - a; with rebirthCount 3 and a = 1, two icons
				// are lit, and the before max is the max for count 3 minus 5.
				for (int i = 0; i < limitbreaklist2[resultcard].rebirthCount - a; i++)
				{
					beforelimitnumF[i].enabled = true;
				}

				level.text = string.Format("Lv {0}/", basecard.GetLevel());
				maxlevel.text = string.Format("{0}", limitbreaklist2[resultcard].GetMaxLevel());

				for (int i = 0; i < limitbreaklist2[resultcard].rebirthCount; i++)
				{
					limitnum[i].enabled = true;
				}

				// This branch takes the card sprite from copy selectIndex, not resultcard.
				foreach (var user in Singleton<UserData>.instance.userCards)
				{
					if (user.uniqueId == limitbreaklist2[selectIndex].uniqueId)
					{
						cardF.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
						break;
					}
				}
			}
			else // 限界突破した後の表示に変更
			{
				// rebirthCount is taken as already raised; with count 2 the before side shows the
				// max and icons for count 1 and the after side those for count 2.
				beforelevelF.text = string.Format("Lv {0}/", limitbreaklist2[resultcard].GetLevel());
				beforemaxlevelF.text = string.Format("{0}", limitbreaklist2[resultcard].GetMaxLevelByRebirthCount(limitbreaklist2[resultcard].rebirthCount - 1));

				for (int i = 0; i < limitbreaklist2[resultcard].rebirthCount - 1; i++)
				{
					beforelimitnumF[i].enabled = true;
				}

				level.text = string.Format("Lv {0}/", limitbreaklist2[resultcard].GetLevel());
				maxlevel.text = string.Format("{0}", limitbreaklist2[resultcard].GetMaxLevelByRebirthCount(limitbreaklist2[resultcard].rebirthCount));

				for (int i = 0; i < limitbreaklist2[resultcard].rebirthCount; i++)
				{
					limitnum[i].enabled = true;
				}




				// Builds the "MAXLv{before}⇒{after}" text from the max levels for rebirthCount - 1
				// and rebirthCount and shows it on the gacha result entry with view on.
				string a = string.Format("{0}", limitbreaklist2[resultcard].GetMaxLevelByRebirthCount(limitbreaklist2[resultcard].rebirthCount - 1));
				string b = string.Format("{0}", limitbreaklist2[resultcard].GetMaxLevelByRebirthCount(limitbreaklist2[resultcard].rebirthCount));
				string limitbreakmsg = string.Format("MAXLv{0}⇒{1}", a, b);
				SetLimitbreakStatus(limitbreakmsg, true);

				foreach (var user in Singleton<UserData>.instance.userCards)
				{
					if (user.uniqueId == limitbreaklist2[resultcard].uniqueId)
					{

						cardF.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
						// The icon is set only while empty; OnAgainLimitBreak clears it so the
						// next result sets it again.
						if (cardF_release.sprite == null)
						{
							SetReleaseType(cardF_release, user.GetUkeSeme());
						}
						break;
					}
				}
			}
		}

		IEnumerator coGetPoolCard0(int cardid)
		{
			string getcard1 = "所持している";
			string rare = string.Empty;
			//　星出すやつ
			for (int i = 0; i < basecard.GetRarity(); i++)
			{
				rare += "★";
			}
			// Rarity above 3 picks the two-copies wording, lower rarities the single wording.
			string message = 3 < basecard.GetRarity() ?
												 "レポートは２枚とも限界突破の上限に達しています" :
												 "レポートは限界突破の上限に達しています";
			string message2 = "今回獲得したレポートはアイテムに変換されました";

			basecard.Log();
			// 該当のカードを見つける
			foreach (var lb in Singleton<OtherData>.instance.limitBreakItemCard)
			{
				if (basecard.cardId == lb.card_id)
				{
					foreach (var data in lb.limitBreakItemData)
					{
					}
					yield break;
				}
			}

			yield return null;
		}
		IEnumerator coGetPoolCard1(UserCard uc, int cardid)
		{
			Destroy(gameObject);
			yield return null;
		}

		IEnumerator coGetPoolCard2(int cardid)
		{
			// With an empty gachastock the dialog is destroyed without any API call.
			if (1 <= Singleton<OtherData>.instance.gachastock.Count)
			{
				yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetPoolCard(cardid));

				GetBranchDestination();
				// Indexes limitbreaklist2[0] right after the fill, so at least one copy must
				// exist.
				int LimitBreakMAX = Singleton<OtherData>.instance.maxribirth[limitbreaklist2[0].GetRarity() - 1].rebirth;

				// Both copies at the cap leaves nothing to raise, so the dialog is destroyed.
				if (2 <= limitbreaklist2.Count && LimitBreakMAX <= limitbreaklist2[0].rebirthCount && LimitBreakMAX <= limitbreaklist2[1].rebirthCount)
				{
					Destroy(gameObject);
				}
				else if (LimitBreakMAX <= limitbreaklist2[0].rebirthCount)
				{
					// Copy 0 is capped, so copy 1 is raised directly once coGetPoolCard has filled
					// poolcards; resultcard is set so Result reads copy 1.
					yield return StartCoroutine(coGetPoolCard(limitbreaklist2[1].cardId));
					selectIndex = 1;
					resultcard = 1;

					StartCoroutine(Gentotu0(limitbreaklist2[1].uniqueId, Singleton<OtherData>.instance.poolcards[0].serial, limitbreaklist2[1].cardId));

				}
				else if (LimitBreakMAX <= limitbreaklist2[1].rebirthCount)
				{
					yield return StartCoroutine(coGetPoolCard(limitbreaklist2[0].cardId));
					// resultcard keeps its current value here, which is 0 on a new dialog,
					// matching copy 0.
					selectIndex = 0;

					StartCoroutine(Gentotu0(limitbreaklist2[0].uniqueId, Singleton<OtherData>.instance.poolcards[0].serial, limitbreaklist2[0].cardId));
				}
				else
				{

					Debug.Log(basecard.cardId.ToString());

					// Neither copy is capped: shows the same selection panel as coGetPoolCard but
					// without the stock count or release icons.
					B.SetActive(true);

					LBCheck_SetListener();
					foreach (var user in Singleton<UserData>.instance.userCards)
					{
						if (user.uniqueId == limitbreaklist2[0].uniqueId)
						{
							cardB1.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
						}
						if (user.uniqueId == limitbreaklist2[1].uniqueId)
						{
							cardB3.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
						}
					}
					cardB2.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, EVOLUTION.NORMAL);
				}
			}
			else
			{
				Destroy(gameObject);
			}

			yield return null;

		}

		IEnumerator coGetPoolCard3(int cardid)
		{
			// Destroy takes effect at the end of the frame, so the checks below still run on this
			// pass.
			if (basecard.GetRarity() < 4)
			{
				Destroy(gameObject);
			}
			// A non-empty gachanewcards ends the coroutine with the dialog kept.
			if (1 <= Singleton<OtherData>.instance.gachanewcards.Count)
			{
				yield break;
			}
			Destroy(gameObject);
			yield return null;

		}


		#region 限界突破アニメーション
		/// <summary>
		/// 限界突破アニメーションボタン
		/// </summary>
		public void onLimitBreakAnimeButton()
		{


			SoundManager.instance.playSe(SE.ENTER);
			// Parented to DialogBase with worldPositionStays false so it takes the dialog layer's
			// layout.
			GameObject LimitbreakAnimation = Instantiate(limitbreakanime);
			LimitbreakAnimation.transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.DialogBase.transform, false);

			SoundManager.instance.playSeByAssetBundlep(AB_SE.JIN_LEVELUP);
			// 下の結果画面の見栄え変更用
			Result();

			LimitbreakAnimation.GetComponent<LimitBreakAnimation>().StartAnime(null);
			LimitbreakAnimation.GetComponent<LimitBreakAnimation>().SetCardImage(basecard.cardId);
			// The voice coroutine runs on this dialog, so Unity stops it if the dialog is
			// destroyed.
			StartCoroutine(LimitbreakAnimation.GetComponent<LimitBreakAnimation>().TESTVoice(basecard.partnerId));
		}
		#endregion

		/// <summary>
		/// 確認画面を表示
		/// </summary>
		public void onCheckView()
		{
			// 背景的機能
			B.SetActive(false);
			C.SetActive(false);
			// Turning C off and then on makes Unity send OnDisable and OnEnable to its components
			// even when C was already active.
			C.SetActive(true);
			foreach (var user in Singleton<UserData>.instance.userCards)
			{
				// Relies on Level having set selectIndex before this call.
				if (user.uniqueId == limitbreaklist2[selectIndex].uniqueId)
				{
					cardC.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
					SetReleaseType(cardC_release, user.GetUkeSeme());
					break;
				}
			}
		}

		/// <summary>
		///　限界突破結果画面の閉じるボタン
		///限界突破結果の表示を反映
		/// </summary>
		public void Destory()
		{
			SoundManager.instance.playSe(SE.ENTER);
		GameObject parentObject = null;
		// The GachaResult object is looked up by a fixed path that depends on which screen is
		// current.
		if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
			{
				parentObject = GameObject.Find("ScreenRoot/Base/GachaResult");
			}
			else if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.HomePresent)
			{
				parentObject = GameObject.Find("ScreenRoot/Front/GachaResult(Clone)");
			}
			// ガチャリザルトの該当カードのデータのObjectを見つける方法を変更
			// 3Dsの処理を脱却
			if (parentObject != null)
			{
				//開いていた場合
				parentObject.gameObject.GetComponent<GachaResult>().Test(limitbreaklist2[selectIndex].cardId, limitbreaklist2[selectIndex].uniqueId, name.ToString());
			}
			// On the GachaResult screen the whole front layer is cleared; elsewhere a
			// GachaResult(Clone) is kept and the current list screen is reloaded.
			if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
			{
				// ガチャリザルトの時はフロントを全消去
				TransformExtentions.DestroyChildren(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform);
			}
			else
			{
				//フロント内を一度全て削除
				//ガチャの削除仕様を変えたら変更が必要
				foreach (Transform t in SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform)
				{
					if (t.name != "GachaResult(Clone)")
					{
						Destroy(t.gameObject);
					}
				}
				// どの画面から進んでも一つの画面に戻す。


				if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CardList)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CardList);
				}
				if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CharaDeckEditList)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CharaDeckEditList);
				}
				// 使用した画面だけ指定する方法に変更
				if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.CharaGrowChara)
				{
					SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CharaGrowChara);
				}
			}
		}

		/// <summary>
		///　限界突破継承画面での継続して限界突破へすすむボタン
		////もう一枚限界突破へ進むを押した時の処理
		/// </summary>
		public void OnAgainLimitBreak()
		{
			// Resets the result panel and start button so the same dialog can spend the next pool
			// card.
			F.gameObject.SetActive(false);
			startButton.interactable = true;
			isclick = false;



			// Emptied so Result sets the release icon again for the newly chosen copy.
			cardF_release.sprite = null;
			for (int i = 0; i < 4; i++)
			{
				beforelimitnumF[i].enabled = false;
				limitnum[i].enabled = false;
			}
			// Goes through coGetPoolCard again, which refreshes poolcards, refills limitbreaklist2
			// and rewires the buttons.
			StartCoroutine(coGetPoolCard(basecard.cardId));

		}

		/// <summary>
		/// キャラ詳細から再限界突破
		/// </summary>
		public void UserCardDatailDestroy()
		{
			//フロント内を一度全て削除
			//ガチャの削除仕様を変えたら変更が必要
			foreach (Transform t in SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform)
			{
				if (t.name != "GachaResult(Clone)")
				{
					Destroy(t.gameObject);
				}
			}
			// どの画面から進んでも一つの画面に戻す。
			SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.CardList);
		}

		/// <summary>
		///　限界突破時のレベル計算　選択したカードによって変更があるから
		/// </summary>
		private void Level(int select)
		{
			selectIndex = select;
			// Despite its name, this holds the full cap for the copy's rarity, read from
			// maxribirth at index rarity minus one.
			int MAXminus1 = Singleton<OtherData>.instance.maxribirth[limitbreaklist2[select].GetRarity() - 1].rebirth;
			for (int i = 0; i < MAXminus1; i++)
			{
				// With cap 4 and rebirthCount 2, icons 0 to 3 are cleared, before lights 0 to 1
				// and after lights 0 to 2.
				beforelimitnum[i].enabled = false;
				afterlimitnum[i].enabled = false;
			}

			for (int i = 0; i < limitbreaklist2[select].rebirthCount; i++)
			{
				beforelimitnum[i].enabled = true;
			}

			for (int i = 0; i < limitbreaklist2[select].rebirthCount + 1; i++)
			{
				afterlimitnum[i].enabled = true;
			}

			beforelevel.text = string.Format("Lv {0}/", limitbreaklist2[select].GetLevel());
			beforelevelmax.text = string.Format("{0}", limitbreaklist2[select].GetMaxLevelByRebirthCount(limitbreaklist2[select].rebirthCount));
			afterlevel.text = string.Format("Lv {0}/", limitbreaklist2[select].GetLevel());
			// The after max is the max for rebirthCount + 1, the value the confirmed raise will
			// produce.
			afterlevelmax.text = string.Format("{0}", limitbreaklist2[select].GetMaxLevelByRebirthCount(limitbreaklist2[select].rebirthCount + 1));
		}

		/// <summary>
		/// 受け攻めアイコンのセット
		/// </summary>
		private void SetReleaseType(Image selectImage, int type)
		{
			// The GetUkeSeme value picks the icon: 0 hides the image, 2 or -2 loads
			// card_icon_seme, 1 or -1 loads card_icon_uke, and other values change nothing.
			switch (type)
			{
				case 0:
					selectImage.enabled = false;
					break;
				case -2:
				case 2:
					selectImage.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_seme");
					break;
				case -1:
				case 1:
					selectImage.sprite = Utility.GetSprite("Textures/Icon/Card/card_icon_uke");
					break;
				default:
					break;
			}
		}


		private void SetLimitbreakStatus(string limitbreakmsg, bool view = false)
		{
			bool flg = false;
			if (!flg)
			{
				// The result list is found by path, and the last segment is this dialog's own
				// name, so it must match a ResultCard entry's name; if nothing is found the call
				// does nothing.
				string screenName = SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult ? "Base/GachaResult" : "Front/GachaResult(Clone)";
				string path = string.Format("ScreenRoot/{0}/GetCards/Viewport/Content/" + name.ToString(), screenName);
				GameObject cardObject = GameObject.Find(path);
				if (cardObject != null)
				{
					cardObject.GetComponent<ResultCard>().SetInfo(limitbreakmsg, 1, view);
					flg = true;
				}
			}
		}
		public void onCloseButton()
		{
		}
		#region 選択画面イベント

		/// <summary>
		/// 選択画面キャンセルボタンイベント
		/// </summary>
		public void onLimitiBreakCancelButton()
		{
			SoundManager.instance.playSe(SE.CANCEL);
			//限界突破ダイアログを再度作成
			startButton.onClick.RemoveAllListeners();
			B.SetActive(true);
			C.SetActive(false);


		}
		#endregion

		#region 限界突破イベント
		/// <summary>
		/// 限界突破ボタンAイベント
		/// </summary>
		public void onGentotuButton0()
		{
		}

		/// <summary>
		/// 限界突破ボタンBイベント
		/// </summary>
		public void onGentotuButton1()
		{
		}
		#endregion

		/// <summary>
		/// Uses the same branching as coGetPoolCard2, except that the direct-raise branches leave
		/// selectIndex and resultcard unchanged.
		/// </summary>
		IEnumerator coGetPoolCard22(int cardid)
		{
			if (1 <= Singleton<OtherData>.instance.gachastock.Count)
			{
				yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetPoolCard(cardid));

				GetBranchDestination();

				int LimitBreakMAX = Singleton<OtherData>.instance.maxribirth[limitbreaklist2[0].GetRarity() - 1].rebirth;

				// Both copies at the cap means the dialog is destroyed.
				if (2 <= limitbreaklist2.Count && LimitBreakMAX <= limitbreaklist2[0].rebirthCount && LimitBreakMAX <= limitbreaklist2[1].rebirthCount)
				{
					Destroy(gameObject);
				}
				else if (LimitBreakMAX <= limitbreaklist2[0].rebirthCount)
				{
					yield return StartCoroutine(coGetPoolCard(limitbreaklist2[1].cardId));

					StartCoroutine(Gentotu0(limitbreaklist2[1].uniqueId, Singleton<OtherData>.instance.poolcards[0].serial, limitbreaklist2[1].cardId));

				}
				else if (LimitBreakMAX <= limitbreaklist2[1].rebirthCount)
				{
					yield return StartCoroutine(coGetPoolCard(limitbreaklist2[0].cardId));

					StartCoroutine(Gentotu0(limitbreaklist2[0].uniqueId, Singleton<OtherData>.instance.poolcards[0].serial, limitbreaklist2[0].cardId));
				}
				else
				{

					Debug.Log(basecard.cardId.ToString());

					B.SetActive(true);

					// Wires buttons A and B from copies 0 and 1 before their sprites are set
					// below.
					LBCheck_SetListener();

					MD.Card CarDsss = Singleton<MasterData>.instance.GetCardById(limitbreaklist2[0].cardId);
					foreach (var user in Singleton<UserData>.instance.userCards)
					{
						if (user.uniqueId == limitbreaklist2[0].uniqueId)
						{
							cardB1.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
						}
						if (user.uniqueId == limitbreaklist2[1].uniqueId)
						{
							cardB3.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, user.evolution);
						} 
					}
					cardB2.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(basecard.cardId, Utility.ItemType.CARD, Utility.CardType.MIDDLE, EVOLUTION.NORMAL);
				}
			}
			else
			{
				Destroy(gameObject);
			}

			yield return null;

		}
	}
}
