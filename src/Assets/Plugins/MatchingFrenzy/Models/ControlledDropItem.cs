/*
 * Paces drops of one special tile kind. It counts moves and new tiles since its last drop, plus
 * how many items are on the board and how many have dropped in total. EvaluateItemDrop and
 * EvaluateItemDrops check the caps and pass the interval test to DropNewItem. Each drop goes
 * through AddItem, which resets the per-drop counters. When the gross move interval is reached,
 * the manager's MercyTile is set so that a later evaluation can force a drop.
 */
using System;
using System.Collections.Generic;

public class ControlledDropItem
{
	public SpawnData Data;

	/// <summary>
	/// Moves since the last drop. It is reset by drops, and also when the gross interval hands off
	/// to a mercy tile.
	/// </summary>
	public int GrossMovesCount;

	/// <summary>
	/// Moves made while the board was under MaxAtOnce; AddItem sets it back to 0.
	/// </summary>
	public int NetMovesCount;

	public int GrossTilesCount;

	public int NetTilesCount;

	public int Count;

	public int TotalCount;
    
    public bool Active;

	public ControlledDropItem(SpawnData data)
	{
		this.Data = data;
		this.GrossMovesCount = 0;
		this.NetMovesCount = 0;
		this.GrossMovesCount = 0;
		this.NetMovesCount = 0;
		this.Count = 0;
		this.TotalCount = 0;
        this.Active = true;
	}

	/// <summary>
	/// Adds to Count without zeroing it first. The ColorLetter kind counts any color tile that
	/// carries a letter instead of matching the type.
	/// </summary>
	public void CountExisting()
	{
		for (int i = 0; i < Globals.Grid.Size; i++)
		{
			if (this.Data.Type == GameTileType.ColorLetter)
			{
				if (Globals.Grid.IsValid(i) && Globals.Grid.GetGameTileAt(i).IsColorTile && Globals.Grid.GetGameTileAt(i).Letter != LetterType.None)
				{
					this.Count++;
				}
			}else
				if (Globals.Grid.IsValid(i) && Globals.Grid.GetGameTileAt(i).Type == this.Data.Type)
			{
				this.Count++;
			}
		}
	}

	public void Clear()
	{
		this.GrossMovesCount = 0;
		this.NetMovesCount = 0;
		this.GrossTilesCount = 0;
		this.NetTilesCount = 0;
		this.Count = 0;
		this.TotalCount = 0;
	}

	public void ItemRemoved(int count)
	{
		this.Count -= count;
		if (this.Count < 0)
		{
			this.Count = 0;
		}
	}

	/// <summary>
	/// Moves made while at the cap advance only the gross count, not the net interval.
	/// </summary>
	public void HandleMove()
	{
		if (this.Count < this.Data.MaxAtOnce)
		{
			this.NetMovesCount++;
		}
		this.GrossMovesCount++;
	}

	public void ResetTileCounts()
	{
		this.GrossTilesCount = 0;
		this.NetTilesCount = 0;
		this.NetMovesCount = 0;
	}

	public void AddItem()
	{
		this.Count++;
		this.TotalCount++;
		ResetTileCounts();
	}

	public void ObjectiveMet()
	{
		if (Data.StopWhenObjectiveIsMet)
		{
			Active = false;
		}
	}

