using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// In app purchase (IAP) store handler for easy implementation.
/// </summary>
public class IAPStoreHandler : MonoBehaviour {
	/// <summary>
	/// In app purchase ad removal ID.
	/// </summary>
	private const string ADS_REMOVAL_ID = "com.vgalretix.phantomblade.adsremoval";

	/// <summary>
	/// In app purchase android public key.
	/// </summary>
	private const string ANDROID_PUBLIC_KEY = "YOUR_ANDROID_PUBLIC_KEY";

	/*======================================================================*/
	// Variables
	/*======================================================================*/
	// Set on Editor
	//===========================
	public Canvas canvasRef;
	public GameObject loadingObjRef;

	// Private
	//===========================
	/* IAP controller */
	/// <summary>
	/// The IAP controller.
	/// </summary>
	private IAPController iapController;

	/// <summary>
	/// The product identifier list.
	/// </summary>
	private string[] productIdList;

	/// <summary>
	/// Indicator whether the user is restore purchase or not.
	/// </summary>
	private bool isRestoring;

	/// <summary>
	/// Indicator whether the user has restored any items or not.
	/// </summary>
	private bool hasItemRestored;

	/// <summary>
	/// Callback after the user purchases an item.
	/// </summary>
	private Action<bool> onPurchaseCallback;

	/// <summary>
	/// Callback after the user restores any items.
	/// </summary>
	private Action<bool> onRestoreCallback;

	/// <summary>
	/// Indicator whether the product list has been requested or not.
	/// </summary>
	private bool hasRequestedProductList;

	/// <summary>
	/// Callback after the product list requested.
	/// </summary>
	private Action<Action<bool>> onProductListRequested;

	/*======================================================================*/
	// Functions
	/*======================================================================*/

	/* Event callback */
	#region Response method
	/// <summary>
	/// Determine whether this instance is able to make payment.
	/// </summary>
	/// <returns><c>true</c> if this instance is able to make payment; otherwise, <c>false</c>.</returns>
	public bool IsAbleToMakePayment() {
		// If IAP controller is not available, return false
		if (iapController == null) {
			return false;
		}

		return iapController.CanMakePayment();
	}

	/// <summary>
	/// Purchase the ads removal.
	/// </summary>
	/// <param name="onPurchaseCallback">Callback to be executed after purchase is finished.</param>
	public void PurchaseAdsRemoval(Action<bool> onPurchaseCallback) {
		// If IAP controller is not available, do nothing
		if (iapController == null) {
			return;
		}

		// Make sure it's able to make payment
		if (iapController.CanMakePayment()) {
			// The callback and flags are stored before any request because the response handlers
			// read them. If payment is not possible, nothing happens and the callback is never
			// invoked.
			this.onPurchaseCallback = onPurchaseCallback;
			isRestoring = false;
			hasItemRestored = false;

			// If user has requested the product list before, start the purchase funnel
			// Otherwise, request the product list first before proceed and automatically start the purchase funnel
			if (hasRequestedProductList) {
				iapController.PurchaseProduct(ADS_REMOVAL_ID);
				ShowLoading(true);
			}
			else {
				// This method is stored and re-run with the same callback by
				// OnRequestProductListSuccess once the list arrives.
				onProductListRequested = PurchaseAdsRemoval;
				RequestProductList();
			}
		}
	}

	/// <summary>
	/// Restore all bought in app purchases.
	/// </summary>
	/// <param name="onRestoreCallback">Actions to be executed after resotore is finished.</param>
	public void RestoreInAppPurchases(Action<bool> onRestoreCallback) {
		// If IAP controller is not available, do nothing
		if (iapController == null) {
			return;
		}

		// Restore does not check CanMakePayment itself; only the first call, through
		// RequestProductList, does.
		this.onRestoreCallback = onRestoreCallback;
		isRestoring = true;
		hasItemRestored = false;

		// If user has requested the product list before, start the purchase funnel
		// Otherwise, request the product list first before proceed and automatically start the restore funnel
		if (hasRequestedProductList) {
			iapController.RestoreProduct(productIdList);
			ShowLoading(true);
		}
		else {
			onProductListRequested = RestoreInAppPurchases;
			RequestProductList();
		}
	}
	#endregion

