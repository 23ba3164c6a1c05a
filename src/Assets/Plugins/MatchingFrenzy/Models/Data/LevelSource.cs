/// <summary>
/// Where the level being played came from: the chapter map, a timed event (episode) or the level editor.
/// </summary>
public enum LevelSource
{
	Normal,
	Episode,
	Editor
}
