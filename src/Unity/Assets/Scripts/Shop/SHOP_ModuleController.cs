using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One module of the shop ("ShopDialog"): a store item's row (its prefab named by the shop data) or
/// the "SHOP_Expand" row. ShopController lays the modules out: a Wide module takes a whole row of
/// Height; two narrow ones share a row, CenterOffset left and right of the middle. The large special
/// offer also counts down to the end of its deal.
/// </summary>
public class SHOP_ModuleController : DialogController
{
    public float CenterOffset = 0.0f;
    public float Height = 0.0f;
    public bool Wide = true;

    public Text ItemName;
    public Text Amount;
    public Text Price;
    public Text Timer;

    private StoreItem mItem;
    private DateTime mDealExpires;
    // The offer's event, told to the shop with its purchase (ShopController.BuyItemCallback).
    private string mSpecial = "none";
    private bool mCountingDown;

    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }

    public void LoadData(StoreDisplay display)
    {
        mItem = StoreManager.Instance.GetStoreItemByUniqueID(display.ItemID);

        if (mItem == null)
        {
            return;
        }

        if (ItemName != null)
        {
            ItemName.text = mItem.GetLocalizedName();
        }
        if (Amount != null)
        {
            int gems = mItem.GetAmountOfRewardType(RCRID.Gem);
            Amount.text = gems > 0 ? gems.ToString() : string.Empty;
        }
        if (Price != null)
        {
            int gemCost = mItem.GetAmountOfCostType(RCRID.Gem);
            Price.text = gemCost > 0 ? gemCost.ToString() : mItem.DisplayPrice;
        }
    }

    /// <summary>
    /// The special offer: its deal ends at dealExpires (UTC); special names the offer's event.
    /// </summary>
    public void LoadData(StoreDisplay display, DateTime dealExpires, string special)
    {
        mDealExpires = dealExpires;
        mSpecial = special;
        mCountingDown = Timer != null;
        LoadData(display);
        Update();
    }

    /// <summary>
    /// The item's buy button: the shop buys it on its spend path and hears how it went.
    /// </summary>
    public void HandleBuyButton()
    {
        ShopController shop = ModuleParent as ShopController;
        if (mItem == null || shop == null)
        {
            return;
        }
        PurchaseManager.Instance.RequestPurchase(mItem, shop.Path, (item, result) => shop.BuyItemCallback(item, result, mSpecial));
    }

    /// <summary>
    /// "SHOP_Expand": the shop shows its full list.
    /// </summary>
    public void HandleExpandButton()
    {
        ShopController shop = ModuleParent as ShopController;
        if (shop != null)
        {
            shop.HandleExpandButton();
        }
    }

    private void Update()
    {
        if (mCountingDown)
        {
            Timer.text = Utils.GetTimeSpanAsString(mDealExpires - DateTime.UtcNow);
        }
    }
}
