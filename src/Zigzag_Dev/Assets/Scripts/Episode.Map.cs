using System;
using System.Collections.Generic;

/// <summary>
/// An episode's details (name, kind, colours: the event's details file, "Episodes_<name>"), its
/// times on the calendar and the player's progress in it. A completion event counts each level's
/// best score; a marathon counts one run through its levels, kept in the event's progress file
/// ("Episodes_Progress<ID>"), which a lost level starts over.
/// </summary>
public partial class Episode
{
	private const string kSeenRecord = "EpisodesSeen";

	private EpisodeDetailsData mData;
	private EpisodeProgressData mProgress;

	public int Id
	{
		get { return Schedule.EventID; }
	}

	public EpisodeDetailsData Data
	{
		get
		{
			if (mData == null)
			{
				string name = EpisodeManager.Instance.Data == null ? null : EpisodeManager.Instance.Data.GetLatestEpisodeDetailsName(Id);
				// Cached after the first read. When no details file can be had, this falls back to
				// default details for the Id, so Data is never null.
				mData = DataManager.Instance.GetInstanceData<EpisodeDetailsData>(DataType.Episodes, string.IsNullOrEmpty(name) ? "Episode" + Id : name, 0, AccessLevel.StartAtServer)
					?? new EpisodeDetailsData(Id);
			}
			return mData;
		}
	}

	/// The event's title; a '^' breaks it into lines.
	public string DisplayName
	{
		// A null Name reads as empty.
		get { return (Data.Name ?? string.Empty).Replace('^', '\n'); }
	}

	public DateTime Start
	{
		get { return EpisodeManager.GetDateFromDay(Schedule.StartDay); }
	}

	public DateTime End
	{
		// End is the start of the day after the last one: StartDay 10 with Duration 7 ends at day
		// 17's date.
		get { return EpisodeManager.GetDateFromDay(Schedule.StartDay + Schedule.Duration); }
	}

	public TimeSpan TimeRemaining
	{
		get { return End - TimeKeeper.SafeUtcTime; }
	}

	public TimeSpan TimeUntilStart
	{
		get { return Start - TimeKeeper.SafeUtcTime; }
	}

	public bool IsMarathon
	{
		get { return Data.Type == EpisodeType.Marathon; }
	}

	/// The player has been shown the event's alert once.
	public bool Seen
	{
		get
		{
			SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kSeenRecord, false);
			// The player has seen the event when the EpisodesSeen record has a field named by the
			// Id. Setting Seen to false does nothing, so it cannot be unset here.
			return record != null && record.GetSaveLoadField(Id.ToString(), false) != null;
		}
		set
		{
			if (value)
				SaveUtils.SaveEpisodeSeen(Id);
		}
	}

	/// This occurrence's progress: the marathon run and whether the reward was given.
	public EpisodeProgressData Progress
	{
		get
		{
			if (mProgress == null)
			{
				mProgress = DataManager.Instance.GetInstanceData<EpisodeProgressData>(DataType.Episodes, ProgressTag, 0, AccessLevel.PDPOnly);
				// Progress saved under another LevelIndexOffset belongs to an earlier occurrence;
				// it is dropped and a fresh record begins.
				if (mProgress == null || mProgress.Offset != Schedule.LevelIndexOffset)
					mProgress = new EpisodeProgressData(Schedule.LevelIndexOffset, Id);
			}
			return mProgress;
		}
	}

	public bool RewardReceived
	{
		get { return Progress.RewardCollected; }
	}

	private string ProgressTag
	{
		get { return "Progress" + Id; }
	}

	public void SaveProgress()
	{
		DataManager.Instance.SaveUnversionedInstanceData(DataType.Episodes, ProgressTag, Progress);
	}

	/// The level at an index with the player's result in it; null when the event has no such level.
	/// A level is open once the one before it is complete.
	public EpisodeLevel GetLevel(int levelIndex)
	{
		// Sequence is 0-based, and the first level's index is LevelIndexOffset + 1: an offset of
		// 100 puts sequence 0 at index 101.
		int sequence = levelIndex - Schedule.LevelIndexOffset - 1;
		LevelData data = GetLevelDataAtIndex(levelIndex);
		if (sequence < 0 || sequence >= LevelCount || data == null)
			return null;
		EpisodeLevel level = new EpisodeLevel(sequence, levelIndex, data);
		if (IsMarathon)
			level.SetMarathonProgress(Progress.GetLevelRecord(levelIndex));
		else
			level.SetNormalProgress();
		if (sequence == 0)
		{
			level.Available = true;
		}
		else
		{
			// Recurses back to the first level, so checking level n builds every level before it.
			EpisodeLevel before = GetLevel(levelIndex - 1);
			level.Available = before != null && before.Complete;
		}
		return level;
	}

	/// The number shown on a level's marker (1 = the first); 0 when it is not one of the event's.
	public int GetLevelDisplayNumberById(long levelId)
	{
		int sequence = GetLevelSequenceById(levelId);
		return sequence < 0 ? 0 : sequence + 1;
	}

	/// Every level of the event is complete (in a marathon: in the run under way).
	public bool AllLevelsComplete
	{
		get
		{
			for (int i = 0; i < LevelCount; i++)
			{
				EpisodeLevel level = GetLevel(GetLevelIndexBySequence(i));
				if (level == null || !level.Complete)
					return false;
			}
			// An event with no levels is never complete.
			return LevelCount > 0;
		}
	}

	/// Records a level won in the marathon run.
	public void RecordMarathonLevel(int levelIndex, int score, int stars)
	{
		EpisodeLevelRecord record = Progress.GetLevelRecord(levelIndex);
		record.Score = score;
		record.Stars = stars;
		SaveProgress();
	}

	/// A lost level ends the marathon run: its levels start over.
	public void ResetMarathon()
	{
		// The empty run is saved at once, so the reset survives a restart.
		Progress.LevelProgress = new Dictionary<string, EpisodeLevelRecord>();
		SaveProgress();
	}
}
