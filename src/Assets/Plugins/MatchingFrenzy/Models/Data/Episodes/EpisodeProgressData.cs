/*
 * Stores per-episode progress: one EpisodeLevelRecord per level index, keyed by that index as a
 * string, plus the episode ID, offset and reward flag. GetLevelRecord creates missing records on
 * demand, and LastCompleted scans them for the furthest scored level.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class EpisodeProgressData : DataFile
{
	public Dictionary<string, EpisodeLevelRecord> LevelProgress = new Dictionary<string, EpisodeLevelRecord> ();

	public int EpisodeId;

	public int Offset;

	public bool RewardCollected;

	public EpisodeProgressData() {}

	public EpisodeProgressData(int offset, int episode)
	{
		this.EpisodeId = episode;
		this.Offset = offset;
		this.RewardCollected = false;
	}

	/// <summary>
	/// Example: records with Index 2 and 5 and a positive Score give 5. Records with Score 0 are
	/// skipped, and with no records the result is 0.
	/// </summary>
	public int LastCompleted 
	{
		get {
			if (this.LevelProgress.Count == 0) {
				return 0;
			}
			int last = 0; 
            foreach (EpisodeLevelRecord record in this.LevelProgress.Values)
            {
                if (record.Score > 0 && !LevelProgress.ContainsKey(last.ToString()))
                {
                    last = record.Index;
                }else if (record.Score > 0 && record.Index > last)
				{
					last = record.Index;
				}
			}
			return last;
		}
	}

	/// <summary>
	/// A missing record is created with zero score and stars and stored, so callers can write into
	/// the returned object. Its level ID is 0 when the current episode has no level data at that
	/// index.
	/// </summary>
	public EpisodeLevelRecord GetLevelRecord(int index)
	{

		string key = index.ToString ();
		if (!LevelProgress.ContainsKey (key)) {
			LevelData data = EpisodeManager.Instance.Current.GetLevelDataAtIndex(index);
			long levelId = 0;
            if(data != null)
            {
                levelId = data.ID;
            }
			LevelProgress.Add (key, new EpisodeLevelRecord(index, 0, 0, levelId));
		} 
		return LevelProgress[key];
	}
}

[Serializable]
public class EpisodeLevelRecord
{
	public int Index;

	public int Score;

    public int Stars;

	public long LevelID;

	public EpisodeLevelRecord() {}

	public EpisodeLevelRecord(int index, int score, int stars, long level)
	{
		this.Index = index;
		this.Score = score;
        this.Stars = stars;
		this.LevelID = level;
	}
}
