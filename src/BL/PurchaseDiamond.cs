/*
 * Fills one ruby-pack shop panel from a Charge record and runs its purchase flow. SetInformation
 * first lays out texts, icon, banner, price colour, countdown and reward-info button, then wires
 * the panel's own Button to buy. A click takes either the store path (PurchaseManager callbacks
 * ending in purchaseResultAction) or the point path (post a Payment, register it with the server,
 * open the payment web view, then confirm or cancel through coCashChargeResult). The point path
 * hands data between callbacks and coroutines through the responsePayment field, and the
 * page-script path through IXVEBEXManager.paymentFromJs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UniRx;
using DMM.Unity;
using GarviNo;
using DeviceKit;
using BL.MD;

namespace BL {
	public class PurchaseDiamond : MonoBehaviour {
		[SerializeField] ShopBuyStone shopbuystone;
		[SerializeField] List<Sprite> bannerlist = new List<Sprite>();
		[SerializeField] Text wp;
		[SerializeField] Text mTextRuby;
		[SerializeField] Text price;
		[SerializeField] Text dmmpoint;
		[SerializeField] Image buttonimg;
		[SerializeField] Image rubyIcon;
		[SerializeField] GameObject bonustexts;
		[SerializeField]  GameObject mRecommend;
		const int DISCOUNT_TRUE = 1;
		/// <summary>
		/// Its values 0, 1 and 2 match Charge.recommend, which also indexes bannerlist, so the list
		/// needs at least as many sprites as the largest recommend value plus one.
		/// </summary>
		private enum WPBANNER : int{
			NORMAL,
			GOLD,
			RAINBOW
		}
		/// <summary>
		/// closeボタンを押した時のアクション
		/// </summary>
		System.Action closeAction;		
		[SerializeField] Text mTextRepeatCount;
		[SerializeField] GameObject mInfo;
		[SerializeField] Button mButtonInfo;
		[SerializeField] GameObject DialogTemplate;

		public PurchaseDiamond () { }

		/// <summary>
		/// closeAction must be stored before SetDialog wires the buy button, because the completion
		/// dialogs pass it on when they close.
		/// </summary>
		public void SetInformation (MD.Charge diamond, System.Action _closeAction) {			
			closeAction = _closeAction;
			CheckPaneltype(diamond);
			SetDialog(diamond);
		}


		/// <summary>
		/// Example: buy_quantity 100 and bonus_quantity 20 give "120" rubies, plus a second line
		/// "（有償100+無償20）"; with no bonus only the total is shown.
		/// </summary>
		void CheckPaneltype(BL.MD.Charge diamond){
			// テキス
			string diamondText = string.Format("{0}<size=22>ルビー</size>", diamond.buy_quantity + diamond.bonus_quantity);
			// 有償＋無償の場合 
			if(diamond.bonus_quantity > 0)
			{
				diamondText += string.Format("\n<size=18><color=#f80784>（有償{0}+無償{1}）</color></size>", diamond.buy_quantity, diamond.bonus_quantity);
			}
			// テキス変更
			mTextRuby.text = diamondText;
			// 通知　期間限定表示
			if (!string.IsNullOrEmpty (diamond.notice_message)) {
				wp.text = diamond.notice_message;
			} else {
				// This may be turned back on by the period check below, which runs later, so a
				// limited-time pack shows the countdown even without a notice message.
				bonustexts.gameObject.SetActive (false);
			}
			// アイコン変更
			rubyIcon.sprite = Utility.GetSprite(diamond.image);

			// リピート制
			if(diamond.repeat > 0)
			{
				// mTextRepeatCount is only set when repeat is positive; otherwise the whole
				// recommend badge is hidden.
				mRecommend.SetActive(true);
				mTextRepeatCount.text = diamond.repeat.ToString();
			}
			else
			{
				mRecommend.SetActive(false);
			}
			// バナー変更
			GetComponent<Image>().sprite = bannerlist[diamond.recommend];
			// 期間
			if(diamond.period > 0)
			{
				// coLimitTime overwrites wp.text every tick, so any notice message set above is
				// replaced by the countdown.
				bonustexts.gameObject.SetActive(true);
				// 制限表示
				DateTime limit_time = Utility.Time.GetDateTimeByString(diamond.limit_time);
				StartCoroutine (coLimitTime (limit_time));
			}
			// 値段表示
			if (Define.IsStore()) {
				price.text = string.Format ("<size=24>{0}</size>", diamond.store_price);
			} else {
				price.text = string.Format ("<size=24>{0}</size><size=18>DMMポイント</size>", diamond.price);
			}

			//おすすめ別文言
			switch ((WPBANNER)diamond.recommend) {
				// recommend values outside 0–2 hit default and keep the Text's existing colour.
				case WPBANNER.NORMAL:
					price.color = Utility.GetRgbColor("#333333");					
				break;
				case WPBANNER.GOLD:
					price.color = Utility.GetRgbColor("#f80784");
				break;
				case WPBANNER.RAINBOW:
					price.color = Utility.GetRgbColor("#f80784");
				break;
				default:
				break;
			}
				
			//ボタン押下後if文挿入
			mButtonInfo.onClick.RemoveAllListeners();
			// Removing listeners first keeps repeated SetInformation calls from stacking
			// info-dialog handlers; with no rewards the icon stops taking raycasts as well.
			if(diamond.reward.Count > 0) {
				mInfo.SetActive(true);
				mButtonInfo.onClick.AddListener(() => { //ボタンを押した際
					CreateInfoDialog(diamond);
				});
			} else {
				rubyIcon.raycastTarget = false;
				mInfo.SetActive(false);
			}
		}
			

		/// <summary>
		/// The closure captures charge, so each click buys the pack this panel was last filled
		/// with.
		/// </summary>
		void SetDialog(Charge charge){
			// 購入ボタン
			GetComponent<Button> ().onClick.AddListener (() => {
				
				if (Define.IsStore ()) {
					// ストア購入
					bool payment = Singleton<UserData> .instance.CanPayment (charge.price);
					// 上限
					if (!payment) {
						// The check happens before the loading indicator starts, so returning here
						// leaves no indicator to close.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "月の課金限度額を超えているため購入できません。", "OK", null, IXVEBEXManager.ModalDialogType.OS, null, TextAnchor.MiddleCenter);
						return;
					}
				}


				// On the store path the indicator is closed by the success or error callbacks, not
				// by this listener.
				SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicator.StartView (Loading.IndicatorType.Center);
				SoundManager.instance.playSe (SE.ENTER);
			
				// ストア購入はGoogle、それ以外はDMMポイント購入
				if (Define.IsStore ()) {
					StartCoroutine (coGoogleStorePayment (charge));
				} else {
					StartCoroutine (coAndroidPayment (charge));
				}
			});
		}

		/// <summary>
		/// The coroutine only starts the purchase and ends after one frame; the outcome arrives
		/// later through the two callbacks.
		/// </summary>
		IEnumerator coGoogleStorePayment(Charge charge)
		{

			PurchaseTask purchaseTask;
			purchaseTask = SingletonMonoBehaviour <PurchaseManager>.instance.purchaseTask;
			Debug.Log ("現在未購入");
				
			SingletonMonoBehaviour <PurchaseManager>.instance.purchase(charge.productId,
				//購入成功.
				(PurchaseResult result) =>
				{
					purchaseResultAction (charge.productId, result);
				},
				//購入失敗.
				(PurchaseErrorStatus error ) => {

					Debug.Log ("購入失敗");
					SingletonMonoBehaviour<ScreenManager> .instance.loadingIndicator.EndView ();
					// NONE closes the indicator without showing any dialog.
					if (error == PurchaseErrorStatus.NONE) {
						return;
					}

					// エラーごとの処理
					switch (error) {
					case PurchaseErrorStatus.INITIALIZE:
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "商品リストの取得に失敗しました。", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
						break;
					case PurchaseErrorStatus.USERCANCEL:
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "キャンセルしました。", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
						break;
					case PurchaseErrorStatus.PURCHASE: //購入失敗.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "購入に失敗しました。\nストアエラー", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
						break;
					case PurchaseErrorStatus.CONSUME: //消費失敗.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "購入に失敗しました。\n照合エラー", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
						break;
					case PurchaseErrorStatus.TIMEOUT: //タイムアウト.
						SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "購入に失敗しました。\nタイムアウトエラー", "閉じる", null, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
						break;
					}
					purchaseTask = PurchaseTask.ITEM_SELECT;
				}
			);

			yield return null;
		}

		/// <summary>
		/// Only the success dialog passes closeAction, so the panel's close action runs after a
		/// completed purchase but not after a failure.
		/// </summary>
		void purchaseResultAction(string productId,PurchaseResult result){
			SingletonMonoBehaviour<ScreenManager> .instance.loadingIndicator.EndView ();
			Debug.Log ("購入完了通知 " + result.productId);
			PurchaseTask purchaseTask;
			purchaseTask = SingletonMonoBehaviour <PurchaseManager>.instance.purchaseTask;
			BL.MD.Charge charge = Singleton<MasterData> .instance.GetChargeByProductId (result.productId);
			if (result.isSuccess) {
				if (charge == null) {
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "「アイテム」の購入が完了しました。", "閉じる", closeAction, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
				} else {
					SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "「アイテム」の購入が完了しました。", "閉じる", closeAction, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
				}
				Debug.Log ("productId check : " + result.productId + ", " + productId);
				purchaseTask = PurchaseTask.PURCHASE_COMPLETE_DIALOG;
			}
			else {
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "購入に失敗しました。","閉じる",null, IXVEBEXManager.ModalDialogType.BROWSER, null,  TextAnchor.MiddleCenter);
				purchaseTask = PurchaseTask.ITEM_SELECT;
			}

		}
		#region Android
		/// <summary>
		/// Set asynchronously by the PostPayment subscription and read by coAndroidPayment and
		/// NewOpenPaymentViewAsObservable.
		/// </summary>
		DMM.Unity.Payment responsePayment;

		/// <summary>
		/// Steps must run in this order: the payment is created, the coroutine waits a frame at a
		/// time until the post result lands in responsePayment, the server is told about it with
		/// the charge id, payment id and ordered time, and only then does the web view open.
		/// </summary>
		IEnumerator coAndroidPayment (Charge charge)
		{

			NewAndroidPayment (charge);

			while (responsePayment == null) {
				yield return null;
			}
			yield return StartCoroutine (SingletonMonoBehaviour<APIManager>.instance.APICashChargeRequest (charge.id, responsePayment.paymentId, responsePayment.orderedTime.ToString ()));
			NewOpenPaymentViewAsObservable (charge.price);
			yield return null;

		}

		/// <summary>
		/// The order holds a single PaymentItem with quantity 1, so the total equals charge.price.
		/// </summary>
		void NewAndroidPayment (Charge charge)
		{
			DMM.Unity.Payment payment = new DMM.Unity.Payment ();
			// 返却コールバック
			payment.callbackUrl = Singleton<UserData>.instance.shop_charge_callback;
			payment.finishPageUrl = Singleton<UserData>.instance.shop_charge_finish;
			payment.message = charge.description;

			DMM.Unity.PaymentItem paymentItem = new DMM.Unity.PaymentItem ();
			paymentItem.itemId = string.Format ("{0}", charge.id);
			paymentItem.itemName = charge.item_name;
			paymentItem.unitPrice = charge.price;
			paymentItem.quantity = 1;
			paymentItem.imageUrl = charge.icon;
			paymentItem.description = string.Format ("{0}", charge.description);
			payment.paymentItems.Add (paymentItem);

			// DMMポイント商品購入
			RestApiHelper.Request.PostPayment (payment)
				.Subscribe (
					(result) => { 
						responsePayment = result.GetFirstEntry ();
						Debug.Log ("ペイメントID: " + responsePayment.paymentId);
						Debug.Log ("ステータス: " + responsePayment.status);
						Debug.Log ("注文日時: " + responsePayment.orderedTime);
						Debug.Log ("transactionUrl: " + responsePayment.transactionUrl);                    
						Debug.Log ("executedTime: " + responsePayment.executedTime);
						Debug.Log ("userId: " + responsePayment.userId);
					},
					(System.Exception ex) => Debug.LogException (ex)
				);
		}

		/// <summary>
		/// The int codes passed on here are 1 for success, 2 for failure and 3 for cancel; success
		/// passes the web view's value as the payment id, the others reuse
		/// responsePayment.paymentId.
		/// </summary>
		void NewOpenPaymentViewAsObservable (int price)
		{
			if (responsePayment != null) {
				// webview購入
				SdkPlugin.OpenPaymentViewAsObservable (responsePayment)
					.Subscribe (
					(result) => {
						switch (result.kind) {
						case WebViewEventKind.Succeeded:
							// 購入成功
							Debug.Log ("購入に成功しました。:" + result);
							Debug.Log ("ペイメントID: " + result.value);
							DMP.Spend (price);
							CashChargeResult(1,result.value);
							break;
						case WebViewEventKind.Failed:
							// 失敗
							Debug.Log ("購入に失敗しました。");
							CashChargeResult(2,responsePayment.paymentId);
							break;
						case WebViewEventKind.Cancelled:
							// キャンセル
							Debug.Log ("購入がキャンセルされました。");
							CashChargeResult(3,responsePayment.paymentId);
							break;
						}
					},
					(ex) => Debug.LogException (ex)
					);
			}
		}	

		// ペイメントIDから課金処理
		void CashChargeResult(string status , string payment_id){
			Debug.Log ("1status:"+ status);
			Debug.Log ("1payment_id:"+ payment_id);
			int setStatus = 0;
			// ペイメントの状態を指定
			switch (status) {
			case "ok":
				// 購入成功
				setStatus = 1;
				break;
			case "userCancelled":
				// キャンセル
				setStatus = 3;
				break;
			}
			CashChargeResult (setStatus, payment_id);
		}

		// 通常購入結果から課金処理
		void CashChargeResult(int status , string payment_id){
			
			StartCoroutine (coCashChargeResult (status, payment_id));
		}
			
		// 課金結果
		IEnumerator coCashChargeResult(int status , string payment_id){
			
			Debug.Log ("2status:"+ status);
			Debug.Log ("2payment_id:"+ payment_id);
			// 購入成功
			if (status == 1) {
				yield return SingletonMonoBehaviour<APIManager>.instance.APICashChargeConfirm (payment_id);

				// 通知ダイヤログ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "ルビーを購入しました", "OK", closeAction, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
				// キャンセル
			} else if (status == 3) {
				yield return SingletonMonoBehaviour<APIManager>.instance.APICashChargeCancel (payment_id);
				// 通知ダイヤログ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "キャンセルしました", "OK", closeAction, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
			} else {
				yield return SingletonMonoBehaviour<APIManager>.instance.APICashChargeCancel (payment_id);
				// 通知ダイヤログ
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", string.Format ("エラーが発生しました。\n(ERROR:-{0})", 10000 + status), "OK", closeAction, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
			}

			yield return null;
		}
		#endregion



		#region WebGL
		/// <summary>
		/// Sends the charge JSON to the page's Payment function, then polls
		/// IXVEBEXManager.paymentFromJs each frame until the page writes a non-empty reply.
		/// </summary>
		IEnumerator coPcCahsChargeRequest(Charge diamond){

			Application.ExternalCall ("Payment", diamond.GetJson());
			while(string.IsNullOrEmpty(SingletonMonoBehaviour<IXVEBEXManager>.instance.paymentFromJs))
			{
				yield return null;
			}


			Debug.Log ("IXVEBEXManager.instance.paymentFromJs:"+SingletonMonoBehaviour<IXVEBEXManager>.instance.paymentFromJs);
			JsonNode node = JsonNode.Parse (SingletonMonoBehaviour<IXVEBEXManager>.instance.paymentFromJs);
			// Clearing the shared string makes the next purchase wait for a new reply instead of
			// reading this one again.
			SingletonMonoBehaviour<IXVEBEXManager>.instance.paymentFromJs = string.Empty;


			// A reply without "fields_" ends the flow with error -10001; otherwise its
			// responseCode goes through the string overload of CashChargeResult.
			if (!node.ContainsKey ("fields_")) {
				Debug.Log ("エラー:No fields_");

				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog ("ルビー購入", "エラーが発生しました。\n(ERROR:-10001)", "OK", closeAction, IXVEBEXManager.ModalDialogType.BROWSER, null, TextAnchor.MiddleCenter);
				yield break;
			}
			string payment_id = node ["fields_"] ["payment_id"].Get<string> ();
			string responseCode = node ["fields_"] ["responseCode"].Get<string>();
			Debug.Log ("payment_id:"+payment_id);
			Debug.Log ("responseCode:"+responseCode);
			CashChargeResult (responseCode,payment_id);
		}
		#endregion
		#region InfoDialog

		/// <summary>
		/// The combined ruby amount is added as the first reward, ahead of the charge's own
		/// rewards, so the dialog lists the rubies first.
		/// </summary>
		public void CreateInfoDialog(Charge diamond) {
			GameObject dialog_object;

			int amount = diamond.buy_quantity + diamond.bonus_quantity;
			List <Reward> rewards = new List<Reward>();
			rewards.Add(new Reward() {item_id= 1, count= amount, type= 2});
			foreach(Reward e in diamond.reward) {
				rewards.Add(e);
			}


			// The dialog is parented under the front screen's transform, so it appears above the
			// panel.
			dialog_object = Utility.Instantiate(DialogTemplate, SingletonMonoBehaviour<ScreenManager>.instance.GetFront().transform, true);
			ResultDialog dialog = dialog_object.GetComponent<ResultDialog>();
			dialog.SetBonus(string.Format("{0}ルビー＋おまけ", amount), rewards, "おまけはプレゼントボックスに送られます。");
		}
			
		/// <summary>
		/// Recomputes the remaining time from server time every 0.1 seconds until it runs out, then
		/// disables the buy button.
		/// </summary>
		IEnumerator coLimitTime(DateTime end){

			DateTime now = Utility.ServerTime.Now;
			while (true) {								
				now = Utility.ServerTime.Now;
				TimeSpan ts = end - now;
				double totalSecond = ts.TotalSeconds;

				// Seconds are truncated to int before the split; example 3725 seconds: hour 1,
				// minute holds the remainder 125, second 125 % 60 = 5, and minute/60 gives 2, so
				// the text reads "あと  01:02:05".
				int hour = (int)totalSecond / 3600;
				int minute = (int)totalSecond % 3600;
				int second = minute % 60;

				string str = string.Format("あと  {0:D2}:{1:D2}:{2:D2}", hour, (minute/60) , (second%60));
				wp.text = str;

				// Under one remaining second the truncation gives 0, so the button is disabled as
				// soon as the displayed time reaches 00:00:00.
				if ((int)totalSecond <= 0) {
					this.gameObject.GetComponent<Button> ().interactable = false;
					yield break;
				}
				yield return new WaitForSeconds(0.1f);

			}
		}
		#endregion

	}
}
