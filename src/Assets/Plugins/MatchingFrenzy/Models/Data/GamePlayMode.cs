/// <summary>
/// What ends a level's play (GamePlayData.Mode): running out of moves.
/// </summary>
public enum GamePlayMode
{
	Moves
}
