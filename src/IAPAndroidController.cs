/*
 * Adapts the Prime31 GoogleIAB plugin to IAPController. Requests go out as GoogleIAB calls, and
 * results come back through GoogleIABManager events, subscribed in OnEnable and removed in
 * OnDisable. Each result is turned into IAPProduct data or a message string and handed to the
 * base-class callbacks. Product listing and restore both use queryInventory, so the shared
 * isRestoreProcess flag decides how an inventory result or failure is handled.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class IAPAndroidController : IAPController
{
    /// <summary>
    /// Stays false until billingSupportedEvent arrives; CanMakePayment reports this value.
    /// </summary>
    bool canMakePayment = false;
    /// <summary>
    /// RestoreProduct sets this flag, and RequestProductList, RequestProduct and both restore
    /// outcomes clear it. It tracks only the most recent query, so a listing request issued during
    /// a restore makes the restore result be read as a listing.
    /// </summary>
    bool isRestoreProcess = false;

    //======================================================
    // PUBLIC
    //======================================================
    public override void Init(string androidPublicKey = "")
    {
        // GoogleIAB.init returns nothing here; billing support is reported later through the
        // billing events.
        GoogleIAB.init(androidPublicKey);
    }

    public override bool CanMakePayment()
    {
        return canMakePayment;
    }

    public override void RequestProductList(string[] productIdList)
    {
        // Cleared so the coming inventory result is treated as a product listing.
        isRestoreProcess = false;
        GoogleIAB.queryInventory(productIdList);
    }

    public override void RequestProduct(string productId)
    {
        isRestoreProcess = false;
        // A single id is wrapped in a one-element array, so the result still arrives as a list
        // through OnRequestProductListCompleted.
        GoogleIAB.queryInventory(new string[] { productId });
    }

    public override void PurchaseProduct(string productId)
    {
        // The outcome arrives later through purchaseSucceededEvent or purchaseFailedEvent.
        GoogleIAB.purchaseProduct(productId);
    }

    public override void RestoreProduct(string[] productIdList = null)
    {
        // With a null list nothing is queried, and neither OnRestoreFinished nor OnRestoreFailed
        // fires.
        if (productIdList != null)
        {
            isRestoreProcess = true;
            GoogleIAB.queryInventory(productIdList);
        }
    }

    //======================================================
    // EVENT HANDLER
    //======================================================
    void OnAndroidBillingSupported()
    {
        canMakePayment = true;
    }

    void OnAndroidBillingNotSupported(string error)
    {
        canMakePayment = false;
    }

    void OnAndroidProductListReceived(List<GooglePurchase> purchasedList, List<GoogleSkuInfo> itemList)
    {
        if (!isRestoreProcess)
        {
            List<IAPProduct> list = new List<IAPProduct>();

            // Listing uses only the SKU details; purchasedList is ignored on this path.
            foreach (GoogleSkuInfo i in itemList)
            {
                IAPProduct iapProduct = new IAPProduct();
                iapProduct.productId = i.productId;
                iapProduct.productName = i.title;
                iapProduct.price = i.price;
                iapProduct.description = i.description;
                iapProduct.currencyCode = i.priceCurrencyCode;
                list.Add(iapProduct);
            }

            // An empty result counts as failure. For example, ids the store doesn't know yield
            // zero SKUs and reach OnRequestProductListFailed.
            if (list.Count > 0)
            {
                if (OnRequestProductListCompleted != null)
                {
                    OnRequestProductListCompleted(list);
                }
            }
            else
            {
                if (OnRequestProductListFailed != null)
                {
                    OnRequestProductListFailed("Failed to Retrieve Product List");
                }
            }
        }
        else
        {
            // Cleared before processing, so a later query defaults to listing.
            isRestoreProcess = false;
            // Each owned product is reported through OnPurchaseCompleted before OnRestoreFinished
            // fires.
            ProcessRestoreProductList(purchasedList);

            if (OnRestoreFinished != null)
            {
                OnRestoreFinished();
            }
        }
    }

    void OnAndroidRequestProductFailed(string error)
    {
        if (!isRestoreProcess)
        {
            if (OnRequestProductListFailed != null)
            {
                OnRequestProductListFailed("Unable to request product list from App Store. " + error);
            }
        }
        else
        {
            isRestoreProcess = false;

            if (OnRestoreFailed != null)
            {
                OnRestoreFailed(error);
            }
        }
    }

    public void OnAndroidPurchaseSuccessful(GooglePurchase transaction)
    {
        // A consumable is consumed first, and completion is then reported from
        // OnAndroidConsumeSuccessful, so the purchase is reported only once consumption succeeds.
        if (IsConsumable(transaction.productId))
        {
            GoogleIAB.consumeProduct(transaction.productId);
        }
        else
        {
            if (OnPurchaseCompleted != null)
            {
                // Only productId is filled in; the other IAPProduct fields stay null.
                IAPProduct iapProduct = new IAPProduct();
                iapProduct.productId = transaction.productId;
                OnPurchaseCompleted(iapProduct);
            }
        }
    }

    void OnAndroidPurchaseFailed(string error, int errorCode)
    {
        // Error code 7 goes to OnPurchaseOwned, and every other code goes to OnPurchaseFailed.
        if (errorCode == 7)
        {
            if (OnPurchaseOwned != null)
            {
                OnPurchaseOwned("Purchase Owned : " + error);
            }
        }
        else
        {
            if (OnPurchaseFailed != null)
            {
                OnPurchaseFailed("Purchase Unsuccessful. " + error);
            }
        }
    }

    public void OnAndroidConsumeSuccessful(GooglePurchase transaction)
    {
        if (OnPurchaseCompleted != null)
        {
            IAPProduct iapProduct = new IAPProduct();
            iapProduct.productId = transaction.productId;
            OnPurchaseCompleted(iapProduct);
        }
    }

    void OnAndroidConsumeFailed(string error)
    {
        if (OnPurchaseFailed != null)
        {
            // The plugin's error text is not passed on to the handler.
            OnPurchaseFailed("Consume Unsuccessful.");
        }
    }

    //======================================================
    // PRIVATE
    //======================================================
    void ProcessRestoreProductList(List<GooglePurchase> purchasedList)
    {
        // Uses the same consume-or-report rule as OnAndroidPurchaseSuccessful.
        for (int i = 0; i < purchasedList.Count; i++)
        {
            string productId = purchasedList[i].productId;

            if (IsConsumable(productId))
            {
                GoogleIAB.consumeProduct(productId);
            }
            else
            {
                if (OnPurchaseCompleted != null)
                {
                    IAPProduct iapProduct = new IAPProduct();
                    iapProduct.productId = productId;
                    OnPurchaseCompleted(iapProduct);
                }
            }
        }
    }

    bool IsConsumable(string productId)
    {
        return false;
    }

    //======================================================
    // UNITY
    //======================================================
    void OnEnable()
    {
        // The GoogleIABManager events are static, so each subscription here must be paired with
        // its removal in OnDisable. Otherwise a disabled or destroyed component would still
        // receive them.
        GoogleIABManager.billingSupportedEvent += OnAndroidBillingSupported;
        GoogleIABManager.billingNotSupportedEvent += OnAndroidBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent += OnAndroidProductListReceived;
        GoogleIABManager.queryInventoryFailedEvent += OnAndroidRequestProductFailed;
        GoogleIABManager.purchaseSucceededEvent += OnAndroidPurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent += OnAndroidPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent += OnAndroidConsumeSuccessful;
        GoogleIABManager.consumePurchaseFailedEvent += OnAndroidConsumeFailed;
    }

    void OnDisable()
    {
        GoogleIABManager.billingSupportedEvent -= OnAndroidBillingSupported;
        GoogleIABManager.billingNotSupportedEvent -= OnAndroidBillingNotSupported;
        GoogleIABManager.queryInventorySucceededEvent -= OnAndroidProductListReceived;
        GoogleIABManager.queryInventoryFailedEvent -= OnAndroidRequestProductFailed;
        GoogleIABManager.purchaseSucceededEvent -= OnAndroidPurchaseSuccessful;
        GoogleIABManager.purchaseFailedEvent -= OnAndroidPurchaseFailed;
        GoogleIABManager.consumePurchaseSucceededEvent -= OnAndroidConsumeSuccessful;
        GoogleIABManager.consumePurchaseFailedEvent -= OnAndroidConsumeFailed;
    }
}
