using System;
using System.Collections.Generic;

/// <summary>
/// Something the store sells (from the store data). It is paid for either in gems (a gem cost, spent
/// through the game server) or with money in the app store (its ProductID); buying it gives its
/// rewards, if the player meets its requirements.
/// </summary>
[Serializable]
public class StoreItem
{
    public int UniqueID;
    public string UniqueName;
    // Translation key of the name the player sees.
    public string NameKey;
    // The app store's product id of an item paid for with money; empty for a gem-priced item.
    public string ProductID;
    // The money price as the app store shows it (e.g. "$4.99").
    public string DisplayPrice;
    public List<RCR> Costs = new List<RCR>();
    public List<RCR> Rewards = new List<RCR>();
    public List<RCR> Requirements = new List<RCR>();

    public string GetLocalizedName()
    {
        return Translator.Instance.GetCopy(NameKey);
    }

    public int GetAmountOfCostType(RCRID id)
    {
        return AmountOf(Costs, id);
    }

    public int GetAmountOfRewardType(RCRID id)
    {
        return AmountOf(Rewards, id);
    }

    private static int AmountOf(List<RCR> list, RCRID id)
    {
        int amount = 0;
        for (int i = 0; i < list.Count; ++i)
        {
            if (list[i].ID == id)
            {
                amount += list[i].Quantity;
            }
        }
        return amount;
    }
}