	/* Listener callback - LifeCycle of a GUI */
	#region LifeCycle
	/// <summary>
	/// Called when the scene is started.
	/// </summary>
	void Awake() {
		// loadingObjRef must be assigned in the Editor before this runs. productIdList is set
		// after Init, which does not read it, but before any request or restore can use it.
		ShowLoading(false);

		// Initialize the class
		Init();

		// Set the product list id
		productIdList = new string[] { ADS_REMOVAL_ID };
	}
	#endregion

	/* Action & Events */
	#region Action or Event
	/// <summary>
	/// Initialize.
	/// </summary>
	public void Init() {
		// Get the IAP controller from GameObject
		// Initialize the IAP controller
		GetIAPController();

		// If IAP controller is not available, it should not break the game
		if (iapController == null) {
			return;
		}

		iapController.Init(ANDROID_PUBLIC_KEY);

		// Subscribe event listener
		AddIAPEventListeners();
	}

	/// <summary>
	/// Request the product list.
	/// </summary>
	public void RequestProductList() {
		// If IAP controller is not available, do nothing
		if (iapController == null) {
			return;
		}

		// Make sure it's able to make payment
		if (!iapController.CanMakePayment()) {
			ShowMessage("In-App Purchase", "Cannot make payment.");
			return;
		}

		// Get the product list
		iapController.RequestProductList(productIdList);
		ShowLoading(true);
	}

	/// <summary>
	/// Gets the IAP controller from game object.
	/// </summary>
	private void GetIAPController() {
		// Reuses an attached controller, so a second Init adds no extra component.
		iapController = GetComponent<IAPAndroidController>();

		// If no controller is attached to the game object, add it
		if (iapController == null) {
			iapController = gameObject.AddComponent<IAPAndroidController>();
		}
	}

	/// <summary>
	/// Adds the IAP event listeners.
	/// </summary>
	private void AddIAPEventListeners() {
		// The IAP controller will handle the response regarding in app purchases.
		// It's either success or failed so controller will pass the IAP product as argument on success and string on fail.

		// Request product list - onSuccess, onFailed
		iapController.AddRequestProductListSuccessfulEvent(OnRequestProductListSuccess);
		iapController.AddRequestProductListFailedEvent(OnRequestProductListFail);

		// Purchase - onSuccess, onFailed, onCancel, onOwned
		iapController.AddPurchaseSuccessfulEvent(OnPurchaseSuccess);
		iapController.AddPurchaseFailedEvent(OnPurchaseFail);
		iapController.AddPurchaseCanceledEvent(OnPurchaseCancel);
		iapController.AddPurchaseOwnedEvent(OnPurchaseOwned);

		// Restore - onFinished, onFailed
		iapController.AddRestoreFinishedEvent(OnRestoreFinished);
		iapController.AddRestoreFailedEvent(OnRestoreFailed);
	}

	/// <summary>
	/// Shows the loading.
	/// </summary>
	/// <param name="isShow">Whether the loading indicator is shown.</param>
	private void ShowLoading(bool isShow) {
		loadingObjRef.SetActive(isShow);
	}

	/// <summary>
	/// Callback after the product list has been retrieved.
	/// </summary>
	/// <param name="productList">The product list that user has requested.</param>
	void OnRequestProductListSuccess(List<IAPProduct> productList) {
		ShowLoading(false);

		if (onProductListRequested != null) {
			// Set only when a pending action exists, so a bare RequestProductList does not mark
			// the list as loaded. The re-run call sees true and goes straight to purchase or
			// restore.
			hasRequestedProductList = true;

			if (!isRestoring) {
				onProductListRequested(onPurchaseCallback);
			}
			else {
				// isRestoring decides which stored callback the pending action receives.
				onProductListRequested(onRestoreCallback);
			}

			// Clear out the event so it won't proceed again at all the next time
			onProductListRequested = null;
		}
	}

