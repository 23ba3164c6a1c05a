// Stand-ins, until the branches meet, for what the map (Game.Map.cs, EpisodeManager.Map.cs,
// TutorialManager.Map.cs) writes in its own files with the same signatures. The tools call them;
// delete this file once those are merged.
using System.Collections.Generic;

public partial class Game
{
	public List<Chapter> ChapterList
	{
		get { return Progress.Chapters; }
	}

	public void UnlockAllLevels()
	{
		GameUtils.UnlockAllLevels();
	}
}

public partial class EpisodeManager
{
	public void ParseCurrentAndUpcoming()
	{
		StartUp();
	}

	public void BeatAllLevels()
	{
	}
}

public partial class TutorialManager
{
	public void SaveUsedTutorials(bool reset)
	{
	}

	public void RefreshTutorials()
	{
	}
}
