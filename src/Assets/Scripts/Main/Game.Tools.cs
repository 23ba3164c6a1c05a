using System.Collections.Generic;

/// <summary>
/// The game's members for the developer tools: the chapter editor's view of the levels data (the
/// unordered list of the normal levels, the last chapter and level open to players, new level
/// IDs), the debug menu's shortcuts (beating the next level, the music theme, the four-finger
/// touch) and playing a level from the editor.
/// </summary>
public partial class Game
{
	/// The normal levels, in no order (LevelSequence gives the play order).
	public List<LevelData> LevelsList
	{
		get { return FullLevelsData.LevelsList; }
	}

	/// The last chapter open to players.
	public int LastChapter
	{
		get { return FullLevelsData.LastAreaIndex; }
		set { FullLevelsData.LastAreaIndex = value; }
	}

	/// The play order of the last level open to players.
	public int LastLevelIndex
	{
		get { return FullLevelsData.LastLevelIndex; }
	}

	/// The background music's theme (0 to 2), as the debug menu chooses it.
	public int MusicTheme { get; set; }

	/// An ID no level has yet: one past the highest of the normal levels and the level packs the
	/// editor has open.
	public long AssignNewLevelID()
	{
		long highest = 0;
		foreach (LevelData level in LevelsList)
			if (level.ID > highest)
				highest = level.ID;
		foreach (LevelsPackData pack in LevelEditor.Instance.PacksInMemory.Values)
			foreach (LevelData level in pack.LevelsList)
				if (level.ID > highest)
					highest = level.ID;
		return highest + 1;
	}

	/// Where a level is in the unordered list of normal levels; -1 when it is not there.
	public int GetLevelIndexFromUnorderedList(long levelId)
	{
		return LevelsList.FindIndex(level => level.ID == levelId);
	}

	public LevelData GetLevelDataFromUnorderedList(int index)
	{
		return index >= 0 && index < LevelsList.Count ? LevelsList[index] : null;
	}

	/// A level by its ID: a normal level, or one of a level pack the editor has open; null when
	/// there is none.
	public LevelData GetLevelDataByID(long levelId)
	{
		LevelData level = GetLevelDataFromUnorderedList(GetLevelIndexFromUnorderedList(levelId));
		if (level != null)
			return level;
		foreach (LevelsPackData pack in LevelEditor.Instance.PacksInMemory.Values)
		{
			level = pack.GetDataByID(levelId);
			if (level != null)
				return level;
		}
		return null;
	}

	/// Beats the level to play next, so the one after opens.
	public void UnlockCurrentLevel()
	{
		Progress.SaveLevelProgress(Progress.CurrentActiveLevel, 10000, 1, true);
		Progress.UpdateAllProgress();
		ResetMap();
	}

	/// Plays a level from the chapter editor (or again after quitting it).
	public void TransitionToEditorLevel(LevelData level)
	{
		StartLevel(level, LevelSource.Editor, null);
	}

	/// The developer's four-finger touch: it opens the debug menu; with the menu open (its "View
	/// Console" button) it shows or hides the debug console, the info overlay with the init log.
	public void HandleFourFingerTouch()
	{
		if (!DialogManager.Instance.IsActiveUI("DebugMainMenu"))
		{
			DialogManager.Instance.Show("DebugMainMenu");
			return;
		}
		if (DialogManager.Instance.IsActiveUI("MinInfoDialog"))
			DialogManager.Instance.Remove("MinInfoDialog");
		else
			DialogManager.Instance.Show("MinInfoDialog");
	}
}
