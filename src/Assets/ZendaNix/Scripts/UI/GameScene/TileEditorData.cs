using System.Collections.Generic;

namespace Common.Tiles
{
	/// <summary>
	/// The tile editor's palette, in button order: a random tile, the colours, the drop item,
	/// then the board squares (a hole and the obstacles).
	/// </summary>
	public class TileEditorData
	{
		public List<TileEditData> Tiles = new List<TileEditData>();

		public TileEditorData()
		{
			Tiles.Add(new TileEditData(BoardTileType.Normal, GameTileType.None, BoostType.Normal, "RandomTile"));
			foreach (GameTileType color in new[] { GameTileType.Red, GameTileType.Yellow, GameTileType.Green, GameTileType.Blue, GameTileType.Purple, GameTileType.Pink, GameTileType.Item })
				Tiles.Add(new TileEditData(BoardTileType.Normal, color, BoostType.Normal, GameUtils.GetSpriteNameForTileType(color)));
			foreach (BoardTileType board in new[] { BoardTileType.Empty, BoardTileType.Block, BoardTileType.Net, BoardTileType.Frozen, BoardTileType.Dispenser, BoardTileType.Consumer, BoardTileType.FireFly })
				Tiles.Add(new TileEditData(board, GameTileType.None, BoostType.Normal, board.ToString()));
		}
	}
}
