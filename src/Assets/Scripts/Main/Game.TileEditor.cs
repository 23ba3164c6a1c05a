using UnityEngine;

public partial class Game
{
	/// The size of a board square of the level in play, in world units (as the board is scaled).
	public Vector2 GridDimensions
	{
		get
		{
			Layout board = CurrentLevel.Board;
			return board.Grid.SquareDimensions * board.InnerGridScale;
		}
	}
}
