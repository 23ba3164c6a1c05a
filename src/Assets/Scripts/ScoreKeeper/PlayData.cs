using System;
using System.Collections.Generic;

/// <summary>
/// The record of one play of a level (kept while Game.DeepPlayData is on): the level and its
/// version, every move, and the results.
/// </summary>
[Serializable]
public class PlayData
{
	public long levelID;
	public int Version;
	public List<MoveData> Moves;
	public PlayResultsData Results;
}

/// <summary>
/// One move of a recorded play: the squares swapped and the tiles in them.
/// </summary>
[Serializable]
public class MoveData
{
	public int SelectedIndex;
	public int TargetIndex;
	public GameTileType SelectedTile;
	public GameTileType TargetTile;
	public float Time;

	public MoveData(Move move)
	{
		SelectedIndex = move.SelectedIndex;
		TargetIndex = move.TargetIndex;
		SelectedTile = move.SelectedTile;
		TargetTile = move.TargetTile;
		Time = Game.Instance.LevelTime;
	}
}

/// <summary>
/// How a recorded play ended.
/// </summary>
[Serializable]
public class PlayResultsData
{
	public int MoveCount;
	public float Time;
	public int Score;
	public int MovesRemaining;
	public int UnfilledLetters;
	public bool Win;
}
