using System;
using Billing;

/// <summary>
/// Buys store items, one at a time. A gem-priced item is bought from the game server, which spends
/// the player's gems. An item sold for money is paid for in the app store first, then its receipt
/// goes to the game server, which checks it and gives the gems. The server's answer comes back
/// through PurchaseValidator (AccountManager). The caller hears how it ended through its
/// PurchaseDelegate: UnableToFindProduct for a purchase that went through (as every caller reads it),
/// a failure otherwise. "PurchaseWaitDialog" is up while the purchase is under way.
/// </summary>
public class PurchaseManager
{
    private static PurchaseManager sInstance;

    // The purchase under way.
    private StoreItem mItem;
    private SpendPath mPath;
    private PurchaseDelegate mCallback;
    private string mTransactionID;

    public static PurchaseManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new PurchaseManager();
            }
            return sInstance;
        }
    }

    public void RequestPurchase(StoreItem item, SpendPath path, PurchaseDelegate callback)
    {
        if (item == null)
        {
            Fail(null, callback, PurchaseRequestResult.InvalidStoreItemID, PurchaseRequestFlags.PreRequest);
            return;
        }

        if (mItem != null)
        {
            PurchaseRequestResult busy = mItem.UniqueID == item.UniqueID ? PurchaseRequestResult.ExistingPurchasePending : PurchaseRequestResult.DifferentPurchaseInProgress;
            Fail(item, callback, busy, PurchaseRequestFlags.PreRequest);
            return;
        }

        bool gemPriced = item.GetAmountOfCostType(RCRID.Gem) > 0;
        if (!gemPriced && string.IsNullOrEmpty(item.ProductID))
        {
            Fail(item, callback, PurchaseRequestResult.InvalidStoreItemID, PurchaseRequestFlags.PreRequest);
            return;
        }

        Logger.Log("Purchase of " + item.UniqueName + " (" + path + ") started", 1, LogTag.Store);
        mItem = item;
        mPath = path;
        mCallback = callback;
        mTransactionID = null;
        DialogManager.Instance.Show("PurchaseWaitDialog");

        if (gemPriced)
        {
            PostToServer(null);
        }
        else
        {
            AppStore.Purchase(item.ProductID, HandleAppStoreAnswer);
        }
    }

    private void HandleAppStoreAnswer(BillingPurchase purchase)
    {
        if (purchase.Response != BillingResponse.Paid)
        {
            Finish(PurchaseRequestResult.PaymentDeclined, PurchaseRequestFlags.None);
            return;
        }

        mTransactionID = purchase.TransactionId;
        PostToServer(purchase.Receipt);
    }

    // The game server spends the gems or checks the receipt, and answers through PurchaseValidator.
    private void PostToServer(string certificate)
    {
        AccountManager.Instance.PostPurchase(mItem.UniqueID, certificate, mTransactionID);
    }

    /// <summary>
    /// The game server's answer to the purchase of the item (AccountManager).
    /// </summary>
    public void PurchaseValidator(bool success, int itemID, bool needsRetry, string transactionID, string certificate = null)
    {
        if (mItem == null || mItem.UniqueID != itemID)
        {
            Logger.Log("Server answered a purchase not under way: item " + itemID + " transaction " + transactionID, 3, LogTag.Store);
            return;
        }

        if (!success)
        {
            PurchaseRequestFlags flags = PurchaseRequestFlags.FromRedServer | (needsRetry ? PurchaseRequestFlags.WillRetry : PurchaseRequestFlags.None);
            Finish(needsRetry ? PurchaseRequestResult.ExistingPurchasePending : PurchaseRequestResult.PaymentDeclined, flags);
            return;
        }

        Inventory.ProcessSuccess(mItem);
        StoreManager.Instance.RecordPurchase();
        Finish(PurchaseRequestResult.UnableToFindProduct, PurchaseRequestFlags.None);
    }

    private void Finish(PurchaseRequestResult result, PurchaseRequestFlags flags)
    {
        StoreItem item = mItem;
        PurchaseDelegate callback = mCallback;
        Logger.Log("Purchase of " + item.UniqueName + " (" + mPath + ") ended: " + result, 1, LogTag.Store);
        mItem = null;
        mCallback = null;
        mTransactionID = null;
        DialogManager.Instance.Remove("PurchaseWaitDialog");

        if (result != PurchaseRequestResult.UnableToFindProduct)
        {
            Fail(item, callback, result, flags);
        }
        else if (callback != null)
        {
            callback(item, result);
        }
    }

    private void Fail(StoreItem item, PurchaseDelegate callback, PurchaseRequestResult result, PurchaseRequestFlags flags)
    {
        Logger.Log("Purchase failed: " + result + " (" + flags + ")", 3, LogTag.Store);
        Action end = () =>
        {
            if (callback != null)
            {
                callback(item, result);
            }
        };
        PurchaseErrorController error = DialogManager.Instance.Show<PurchaseErrorController>("PurchaseErrorDialog");
        if (error == null)
        {
            end();
            return;
        }
        error.SetData(end, result, flags);
    }
}
