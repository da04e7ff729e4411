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

        /// <summary>
        /// Every product here reports a fixed price and currency, with its id as title and
        /// description, where the real plug-in passes on the details the store lists for that
        /// product.
        /// </summary>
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
            GoogleIABManager.Store.Init();
        }

        public static void queryInventory(string[] skus)
        {
            GoogleIABManager.Store.QueryInventory(skus);
        }

        public static void purchaseProduct(string sku)
        {
            GoogleIABManager.Store.Purchase(sku);
        }

        public static void consumeProduct(string sku)
        {
            GoogleIABManager.Store.Consume(sku);
        }

        // For tests only: makes the store take payment for sku (paid), or forget it was ever bought (not paid).
        public static void SetPaidForTest(string sku, bool paid)
        {
            GoogleIABManager store = GoogleIABManager.Store;
            if (paid)
            {
                store.paid.Add(sku);
            }
            else
            {
                store.paid.Remove(sku);
                store.owned.Remove(sku);
            }
        }
    }

    // The store, on a hidden object made on demand (so it starts afresh with each run): raises its answers from its Update.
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

        static GoogleIABManager instance;
        internal HashSet<string> paid = new HashSet<string>();
        internal HashSet<string> owned = new HashSet<string>();
        List<Action> answers = new List<Action>();

        internal static GoogleIABManager Store
        {
            get
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("GoogleIABManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<GoogleIABManager>();
                }
                return instance;
            }
        }

        internal void Init()
        {
            answers.Add(() => billingSupportedEvent?.Invoke());
        }

        internal void QueryInventory(string[] skus)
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
            answers.Add(() => queryInventorySucceededEvent?.Invoke(purchases, skuInfos));
        }

        internal void Purchase(string sku)
        {
            if (owned.Contains(sku))
            {
                answers.Add(() => purchaseFailedEvent?.Invoke("Item Already Owned", 7));
            }
            else if (paid.Contains(sku))
            {
                owned.Add(sku);
                answers.Add(() => purchaseSucceededEvent?.Invoke(new GooglePurchase(sku)));
            }
            else
            {
                answers.Add(() => purchaseFailedEvent?.Invoke("User canceled", 1));
            }
        }

        internal void Consume(string sku)
        {
            if (owned.Remove(sku))
            {
                answers.Add(() => consumePurchaseSucceededEvent?.Invoke(new GooglePurchase(sku)));
            }
            else
            {
                answers.Add(() => consumePurchaseFailedEvent?.Invoke("Item not owned"));
            }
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
    }
}
