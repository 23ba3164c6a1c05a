/// <summary>
/// The player's saved result of a level: the best score (0 = not beaten) and star count.
/// </summary>
public class LevelSaveData
{
	public int Score;

	public int StarCount;
}
