using System.Collections.Generic;

/// <summary>
/// What the board's tile types are (Game.Tiles): the six colours that match, and the special
/// pieces, which carry no letter.
/// </summary>
public class TileManager
{
	/// A tile type as the board knows it.
	public class TileInfo
	{
		public GameTileType Type;

		public TileInfo(GameTileType type)
		{
			Type = type;
		}
	}

	private readonly List<TileInfo> mColors = new List<TileInfo>
	{
		new TileInfo(GameTileType.Red),
		new TileInfo(GameTileType.Yellow),
		new TileInfo(GameTileType.Green),
		new TileInfo(GameTileType.Blue),
		new TileInfo(GameTileType.Purple),
		new TileInfo(GameTileType.Pink)
	};

	/// The colours, in the order the level editor lists them.
	public List<TileInfo> GetColors
	{
		get { return mColors; }
	}

	public bool IsColor(GameTileType type)
	{
		return mColors.Exists(c => c.Type == type);
	}

	/// Pieces that are not plain colours: boosts, drop items and the board's specials.
	public bool IsSpecial(GameTileType type)
	{
		return type != GameTileType.None && !IsColor(type) && type != GameTileType.ColorLetter;
	}
}
