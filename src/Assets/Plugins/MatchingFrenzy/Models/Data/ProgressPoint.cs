using System;

/// <summary>
/// A marker on the map: a level (Id = the level's ID), a theme's progress marker (Id from its pie
/// and slice, see GameUtils.CalculateSliceId), a portal or an event's level, with the player's
/// state of it.
/// </summary>
[Serializable]
public class ProgressPoint
{
	public long Id;

	public MapMarkerType Type;

	public bool Locked;

	public bool Complete;

	// The map's pie (group of six theme slices) and slice the marker belongs to.
	public int Pie;

	public int Slice;

	public LifeFocusType Theme;

	// The level's place in the play order.
	public int LevelIndex;

	public ProgressPoint() {}

	public ProgressPoint(long id, MapMarkerType type)
	{
		Id = id;
		Type = type;
	}

	public ProgressPoint(long id, MapMarkerType type, bool locked, bool complete)
	{
		Id = id;
		Type = type;
		Locked = locked;
		Complete = complete;
	}
}
