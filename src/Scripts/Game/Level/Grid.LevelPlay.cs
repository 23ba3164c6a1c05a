using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board's squares in play: what each square is (a plain square, a hole, an obstacle) and
/// the obstacle on it.
/// </summary>
public partial class Grid
{
	private BoardTileType[] mBoard;
	private ObstacleTile[] mObstacles;

	BoardTileType[] Board
	{
		get
		{
			if (mBoard == null)
			{
				mBoard = new BoardTileType[Size];
				for (int i = 0; i < mBoard.Length; i++)
					mBoard[i] = BoardTileType.Normal;
			}
			return mBoard;
		}
	}

	ObstacleTile[] Obstacles
	{
		get { return mObstacles ?? (mObstacles = new ObstacleTile[Size]); }
	}

	/// What the square is: Normal, Empty (a hole) or an obstacle's type.
	public BoardTileType GetBoardAt(int index)
	{
		return IsOnBoard(index) ? Board[index] : BoardTileType.Empty;
	}

	public void SetBoardAt(int index, BoardTileType type)
	{
		if (IsOnBoard(index))
			Board[index] = type == BoardTileType.None ? BoardTileType.Normal : type;
	}

	/// A square of the board, not a hole.
	public bool IsPlayable(int index)
	{
		return IsOnBoard(index) && Board[index] != BoardTileType.Empty;
	}

	/// A square of the board with a tile on it.
	public bool IsValid(int index)
	{
		return IsPlayable(index) && GetGameTileAt(index) != null;
	}

	public ObstacleTile GetObstacleTileAt(int index)
	{
		return IsOnBoard(index) ? Obstacles[index] : null;
	}

	public void SetObstacleTileAt(int index, ObstacleTile obstacle)
	{
		if (!IsOnBoard(index))
			return;
		Obstacles[index] = obstacle;
		Board[index] = obstacle == null ? BoardTileType.Normal : obstacle.Type;
	}

	/// The tile cannot move: it is locked, or an obstacle holds it.
	public bool IsLockedOrBlocked(int index)
	{
		GameTile tile = GetGameTileAt(index);
		return (tile != null && tile.Locked) || GetObstacleTileAt(index) != null;
	}

	public int GetColOfIndex(int index)
	{
		return index % Width;
	}

	public int GetRowOfIndex(int index)
	{
		return index / Width;
	}

	/// The square is in the board's top row.
	public bool IsAtTop(int index)
	{
		return IsOnBoard(index) && index < Width;
	}

	/// World position of the square at a column (x) and row (y).
	public Vector3 GetPositionOf(Direction square)
	{
		return GetPositionOf(square.y * Width + square.x);
	}

	/// The square under a world position; -1 off the board.
	public int GetIndexAt(Vector3 position)
	{
		int col = Mathf.RoundToInt((position.x - Origin.x) / SquareDimensions.x);
		int row = Mathf.RoundToInt((Origin.y - position.y) / SquareDimensions.y);
		if (col < 0 || col >= Width || row < 0 || row >= Height)
			return -1;
		return row * Width + col;
	}

	/// The board as level data: each square and the tile on it (the level editor saves it).
	public List<GameTileData> GetGridData()
	{
		List<GameTileData> data = new List<GameTileData>();
		for (int i = 0; i < Size; i++)
		{
			GameTile tile = GetGameTileAt(i);
			ObstacleTile obstacle = GetObstacleTileAt(i);
			GameTileData square = new GameTileData(Board[i], tile == null ? GameTileType.None : tile.Type, BoardTileType.None,
				tile == null ? BoostType.Normal : tile.Boost, tile == null, tile == null || tile.Letter == LetterType.None ? string.Empty : tile.Letter.ToString(),
				tile != null && tile.Locked);
			if (obstacle != null)
				square.ObstacleSettings = obstacle is ConsumerObstacle consumer ? consumer.FlowerCount : obstacle.Health;
			data.Add(square);
		}
		return data;
	}
}
