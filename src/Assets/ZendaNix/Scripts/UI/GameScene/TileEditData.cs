using UnityEngine;

namespace Common.Tiles
{
	/// <summary>
	/// One entry of the tile editor's palette: what a painted square becomes (its board square,
	/// the tile in it, its boost; no tile is a random colour) and the picture on its button.
	/// </summary>
	public class TileEditData
	{
		public BoardTileType Board;
		public GameTileType Tile;
		public BoostType Boost;
		public Sprite Image;

		public TileEditData(BoardTileType board, GameTileType tile, BoostType boost, string sprite)
		{
			Board = board;
			Tile = tile;
			Boost = boost;
			Image = ResourceManager.GetSprite(sprite);
		}

		/// The square as level data.
		public GameTileData ToGridData()
		{
			return new GameTileData(Board, Tile, BoardTileType.None, Boost, Tile == GameTileType.None, string.Empty, false);
		}
	}
}
