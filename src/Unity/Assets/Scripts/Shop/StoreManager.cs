using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The store's items and the time of the player's last purchase. The items come from the store data
/// (StoreData, read by StartUp through the DataManager: not here yet).
/// </summary>
public class StoreManager
{
    private const string kRecord = "Shop";
    private const string kLastPurchase = "LastPurchaseTime";

    private static StoreManager sInstance;

    private List<StoreItem> mItems = new List<StoreItem>();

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
