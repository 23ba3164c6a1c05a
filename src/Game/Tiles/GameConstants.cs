/// <summary>
/// Fixed numbers of the board.
/// </summary>
public static class GameConstants
{
	// Up, left, right, down: the primary directions of Gesture.Directions (see Direction).
	public const int NumOrthogonalDirections = 4;
}
