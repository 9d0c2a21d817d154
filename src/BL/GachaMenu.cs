/*
 * Builds the menu for one gacha banner, the entry at listgacha[category][num], and connects its
 * buttons to confirmation dialogs that end in a server draw. Setinformation branches on category:
 * 0 is the timed free draw, 1 is the ruby draw (laid out by CreateRubyMenu and NormalRubyMenu),
 * and 2 is the event-point draw. An unknown category is logged and still gets the shared button
 * wiring. A confirmed draw stores the category and index in PlayerPrefs, then GachaPlay or
 * GachaPlayTicket calls the play API, refreshes card and item data and moves to the GachaResult
 * screen. When isFreeGacha is set, OnEnable restarts the free-draw countdown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BL.MD;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace BL
{
	public class GachaMenu : MonoBehaviour
	{
		[SerializeField]
		private GameObject gacha;
		[SerializeField]
		private Button buttonticket;
		[SerializeField]
		private Button buttongachasingle;
		[SerializeField]
		private Button buttongacha;
		[SerializeField]
		private Button buttonlineup;
		[SerializeField]
		private Text textCostSingle;
		[SerializeField]
		private Text textCostMultiple;
		[SerializeField]
		private Image pointbanner;
		[SerializeField]
		private Text textrequirepoint;
		[SerializeField]
		private Text textuserpoint;
		[SerializeField]
		private GameObject dialog;
		[SerializeField]
		private GameObject lineup;
		[SerializeField]
		private Text ticketnum;
		[SerializeField]
		private RawImage banner;
		[SerializeField]
		private List<Sprite> buttonimgs = new List<Sprite>();
		[SerializeField]
		private Image freemsgimg;
		[SerializeField]
		private GameObject mMultipleBonus;

		[SerializeField]
		private Text mTextMultipleBonus;

		[SerializeField]
		private GameObject timeicon;

		[SerializeField]
		private Text timecount;

		[SerializeField]
		private Image exclamation;

		[SerializeField]
		private Text mTextNextCountA;

		[SerializeField]
		private Text mTextNextCountB;

		[SerializeField]
		private Text mTextLimitNunber;

		/// <summary>
		/// Set only in the category 0 branch. OnEnable reads it because a coroutine started with
		/// StartCoroutine stops when the object is deactivated, so the countdown has to be
		/// restarted on each re-enable.
		/// </summary>
		private bool isFreeGacha;
		
		[SerializeField]
		private Text mStepUpLimitCount;
		
		/// <summary>
		/// On the first enable isFreeGacha is still false, so nothing runs here; Setinformation
		/// starts the countdown itself.
		/// </summary>
		private void OnEnable()
		{
			if (!isFreeGacha)
			{
				return;
			}
			StartCoroutine(NextFreeGachaTimeCount());
		}

		/// <summary>
		/// This is a coroutine and must be run through StartCoroutine. For category 1 it waits for
		/// CreateRubyMenu to finish before adding listeners, so button visibility is settled first.
		/// </summary>
		public IEnumerator Setinformation(int category, int num)
		{
			// The banner load is started but not awaited, so the image can appear after the rest
			// of the setup has run.
			StartCoroutine(Utility.SetRawImage(this.banner, Singleton<OtherData>.instance.listgacha[category][num].image, true));
			if (category == 0)
			{
				// Index 3 is BUTTONIMG.BLUEOFF in enum order. NextFreeGachaTimeCount immediately
				// switches the sprite to index 2 (BLUE).
				this.buttongacha.GetComponent<Image>().sprite = this.buttonimgs[3];
				UnityEngine.Object.Destroy(this.pointbanner.gameObject);
				UnityEngine.Object.Destroy(this.buttonticket.gameObject);
				// The button stays disabled until the countdown finds next_time within one second
				// of server time.
				this.buttongacha.GetComponent<Button>().interactable = false;
				this.isFreeGacha = true;
				StartCoroutine(NextFreeGachaTimeCount());
				this.buttongacha.onClick.AddListener(delegate()
				{
					SoundManager.instance.playSe(SE.ENTER, 0f, false);
					GameObject gameObject = Utility.Instantiate(dialog, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true, string.Empty);
					// The free confirmation passes consumetype 0 and playcount 0. Unlike the paid
					// paths, it neither sets PLAYERPREFS_GACHA_PLAY_COUNT nor snapshots the user's
					// cards.
					gameObject.GetComponent<GachaDialog>().SetInformationFree(category, num, delegate()
					{
						int num3 = Singleton<OtherData>.instance.listgacha[category][num].id;
						int num4 = Singleton<OtherData>.instance.listgacha[category][num].multiple_count;
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category);
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID, num);
						StartCoroutine(GachaPlay(num3, 0, 0));
					});
				});
				// The free path ends here, so the ticket and single buttons get no listeners; the
				// ticket button and point banner were already destroyed above.
				yield break;
			}
			else if (category == 2)
			{
				// The ticket button stays visible, but its Button and MouseHover components are
				// turned off, so it neither clicks nor reacts to hover even though a listener is
				// added below.
				this.buttonticket.GetComponent<Button>().enabled = false;
				this.buttonticket.GetComponent<MouseHover>().enabled = false;
				this.pointbanner.gameObject.SetActive(false);
				this.textCostSingle.text = string.Format("1回{0}ポイント", Singleton<OtherData>.instance.listgacha[category][num].single_cost);
				this.textCostMultiple.text = string.Format("10回{0}ポイント", Singleton<OtherData>.instance.listgacha[category][num].multiple_cost);
				this.textuserpoint.text = string.Format("{0}", Singleton<UserData>.instance.eventp);
			}
			else if (category == 1)
			{
				UnityEngine.Object.Destroy(this.pointbanner.gameObject);
				// Waiting here lets CreateRubyMenu hide or show buttons before any listener is
				// attached.
				yield return StartCoroutine(CreateRubyMenu(category, num));
			}
			else
			{
				Debug.LogError("分類不明のカテゴリ" + category);
			}
			// This listener is added for every category except 0, including unknown ones.
			this.buttonticket.onClick.AddListener(delegate()
			{
				SoundManager.instance.playSe(SE.ENTER, 0f, false);
				StartCoroutine(TicketGachaPlay(category, num));
			});
			if(this.buttongachasingle.gameObject != null)
			{
				this.buttongachasingle.onClick.AddListener(delegate()
				{
					SoundManager.instance.playSe(SE.ENTER, 0f, false);
					GameObject gameObject = Utility.Instantiate(dialog, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true, string.Empty);
					// Category 1 opens the ruby dialog and category 2 the event dialog. For any
					// other category the dialog is instantiated with no information set.
					if (category == 1)
					{
						gameObject.GetComponent<GachaDialog>().SetInformationWp(GachaDialog.PLAY.SINGLE, category, num, delegate()
						{
							int num2 = Singleton<OtherData>.instance.listgacha[category][num].id;
							int num3 = Singleton<OtherData>.instance.listgacha[category][num].multiple_count;
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category);
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID, num);
							// Play count 0 marks a single draw; the multiple path below stores 1.
							// The same value is passed as playcount to GachaPlay.
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, 0);
							// Copies userCards into tempuserCards before the draw, so the pre-draw
							// collection is kept.
							GetUserCardsBeforeGacha();
							StartCoroutine(GachaPlay(num2, 0, 0));
						});
					}
					else if (category == 2)
					{
						gameObject.GetComponent<GachaDialog>().SetInformationEvent(GachaDialog.PLAY.SINGLE, category, num, delegate()
						{
							int gachaId = Singleton<OtherData>.instance.listgacha[category][num].id;
							int num2 = Singleton<OtherData>.instance.listgacha[category][num].multiple_count;
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category);
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID, num);
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, 0);
							GetUserCardsBeforeGacha();
							StartCoroutine(GachaPlay(gachaId, 0, 0));
						});
					}
				});
			}
			this.buttongacha.onClick.AddListener(delegate()
			{
				SoundManager.instance.playSe(SE.ENTER, 0f, false);
				GameObject gameObject = Utility.Instantiate(dialog, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true, string.Empty);
				if (category == 1)
				{
					gameObject.GetComponent<GachaDialog>().SetInformationWp(GachaDialog.PLAY.MULTIPLE, category, num, delegate()
					{
						int num2 = Singleton<OtherData>.instance.listgacha[category][num].id;
						int num3 = Singleton<OtherData>.instance.listgacha[category][num].multiple_count;
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category);
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID, num);
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, 1);
						GetUserCardsBeforeGacha();
						StartCoroutine(GachaPlay(num2, 0, 1));
					});
				}
				else if (category == 2)
				{
					gameObject.GetComponent<GachaDialog>().SetInformationEvent(GachaDialog.PLAY.MULTIPLE, category, num, delegate()
					{
						int gachaId = Singleton<OtherData>.instance.listgacha[category][num].id;
						int num2 = Singleton<OtherData>.instance.listgacha[category][num].multiple_count;
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category);
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID, num);
						PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, 1);
						GetUserCardsBeforeGacha();
						StartCoroutine(GachaPlay(gachaId, 0, 1));
					});
				}
			});
			yield return null;
		}

		/// <summary>
		/// The snapshot is a new list, so later additions to or removals from userCards leave it
		/// unchanged. The UserCard objects themselves are shared, not copied.
		/// </summary>
		private void GetUserCardsBeforeGacha()
		{
			Singleton<UserData>.instance.tempuserCards.Clear();
			List<UserCard> list = new List<UserCard>(Singleton<UserData>.instance.userCards);
			Singleton<UserData>.instance.tempuserCards = list;
		}

		/// <summary>
		/// A ticket_id of -1 marks a non-ticket play. The screen changes only after the card and
		/// item data refresh has finished, and the ticket-used flag is reset to 0 first.
		/// </summary>
		public IEnumerator GachaPlay(int id, int consumetype, int playcount)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGachaPlay(id, consumetype, playcount, -1));
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());
			PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_TICKET_USED, 0);
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.GachaResult, null, null);
			yield break;
		}

		/// <summary>
		/// Unlike GachaPlay, this leaves PLAYERPREFS_GACHA_TICKET_USED unchanged, so the 1 stored
		/// by TicketGachaPlay remains after the draw.
		/// </summary>
		public IEnumerator GachaPlayTicket(int id, int consumetype, int playcount, int ticket_id)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGachaPlay(id, consumetype, playcount, ticket_id));
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetCardDataAndItemData());
			SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.GachaResult, null, null);
			yield break;
		}
		

		/// <summary>
		/// Fetches ticket info before opening the dialog, so gachaticket.num and itemId are current
		/// when the confirmation runs.
		/// </summary>
		private IEnumerator TicketGachaPlay(int category, int num)
		{
			int nn = Singleton<OtherData>.instance.listgacha[category][num].id;
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGachaCheckTicket(nn));
			GameObject obj = Utility.Instantiate(dialog, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true, string.Empty);
			obj.GetComponent<GachaDialog>().SetInformationTicket(category, num, delegate
			{
				// With no tickets the confirmation does nothing. consumetype 1 corresponds to
				// CONSUMETYPE.TICKET.
				if (1 <= Singleton<OtherData>.instance.gachaticket.num)
				{
					int num3 = Singleton<OtherData>.instance.listgacha[category][num].id;
					int num4 = Singleton<OtherData>.instance.listgacha[category][num].multiple_count;
					PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category);
					PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY_ID, num);
					PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_PLAY_COUNT, 0);
					PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_TICKET_USED, 1);
					StartCoroutine(GachaPlayTicket(num3, 1, 0, Singleton<OtherData>.instance.gachaticket.itemId));
				}
			});
			yield break;
		}

		private IEnumerator ViewBannerTicket(int id)
		{
			yield return StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGachaCheckTicket(id));
			// The ticket count is passed through UpperLimit_Item with yellow as its color type
			// before display.
			this.ticketnum.text = string.Format("{0}", Singleton<UserData>.instance.UpperLimit_Item(Singleton<OtherData>.instance.gachaticket.num, ColorType.YELLOW));
			yield break;
		}

		/// <summary>
		/// Polls every 0.5 s of real time, so Time.timeScale does not slow it. The entry it reads
		/// is always listgacha[0][0], whatever category and num were given to Setinformation.
		/// </summary>
		private IEnumerator NextFreeGachaTimeCount()
		{
			this.buttongacha.GetComponent<Image>().sprite = this.buttonimgs[2];
			while(true)
			{
				DateTime nowtime = Utility.ServerTime.Now;
				// next_time stays null when the JSON lacks it, and DateTime.Parse then throws.
				DateTime nexttime = DateTime.Parse(Singleton<OtherData>.instance.listgacha[0][0].next_time);
				TimeSpan ts = nexttime - nowtime;
				// Free play starts at 1.0 s or less remaining, including any past time. For
				// example, 1.5 s remaining keeps counting, while 0.8 s or -3 s enables the button
				// and ends the loop.
				bool isFreePlay = (1.0 < ts.TotalSeconds) ? false : true;
				if (!isFreePlay)
				{
					this.buttongacha.GetComponent<Button>().interactable = false;
					this.timeicon.gameObject.SetActive(true);
					// Only hours, minutes and seconds are formatted, so a span of 26 h 3 m 4 s
					// shows as あと 02:03:04.
					this.timecount.text = string.Format("あと {0}", string.Concat(new string[]
					{
						ts.Hours.ToString("D2"),
						":",
						ts.Minutes.ToString("D2"),
						":",
						ts.Seconds.ToString("D2")
					}));
				}
				else
				{
					this.timeicon.SetActive(false);
					this.exclamation.enabled = true;
					this.freemsgimg.color = Color.white;
					this.buttongacha.GetComponent<Button>().interactable = true;
					break;
				}
				yield return new WaitForSecondsRealtime(0.5f);
			}
			yield return null;
		}

		/// <summary>
		/// A step-up gacha hides the ticket and single buttons. multipletype NONE uses the normal
		/// menu, SINGLE hides the ticket and multiple buttons, and MULTIPLE hides the ticket and
		/// single buttons. The buttons hidden here still receive listeners in Setinformation.
		/// </summary>
		private IEnumerator CreateRubyMenu(int category, int num)
		{
			ViewMutipleBonus(category, num);
			if(Singleton<OtherData>.instance.listgacha[category][num].type == TESTGACHA.STEPUP)
			{
				this.buttonticket.gameObject.SetActive(false);
				buttongachasingle.gameObject.SetActive(false);
				ViewSteUpCount(category,num);
			}
			if (Singleton<OtherData>.instance.listgacha[category][num].multipletype == MULTIPLETYPE.NONE)
			{
				yield return StartCoroutine(this.NormalRubyMenu(category, num));
				yield return StartCoroutine(this.ViewBannerTicket(Singleton<OtherData>.instance.listgacha[category][num].id));
				yield break;
			}
			if (Singleton<OtherData>.instance.listgacha[category][num].multipletype == MULTIPLETYPE.SINGLE)
			{
				this.buttonticket.gameObject.SetActive(false);
				this.buttongacha.gameObject.SetActive(false);

			}
			if (Singleton<OtherData>.instance.listgacha[category][num].multipletype == MULTIPLETYPE.MULTIPLE)
			{
				this.buttonticket.gameObject.SetActive(false);
				buttongachasingle.gameObject.SetActive(false);
			}
			this.textCostMultiple.text = string.Format("1回{0}ルビー", Singleton<OtherData>.instance.listgacha[category][num].multiple_cost);
			// ViewNumberLimit also returns early for step-up gachas, so this check and its own
			// guard agree.
			if (Singleton<OtherData>.instance.listgacha[category][num].type != TESTGACHA.STEPUP)
			{
				ViewNumberLimit(category, num);
			}
			yield return StartCoroutine(this.NormalRubyMenu(category, num));
			yield return null;
		}

		/// <summary>
		/// Both cost labels use the 1回 wording. ViewBannerTicket runs last and overwrites
		/// ticketnum's text with the ticket count.
		/// </summary>
		private IEnumerator NormalRubyMenu(int category, int num)
		{
			this.textCostSingle.text = string.Format("1回{0}ルビー", Singleton<OtherData>.instance.listgacha[category][num].single_cost);
			this.textCostMultiple.text = string.Format("1回{0}ルビー", Singleton<OtherData>.instance.listgacha[category][num].multiple_cost);
			ViewNumberLimit(category, num);
			yield return StartCoroutine(this.ViewBannerTicket(Singleton<OtherData>.instance.listgacha[category][num].id));
			yield return null;
		}

		/// <summary>
		/// Scans lineups in order and skips entries whose fix_count is 0. The first entry whose
		/// fix_count exceeds n shows the ticket button with its reward label and the remaining
		/// draws; for example, fix_count 10 and n 7 shows あと 3回. If no entry qualifies, the ticket
		/// button is destroyed.
		/// </summary>
		public void SetNextDefineResult(int n)
		{
			foreach (GachaLineup gachaLineup in Singleton<OtherData>.instance.lineups)
			{
				if (gachaLineup.fix_count == 0)
				{
					continue;
				}
				if (gachaLineup.fix_count > n)
				{
					int num = gachaLineup.fix_count - n;

					this.buttonticket.gameObject.SetActive(true);

					string text = string.Empty;
					// data_type picks the label: 1 money, 2 ruby, 3 item, 4 card report, 5 event
					// scenario, 6 medal. Any other value leaves the label empty.
					if (gachaLineup.data_type == 4)
					{
						Card cardById = Singleton<MasterData>.instance.GetCardById(gachaLineup.data_id);
						Character characterById = Singleton<MasterData>.instance.GetCharacterById(cardById.characterId);
						text = string.Format("{0}", "レポート");
					}

					if (gachaLineup.data_type == 3)
					{
						Item itemById = Singleton<MasterData>.instance.GetItemById(gachaLineup.data_id);
						text = string.Format("{0}", "アイテム");
					}

					if (gachaLineup.data_type == 1)
					{
						text = string.Format("{0}マニー", gachaLineup.count);
					}

					if (gachaLineup.data_type == 2)
					{
						text = string.Format("{0}ルビー", gachaLineup.count);
					}

					if (gachaLineup.data_type == 6)
					{
						text = string.Format("{0}メダル", gachaLineup.count);
					}

					if (gachaLineup.data_type == 5)
					{
						StoryScenario storyScenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId(gachaLineup.data_id);
						text = string.Format("{0}", "イベントシナリオ");
					}

					this.ticketnum.text = string.Format("「{0}」確定まで", text);
					this.mTextNextCountA.text = string.Format("{0}", "あと");
					this.mTextNextCountB.text = string.Format("<color=#fd1d6f>{0}</color>回", num.ToString());
					return;
				}
			}
			Destroy(this.buttonticket.gameObject);
		}

		/// <summary>
		/// The bonus panel shows only when multiplebonus is 2 or more. A value of 0 or 1 hides it;
		/// 5 shows ★5以上1枚確定, and the count shown is always 1.
		/// </summary>
		private void ViewMutipleBonus(int category, int num)
		{
			mMultipleBonus.SetActive(false);

			if (Singleton<OtherData>.instance.listgacha[category][num].multiplebonus <= 0)
			{
				return;
			}

			mMultipleBonus.SetActive(true);

			int a = 1;
			// 召喚枚数が1枚の場合カウントを表示しない
			if (Singleton<OtherData>.instance.listgacha[category][num].multiplebonus <= a)
			{
				mMultipleBonus.gameObject.SetActive(false);
				mTextMultipleBonus.gameObject.SetActive(false);
				return;
			}
			mTextMultipleBonus.text = string.Format("★{0}以上{1}枚確定", Singleton<OtherData>.instance.listgacha[category][num].multiplebonus, 1);
		}

		/// <summary>
		/// 召喚可能の上限を表示する
		/// </summary>
		private void ViewNumberLimit(int catecory, int i)
		{
			if (Singleton<OtherData>.instance.listgacha[catecory][i].type == TESTGACHA.STEPUP)
			{
				return;
			}

			int leftlimnet = Singleton<OtherData>.instance.listgacha[catecory][i].limit_count;
			
			// 上限無し
			if(leftlimnet <= 0)
			{
				return;
			}

			int single = Singleton<OtherData>.instance.listgacha[catecory][i].single_play_count;
			int multiple = Singleton<OtherData>.instance.listgacha[catecory][i].multiple_play_count;
			leftlimnet -= (single + multiple);

			mTextLimitNunber.text = string.Format("{0}", leftlimnet);

			// While a limit is shown, the ticket count and the next-guarantee texts are hidden.
			this.ticketnum.gameObject.SetActive(false);
			
			mTextNextCountA.gameObject.SetActive(false);
			
			mTextNextCountB.gameObject.SetActive(false);
		}

		/// <summary>
		/// A nonzero limit_count sends rarity, bonus_fix_count and the remaining plays to a
		/// LimitCountStepUpMenu on this same GameObject, which must be present. With a limit of 0,
		/// the step-up limit text is hidden instead.
		/// </summary>
		private void ViewSteUpCount(int catecory, int i)
		{
			int kakuteiCnt = Singleton<OtherData>.instance.listgacha[catecory][i].bonus_fix_count;
			int mehodBonus = Singleton<OtherData>.instance.listgacha[catecory][i].multiple_max_bonus;
			int leftlimnet = Singleton<OtherData>.instance.listgacha[catecory][i].limit_count;
			if(leftlimnet != 0)
			{
				int single = Singleton<OtherData>.instance.listgacha[catecory][i].single_play_count;
				int multiple = Singleton<OtherData>.instance.listgacha[catecory][i].multiple_play_count;
				leftlimnet -= (single + multiple);
				GetComponent<LimitCountStepUpMenu>().SetInformation(mehodBonus,kakuteiCnt,leftlimnet);
			}
			else if(mStepUpLimitCount != null)
			{
				mStepUpLimitCount.gameObject.SetActive(false);
			}

			this.mTextLimitNunber.text = string.Format("★{0}確定まで\nあと{1}回", mehodBonus,kakuteiCnt, leftlimnet);
			// A multiple_max_bonus of 0 hides the parents of both the limit text and the step-up
			// count.
			if(mehodBonus == 0)
			{
				this.mTextLimitNunber.transform.parent.gameObject.SetActive(false);
				this.mStepUpLimitCount.transform.parent.gameObject.SetActive(false);

			}
			this.mTextLimitNunber.fontSize = 26;
			this.mTextLimitNunber.lineSpacing = 0.66f;
			this.ticketnum.gameObject.SetActive(false);
			
			mTextNextCountA.gameObject.SetActive(false);
			
			mTextNextCountB.gameObject.SetActive(false);
		}
		public void ViewTicketButton(bool isview)
		{
			this.buttonticket.gameObject.SetActive(isview);
		}

		/// <summary>
		/// WP is 0, the consumetype passed for free, ruby and event draws; TICKET is 1, used by
		/// TicketGachaPlay.
		/// </summary>
		public enum CONSUMETYPE
		{
			WP,
			TICKET
		}

		/// <summary>
		/// The order matches indices into buttonimgs: BLUE (2) is set while the countdown runs and
		/// BLUEOFF (3) at free-menu setup.
		/// </summary>
		private enum BUTTONIMG
		{
			RED,
			RED2,
			BLUE,
			BLUEOFF
		}
	}
}
