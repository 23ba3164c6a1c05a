using System;

/// <summary>
/// One square of a level's grid as the level data keeps it: the board square (Board, with the
/// obstacle's settings, e.g. a fire fly's state, and what lies beneath it), the tile in it (or a
/// random colour), its boost, a preset letter and whether the tile starts locked.
/// </summary>
[Serializable]
public class GameTileData
{
	public BoardTileType Board;

	public GameTileType Tile;

	public BoardTileType Under;

	public BoostType Boost;

	public bool Rand;

	public string Letter;

	public bool Locked;

	public int ObstacleSettings;

	public GameTileData() {}

	public GameTileData(BoardTileType board, GameTileType tile, BoardTileType under, BoostType boost, bool rand, string letter, bool locked)
	{
		Board = board;
		Tile = tile;
		Under = under;
		Boost = boost;
		Rand = rand;
		Letter = letter;
		Locked = locked;
	}
}
