using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The store's items and the time of the player's last purchase. The items come from the store data
/// (StoreData) and what the shop shows from the shop data (ShopData), both read by StartUp.
/// </summary>
public partial class StoreManager
{
    private const string kRecord = "Shop";
    private const string kLastPurchase = "LastPurchaseTime";

    private static StoreManager sInstance;

    private List<StoreItem> mItems = new List<StoreItem>();

    /// <summary>
    /// What the shop shows.
    /// </summary>
    public ShopData Shop { get; private set; }

    public static StoreManager Instance
    {
        get
        {
            if (sInstance == null)
            {
                sInstance = new StoreManager();
            }
            return sInstance;
        }
    }

    /// <summary>
    /// Reads the store's items and the shop's displays.
    /// </summary>
    public bool StartUp()
    {
        StoreData store = DataManager.Instance.GetData<StoreData>(DataType.Store, AccessLevel.StartAtServer);
        Shop = DataManager.Instance.GetData<ShopData>(DataType.Shop, AccessLevel.StartAtServer);
        if (store == null || store.Items == null || Shop == null)
        {
            return false;
        }
        mItems = new List<StoreItem>(store.Items);
        return true;
    }

    /// <summary>
    /// The special offer shown large on top of the shop, while it lasts (null when there is none);
    /// when the shop opened for an item, only an offer that gives the gems that item costs.
    /// </summary>
    public StoreDisplay GetLargeDisplayItem(out DateTime expires, StoreItem forItem)
    {
        expires = DateTime.MaxValue;
        if (Shop == null || Shop.LargeDisplay == null || Shop.LargeDisplayEndTime <= TimeKeeper.SafeUtcTime)
        {
            return null;
        }
        StoreItem offer = GetStoreItemByUniqueID(Shop.LargeDisplay.ItemID);
        if (offer == null || (forItem != null && offer.GetAmountOfRewardType(RCRID.Gem) + Inventory.Instance.CountOf(RCRID.Gem) < forItem.GetAmountOfCostType(RCRID.Gem)))
        {
            return null;
        }
        expires = Shop.LargeDisplayEndTime;
        return Shop.LargeDisplay;
    }

    public StoreItem GetStoreItemByUniqueID(int id)
    {
        return mItems.Find(item => item.UniqueID == id);
    }

    public StoreItem GetStoreItemByUniqueName(string name)
    {
        return mItems.Find(item => item.UniqueName == name);
    }

    /// <summary>
    /// How long ago the player last bought something; int.MaxValue seconds if never.
    /// </summary>
    public TimeSpan TimeSincePurchase
    {
        get
        {
            SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord, false);
            SaveLoadManager.SaveLoadField saved = record == null ? null : record.GetSaveLoadField(kLastPurchase, false);
            if (saved == null || string.IsNullOrEmpty(saved.String))
            {
                return TimeSpan.FromSeconds(int.MaxValue);
            }
            DateTime last = DateTime.Parse(saved.String, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            return DateTime.UtcNow - last;
        }
    }

    /// <summary>
    /// Notes that a purchase went through now (PurchaseManager).
    /// </summary>
    public void RecordPurchase()
    {
        SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord).GetSaveLoadField(kLastPurchase).String = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
        SaveLoadManager.Instance.RequestSave();
    }
}
