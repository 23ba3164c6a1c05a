using System;
using Billing;

/// <summary>
/// Buys store items, one at a time. A gem-priced item is bought from the game server, which spends
/// the player's gems. An item sold for money is paid for in the app store first, then its receipt
/// goes to the game server, which checks it and gives the gems. The server's answer comes back
/// through PurchaseValidator (AccountManager). The caller hears how it ended through its
/// PurchaseDelegate: UnableToFindProduct for a purchase that went through (as every caller reads it),
/// a failure otherwise. "PurchaseWaitDialog" is up while the purchase is under way. With too few gems
/// for a gem-priced item, the shop ("ShopDialog") offers the gem packs that make up the difference and
/// buys the item once one is bought. An item the app store declines shows "PurchaseFailDialog" with
/// its name; the other failures show "PurchaseErrorDialog".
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

        if (gemPriced && !Inventory.CanMakeTransaction(item))
        {
            Logger.Log("Too few gems for " + item.UniqueName + ": the shop offers gem packs", 1, LogTag.Store);
            ShopController shop = DialogManager.Instance.Show<ShopController>("ShopDialog");
            shop.SetData(item, () => RequestPurchase(item, path, callback), () =>
            {
                if (callback != null)
                {
                    callback(item, PurchaseRequestResult.PaymentDeclined);
                }
            }, path);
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
        if (result == PurchaseRequestResult.PaymentDeclined && flags == PurchaseRequestFlags.None)
        {
            // The app store declined the item.
            PurchaseFailController failed = DialogManager.Instance.Show<PurchaseFailController>("PurchaseFailDialog");
            if (failed != null)
            {
                failed.SetData(item, () => end());
                return;
            }
        }
        PurchaseErrorController error = DialogManager.Instance.Show<PurchaseErrorController>("PurchaseErrorDialog");
        if (error == null)
        {
            end();
            return;
        }
        error.SetData(end, result, flags);
    }
}
