/// <summary>
/// Where the game is: on the map, in a level, on an episode's map, or moving between them.
/// </summary>
public enum GameState
{
	Transition,
	Map,
	Level,
	Episode,
}
