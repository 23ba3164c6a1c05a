using System;
using System.Collections.Generic;

/// <summary>
/// A chapter (area) of the map: its markers in map order, and where its levels sit in the level
/// sequence (StartLevelIndex, LevelCount).
/// </summary>
[Serializable]
public class Chapter
{
	public List<ProgressPoint> Markers = new List<ProgressPoint>();

	public int StartLevelIndex;

	public int LevelCount;

	public AreaData Data;

	// Whether the player has been shown the chapter's special offer.
	public bool SeenSpecialOffer;

	public Chapter() {}
}
