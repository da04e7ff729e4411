/*
 * Defines the store-neutral product record and an abstract controller that platform back ends
 * extend. Subclasses start store requests and raise the protected callback delegates. Outside code
 * registers handlers only through the Add methods and can drop them all at once with
 * RemoveAllEventHander.
 */
using UnityEngine;

using System.Collections.Generic;

/// <summary>
/// Serializable lets Unity store and show IAPProduct instances, for example as inspector fields.
/// </summary>
[System.Serializable]
public class IAPProduct
{
    public string productId;
    public string productName;
    public string description;
    public string price;
    public string currencyCode;
    public bool isConsumable;
    public string productValue;
}

public abstract class IAPController : MonoBehaviour
{
    /// <summary>
    /// These are protected, so only subclasses invoke them. Each may be null when no handler is
    /// registered, so the caller must check before invoking.
    /// </summary>
    protected System.Action<List<IAPProduct>> OnRequestProductListCompleted;
    protected System.Action<string> OnRequestProductListFailed;
    protected System.Action<IAPProduct> OnPurchaseCompleted;
    protected System.Action<string> OnPurchaseFailed;
    protected System.Action<string> OnPurchaseOwned;
    protected System.Action<string> OnPurchaseCanceled;
    protected System.Action<string> OnRestoreFailed;
    protected System.Action OnRestoreFinished;

    //======================================================
    // PUBLIC
    //======================================================
    public abstract void Init(string androidPublicKey = "");

    public abstract bool CanMakePayment();

    public abstract void RequestProductList(string[] productIdList);

    public abstract void RequestProduct(string productId);

    public abstract void PurchaseProduct(string productId);

    public abstract void RestoreProduct(string[] productIdList = null);

    /// <summary>
    /// Removing and then adding makes registration idempotent: adding the same handler twice leaves
    /// one subscription. A null handler is ignored.
    /// </summary>
    public void AddRequestProductListSuccessfulEvent(System.Action<List<IAPProduct>> handler)
    {
        if (handler != null)
        {
            OnRequestProductListCompleted -= handler;
            OnRequestProductListCompleted += handler;
        }
    }

    /// <summary>
    /// Same remove-then-add pattern; this holds for every Add method below.
    /// </summary>
    public void AddRequestProductListFailedEvent(System.Action<string> handler)
    {
        if (handler != null)
        {
            OnRequestProductListFailed -= handler;
            OnRequestProductListFailed += handler;
        }
    }

    public void AddPurchaseSuccessfulEvent(System.Action<IAPProduct> handler)
    {
        if (handler != null)
        {
            OnPurchaseCompleted -= handler;
            OnPurchaseCompleted += handler;
        }
    }

    public void AddPurchaseFailedEvent(System.Action<string> handler)
    {
        if (handler != null)
        {
            OnPurchaseFailed -= handler;
            OnPurchaseFailed += handler;
        }
    }

    public void AddPurchaseOwnedEvent(System.Action<string> handler)
    {
        if (handler != null)
        {
            OnPurchaseOwned -= handler;
            OnPurchaseOwned += handler;
        }
    }

    /// <summary>
    /// OnPurchaseCanceled is registered here, but IAPAndroidController never raises it.
    /// </summary>
    public void AddPurchaseCanceledEvent(System.Action<string> handler)
    {
        if (handler != null)
        {
            OnPurchaseCanceled -= handler;
            OnPurchaseCanceled += handler;
        }
    }

    public void AddRestoreFailedEvent(System.Action<string> handler)
    {
        if (handler != null)
        {
            OnRestoreFailed -= handler;
            OnRestoreFailed += handler;
        }
    }

    public void AddRestoreFinishedEvent(System.Action handler)
    {
        if (handler != null)
        {
            OnRestoreFinished -= handler;
            OnRestoreFinished += handler;
        }
    }

    /// <summary>
    /// Clears every callback, including handlers registered by other callers.
    /// </summary>
    public void RemoveAllEventHander()
    {
        OnRequestProductListCompleted = null;
        OnRequestProductListFailed = null;
        OnPurchaseCompleted = null;
        OnPurchaseFailed = null;
        OnPurchaseOwned = null;
        OnPurchaseCanceled = null;
        OnRestoreFailed = null;
        OnRestoreFinished = null;
    }
}
