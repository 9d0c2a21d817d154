/*
 * Runs Google Play in-app billing through the Prime31 GoogleIAB plugin and checks every receipt
 * with the game server before consuming the item. initialize starts the plugin, and its
 * billing-supported event queries inventory for the requested SKUs. That answer yields unconsumed
 * purchases, which are replayed through the receipt check, and SKU details, which are merged into
 * master Charge records. purchase stores the caller's callbacks; a purchase-succeeded event runs
 * the receipt check, a passed check calls consume, and the consume-succeeded event hands the
 * result to those callbacks. Plugin events are attached in OnEnable and detached in OnDisable, and
 * the callback fields are shared state that the entry points overwrite.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using BL;
using BL.MD;
using Prime31;


namespace GarviNo
{
	public enum PurchaseTask
	{
		NONE,
		INITIALIZE, // 初期化
		INVENTORY,  // 課金情報取得
		BUY,        // 購入
		CONSUME,    // アイテム消化
		RESTORE,    // リストア（iOSのみ）
		UNCONSUMED, // 未消化アイテム取得
		ITEM_SELECT,
		PURCHASE_COMPLETE_DIALOG,
		AGE_CONFUME_DIALOG,
		WAIT_API_GET_STORE_DATA,
	}

	/// <summary>
	/// Failure kind passed to purchaseFailedAction: INITIALIZE when billing is unsupported or the
	/// inventory query fails, PURCHASE when the store purchase fails, and CONSUME when the receipt
	/// check or consume fails.
	/// </summary>
	public enum PurchaseErrorStatus
	{
		NONE,
		INITIALIZE,
		PURCHASE,
		CONSUME,
		NW,
		USERCANCEL,
		TIMEOUT,
	}

	public enum PurchaseStatus
	{
		INIT,
		PROCESSING,
		INACTIVE,
		ERROR
	}
    /// <summary>
    /// Purchase data handed to callbacks; isSuccess comes from the receipt check, or is true when
    /// built after a consume, and originalJson and signature are what gets sent to the server.
    /// </summary>
    public class PurchaseResult
    {
		public string displayName;
		public string productId;

		public bool isUNconsume;   // trueなら未消化アイテム復元購入
		public bool isSuccess;

		public string originalJson;
		public string transaction;
		public string signature;
		public string developerPayload;
	}

	public class PurchaseManager : SingletonMonoBehaviour<PurchaseManager>
	{
		public PurchaseTask purchaseTask;
		public PurchaseStatus purachaseStatus;

		public Action<List<Charge>> inventorySuccessAction;
		/// <summary>
		/// purchase sets these two, and initialize sets them to null, so failures raised before any
		/// purchase call reach no callback.
		/// </summary>
		public Action<PurchaseResult> purchaseResultAction;
		public Action<PurchaseData> consumeAction;
		public Action<PurchaseErrorStatus> purchaseFailedAction;
        public Action<PurchaseResult> unconsumedSuccessAction;


        /// <summary>
        /// Built in OnInventorySucceeded from the store SKU list merged with master data; it stays
        /// null until that event.
        /// </summary>
        public List<Charge> fixedStoreDataList = null;

        string debugProductID;

		// base64(public key)
        [SerializeField] string publicKey;

        /// <summary>
        /// When true, purchaseAND starts no store purchase and reports a consume failure at once.
        /// </summary>
        public bool consumeSkip;

        /// <summary>
        /// Copy of the SKUs passed to initialize; it is queried once billing is supported, and its
        /// first entry names the product when getPurchaseResult gets a null purchase.
        /// </summary>
        public List<string> requestSkuList = null;
        public List<GooglePurchase> purchaseList = null;
		public List<GoogleSkuInfo> skuList = null;

        /// <summary>
        /// Set by a consume success that arrives while no purchase callback is set;
        /// coRestorePurchase clears it before replaying and shows a dialog if it is set afterwards.
        /// </summary>
        bool isSuccessRestore;


		private void Awake()
		{
			Log("Awake");
		}

		public Charge getStoreDataByProductId (string productId) {
			// Returns null before the list is built, for a null id, or when no entry matches;
			// otherwise the first match.
			if (fixedStoreDataList == null || productId == null) return null;
			return fixedStoreDataList.FirstOrDefault(elem => elem.productId == productId);
		}

        /// <summary>
        /// Storeから課金リストを取得
        /// </summary>
        public IEnumerator coGetStoreData(Action onComplete)
        {
			yield break;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        public void initialize(List<string> requestProductList, Action<List<Charge>> inventory = null, Action<PurchaseResult> consume = null)
		{
			// requestProductList must not be null, since its Count is read first.
			Log("PurchaseManager.initialize : " + requestProductList.Count);

			// Null arguments keep the callbacks from an earlier call instead of clearing them.
			if (inventory != null) inventorySuccessAction = inventory;
			if (consume != null) unconsumedSuccessAction = consume;

			purchaseResultAction = null;
			purchaseFailedAction = null;

			// This indicator is ended when OnInventorySucceeded receives a SKU list.
			SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicator.StartView();
			initializeAND(requestProductList);
		}

        /// <summary>
        /// 購入
        /// </summary>
        public void purchase(string productID, Action<PurchaseResult> resultAction, Action<PurchaseErrorStatus> failedAction)
		{
			Log("PurchaseManager.purchase");
			// These replace the callbacks of any earlier purchase; the plugin's events read them
			// later.
			purchaseResultAction = resultAction;
			purchaseFailedAction = failedAction;

			Log("PurchaseManager.purchaseAND");
			purchaseAND(productID);
		}

        /// <summary>
        /// 消化
        /// </summary>
        public void consume(string productId)
		{
			consumeAND(productId);
		}

		public void reset()
		{
		}


        private void purchaseProccess(PurchaseResult result)
        {
            Log("purchaseProccess");
            StartCoroutine(coPurchaseProccess(result));
        }

        private IEnumerator coPurchaseProccess(PurchaseResult result)
        {
            Log("Receipt確認と購入処理");
            // Master Charge for the product, read only for revenue tracking after a successful
            // check.
            var charge = MasterData.instance.GetChargeByProductId(result.productId);

            Log("レシート照合API");

                // Sends the receipt JSON and signature to the server and waits; status 0 marks
                // success, while any other status or the error callback marks failure.
                yield return APIManager.instance.APIPayment(result.originalJson, result.signature, (status) =>
                {
                    Debug.Log("status:" + status);
                    result.isSuccess = (status == 0 ? true : false);
                
                    // Revenue is reported to the Adjust SDK in JPY only for a store build,
                    // player_type 0 and a Charge with a non-empty adjust_token.
                    if(result.isSuccess && Define.IsStore () && BL.UserData.instance.player_type == 0
                    && (string.IsNullOrEmpty(charge.adjust_token) == false))
                    {
                        var adjust_event = new com.adjust.sdk.AdjustEvent(charge.adjust_token);
                        adjust_event.setRevenue(charge.price, "JPY");
                        com.adjust.sdk.Adjust.trackEvent(adjust_event);
                    }
                },
                () =>
                {
                    result.isSuccess = false;
                });
            Log("レシート照合完了");

            // Ends the indicator from initialize in both outcomes.
            SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicator.EndView();

            if (result.isSuccess)
            {
                Log("レシート照合OK");
                // The final result reaches callbacks from OnConsumeSucceeded, not from here.
                consume(result.productId);
            }
            else
            {
                Log("レシート照合NG");
                // A failed check reports CONSUME and leaves the purchase unconsumed at the store,
                // so it comes back in a later inventory query's purchase list.
                if (purchaseFailedAction != null)
                    purchaseFailedAction(PurchaseErrorStatus.CONSUME);
            }
    }

    public void Log(string message)
		{
            Debug.Log(message);
        }

        public GooglePurchase getGooglePurchseByProductId(string id)
        {
            if (purchaseList == null) return null;
            return this.purchaseList.FirstOrDefault(elem => elem.productId == id);
        }
        public GoogleSkuInfo getGoogleSkuInfoByProductId(string id)
        {
            if (skuList == null) return null;
            return this.skuList.FirstOrDefault(elem => elem.productId == id);
        }


        #region Android

        /// <summary>
        /// Subscribes to the plugin's static events while enabled; OnDisable removes the same
        /// handlers, so a disabled manager receives none.
        /// </summary>
        void OnEnable()
        {
            // Listen to all events for illustration purposes
            GoogleIABManager.billingSupportedEvent += OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent += OnBillingNotSupported;
            GoogleIABManager.queryInventorySucceededEvent += OnInventorySucceeded;
            GoogleIABManager.queryInventoryFailedEvent += OnInventoryFailed;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += OnPurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent += OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent += OnConsumeSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent += OnConsumeFailed;
        }


        void OnDisable()
        {
            // Remove all event handlers
            GoogleIABManager.billingSupportedEvent -= OnBillingSupported;
            GoogleIABManager.billingNotSupportedEvent -= OnBillingNotSupported;
            GoogleIABManager.queryInventorySucceededEvent -= OnInventorySucceeded;
            GoogleIABManager.queryInventoryFailedEvent -= OnInventoryFailed;
            GoogleIABManager.purchaseCompleteAwaitingVerificationEvent -= OnPurchaseCompleteAwaitingVerificationEvent;
            GoogleIABManager.purchaseSucceededEvent -= OnPurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent -= OnPurchaseFailed;
            GoogleIABManager.consumePurchaseSucceededEvent -= OnConsumeSucceeded;
            GoogleIABManager.consumePurchaseFailedEvent -= OnConsumeFailed;
        }

        public void initializeAND(List<string> requestSkuList, Action<List<StoreData>> inventory = null, Action<PurchaseData> consume = null)
        {
            // Copies the list so later changes by the caller leave the query unaffected; init
            // answers through billingSupportedEvent or billingNotSupportedEvent.
            this.requestSkuList = new List<string>(requestSkuList);

            // Turns off the plugin's own signature check; the signature is sent with the receipt
            // in coPurchaseProccess instead.
            GoogleIAB.setAutoVerifySignatures(false);
            GoogleIAB.init(publicKey);
        }

        public void purchaseAND(string productId)
        {
            Log("Android課金 " + productId);
            // With consumeSkip set, the failure callback gets CONSUME without any store request.
            if (consumeSkip)
            {
                OnConsumeFailed("ReceiptSkipDebug");
                return;
            }

            GoogleIAB.purchaseProduct(productId);
        }

        public void consumeAND(string productId)
        {
            // Shown until OnConsumeSucceeded ends it.
            SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicatorFront.StartView();
            GoogleIAB.consumeProduct(productId);
        }


        // Listens to purchaseCompleteAwaitingVerificationEvent
        public void OnPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
        {
            Log(string.Format("OnPurchaseCompleteAwaitingVerificationEvent. purchaseData: {0}, signature: {1}", purchaseData, signature));
        }

        public void OnConsumeSucceeded(GooglePurchase purchase)
        {
            // Ends the front indicator started by consumeAND.
            SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicatorFront.EndView();

            Log("課金消化成功イベント" + purchase.productId);

            // With no purchase callback, as after initialize, the success counts toward the
            // unclaimed-purchase dialog and goes to the restore handler given to initialize.
            if (purchaseResultAction != null)
            {
                // Passing true marks the consumed purchase as successful.
                purchaseResultAction(getPurchaseResult(purchase, true));
            }
            else
            {
                // NGアイテム救済の場合
                isSuccessRestore = true;
                var restored = getPurchaseResult(purchase, true);
                restored.isUNconsume = true;
                if (unconsumedSuccessAction != null)
                    unconsumedSuccessAction(restored);
            }
        }

        public void OnConsumeFailed(string message)
        {
            Log("課金消化失敗イベント " + message);
            if (purchaseFailedAction != null)
                purchaseFailedAction(PurchaseErrorStatus.CONSUME);
        }

        public void OnPurchaseSucceeded(GooglePurchase purchase)
        {
			Log("課金成功イベント");
			var result = getPurchaseResult(purchase);
			purchaseProccess(result);
        }

		PurchaseResult getPurchaseResult(GooglePurchase purchase, bool success = false)
		{
			// Copies the plugin purchase with isUNconsume false and the given success flag; a null
			// purchase instead yields a successful result for the first requested SKU, which needs
			// initialize to have run with at least one SKU.
			if (purchase != null)
                return new PurchaseResult(){ signature = purchase.signature, transaction = purchase.purchaseToken, originalJson = purchase.originalJson, productId = purchase.productId, developerPayload = purchase.developerPayload, isUNconsume = false, isSuccess = success };
            else
                return new PurchaseResult(){ productId = requestSkuList[0], isUNconsume = false, isSuccess = true};
        }

        public void OnPurchaseFailed(string message, int count)
        {
            // count is only logged; every purchase failure is reported as PURCHASE.
            Log("課金失敗イベント " + message + " / " + count);
            if (purchaseFailedAction != null)
                purchaseFailedAction(PurchaseErrorStatus.PURCHASE);
        }

        void OnBillingSupported()
        {
            Log("課金初期化成功");

			// Answers arrive as queryInventorySucceededEvent or queryInventoryFailedEvent.
			GoogleIAB.queryInventory ( requestSkuList.ToArray() );
		}
        void OnBillingNotSupported(string message)
        {
            Log("課金初期化失敗" + message);
            if (purchaseFailedAction != null)
                purchaseFailedAction(PurchaseErrorStatus.INITIALIZE);
        }

        /// <summary>
        /// 商品マスタ取得（初期化後1回のみ実行）
        /// </summary>
        void OnInventorySucceeded(List<GooglePurchase> purchaseList, List<GoogleSkuInfo> skuList)
        {
            Log("未消化リストと商品リスト取得");

            if (purchaseList != null)
            {
                Log("purchaseList.count " + purchaseList.Count);
                // 未消化アイテム保持
                this.purchaseList = new List<GooglePurchase>(purchaseList);
                // Replay runs as a coroutine, so it overlaps with building the store list below.
                restorePurchase();
            }

            if (skuList != null)
            {
                Log("skuList.count " + skuList.Count);
                // 商品リスト保持
                this.skuList = new List<GoogleSkuInfo>(skuList);

                SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicator.EndView();

                // Rebuilt on each call: each SKU gets a new Charge copied from its master record,
                // whose store title, description and price are then overwritten with the store's
                // values.
                fixedStoreDataList = new List<Charge>();

                foreach (var skuInfo in skuList)
				{
					Log("fixedData作成");
				    Log(skuInfo + "\n");
				    var tempData = MasterData.instance.GetChargeByProductId(skuInfo.productId);

				    var fixedData = new Charge(tempData);
				    fixedData.productId = skuInfo.productId;
				    fixedData.store_displayName = skuInfo.title;
                    fixedData.store_description = skuInfo.description;
				    fixedData.store_price = skuInfo.price;

					Log("fixedData作成");
				    Log(">> " + fixedData.store_displayName + ", " + fixedData.store_description + ", " + fixedData.store_price );

					fixedStoreDataList.Add(fixedData);
                }

                // 商品リストが取得できたら、WebAPIのリスト取得コールバックを呼ぶ
                if (inventorySuccessAction != null)
                {
                    // order順に変更
                    fixedStoreDataList = fixedStoreDataList.OrderBy(elem => elem.order).ToList();
                    // Sorting by order happens only when a callback exists; without one the list
                    // keeps the store's SKU order.
                    inventorySuccessAction(fixedStoreDataList);
                }
            }
        }

        private void restorePurchase()
        {
            StartCoroutine(coRestorePurchase());
        }

        private IEnumerator coRestorePurchase()
        {
            Log("未消化アイテムの復元チェック ");

            // A missing or empty list returns at once, leaving isSuccessRestore and the front
            // indicator untouched.
            if (purchaseList == null || purchaseList.Count == 0)
            {
                yield break;
            }

            Log("Count " + purchaseList.Count);

            // Cleared so the dialog reflects only consumes that succeed during this replay.
            isSuccessRestore = false;
            
            SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicatorFront.StartView();

            foreach (var purchase in purchaseList)
			{
				var result = getPurchaseResult(purchase);
				result.isUNconsume = true;
				Debug.Log("result.productId:" + result.productId);
				// Each receipt check is awaited, but its consume is only started; isSuccessRestore
				// is read after the loop once every 1.5 second pause has passed, so a consume
				// finishing later shows no dialog.
				yield return StartCoroutine(coPurchaseProccess(result));
				yield return new WaitForSeconds(1.5f);
			}

			SingletonMonoBehaviour<ScreenManager>.instance.loadingIndicatorFront.EndView();

			if (isSuccessRestore) {
				// One dialog covers all restored items; closing it resets to the ShopBuyStone
				// screen.
				SingletonMonoBehaviour<IXVEBEXManager>.instance.CreateOkDialog(
					"ルビー購入",
					"未受取のルビーを受け取りました。",
					"閉じる",
					() =>SingletonMonoBehaviour<ScreenManager>.instance.Reset(ScreenName.ShopBuyStone),
					IXVEBEXManager.ModalDialogType.BROWSER);
            }
        }

        void OnInventoryFailed(string message)
        {
            Log("課金初期化失敗 " + message);
            // Reported as INITIALIZE, the same status as unsupported billing.
            if (purchaseFailedAction != null)
                purchaseFailedAction(PurchaseErrorStatus.INITIALIZE);
        }

        #endregion

    }
}
