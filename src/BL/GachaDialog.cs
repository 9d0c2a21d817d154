/*
 * A gacha popup that scales its panel in when created, attaches itself under the screen manager's
 * front layer, and removes itself after an animated close. Callers pick one SetInformation variant
 * (free, currency, ticket or event point). Each variant hides the result panel, shows the confirm
 * panel, fills it from the gacha list entry at [category][num], and wires the yes and no buttons.
 * Yes runs the caller's action only when the balance read at open time covers the cost; otherwise
 * it opens a shortage dialog. AfterClosing, Item, Scenario and SetMessage fill and close the
 * result panel instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using BL.MD;
using Utage;

namespace BL
{
	public class GachaDialog : MonoBehaviour 
	{
		//Gacha_DialogA
		[SerializeField] GameObject dialogs;
		/// <summary>
		/// dialogs, above, is the root whose RectTransform every open and close tween scales.
		/// dialog is the result panel that each SetInformation method hides before showing dialogB.
		/// </summary>
		[SerializeField] public GameObject dialog;

		[SerializeField] GameObject itemobj;
		[SerializeField] Button buttonclose;
		[SerializeField] Text messageA;
		[SerializeField] Text messageB;
		//---------------------------------
		
		//Gacha_DialogB
		[SerializeField] public GameObject dialogB;
		/// <summary>
		/// SetViewPoint writes its two numbers into textmainmessage and textmainmessageB, and its
		/// two labels into require and userpoint.
		/// </summary>
		[SerializeField] public Text textgachanbanner;
		[SerializeField] public Text textmainmessage;
		[SerializeField] public Text textmainmessageB;
		[SerializeField] Text gachapointmsg;
		[SerializeField] Text gachapoint;
		[SerializeField] public Button buttonyes;
		[SerializeField] Text textyes;
		[SerializeField] public Button buttonno;
		[SerializeField] GameObject matomeB;
		[SerializeField] Text freegachames;
		[SerializeField] Text require;
		[SerializeField] Text userpoint;
		/// <summary>
		/// SetViewPoint (with view true) and SetInformationTicket destroy these icons.
		/// SetInformationEvent only disables them.
		/// </summary>
		[SerializeField] Image daiyaA;
		[SerializeField] Image daiyaB;
		
		[SerializeField] Image underline;
		//-----------------------------------
	
		[SerializeField] List<Sprite> buttonimgs = new List<Sprite>(); 

		//ダイヤ不足対応
		[SerializeField]
		private GameObject mNormalMsg;
		
		/// <summary>
		/// The BUYONLY gacha type swaps mNormalMsg for this breakdown block, which CashDialog
		/// fills.
		/// </summary>
		[SerializeField]
		private GameObject mBreakDownMsg;

		[SerializeField]
		private Text mTextBefCash;
		
		[SerializeField]
		private Text mTextBreakDownBefCash;
		
		[SerializeField]
		private Text mTextRequestCash;
		
		//ガチャ購入ダイアログ
		public enum PLAY
		{
			/// <summary>
			/// Costs are picked by comparing against SINGLE, so any other value, MULTIPLE included,
			/// reads multiple_cost. ONE and TEN are aliases that share SINGLE's and MULTIPLE's
			/// values.
			/// </summary>
			SINGLE,		//1回
			MULTIPLE,	//10回
			ONE = SINGLE,
			TEN = MULTIPLE,
		}

		// 引いた方法(PLAYERPREFS_GACHA_TICKET_USED: 0 ルビー・枚数、1 チケット)
		public enum GACHA
		{
			COUNT,
		}

		enum BUTTON_BACK_GROUND
		{
			/// <summary>
			/// Values index buttonimgs: GREEN is 0 and RED is 1, so SetInformationFree needs at
			/// least one sprite in that list.
			/// </summary>
			GREEN,
			RED
		}

		/// <summary>
		/// Used as the title of every shortage dialog opened below.
		/// </summary>
		string mNotEnough = "レポートガチャ";

		void Awake() 
		{
			// Starts at zero scale and grows to full size over 0.2s. Every close path reverses
			// this with EASE_IN before destroying the popup.
			var rt = dialogs.GetComponent<RectTransform>();
			rt.localScale = Vector3.zero;
			rt.DOScale(Vector3.one, 0.2f).SetEase(Define.EASE_OUT);
			
			//共通
			transform.SetParent(SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, false);
			// Reparenting with worldPositionStays false keeps the popup's local layout relative to
			// the front layer. gachapointmsg stays hidden for every variant.
			gachapointmsg.gameObject.SetActive(false);	
		}

		void SetViewPoint(string msgA, string numA, string msgB, string numB, bool view)
		{
			// Only a true view destroys the icons, and every call shown passes false.
			// string.Format("{0}", x) yields x as text, and a null x yields an empty string.
			if(view == true)
			{
				Destroy(daiyaA.gameObject);
				Destroy(daiyaB.gameObject);
			}
			
			require.text   = string.Format("{0}" , msgA);
			textmainmessage.text = string.Format("{0}" , numA);
			
			userpoint.text = string.Format("{0}" , msgB);
			textmainmessageB.text = string.Format("{0}" , numB);
		}

		/// <summary>
		/// Body text of the yes/no shortage dialog that SetInformationWp opens.
		/// </summary>
		string wplackmsg = "ルビーが不足しています。\n購入しますか？";

		/// <summary>
		/// Has no cost check: yes always runs yesaction. The underline is destroyed, matomeB is
		/// hidden, freegachames takes its place, and both number fields are cleared.
		/// </summary>
		public void SetInformationFree(int category, int num, Action yesaction) 
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);

			dialog.SetActive(false);
			dialogB.SetActive(true);
			
			Destroy(underline.gameObject);
			
			matomeB.SetActive(false);
			freegachames.gameObject.SetActive(true);
			freegachames.text = string.Format("『{0}』を入手しますか？" , Singleton<OtherData>.instance.listgacha[category][num].name);
			
			textmainmessage.text = string.Empty;
			textmainmessageB.text = string.Empty;

			textyes.text = string.Format("{0}" , "入手");
			buttonyes.GetComponent<Image>().sprite = buttonimgs[(int)BUTTON_BACK_GROUND.GREEN];
			// The outline colour is (1, 155, 165) out of 255, set to go with the green button
			// sprite.
			textyes.GetComponent<UguiRichOutline>().effectColor = new Color((1f/255f),(155f/255f),(165f/255f));

			var rt = dialogs.GetComponent<RectTransform>();
		
			// AddListener appends rather than replaces, so a second SetInformation call on the
			// same instance would leave both sets of handlers attached.
			buttonyes.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.ENTER);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
										
					// Runs inside OnComplete, so it fires only after the 0.2s shrink has finished
					// and before Destroy. Unity defers Destroy to the end of the frame.
					yesaction();

					Destroy(this.gameObject);
				});
			});
				
			buttonno.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.CANCEL);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					Destroy(this.gameObject);
				});
			});
		}

		public void SetInformationWp(PLAY play, int category, int num, Action yesaction) 
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			
			dialog.SetActive(false);
			dialogB.SetActive(true);

			// Example: with single_cost 300 and multiple_cost 3000, PLAY.MULTIPLE gives 3000.
			int playcost = (int)play == (int)PLAY.SINGLE ? Singleton<OtherData>.instance.listgacha[category][num].single_cost : Singleton<OtherData>.instance.listgacha[category][num].multiple_cost;
			// The balance comes from the category: 2 reads eventp and 1 reads stone. Any other
			// category keeps 0 unless the type is BUYONLY. The BUYONLY check runs last, so it
			// overrides either category with buy_cash.
			int free_cash = 0;
			
			Debug.Log("category:" +(int)Singleton<OtherData>.instance.listgacha[category][num].type);
			
			//1:ruby # 2:event point, ルビーポイント
			if(category == 2)
			{
				free_cash = Singleton<UserData>.instance.eventp;
			}
			//1:ruby # 2:event point, ルビー
			if(category == 1)
			{
				free_cash = Singleton<UserData>.instance.stone;
			}
			//ベータ版用ガチャ
			if (Singleton<OtherData>.instance.listgacha[category][num].type == TESTGACHA.BUYONLY)
			{
				free_cash = Singleton<UserData>.instance.buy_cash;
			}
			
			textyes.text = string.Format("{0}" , "購入");
			
			if(Singleton<OtherData>.instance.listgacha[category][num].type == TESTGACHA.STEPUP)
			{
				// Step-up banners show the next play's number. Example: a multiple_play_count of 2
				// displays 3.
				textgachanbanner.text = string.Format("『{0} {1}回目』 を購入しますか？" , Singleton<OtherData>.instance.listgacha[category][num].name , (Singleton<OtherData>.instance.listgacha[category][num].multiple_play_count)+1);
			}
			else
			{
				textgachanbanner.text = string.Format("『{0}』 を購入しますか？" , Singleton<OtherData>.instance.listgacha[category][num].name);	
			}

			// The RARE type labels amounts with the ruby word; every other type uses the count
			// word.
			string categoryText = Singleton<OtherData>.instance.listgacha[category][num].type == TESTGACHA.RARE ? "ルビー" : "枚数";

			// BUYONLY shows the paid and free breakdown through CashDialog. Other types show the
			// balance, formatted by UpperLimit_Ruby, next to the cost.
			if (Singleton<OtherData>.instance.listgacha[category][num].type == TESTGACHA.BUYONLY)
			{
				mNormalMsg.SetActive(false);
				mBreakDownMsg.SetActive(true);
				
				CashDialog(playcost);
				
			}
			else
			{
				SetViewPoint("所持" + categoryText, Singleton<UserData>.instance.UpperLimit_Ruby( free_cash, ColorType.BULE), "必要" + categoryText, playcost.ToString(), false);
			}
			
			var rt = dialogs.GetComponent<RectTransform>();

			buttonyes.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.ENTER);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					
					// The comparison uses free_cash as captured when the popup opened. Example: a
					// cost of 3000 against a balance of 2500 leads to the shortage dialog, and
					// yesaction does not run. For BUYONLY, the value checked is buy_cash, while
					// the figure shown comes from stone.
					if(playcost <= free_cash)
					{
						yesaction();
					}
					else
					{
						// Confirming stores the category in PlayerPrefs and opens ShopBuyStone. It
						// replaces the screen when the current one is GachaResult and pushes it
						// otherwise. Declining does nothing.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateYesNoDialog(mNotEnough, wplackmsg, "購入する", () => {
							PlayerPrefs.SetInt(Define.PLAYERPREFS_GACHA_CATEGORY, category); //cate
							
							Debug.Log("cate/ " + category);
						
							if (SingletonMonoBehaviour<ScreenManager>.instance.GetCurrentScreenName() == ScreenName.GachaResult)
							{
								SingletonMonoBehaviour<ScreenManager>.instance.Replace(ScreenName.ShopBuyStone);
							} 
							else 
							{
								SingletonMonoBehaviour<ScreenManager>.instance.Next(ScreenName.ShopBuyStone);
							}
						}, 
						"購入しない", () => {

						}, IXVEBEXManager.ModalDialogType.BROWSER);
					}
					
					// Runs on both branches. The shortage dialog is a separate object, so it
					// outlives this popup.
					Destroy(this.gameObject);
				});
			});

			buttonno.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.CANCEL);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					Destroy(this.gameObject);
				});
			});
		}

		public void SetInformationTicket(int category, int num, Action yesaction) 
		{
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			
			dialog.SetActive(false);
			dialogB.SetActive(true);
			
			Destroy(daiyaA.gameObject);
			Destroy(daiyaB.gameObject);

			// A ticket play always costs 1, checked against gachaticket.num. Example: 0 tickets
			// leads to the shortage OK dialog.
			int playcost = 1;
			int count = Singleton<OtherData>.instance.gachaticket.num;
			
			textyes.text = string.Format("{0}" , "入手する");
			textgachanbanner.text = string.Format("『{0}』 をガチャ券で入手しますか?" , Singleton<OtherData>.instance.listgacha[category][num].name);	

			SetViewPoint("所持枚数", count.ToString(), "必要枚数", playcost.ToString(), false);
			
			var rt = dialogs.GetComponent<RectTransform>();

			buttonyes.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.ENTER);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					
					if(playcost <= count)
					{
						yesaction();
					}
					else
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(mNotEnough, "ガチャ券が足りません。", string.Empty, () => {
							}, IXVEBEXManager.ModalDialogType.BROWSER);
						
					}
					
					Destroy(this.gameObject);
				});
			});

			buttonno.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.CANCEL);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					Destroy(this.gameObject);
				});
			});
		}

		public void SetInformationEvent(PLAY play, int category, int num, Action yesaction) 
		{
			//update GachaCash
			BattleArea mBattleArea = Singleton<MasterData>.instance.GetEventAreaId(AreaType.EVENT_GACHA);

			// With no event gacha area, the popup is destroyed at once: nothing is shown and no
			// listeners are attached.
			if(mBattleArea == null)
			{
				Destroy(base.gameObject);
				
				return;
			}
				
			daiyaA.enabled = false;
			daiyaB.enabled = false;

			// The coroutine runs on this popup, so destroying the popup stops it. The values below
			// read eventp right away rather than waiting for this request.
			StartCoroutine(SingletonMonoBehaviour<APIManager>.instance.APIGetEventPoint(mBattleArea.id));
			
			SoundManager.instance.playSe(SE.WINDOW_OPEN);
			
			dialog.SetActive(false);
			dialogB.SetActive(true);

			int playcost = (int)play == (int)PLAY.SINGLE ? Singleton<OtherData>.instance.listgacha[category][num].single_cost : Singleton<OtherData>.instance.listgacha[category][num].multiple_cost;
			int my_count = 0;
			
			//1:ruby # 2:event point, イベントポイント
			if(category == 2)
			{
				my_count = Singleton<UserData>.instance.eventp;
			}
			//1:ruby # 2:event point, ルビー
			if(category == 1)
			{
				my_count = Singleton<UserData>.instance.stone;
			}
			
			// This is the figure both shown and checked, whatever the category.
			int myeventpoint = Singleton<UserData>.instance.eventp;

			textyes.text = string.Format("{0}" , "購入");
			textgachanbanner.text = string.Format("『{0}』 を購入しますか？" , Singleton<OtherData>.instance.listgacha[category][num].name);	

			SetViewPoint("所持ポイント", myeventpoint.ToString(), "必要ポイント", playcost.ToString(), false);
			
			var rt = dialogs.GetComponent<RectTransform>();

			buttonyes.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.ENTER);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					
					if(playcost <= myeventpoint)
					{
						yesaction();
					}
					else
					{
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(mNotEnough, "ポイントが足りません。", string.Empty, () => {
							}, IXVEBEXManager.ModalDialogType.BROWSER);
					}
					
					Destroy(this.gameObject);
				});
			});

			buttonno.onClick.AddListener(delegate
			{
				SoundManager.instance.playSe(SE.CANCEL);
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
					Destroy(this.gameObject);
				});
			});	
		}        

		public void AfterClosing(Action action) 
		{
			// The close button runs the action once the shrink finishes, then destroys dialogs and
			// this popup.
			var rt = dialogs.GetComponent<RectTransform>();

			buttonclose.onClick.AddListener (delegate
			{
				rt.DOScale(Vector3.zero, 0.2f).SetEase(Define.EASE_IN).OnComplete(()=> {
		      action();
							Destroy(dialogs.gameObject);
							Destroy(this.gameObject);
				});
			});
		}

		public void Item() 
		{
			// Every result that is not skipped overwrites the same sprite and messageB, so the
			// last eligible result is the one shown. Type 4 is skipped. Type 3 takes its name from
			// the item master. Other types, including 5, are cast to ItemType and named with
			// ItemTypeName.
			foreach(MD.GachaResult gacharesult in Singleton<OtherData>.instance.gacharesults)
			{
				//サイクロン対応
				if(gacharesult.type == 4)
				{
					continue;
				}
				
				if(gacharesult.type == 3)
				{
					Item item = Singleton<MasterData>.instance.GetItemById(gacharesult.cardId);
			      	itemobj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(gacharesult.cardId, Utility.ItemType.ITEM, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			      	messageB.text = string.Format("{0}x{1}", item.name, gacharesult.count);
				}
				else
				{
			      	itemobj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(gacharesult.cardId, (Utility.ItemType)gacharesult.type, Utility.CardType.SMALL, EVOLUTION.NORMAL);
			      	messageB.text = string.Format("{0}x{1}", ((Utility.ItemType)gacharesult.type).ItemTypeName(), gacharesult.count);
				}
			}
		}

		public void Scenario() 
		{
			// Only type 5 results are used. Each one overwrites the sprite and the title, so the
			// last one remains.
			foreach(MD.GachaResult gacharesult in Singleton<OtherData>.instance.gacharesults)
			{
				if(gacharesult.type != 5)
				{
					continue;
				}

				StoryScenario scenario = Singleton<MasterData>.instance.GetAllScenarioByScenarioId(gacharesult.cardId);
		      	itemobj.GetComponent<Image>().sprite = Utility.AssetBundle.GetSprite(gacharesult.cardId, Utility.ItemType.CARD_SCENARIO, Utility.CardType.SMALL, EVOLUTION.NORMAL);
		      	messageB.text = string.Format("{0}", scenario.title);
			}
		}

		public void SetMessage(string msg)
		{
			// Sets the result text and plays the enter sound.
			messageA.text = msg;
			SoundManager.instance.playSe(SE.ENTER);
		}

		//ダイヤ変更対応
		public void CashDialog(int playCost)
		{
			//ダイヤ変更対応
			mTextBreakDownBefCash.text = string.Format("(有償：{0}　無償：{1})", Singleton<UserData>.instance.buy_cash,	Singleton<UserData>.instance.free_cash);
			// The breakdown shows paid and free cash separately. The total is the stone value,
			// formatted by UpperLimit_Ruby in yellow, and the required cost is shown as a plain
			// number.
			mTextBefCash.text = Singleton<UserData>.instance.UpperLimit_Ruby(Singleton<UserData>.instance.stone, ColorType.YELLOW);
		
			mTextRequestCash.text = playCost.ToString();
			
			
		}
	}
}
