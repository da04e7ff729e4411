// Stand-in for Prime31's Google In-App Billing plug-in: the store answers unpaid, a frame after it is asked.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class GooglePurchase
    {
        public string productId { get; private set; }

        internal GooglePurchase(string productId)
        {
            this.productId = productId;
        }
    }

    public class GoogleSkuInfo
    {
        public string productId { get; private set; }
        public string title { get; private set; }
        public string price { get; private set; }
        public string description { get; private set; }
        public string priceCurrencyCode { get; private set; }

        internal GoogleSkuInfo(string productId)
        {
            this.productId = productId;
            title = productId;
            price = "$0.99";
            description = productId;
            priceCurrencyCode = "USD";
        }
    }

    public static class GoogleIAB
    {
        public static void init(string publicKey)
        {
            GoogleIABManager.Init();
        }

        public static void queryInventory(string[] skus)
        {
            GoogleIABManager.QueryInventory(skus);
        }

        public static void purchaseProduct(string sku)
        {
            GoogleIABManager.Purchase(sku);
        }

        public static void consumeProduct(string sku)
        {
            GoogleIABManager.Consume(sku);
        }

        // For tests only: makes the store take payment for sku (paid), or forget it was ever bought (not paid).
        public static void SetPaidForTest(string sku, bool paid)
        {
            if (paid)
            {
                GoogleIABManager.paid.Add(sku);
            }
            else
            {
                GoogleIABManager.paid.Remove(sku);
                GoogleIABManager.owned.Remove(sku);
            }
        }
    }

    // Raises the store's answers from its own object's Update, as the plug-in does when the store calls back.
    public class GoogleIABManager : MonoBehaviour
    {
#pragma warning disable 0067
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
#pragma warning restore 0067

        internal static HashSet<string> paid = new HashSet<string>();
        internal static HashSet<string> owned = new HashSet<string>();
        static GoogleIABManager instance;
        List<Action> answers = new List<Action>();

        internal static void Init()
        {
            Later(() => billingSupportedEvent?.Invoke());
        }

        internal static void QueryInventory(string[] skus)
        {
            List<GooglePurchase> purchases = new List<GooglePurchase>();
            foreach (string sku in owned)
            {
                purchases.Add(new GooglePurchase(sku));
            }
            List<GoogleSkuInfo> skuInfos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                skuInfos.Add(new GoogleSkuInfo(sku));
            }
            Later(() => queryInventorySucceededEvent?.Invoke(purchases, skuInfos));
        }

        internal static void Purchase(string sku)
        {
            if (owned.Contains(sku))
            {
                Later(() => purchaseFailedEvent?.Invoke("Item Already Owned", 7));
            }
            else if (paid.Contains(sku))
            {
                owned.Add(sku);
                Later(() => purchaseSucceededEvent?.Invoke(new GooglePurchase(sku)));
            }
            else
            {
                Later(() => purchaseFailedEvent?.Invoke("User canceled", 1));
            }
        }

        internal static void Consume(string sku)
        {
            if (owned.Remove(sku))
            {
                Later(() => consumePurchaseSucceededEvent?.Invoke(new GooglePurchase(sku)));
            }
            else
            {
                Later(() => consumePurchaseFailedEvent?.Invoke("Item not owned"));
            }
        }

        static void Later(Action answer)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("GoogleIABManager");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<GoogleIABManager>();
            }
            instance.answers.Add(answer);
        }

        void Update()
        {
            List<Action> now = answers;
            answers = new List<Action>();
            foreach (Action answer in now)
            {
                answer();
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(instance, this))
            {
                instance = null;
            }
        }
    }
}
