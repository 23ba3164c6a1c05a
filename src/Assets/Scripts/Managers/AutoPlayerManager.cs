using System.Collections.Generic;

/// <summary>
/// The autoplayer: it plays levels on its own to measure how hard they are. In the chapter
/// editor's autoplay mode a touched level joins the batch with a play count; PlayBatch plays the
/// batch's levels in turn, each as many times as its count, with Game.AutoPlayEngaged set. Level
/// play reports the end of each play (LevelPlayed); once a level's plays are done, their win rate
/// and average moves left join the level's autoplay history (AutoPlayerHistoryData, kept on the
/// device), which starts over when the level's version changes.
/// </summary>
public class AutoPlayerManager
{
	private static AutoPlayerManager mInstance;

	private readonly List<long> mBatch = new List<long>();
	private readonly Dictionary<long, int> mCounts = new Dictionary<long, int>();
	private readonly List<AutoPlayLevelResults> mSession = new List<AutoPlayLevelResults>();
	private AutoPlayerHistoryData mHistory;
	/// <summary>
	/// -1 means no batch is playing. PlayNext steps it forward before use.
	/// </summary>
	private int mPlaying = -1;

	public static AutoPlayerManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new AutoPlayerManager();
			return mInstance;
		}
	}

	/// True once the autoplayer has been used (the editor asks before it makes one).
	public static bool Initialized
	{
		get { return mInstance != null; }
	}

	/// The chapter editor is in autoplay mode: touching a level adds it to the batch or takes it out.
	public bool EditorAddMode { get; private set; }

	/// The play count a level gets when it joins the batch.
	public int DefaultPlayCount = 10;

	/// The history of every level autoplayed on this device, by level ID.
	public AutoPlayerHistoryData History
	{
		get
		{
			if (mHistory == null)
				mHistory = DataManager.Instance.GetData<AutoPlayerHistoryData>(DataType.AutoPlayerHistory, AccessLevel.PDPOnly) ?? new AutoPlayerHistoryData();
			return mHistory;
		}
	}

	public void SetEditorAddMode(bool on)
	{
		EditorAddMode = on;
	}

	public bool BatchContains(long levelId)
	{
		return mCounts.ContainsKey(levelId);
	}

	public void AddLevelToQueue(long levelId, int count)
	{
		// Adding a level again keeps its place in the batch and only changes its count.
		if (!mCounts.ContainsKey(levelId))
			mBatch.Add(levelId);
		mCounts[levelId] = count;
		Logger.Log("Autoplay batch: level " + levelId + " x" + count, LogLevel.Info, LogTag.AutoPlayer);
	}

	public void RemoveLevelFromQueue(long levelId)
	{
		mBatch.Remove(levelId);
		mCounts.Remove(levelId);
	}

	/// Changes the play count of a level in the batch.
	public void SetCountOnLevel(long levelId, int count)
	{
		if (mCounts.ContainsKey(levelId))
			mCounts[levelId] = count;
	}

	/// The play count of a level in the batch; 0 when it is not in it.
	public int GetPlayCountForLevel(long levelId)
	{
		int count;
		return mCounts.TryGetValue(levelId, out count) ? count : 0;
	}

	public void ClearPlayQueue()
	{
		mBatch.Clear();
		mCounts.Clear();
	}

	/// Plays the batch: its first level now, the rest as each one's plays end.
	public void PlayBatch()
	{
		mSession.Clear();
		mPlaying = -1;
		if (mBatch.Count == 0)
		{
			Logger.Log("Autoplay: the batch is empty.", LogLevel.Warning, LogTag.AutoPlayer);
			return;
		}
		Game.Instance.AutoPlayEngaged = true;
		PlayNext();
	}

	/// The end of an autoplayed level: a win or a loss, its score and the moves left. When the
	/// level has been played its count of times, the plays join its history and the next level of
	/// the batch starts (or the batch ends).
	public void LevelPlayed(long levelId, bool win, int score, int movesRemaining)
	{
		// Plays of levels not started by this batch run are ignored.
		AutoPlayLevelResults level = mSession.Find(r => r.LevelID == levelId);
		if (level == null)
		{
			Logger.Log("Autoplay: level " + levelId + " is not being played.", LogLevel.Warning, LogTag.AutoPlayer);
			return;
		}
		level.Plays.Add(new AutoPlayResults { Win = win, Score = score, MovesRemaining = movesRemaining });
		// A level taken out of the batch mid-run has a count of 0, so it finishes after the play
		// under way.
		if (level.Plays.Count < GetPlayCountForLevel(levelId))
		{
			Replay(levelId);
			return;
		}
		AddToHistory(level);
		PlayNext();
	}

	private void PlayNext()
	{
		mPlaying++;
		// Levels with no data are skipped and leave no results in the session.
		while (mPlaying < mBatch.Count && Game.Instance.GetLevelDataByID(mBatch[mPlaying]) == null)
		{
			Logger.Log("Autoplay: no level " + mBatch[mPlaying], LogLevel.Warning, LogTag.AutoPlayer);
			mPlaying++;
		}
		if (mPlaying >= mBatch.Count)
		{
			Logger.Log("Autoplay: batch of " + mSession.Count + " levels done.", LogLevel.Info, LogTag.AutoPlayer);
			mPlaying = -1;
			Game.Instance.AutoPlayEngaged = false;
			// The batch always ends back on the map, with AutoPlayEngaged off.
			Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
			return;
		}
		LevelData data = Game.Instance.GetLevelDataByID(mBatch[mPlaying]);
		mSession.Add(new AutoPlayLevelResults { LevelID = data.ID, LevelVersion = data.Version, Plays = new List<AutoPlayResults>() });
		Replay(data.ID);
	}

	private void Replay(long levelId)
	{
		Game.Instance.TransitionToEditorLevel(Game.Instance.GetLevelDataByID(levelId));
	}

	// The level's plays: their win rate (percent) and average moves left on a win.
	private void AddToHistory(AutoPlayLevelResults level)
	{
		int wins = 0;
		int moves = 0;
		foreach (AutoPlayResults play in level.Plays)
			if (play.Win)
			{
				wins++;
				moves += play.MovesRemaining;
			}
		int count = level.Plays.Count;
		// For example, 10 plays with 7 wins that left 14 moves in all give 70% and 2.0 moves.
		float percent = count == 0 ? 0f : 100f * wins / count;
		float averageMoves = wins == 0 ? 0f : (float)moves / wins;

		string key = level.LevelID.ToString();
		AutoPlayLevelData record;
		// Results of the same level version merge into its record. Otherwise the record is
		// replaced, so history starts over.
		if (History.Data.TryGetValue(key, out record) && record.Ver == level.LevelVersion)
			record.UpdateHistory(count, percent, averageMoves);
		else
			History.Data[key] = new AutoPlayLevelData(count, percent, averageMoves) { Ver = level.LevelVersion };
		DataManager.Instance.SaveUnversionedData(DataType.AutoPlayerHistory, History);
		Logger.Log("Autoplay: level " + key + " won " + percent + "% of " + count, LogLevel.Info, LogTag.AutoPlayer);
	}
}
