using System.Collections.Generic;

namespace Common.Tiles
{
	/// <summary>
	/// The tile editor's painting on the level in play: a square takes a palette entry and the
	/// board is built again from the level data. Painting a dispenser or consumer on one opens
	/// its settings instead.
	/// </summary>
	public static class TileEditUtil
	{
		public static void SetTile(int index, TileEditData data)
		{
			Grid grid = Globals.Grid;
			if (!grid.IsOnBoard(index))
				return;
			TileEditorController editor = DialogManager.Instance.GetActiveDialog<TileEditorController>("TileEditorDialog");
			ObstacleTile old = grid.GetObstacleTileAt(index);
			BoardTileType oldBoard = old == null ? BoardTileType.Normal : old.Type;

			if (old != null && data.Board == oldBoard && oldBoard == BoardTileType.Dispenser && editor != null)
			{
				DispenserOptionsController options = (DispenserOptionsController)DialogManager.Instance.Show("DispenserOptionsDialog");
				options.SetTile(old, editor.GetDispenserAt(index));
				return;
			}
			if (old != null && data.Board == oldBoard && oldBoard == BoardTileType.Consumer)
			{
				ConsumerOptionsController options = (ConsumerOptionsController)DialogManager.Instance.Show("ConsumerOptionsDialog");
				options.SetTile(old);
				return;
			}

			List<GameTileData> squares = grid.GetGridData();
			squares[index] = data.ToGridData();
			Rebuild(squares);

			if (editor == null)
				return;
			if (data.Board == BoardTileType.Dispenser)
				editor.CreateDispenser(index);
			else if (oldBoard == BoardTileType.Dispenser)
				editor.DestroyDispenser(index);
		}

		/// The square back to a plain one with a random tile.
		public static void ClearTile(int index)
		{
			Grid grid = Globals.Grid;
			if (!grid.IsOnBoard(index))
				return;
			List<GameTileData> squares = grid.GetGridData();
			squares[index] = new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.None, BoostType.Normal, true, string.Empty, false);
			Rebuild(squares);
		}

		// The level's grid is the painted board; the board is laid out and filled again from it.
		static void Rebuild(List<GameTileData> squares)
		{
			Level level = Globals.Level;
			level.Data.Grid = squares;
			level.Board.Clear();
			level.Board.Build(level.Data);
			level.Board.Fill();
		}
	}
}
