using System;
using System.Collections.Generic;

/// <summary>
/// The event map: the event running and the next one on the calendar, going to the event's map
/// (its scene "Episode<ID>_Map") and back, its end, and the player's results in it. A marathon is
/// won by playing all its levels in one run; a lost level starts the run over.
/// </summary>
public partial class EpisodeManager
{
	private EpisodeMapManager mMap;
	private int mPlayIndex;

	/// The next event on the calendar once none runs; null when none is planned.
	public Episode Upcoming { get; private set; }

	/// The alert of the event on the map HUD, while it shows.
	public EpisodeAlert Alert { get; set; }

	public bool HasCurrentEpisode
	{
		get { return Current != null; }
	}

	/// The event running is a marathon.
	public bool MarathonActive
	{
		get { return Current != null && Current.IsMarathon; }
	}

	/// Reads the calendar again once the event running is over (or the next one began): the event
	/// of today, the ones before it archived, and the next one.
	public void ParseCurrentAndUpcoming()
	{
		int today = TimeKeeper.UtcDay;
		// The calendar is read again when today falls outside the running event's schedule or its
		// time has run out. StartUp's result decides whether any event runs.
		if (Current == null || !Current.Schedule.ContainsDay(today) || Current.TimeRemaining <= TimeSpan.Zero)
		{
			if (!StartUp())
				Current = null;
		}

		// Upcoming is set only when no event runs. It is the earliest start after today; on equal
		// start days the first one listed is kept.
		Upcoming = null;
		if (Current != null || Data == null || Data.Calendar == null)
			return;
		EpisodeSchedule next = null;
		foreach (EpisodeSchedule schedule in Data.Calendar)
			if (schedule.StartDay > today && (next == null || schedule.StartDay < next.StartDay))
				next = schedule;
		if (next != null)
			Upcoming = new Episode(next, Data.GetLatestEpisodeVersion(next.EventID));
	}

	/// Leaves the map for the event's map.
	public void TransitionToEpisode()
	{
		if (Current == null)
		{
			Logger.Log("No event runs: there is no event map to go to.", LogLevel.Warning, LogTag.Episodes);
			return;
		}
		Game.Instance.ShowEpisodeMap(Current);
	}

	/// Leaves the event's map for the map of the chapter.
	public void TransitionOut()
	{
		// mMap is cleared, so a second TransitionOut does not call Terminate again.
		if (mMap != null)
		{
			mMap.Terminate();
			mMap = null;
		}
		Game.Instance.ShowMap(Game.Instance.CurrentArea);
	}

	/// The event's map scene is in: its markers, timer and the player's place.
	public void InitializeMap(EpisodeMapManager map)
	{
		mMap = map;
		map.Initialize();
	}

	/// The player chose a level of the event on its map: it is the one the pre-game dialog sets up.
	public void PlayLevel(int levelIndex, int sequence)
	{
		mPlayIndex = levelIndex;
		Logger.Log("Event level " + (sequence + 1) + " (index " + levelIndex + ") chosen.", LogLevel.Debug, LogTag.Episodes);
		DialogManager.Instance.Show<PreGameController>("PreGameDialog", SetUpPreGameDialog);
	}

	/// The event's reward is due: every level is complete and the reward was not given yet.
	public bool CheckEpisodeObjectives()
	{
		// RewardReceived is tested first, so the walk over every level is skipped once the reward
		// is given.
		return Current != null && !Current.RewardReceived && Current.AllLevelsComplete;
	}

	/// A level of the event was lost or given up: in a marathon the run starts over.
	public void ProcessLevelFail()
	{
		// Only a marathon loses progress on a fail; a completion event keeps its best scores.
		if (MarathonActive)
			Current.ResetMarathon();
	}

	/// The event's time ran out while it was on screen.
	public void ForceEndCurrentEpisode()
	{
		EndCurrent("Event " + (Current == null ? 0 : Current.Id) + " is over.");
	}

	/// The event's art could not be had: the event is dropped until the calendar is read again.
	public void CatastrophicFailure()
	{
		EndCurrent("Event " + (Current == null ? 0 : Current.Id) + " could not be loaded.");
	}

	/// Debug: every level of the event complete, with a top score.
	public void BeatAllLevels()
	{
		if (Current == null)
			return;
		for (int i = 0; i < Current.LevelCount; i++)
		{
			int index = Current.GetLevelIndexBySequence(i);
			SaveUtils.SaveLevelResults(index, 1, 3);
			if (Current.IsMarathon)
				Current.RecordMarathonLevel(index, 1, 3);
		}
		Signal.Send(SigType.EpisodeRefresh);
	}

	private void EndCurrent(string why)
	{
		Logger.Log(why, LogLevel.Info, LogTag.Episodes);
		if (Current != null)
		{
			// Dictionary.Add throws on a repeated Id, so an event that ran before gains this
			// schedule in its existing archive entry.
			if (Archive.ContainsKey(Current.Id))
				Archive[Current.Id].AddSchedule(Current.Schedule);
			else
				Archive.Add(Current.Id, new EpisodeArchive(Current.Schedule));
		}
		// Current is cleared before the event map is left and before EpisodeRefresh is sent, so
		// both see no event running.
		Current = null;
		if (Game.Instance.CurrentState == GameState.Episode)
			TransitionOut();
		Signal.Send(SigType.EpisodeRefresh);
	}
}
