// Stand-in for the Prime31 Google Play billing plug-in (Prime31: GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). Answers unpaid, at once: init succeeds, the inventory holds one SKU per asked id and no
// purchases, a purchase is cancelled (purchaseFailedEvent). Only a test may set
// GoogleIAB.NextPurchaseSucceeds so that the next purchase succeeds; that purchase is then owned until
// consumed. Nothing in the game or host sets it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId;
        public string purchaseToken;
        public string developerPayload;
        public string originalJson;
        public string signature;

        public override string ToString()
        {
            return "<GooglePurchase> " + productId + " " + purchaseToken;
        }
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string title;
        public string description;
        public string price;

        public override string ToString()
        {
            return "<GoogleSkuInfo> " + productId + " " + title + " " + price;
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void OnBillingSupported() { if (billingSupportedEvent != null) billingSupportedEvent(); }
        internal static void OnQueryInventorySucceeded(List<GooglePurchase> p, List<GoogleSkuInfo> s) { if (queryInventorySucceededEvent != null) queryInventorySucceededEvent(p, s); }
        internal static void OnPurchaseSucceeded(GooglePurchase p) { if (purchaseSucceededEvent != null) purchaseSucceededEvent(p); }
        internal static void OnPurchaseFailed(string m, int r) { if (purchaseFailedEvent != null) purchaseFailedEvent(m, r); }
        internal static void OnConsumeSucceeded(GooglePurchase p) { if (consumePurchaseSucceededEvent != null) consumePurchaseSucceededEvent(p); }
        internal static void OnConsumeFailed(string m) { if (consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(m); }
    }

    public static class GoogleIAB
    {
        // Play Billing's response code for a purchase the user cancelled.
        const int UserCancelled = 1;

        static readonly List<GooglePurchase> owned = new List<GooglePurchase>();
        static int orders;

        // For tests only: the next purchaseProduct succeeds (then this is cleared).
        public static bool NextPurchaseSucceeds { get; set; }

        /// <summary>
        /// The flag is ignored in this stub, while in Prime31 it turns the check of purchase
        /// signatures on or off.
        /// </summary>
        public static void setAutoVerifySignatures(bool shouldVerify)
        {
        }

        /// <summary>
        /// The public key is not used, and billingSupportedEvent fires before init returns, while
        /// Prime31 reports the result later, from the device; handlers therefore have to be added
        /// before this call.
        /// </summary>
        public static void init(string publicKey)
        {
            Debug.Log("[GoogleIAB] init");
            GoogleIABManager.OnBillingSupported();
        }

        public static void queryInventory(string[] skus)
        {
            Debug.Log("[GoogleIAB] queryInventory " + string.Join(",", skus));
            var skuList = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                skuList.Add(new GoogleSkuInfo { productId = sku, title = sku, description = string.Empty, price = "-" });
            }
            GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(owned), skuList);
        }

        public static void purchaseProduct(string sku)
        {
            if (!NextPurchaseSucceeds)
            {
                Debug.Log("[GoogleIAB] purchase " + sku + ": cancelled");
                // Every event in this stub fires inside the call that caused it, while Prime31
                // delivers its results on a later frame. purchaseCompleteAwaitingVerificationEvent
                // is never raised here.
                GoogleIABManager.OnPurchaseFailed("User cancelled", UserCancelled);
                return;
            }
            NextPurchaseSucceeds = false;
            orders++;
            string token = "standin-token-" + orders;
            var purchase = new GooglePurchase
            {
                productId = sku,
                purchaseToken = token,
                developerPayload = string.Empty,
                originalJson = "{\"orderId\":\"standin-order-" + orders + "\",\"productId\":\"" + sku + "\",\"purchaseToken\":\"" + token + "\",\"purchaseState\":0}",
                signature = "standin-signature",
            };
            owned.Add(purchase);
            Debug.Log("[GoogleIAB] purchase " + sku + ": succeeded (set by a test)");
            GoogleIABManager.OnPurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            GooglePurchase purchase = owned.Find(p => p.productId == sku);
            if (purchase == null)
            {
                Debug.Log("[GoogleIAB] consume " + sku + ": not owned");
                GoogleIABManager.OnConsumeFailed("Item not owned");
                return;
            }
            owned.Remove(purchase);
            Debug.Log("[GoogleIAB] consume " + sku);
            GoogleIABManager.OnConsumeSucceeded(purchase);
        }
    }
}
