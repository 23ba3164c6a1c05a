using System;
using System.Collections.Generic;

/// <summary>
/// The timed events (episodes). The episodes data holds their calendar and the quote of each event
/// level (level indices from 10001 on). StartUp finds the episode running today and archives the
/// ones that ran before, with the quotes the player collected in them.
/// </summary>
public partial class EpisodeManager
{
	private static EpisodeManager mInstance;

	public static EpisodeManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new EpisodeManager();
			return mInstance;
		}
	}

	public EpisodesData Data { get; private set; }

	/// The episode running today; null when none is.
	public Episode Current { get; private set; }

	/// The events that ran before today, by event ID.
	public Dictionary<int, EpisodeArchive> Archive { get; private set; }

	public EpisodeManager()
	{
		Archive = new Dictionary<int, EpisodeArchive>();
	}

	/// The date of a game day (days from TimeKeeper.DayZero).
	public static DateTime GetDateFromDay(int day)
	{
		return TimeKeeper.DayZero.AddDays(day);
	}

	public bool StartUp()
	{
		Data = DataManager.Instance.GetData<EpisodesData>(DataType.Episodes, AccessLevel.StartAtServer);
		if (Data == null || Data.Pairs == null || Data.Calendar == null)
			return false;

		int today = TimeKeeper.UtcDay;
		Current = null;
		Archive = new Dictionary<int, EpisodeArchive>();
		foreach (EpisodeSchedule schedule in Data.Calendar)
		{
			if (schedule.ContainsDay(today))
				Current = new Episode(schedule, Data.GetLatestEpisodeVersion(schedule.EventID));
			else if (schedule.StartDay + schedule.Duration <= today)
			{
				if (Archive.ContainsKey(schedule.EventID))
					Archive[schedule.EventID].AddSchedule(schedule);
				else
					Archive.Add(schedule.EventID, new EpisodeArchive(schedule));
			}
		}
		return true;
	}

	/// The quote of an event level; 0 when it has none.
	public long GetQuoteForLevelIndex(int levelIndex)
	{
		if (Data == null || Data.Pairs == null)
			return 0;
		EpisodeQuotePairing pair = Data.Pairs.Find(p => p.LevelIndex == levelIndex);
		return pair == null ? 0 : pair.QuoteId;
	}
}
