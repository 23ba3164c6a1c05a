using System;

/// <summary>
/// How a tile type drops into a level: by weight among the colours, or (weight 0) as a controlled
/// drop with a total Max, at most MaxAtOnce on the board, and move and tile intervals between drops
/// (see ControlledDropItem). A dispenser's spawn data sits at its grid index and puts out PayloadType.
/// </summary>
[Serializable]
public class SpawnData
{
	public GameTileType Type;

	public bool Active;

	public int Weight;

	public int Max;

	public int MaxAtOnce;

	public int NetTileInterval;

	public int GrossTileInterval;

	public int NetInterval;

	public int GrossInterval;

	public bool StopWhenObjectiveIsMet;

	public bool IsDispenser;

	public int DispenserIndex;

	public DispenseType PayloadType;

	public bool StartDispenserFull;

	public SpawnData() {}

	/// <summary>
	/// A dispenser at the grid index, putting out payload every interval tiles, amount at a time.
	/// </summary>
	public SpawnData(int index, DispenseType payload, int interval, int amount)
	{
		IsDispenser = true;
		Active = true;
		DispenserIndex = index;
		PayloadType = payload;
		GrossTileInterval = interval;
		MaxAtOnce = amount;
	}
}
