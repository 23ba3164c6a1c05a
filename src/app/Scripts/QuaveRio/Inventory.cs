/*
 * Singleton holding one InventoryItem per RCRID, loaded from the "Player" record of a save file
 * with default counts and caps. Every change writes all counts back through Save. The first save
 * moves data from the legacy save file to the static one. Static helpers check requirements and
 * costs before deducting costs and granting rewards. Store purchases go through CanMakeTransaction
 * and then ProcessSuccess.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class Inventory
{
	#region INSTANCING
	private static Inventory _instance;
	/// <summary>
	/// Created lazily on first access; the constructor loads nothing, so Initialize must run before
	/// counts are meaningful.
	/// </summary>
	public static Inventory Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Inventory();
			}
			return _instance;
		}
	}
	/// <summary>
	/// LoadInventory adds an entry for every RCRID value, so lookups normally hit. AddInternal can
	/// still add entries.
	/// </summary>
	private Dictionary<RCRID, InventoryItem> mInventory = new Dictionary<RCRID, InventoryItem>();
	#endregion

	/// <summary>
	/// Clears first, so loading again does not fail on duplicate keys in Dictionary.Add. Any
	/// exception while loading is logged and reported as false.
	/// </summary>
	public bool Initialize()
	{
		Logger.Log("Init Inventory", LogTag.Default);
		mInventory.Clear ();
		
		try
		{
			LoadInventory();	
		}
		catch (Exception e)
		{
			Logger.Log("Inventory Failed to Load Data from Save Data: " + e, Logger.Type.Error, LogTag.Init);
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Reads the static file once the conversion flag is set, and otherwise the legacy file. Each
	/// enum value's field is looked up by its name, and a missing field gets GetDefault. The
	/// closing Save writes the counts back and, on the legacy path, sets the flag and switches to
	/// the static file.
	/// </summary>
	private void LoadInventory()
	{
		Logger.Log("Loading inventory", LogTag.Default);
		SaveLoadManager.SaveLoadFile saveLoadFile;
		if (SaveUtils.GetHasConvertedInventorySave())
		{
			saveLoadFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		}
		else
		{
			saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();
		}
		SaveLoadManager.SaveLoadRecord record = saveLoadFile.GetSaveLoadRecord ("Player", true);
		IEnumerable<RCRID> rcridValues = Utils.GetEnumValues<RCRID>();
		foreach (RCRID rcrid in rcridValues)
		{
			SaveLoadManager.SaveLoadField item = record.GetSaveLoadField (rcrid.ToString (), false);
			if (item != null)
			{
				mInventory.Add(rcrid, new InventoryItem(rcrid, item.Integer, GetMaximum(rcrid)));
			}
			else
			{
				mInventory.Add(rcrid, new InventoryItem(rcrid, GetDefault(rcrid), GetMaximum(rcrid)));
			}
		}
		Instance.Save ();
	}
	
	/// <summary>
	/// The items whose pending grants ResolveInventoryAdds checks.
	/// </summary>
	private List<RCRID> GetItemList()
	{
		return new List<RCRID>()
		{
			RCRID.Life,
			RCRID.InfiniteLifeHours,
			RCRID.NewId19,
			RCRID.PGBomb,
			RCRID.PGLineClear,
			RCRID.PGPurge,
			RCRID.PGStar,
			RCRID.PowerUpGuess,
			RCRID.PowerUpBreak,
			RCRID.PowerUpDrag,
			RCRID.PowerUpStar,
			RCRID.PowerUpSwap,
			RCRID.SolvePowerUpHint,
		};
	}
	
	/// <summary>
	/// Each listed item has a level save slot at INVENTORY_OFFSET plus its enum value. The last two
	/// digits of that slot's score are a pending quantity. For example, score 237 adds 37 and
	/// stores 300, so the next call sees 0 and skips it. The result maps each slot ID string to its
	/// new score. Any exception returns the entries gathered so far, and grants already added are
	/// kept.
	/// </summary>
	public Dictionary<string,int> ResolveInventoryAdds()
	{
		Dictionary<string, int> dic = new Dictionary<string, int>();
		
		try
		{
			List<RCRID> items = GetItemList();
			
			for(int i = 0; i < items.Count; i++)
			{				
				int levelId = Globals.INVENTORY_OFFSET+(int)items[i];
				LevelSaveData data = SaveUtils.GetLevelSaveData(levelId);
				int score = data.Score;
				
				int old = score % 100;
				if(old == 0)
				{
					continue;
				}

				Add(items[i], old);

				int startToGo = 100-old;
				dic.Add(levelId.ToString(), score+startToGo);
				SaveUtils.SaveLevelResults(levelId, score+startToGo, 0);
			}
		}
		catch
		{
			return dic;
		}
		
		return dic;
	}
	
	public bool StartUp()
	{
		return true;
	}

	/// <summary>
	/// Only Life starts above zero, at 5.
	/// </summary>
	private int GetDefault(RCRID id)
	{
		switch(id)
		{
			case RCRID.Life: return 5;
			case RCRID.Gem: return 0;
			case RCRID.Star: return 0;
			case RCRID.PowerUpGuess: return 0;
			case RCRID.PowerUpSwap: return 0;
			case RCRID.PowerUpBreak: return 0;
			case RCRID.PowerUpDrag: return 0;
			case RCRID.PowerUpStar: return 0;
			case RCRID.SolvePowerUpHint: return 0;
			default: return 0;
		}
	}
	
	/// <summary>
	/// A value of -1 means no cap, because InventoryItem treats any max of zero or less as
	/// unlimited. Life caps at 5 and the listed power-ups at 99.
	/// </summary>
	private int GetMaximum(RCRID id)
	{
		switch(id)
		{
			case RCRID.Life: return 5;
			case RCRID.Gem: return -1;
			case RCRID.Star: return -1;
			case RCRID.PowerUpGuess: return 99;
			case RCRID.PowerUpSwap: return 99;
			case RCRID.PowerUpBreak: return 99;
			case RCRID.PowerUpDrag: return 99;
			case RCRID.PowerUpStar: return 99;
			case RCRID.SolvePowerUpHint: return 99;
			case RCRID.InfiniteLifeHours: return -1;
			case RCRID.NewId19: return -1;
			default: return -1;
		}
		
	}
	
	public static bool Spend(RCRID costId, int costQty)
	{
		return Spend (costId, costQty, RCRID.None, 0);
	}

	/// <summary>
	/// The requirement is only checked, never consumed. The cost must be a real ID with enough
	/// stock. Only then is the cost removed, which also saves.
	/// </summary>
	public static bool Spend(RCRID costId, int costQty, RCRID requirementId, int requirementQty)
	{
		if (requirementId != RCRID.None)
		{
			if (!Instance.mInventory.ContainsKey(requirementId) || 
				Instance.mInventory[requirementId].Count < requirementQty)
			{
				return false;
			}
		}

		if (costId == RCRID.None)
		{
			return false;
		}

		if (!Instance.mInventory.ContainsKey(costId) || 
			Instance.mInventory[costId].Count < costQty)
		{
			return false;
		}

		Instance.Remove(costId, costQty);
		
		return true;
	}

	public static bool ProcessTransaction(RCRID rewardId, int rewardQty, RCRID costId, int costQty)
	{		
		Logger.Log("Warning! Transaction is being done without a StoreItem! Only use ProcessTransaction(StoreItem) in Onwords!", Logger.Type.Debug, LogTag.Default);
		return ProcessTransaction(new RCR(rewardId, rewardQty), new RCR(costId, costQty), null);
	}

	/// <summary>
	/// A null requirement or cost skips that check. The cost is removed before the reward is added,
	/// and the requirement is only checked.
	/// </summary>
	public static bool ProcessTransaction(RCR reward, RCR cost, RCR requirement)
	{
		
		if (requirement != null)
		{
			if (!Instance.mInventory.ContainsKey(requirement.ID) || 
				(Instance.mInventory[requirement.ID].Count < requirement.Quantity))
			{
				return false;
			}
		}
		
		if (cost != null)
		{
			if (!Instance.mInventory.ContainsKey(cost.ID) ||
				(Instance.mInventory[cost.ID].Count < cost.Quantity))
			{
				return false;
			}

			Instance.Remove(cost.ID, cost.Quantity);
		}
		
		if (reward != null)
		{
			Add(reward.ID, reward.Quantity);
		}
		
		return true;
	}
	
	/// <summary>
	/// Only checks; nothing is changed.
	/// </summary>
	public static bool CanMakeTransaction(StoreItem item)
	{
		if (!Instance.RequirementsMet(item)) {
			return false;
		}

		if (!Instance.CostsMet(item)) {
			return false;
		}
		
		return true;
	}
	
	#region StoreManager handling
	/// <summary>
	/// Deducts every cost and then grants every reward without checking again. Remove stops counts
	/// at zero, so callers check CanMakeTransaction first.
	/// </summary>
	public static void ProcessSuccess(StoreItem item)
	{
		Instance.DeductCosts(item);
		Instance.GiveRewardsInternal(item);
	}

	public static void ProcessFailure(StoreItem item)
	{
		Logger.Log("Store purchase failed -- read server output for reason", LogTag.Default);
	}
	#endregion
	
	#region StoreManager private functions
	/// <summary>
	/// Each requirement needs at least its quantity in stock; an empty list passes.
	/// </summary>
	private bool RequirementsMet(StoreItem item)
	{
		if (item.Requirements.Count == 0)
		{
			return true;
		}
		
		for (int i=0; i<item.Requirements.Count; i++)
		{
			RCR requirement = item.Requirements[i];
			if (!Instance.Contains(requirement.ID, requirement.Quantity))
			{
				return false;
			}
		}
		
		return true;
	}
	
	private bool CostsMet(StoreItem item)
	{
		if (item.Costs.Count == 0)
		{
			return true;
		}

		for (int i=0; i<item.Costs.Count; i++)
		{
			RCR cost = item.Costs[i];
			if (!Contains(cost.ID, cost.Quantity))
			{
				return false;
			}
		}

		return true;
	}
	
	/// <summary>
	/// Each Remove saves on its own. Gem costs are ignored by Remove.
	/// </summary>
	private void DeductCosts(StoreItem item)
	{
		for (int i=0; i<item.Costs.Count; i++)
		{
			Remove(item.Costs[i].ID, item.Costs[i].Quantity);
		}
	}
	
	public static void GiveRewards(StoreItem item)
	{
		Instance.GiveRewardsInternal(item);
	}

	/// <summary>
	/// Gem rewards are only reported to telemetry and not stored. Every other reward goes through
	/// AddInternal.
	/// </summary>
	private void GiveRewardsInternal(StoreItem item)
	{
		for (int i=0; i<item.Rewards.Count; i++)
		{
			Debug.Log("Adding reward: " + item.Rewards[i].ID + " Quanity: " + item.Rewards[i].Quantity);
			if (item.Rewards[i].ID == RCRID.Gem)
			{
				TelemetryManager.ProcessGainedGemEvent(item.Rewards[i].Quantity, ItemSource.Purchased);
			}
			else
			{
				AddInternal(item.Rewards[i].ID, item.Rewards[i].Quantity);
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Gems are never stored here. Non-purchase sources raise a reward event, and gems also raise a
	/// gem event, so a non-purchased gem is reported twice.
	/// </summary>
	public static void GiveBonusReward (RCRID id, int qty, ItemSource source, string sourceDetails = "")
	{		
		if (id != RCRID.Gem)
		{
			Instance.AddInternal(id, qty);
		}
		if (source != ItemSource.Purchased)
		{
			TelemetryManager.ProcessGainedRewardEvent(id, qty, source, sourceDetails);
		}
		if (id == RCRID.Gem)
		{
			TelemetryManager.ProcessGainedGemEvent(qty, source);
		}
	}
	
	public static bool Add(RCRID id, int qty)
	{
		return Instance.AddInternal(id, qty);
	}
	
	/// <summary>
	/// An unknown ID unlocks its power-up if it has one, then creates an item with the given
	/// quantity. The constructor does not clamp that quantity to the cap. A full item returns false
	/// with no change.
	/// </summary>
	private bool AddInternal(RCRID id, int qty)
	{		
		if(!mInventory.ContainsKey(id))
		{
			Logger.Log("Adding new Inventory Item "+id, Logger.Type.Verbose, LogTag.Default);
			PowerUpType powerUp =  GameUtils.RCRIDToBooster(id);
			if(powerUp != PowerUpType.None && !Game.Instance.PowerUps.IsPowerupUnlocked(powerUp))
			{
				Game.Instance.PowerUps.UnlockPowerUp(powerUp);
			}
			
			mInventory.Add(id, new InventoryItem(id, qty, GetMaximum(id)));

			return true;
		}
		
		if(mInventory[id].IsFull)
		{
			Logger.Log("Inventory Item "+id+" Is Full", Logger.Type.Verbose, LogTag.Default);
			return false;
		}
		
		Logger.Log("Adding "+qty+" to Inventory Item "+id, Logger.Type.Verbose, LogTag.Default);
		
		// These two IDs add time through LifeManager instead of raising the stored count.
		if(id == RCRID.InfiniteLifeHours)
		{
			LifeManager.Instance.AddInfiniteHours(qty);
		}
		else if (id == RCRID.NewId19)
		{
			LifeManager.Instance.AddInfiniteMinutes(qty);
		}
		else
		{
			mInventory[id].Add(qty);
		}
		
		Save ();
		
		return true;
	}
	
	/// <summary>
	/// Unknown IDs and Gem are ignored. Otherwise the count stops at zero and the inventory is
	/// saved.
	/// </summary>
	private void Remove(RCRID id, int qty)
	{
		if(!mInventory.ContainsKey(id) || id == RCRID.Gem)
		{
			return;
		}
		
         mInventory[id].Remove(qty);
		
		Save ();
	}
	
	public static void RemoveAll(RCRID id)
	{
		Instance.RemoveAllInternal(id);
	}
	
	private void RemoveAllInternal(RCRID id)
	{
		if(!mInventory.ContainsKey(id))
		{
			return;
		}
		
		mInventory[id].Count = 0;
		
		Save ();
	}
	
	public static void Fill(RCRID id)
	{
		Instance.FillInternal(id);
	}
	
	/// <summary>
	/// Only capped items can be filled; uncapped ones return false unchanged.
	/// </summary>
	private bool FillInternal(RCRID id)
	{
		if(!mInventory.ContainsKey(id) || mInventory[id].MaxCount <= 0)
		{
			return false;
		}
		
		mInventory[id].Count = mInventory[id].MaxCount;
		
		Save ();
		
		return true;
	}

	/// <summary>
	/// Once the flag is set, the static file is used. Before that, if a legacy file exists, the
	/// flag is set and the static file is used from then on. Each item's count is written under its
	/// ID name, and a save is then requested.
	/// </summary>
	public void Save()
	{
		SaveLoadManager.SaveLoadFile saveLoadFile;
		if (SaveUtils.GetHasConvertedInventorySave())
		{
			saveLoadFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
		}
		else
		{
			saveLoadFile = SaveLoadManager.Instance.GetSaveLoadFile();
			if (saveLoadFile != null)
			{
				SaveUtils.SetHasConvertedInventorySave();
				saveLoadFile = SaveLoadManager.Instance.GetStaticSaveLoadFile();
			}
		}
		if (saveLoadFile == null)
		{
			Logger.Log("Could not save Inventory", Logger.Type.Debug, LogTag.Default);
			return;
		}
		
		
		SaveLoadManager.SaveLoadRecord record = saveLoadFile.GetSaveLoadRecord("Player", true);
		
		if(record == null)
		{
			Logger.Log("Could not save Inventory", Logger.Type.Debug, LogTag.Default);
			return;
		}
		
		Logger.Log("*** SAVING INVENTORY ***", Logger.Type.Verbose, LogTag.Default);
		foreach(InventoryItem item in mInventory.Values)
		{
			Logger.Log("Saving: "+item.ID+" = "+item.Count, Logger.Type.Verbose, LogTag.Default);
			record.GetSaveLoadField(item.ID.ToString(), true).Integer = item.Count;
		}
		
		SaveLoadManager.Instance.RequestSave();
	}
	
	/// <summary>
	/// True only for a count above zero.
	/// </summary>
	public bool Contains(RCRID id)
	{
		return mInventory.ContainsKey(id) && (mInventory[id].Count > 0);
	}
	
	/// <summary>
	/// True when the stock is at least the count asked for; for example, 3 in stock and 3 asked
	/// gives true.
	/// </summary>
	public bool Contains(RCRID id, int count)
	{
		return mInventory.ContainsKey(id) && !(mInventory[id].Count < count);
	}
	
	public int CountOf(RCRID id)
	{
		if(!mInventory.ContainsKey(id))
		{
			return 0;
		}
		
		return mInventory[id].Count;
	}
	
	/// <summary>
	/// Returns 0 for an unknown ID, unlike the -1 that GetMaximum uses for uncapped items.
	/// </summary>
	public int MaxOf(RCRID id)
	{
		if(!mInventory.ContainsKey(id))
		{
			return 0;
		}

		return mInventory[id].MaxCount;
	}
	
	/// <summary>
	/// An unknown ID is never full.
	/// </summary>
	public bool IsFull(RCRID id)
	{
		if(!mInventory.ContainsKey(id))
		{
			return false;
		}
		
		return mInventory[id].IsFull;
	}
	
	public void PrintInventory()
	{
		StringBuilder sb = new StringBuilder(" --- CURRENT INVENTORY ---\n");
		foreach(InventoryItem i in mInventory.Values)
		{
			sb.AppendLine(i.ToString());
		}
		Logger.Log(sb.ToString(), LogTag.Default);
	}
}
