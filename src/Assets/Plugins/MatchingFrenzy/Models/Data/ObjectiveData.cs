using System;

/// <summary>
/// One goal of a level: its type, how many, and for a collect goal the tile to collect.
/// </summary>
[Serializable]
public class ObjectiveData
{
	public ObjectiveType Type;

	public int Amount;

	public GameTileType Collect;

	public ObjectiveData() {}
}