	/// <summary>
	/// Callback after the product list failed to retrieve.
	/// </summary>
	/// <param name="message">Error message</param>
	void OnRequestProductListFail(String message) {
		// The pending action is dropped without invoking the caller's callback.
		// hasRequestedProductList stays false, so the next call requests the list again.
		ShowLoading(false);
		ShowMessage("Retrieve Failed", message);

		// Clear out the event so it won't proceed again at all the next time
		onProductListRequested = null;
	}

	/// <summary>
	/// Successful purchase callback.
	/// </summary>
	/// <param name="product">Purchased product.</param>
	void OnPurchaseSuccess(IAPProduct product) {
		ShowLoading(false);

		// During a restore, a success only sets hasItemRestored; the restore message comes once
		// from OnRestoreFinished.
		if (string.Equals(product.productId, ADS_REMOVAL_ID)) {
			if (!isRestoring) {
				ShowMessage("Purchase Successful", "You have successfully removed advertisement.");
			}
			else {
				hasItemRestored = true;
			}

			// This can also run from OnRestoreFinished, so it must tolerate being called more than
			// once.
			PlayerManager.Instance.ActivateAdsRemoval();
		}

		// Invoked with true for any product id, including during a restore.
		if (onPurchaseCallback != null) {
			onPurchaseCallback(true);
		}
	}

	/// <summary>
	/// Failed purchase callback.
	/// </summary>
	/// <param name="message">Error message</param>
	void OnPurchaseFail(String message) {
		ShowLoading(false);
		ShowMessage("Purchase Failed", message);

		if (onPurchaseCallback != null) {
			onPurchaseCallback(false);
		}
	}

	/// <summary>
	/// Cancel purchase callback.
	/// </summary>
	/// <param name="message">Error message</param>
	void OnPurchaseCancel(String message) {
		ShowLoading(false);
		ShowMessage("Purchase Cancelled", message);

		if (onPurchaseCallback != null) {
			onPurchaseCallback(false);
		}
	}

	/// <summary>
	/// Owned purchase callback.
	/// </summary>
	/// <param name="message">Error message</param>
	void OnPurchaseOwned(String message) {
		// Try to restore again in case the item has already been purchased on the Google Play account and wasn't set as active in the app
		if (iapController != null) {
			// The purchase callback becomes the restore callback, so the buyer receives the
			// restore result.
			RestoreInAppPurchases(onPurchaseCallback);
		}
	}

	/// <summary>
	/// Restore finished callback.
	/// </summary>
	void OnRestoreFinished() {
		ShowLoading(false);

		if (hasItemRestored) {
			ShowMessage("Restore Complete", "You have successfully restored your in-app purchases.");
			PlayerManager.Instance.ActivateAdsRemoval();
		}
		else {
			ShowMessage("No Purchases", "Nothing to restore from in-app purchase.");
		}

		// The callback below gets true whenever the restore finished, even when nothing was
		// restored.
		isRestoring = false;
		hasItemRestored = false;

		if (onRestoreCallback != null) {
			onRestoreCallback(true);
		}
	}

	/// <summary>
	/// Restore failed callback.
	/// </summary>
	/// <param name="message">Error message</param>
	void OnRestoreFailed(String message) {
		ShowLoading(false);
		ShowMessage("Restore Failed", message);

		isRestoring = false;
		hasItemRestored = false;

		if (onRestoreCallback != null) {
			onRestoreCallback(false);
		}
	}

	/// <summary>
	/// Shows the message.
	/// </summary>
	/// <param name="title">Title of the message.</param>
	/// <param name="message">Message string to be displayed.</param>
	void ShowMessage(String title, String message) {
		MessageBox.ShowMessageOk(
			canvasRef,
			"Prefabs/Ui/Repeated/MessageBoxOk",
			title,
			message,
			(MessageEvent _event) => {
			// Any event from the box simply closes it.
			MessageBox.Close(_event);
		}
		);
	}
	#endregion
}