	/// <summary>
	/// Evaluates one tile. A pending MercyTile of any type forces a drop before the Max check. At
	/// the MaxAtOnce cap the tile only adds to GrossTilesCount.
	/// </summary>
	public bool EvaluateItemDrop()
	{
        if (!Active)
        {
            return false;
        }
		if (Game.Instance.CurrentLevel.DropItemManager.MercyTile != GameTileType.None)
		{
			Game.Instance.CurrentLevel.DropItemManager.MercyTile = GameTileType.None;
			this.AddItem();
			return true;
		}
		if (this.TotalCount >= this.Data.Max)
		{
			return false;
		}
		if (this.Count >= this.Data.MaxAtOnce)
		{
			this.GrossTilesCount++;
			return false;
		}
		if (this.DropNewItem())
		{
			this.AddItem();
			this.GrossMovesCount = 0;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Evaluates newDropCount tiles and appends this type once per drop. AddItem resets the
	/// counters, so each further drop in the batch needs the thresholds met again, except with
	/// GrossInterval 0. Example: MaxAtOnce 3 and Count 1 with five tiles gives two drops, then the
	/// cap stops the rest.
	/// </summary>
	public void EvaluateItemDrops(int newDropCount, List<GameTileType> dropItems)
	{
        if (!Active)
        {
            return;
        }
		if (this.TotalCount >= this.Data.Max)
		{
			return;
		}
		if (this.Count >= this.Data.MaxAtOnce)
		{
			this.GrossTilesCount += newDropCount;
			return;
		}
		bool itemsDropped = false;
		for (int i = 0; i < newDropCount && this.TotalCount < this.Data.Max; i ++)
		{
			if (this.DropNewItem())
			{
				if (Game.Instance.CurrentLevel.DropItemManager.MercyTile != GameTileType.None)
				{
					Game.Instance.CurrentLevel.DropItemManager.MercyTile = GameTileType.None;
				}
				itemsDropped = true;
				dropItems.Add(this.Data.Type);
				this.AddItem();
			}
		}
		if (itemsDropped)
		{
			this.GrossMovesCount = 0;
		}
	}

	/// <summary>
	/// GrossInterval 0 drops on any tile below the cap, and 1 drops on the first tile after a move.
	/// A larger interval, once reached, resets the moves and sets MercyTile instead. Otherwise all
	/// three thresholds must hold: for example, GrossTileInterval 10, NetTileInterval 4 and
	/// NetInterval 2 need 10 tiles, 4 net tiles and 2 net moves since the last drop.
	/// </summary>
	public bool DropNewItem()
	{
		this.GrossTilesCount++;
		if (Count >= this.Data.MaxAtOnce)
		{
			return false;
		}
		if (this.Data.GrossInterval == 0)
		{
			if (!this.ConfirmDropWithLetterManager())
			{
				return false;
			}
			return true;
		}
		if (this.Data.GrossInterval == 1 && this.GrossMovesCount >= 1)
		{

			if (!this.ConfirmDropWithLetterManager())
			{
				return false;
			}
			this.GrossMovesCount = 0;
			return true;
		}
		if (this.GrossMovesCount >= this.Data.GrossInterval)
		{
			this.GrossMovesCount = 0;
			Game.Instance.CurrentLevel.DropItemManager.MercyTile = Data.Type;
			return false;
		}
		this.NetTilesCount++;
		if (this.GrossTilesCount >= this.Data.GrossTileInterval && this.NetTilesCount >= this.Data.NetTileInterval && this.NetMovesCount >= this.Data.NetInterval)
		{
			if (!this.ConfirmDropWithLetterManager())
			{
				return false;
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Only ColorLetter drops need approval, from the letter manager's hint or letter check
	/// depending on the phase; other types pass.
	/// </summary>
	private bool ConfirmDropWithLetterManager()
	{
		if (this.Data.Type == GameTileType.ColorLetter)
		{
			if (Game.Instance.CurrentLevel.DropItemManager.HintPhaseActive)
			{
				return Game.Instance.CurrentLevel.LetterManager.CheckDropHint();
			}
			else
			{
				return Game.Instance.CurrentLevel.LetterManager.CheckDropColorLetter();
			}
		}
		if (this.Data.Type == GameTileType.Snowball)
		{
			return true;
		}
		return true;
	}

	/// <summary>
	/// Adds qty gross tiles but at most one net tile. The net tile counts only when DropNewItem
	/// would have reached its threshold step, so the net count stays in step with that method.
	/// </summary>
	public void TallyOtherItemDrops(int qty)
	{
		this.GrossTilesCount += qty;
		if (this.Count >= this.Data.MaxAtOnce)
		{
			return;
		}
		if (this.Data.GrossInterval == 0)
		{
			return;
		}
		if (this.Data.GrossInterval == 1 && this.GrossMovesCount >= 1)
		{
			return;
		}
		if (this.GrossMovesCount >= this.Data.GrossInterval)
		{
			return;
		}
		this.NetTilesCount++;
	}

}
