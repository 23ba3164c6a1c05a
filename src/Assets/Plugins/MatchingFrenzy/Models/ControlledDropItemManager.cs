/*
 * Holds one ControlledDropItem per controlled spawn type, plus two ColorLetter trackers: one for
 * normal letter spawns and one for the hint phase. It relays board events to them. HintPhaseActive
 * picks which letter tracker sees counts, removals and moves, and HandleActivateSolve switches to
 * the hint tracker. GetItemsToDrop builds each refill's list from a pending mercy tile,
 * carried-over drops and each type's own evaluation, and pushes any excess to the next refill.
 */
using System;
using System.Collections.Generic;

public class ControlledDropItemManager
{
	private Dictionary<GameTileType, ControlledDropItem> mDropItems =  new Dictionary<GameTileType, ControlledDropItem>();

	private List<GameTileType> mControlledTypes = new List<GameTileType>();

	private List<GameTileType> mPriorityDrops = new List<GameTileType>();

	private ControlledDropItem mColorLetters;

	private ControlledDropItem mColorHints;

	public GameTileType MercyTile;

	public bool HintPhaseActive;


	public ControlledDropItemManager()
	{}

	/// <summary>
	/// Only spawn entries that are not dispensers, are active, have Weight 0 and have a nonzero Max
	/// become controlled. Dictionary.Add throws on a second entry of the same type.
	/// </summary>
	public void Initialize(LevelData level) 
	{
		List<SpawnData> list = level.SpawnTiles;
		for (int i = 0; i < list.Count; i++)
		{
			if (list[i].IsDispenser)
			{
				continue;
			}
			if (!list[i].Active)
			{
				continue;
			}
			if (list[i].Weight != 0)
			{
				continue;
			}
			if (list[i].Max == 0)
			{
				continue;
			}
		
			this.mDropItems.Add(list[i].Type, new ControlledDropItem(list[i]));
			this.mControlledTypes.Add(list[i].Type);
		}
		SpawnData res = new SpawnData();
		res.Type = GameTileType.ColorLetter;
		// With LetterSpawnMaxTotal 0, Max is 0, so EvaluateItemDrop refuses at the Max check
		// unless a mercy tile is pending.
		res.Active = (level.GamePlay.LetterSpawnMaxTotal > 0);
		res.Max = level.GamePlay.LetterSpawnMaxTotal;
		res.MaxAtOnce = level.GamePlay.LetterSpawnMaxAtOnce;
		res.NetTileInterval = level.GamePlay.LetterSpawnNetTileInterval;
		res.GrossTileInterval = level.GamePlay.LetterSpawnGrossTileInterval;
		res.NetInterval = level.GamePlay.LetterSpawnNetMovesInterval;
		res.GrossInterval = level.GamePlay.LetterSpawnGrossMovesInterval;
		this.mColorLetters = new ControlledDropItem(res);
		SpawnData hintsRes = new SpawnData();
		hintsRes.Type = GameTileType.ColorLetter;
		hintsRes.Active = level.GamePlay.ColorLetterDrop;
		// The hint tracker's total cap is fixed at 100 rather than read from the level.
		hintsRes.Max = 100;
		hintsRes.MaxAtOnce = level.GamePlay.ColorLetterMaxAtOnce;
		hintsRes.NetTileInterval = level.GamePlay.ColorLetterNetTileInterval;
		hintsRes.GrossTileInterval = level.GamePlay.ColorLetterGrossTileInterval;
		hintsRes.NetInterval = level.GamePlay.ColorLetterNetMovesInterval;
		hintsRes.GrossInterval = level.GamePlay.ColorLetterGrossMovesInterval;
		this.mColorHints = new ControlledDropItem(hintsRes);

	}

	/// <summary>
	/// Of the two letter trackers, only the one for the current phase counts the board.
	/// </summary>
	public void SetInitialCounts()
	{
		for (int i = 0; i < this.mControlledTypes.Count; i++)
		{
			this.mDropItems[this.mControlledTypes[i]].CountExisting();
		}
		if (this.HintPhaseActive)
		{
			this.mColorHints.CountExisting();
		}
		else
		{
			this.mColorLetters.CountExisting();
		}
	}

