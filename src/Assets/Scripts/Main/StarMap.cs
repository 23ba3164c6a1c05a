using System.Collections.Generic;

/// <summary>
/// The star goals of the levels: the scores that earn one, two and three stars.
/// </summary>
public partial class StarMap
{
	private readonly Dictionary<long, List<int>> mGoals = new Dictionary<long, List<int>>();

	/// Reads the star goals of the levels in play.
	public void Load(LevelsData levels)
	{
		mGoals.Clear();
		if (levels == null || levels.LevelsList == null)
			return;
		foreach (LevelData level in levels.LevelsList)
			if (level.StarGoals != null)
				mGoals[level.ID] = level.StarGoals;
	}

	/// The stars a score earns in a level: one per goal reached; a beaten level without goals
	/// earns one.
	public int GetStars(long levelId, int score)
	{
		List<int> goals;
		mGoals.TryGetValue(levelId, out goals);
		return StarsFor(goals, score);
	}

	/// The stars a score earns against star goals (none: one for any score).
	public static int StarsFor(List<int> goals, int score)
	{
		if (goals == null || goals.Count == 0)
			return score > 0 ? 1 : 0;
		int stars = 0;
		for (int i = 0; i < goals.Count; i++)
			if (score >= goals[i])
				stars = i + 1;
		return stars;
	}
}
