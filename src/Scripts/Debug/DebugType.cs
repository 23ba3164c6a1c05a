/// <summary>
/// Where a debug menu button applies: on the map, in a level, on an event (episode) map, or anywhere.
/// </summary>
public enum DebugType
{
	Any,
	Map,
	Game,
	Episode,
}
