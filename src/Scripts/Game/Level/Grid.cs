using UnityEngine;

/// <summary>
/// The board's squares, numbered row by row from the top left, and the tile on each.
/// </summary>
public partial class Grid
{
	public int Width;
	public int Height;
	// The size of a square in world units, and the world position of the top left square.
	public Vector2 SquareDimensions = Vector2.one;
	public Vector3 Origin;

	private readonly GameTile[] mTiles;

	public Grid(int width, int height)
	{
		Width = width;
		Height = height;
		mTiles = new GameTile[width * height];
	}

	public int Size
	{
		get { return Width * Height; }
	}

	public bool IsOnBoard(int index)
	{
		return index >= 0 && index < Size;
	}

	/// The square next to this one in a direction (y down the board); -1 off the board.
	public int GetIndexRelativeTo(int index, Direction d)
	{
		int col = index % Width + d.x;
		int row = index / Width + d.y;
		if (!IsOnBoard(index) || col < 0 || col >= Width || row < 0 || row >= Height)
			return -1;
		return row * Width + col;
	}

	/// World position of a square's centre.
	public Vector3 GetPositionOf(int index)
	{
		int col = index % Width;
		int row = index / Width;
		return new Vector3(Origin.x + col * SquareDimensions.x, Origin.y - row * SquareDimensions.y, Origin.z);
	}

	public GameTile GetGameTileAt(int index)
	{
		return IsOnBoard(index) ? mTiles[index] : null;
	}

	public void SetGameTileAt(int index, GameTile tile)
	{
		if (IsOnBoard(index))
			mTiles[index] = tile;
	}
}
