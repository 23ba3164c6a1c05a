/// <summary>
/// An episode on the calendar: its schedule and its levels (the level pack of the event, tagged
/// "Episode<ID>"). The event's levels have the indices LevelIndexOffset + 1 on.
/// </summary>
public partial class Episode
{
	public EpisodeSchedule Schedule { get; private set; }

	private readonly LevelsPackData mLevels;

	public Episode(EpisodeSchedule schedule, int version)
	{
		Schedule = schedule;
		mLevels = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, "Episode" + schedule.EventID, version, AccessLevel.StartAtServer)
			?? new LevelsPackData();
	}

	public int LevelCount
	{
		get { return Schedule.LevelCount; }
	}

	/// The level index of the episode's n-th level (from 0).
	public int GetLevelIndexBySequence(int sequence)
	{
		return Schedule.LevelIndexOffset + 1 + sequence;
	}

	/// The data of the level at an index; null when the pack lacks it.
	public LevelData GetLevelDataAtIndex(int levelIndex)
	{
		int sequence = levelIndex - Schedule.LevelIndexOffset - 1;
		return sequence >= 0 && sequence < mLevels.LevelsList.Count ? mLevels.LevelsList[sequence] : null;
	}

	/// Where a level comes in the episode (from 0); -1 when it is not one of its levels.
	public int GetLevelSequenceById(long levelId)
	{
		return mLevels.GetIndexByID(levelId);
	}
}