	/// <summary>
	/// A controlled type takes precedence. Otherwise a lettered color tile is taken off the letter
	/// tracker for the current phase.
	/// </summary>
	public void RemoveTile(GameTile tile)
	{
		if (this.mDropItems.ContainsKey(tile.Type))
		{
			this.mDropItems[tile.Type].ItemRemoved(1);
		}else
		if (tile.IsColorTile && tile.Letter != LetterType.None)
		{
			if (this.HintPhaseActive)
			{
				this.mColorHints.ItemRemoved(1);
			}
			else
			{
				this.mColorLetters.ItemRemoved(1);
			}
		}

		// Item and ItemStrong tiles also report achievement progress on each removal.
		if (tile.Type == GameTileType.Item) {
			GameCenterManager.Instance.IncrementAndReportProgress ("YOUR_ACHIEVEMENT_ID_ITEM");
		} else if (tile.Type == GameTileType.ItemStrong) {
			GameCenterManager.Instance.IncrementAndReportProgress ("YOUR_ACHIEVEMENT_ID_ITEM_STRONG");
		}
	}

	public void HandleMove()
	{
		for (int i = 0; i < this.mControlledTypes.Count; i++)
		{
			this.mDropItems[this.mControlledTypes[i]].HandleMove();
		}
		if (this.HintPhaseActive)
		{
			this.mColorHints.HandleMove();
		}
		else
		{
			this.mColorLetters.HandleMove();
		}
	}

	public void ObjectiveMet(ObjectiveType obj)
	{
		GameTileType type = GameUtils.GetGameTileTypeFromObjectiveType(obj);
		if (type != GameTileType.None)
		{
			if (mDropItems.ContainsKey(type))
			{
				mDropItems[type].ObjectiveMet();
			}
		}
	}

	/// <summary>
	/// Each dispensed tile counts as one gross tile for every controlled type, which keeps their
	/// tile intervals moving.
	/// </summary>
	public void TallyDispenserPayload()
	{
		for (int i = 0; i < this.mControlledTypes.Count; i++)
		{
			this.mDropItems[this.mControlledTypes[i]].TallyOtherItemDrops(1);
		}
	}

	/// <summary>
	/// Example: with newDropCount 2 and dropTypes [A, B, C, D], D and then C move into
	/// mPriorityDrops and [A, B] is returned; the next call puts D and C first. Carried-over items
	/// already went through AddItem when they were chosen.
	/// </summary>
	public List<GameTileType> GetItemsToDrop(int newDropCount)
	{
		List<GameTileType> dropTypes = new List<GameTileType>();
		// A mercy tile drops here only if its type is controlled, but it is cleared either way.
		if (MercyTile != GameTileType.None)
		{
			if (mDropItems.ContainsKey(MercyTile))
			{
				dropTypes.Add(MercyTile);
				mDropItems[MercyTile].AddItem();
			}
			MercyTile = GameTileType.None;
		}
		dropTypes.AddRange(this.mPriorityDrops);
		this.mPriorityDrops.Clear();
		for (int i = 0; i < this.mControlledTypes.Count; i ++)
		{
			this.mDropItems[this.mControlledTypes[i]].EvaluateItemDrops(newDropCount, dropTypes);
		}

		if (dropTypes.Count > newDropCount)
		{
			for (int i = dropTypes.Count-1; i >= newDropCount; i--)
			{
				mPriorityDrops.Add(dropTypes[i]);
				dropTypes.RemoveAt(i);
			}
		}

		return dropTypes;
	}

	/// <summary>
	/// Color letters are paced here one tile at a time, apart from GetItemsToDrop. Nothing spawns
	/// once the level is won, and the hint tracker also needs its Data.Active flag.
	/// </summary>
	public bool CheckSpawnColorLetter()
	{
		if (Game.Instance.CurrentLevel.Goals.LevelWon)
		{
			return false;
		}
		if (HintPhaseActive)
		{
			if (!mColorHints.Data.Active)
			{
				return false;
			}
			return this.mColorHints.EvaluateItemDrop();
		}
		return this.mColorLetters.EvaluateItemDrop();
	}

	/// <summary>
	/// Letter counters are zeroed and the hint tracker starts from the letters already on the
	/// board, before the phase flag flips.
	/// </summary>
	public void HandleActivateSolve()
	{
		this.mColorLetters.Clear();
		this.mColorHints.CountExisting();

		this.HintPhaseActive = true;
	}
}
