/*
 * Holds the episode schedule: calendar entries giving each event's start day and duration,
 * pairings of levels with quotes, and per-episode latest versions and detail names keyed by the
 * episode ID as a string. EpisodeSchedule packs its five numeric fields into the two ints Data1
 * and Data2 through BitUtil. NextID hands out increasing IDs until InitializeLists restarts it at
 * 1.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolneVo; 

[System.Serializable]
public class EpisodesData : DataFile
{
    //List of associations between episode and level/quote
    public List<EpisodeQuotePairing> Pairs;

    public List<EpisodeSchedule> Calendar;

    public Dictionary<string, int> LatestEpisodeVersions = new Dictionary<string, int>();

    public Dictionary<string, string> LatestEpisodeDetails = new Dictionary<string, string>();
    
    public int NextID;

	public EpisodesData() {}

    /// <summary>
    /// Post-increment returns the current value, so the first ID after InitializeLists is 1.
    /// </summary>
    public int GetNextId()
    {
        int result = NextID;
        NextID++;
        return result;
    }

    /// <summary>
    /// Replaces every collection instead of clearing it, so any reference to an old list keeps its
    /// contents.
    /// </summary>
    public void InitializeLists()
    {
        Calendar = new List<EpisodeSchedule>();

        Pairs = new List<EpisodeQuotePairing>();

		LatestEpisodeVersions = new Dictionary<string, int>();

		LatestEpisodeDetails = new Dictionary<string, string> ();

        NextID = 1;
    }

	/// <summary>
	/// An episode with no entry reports version 1.
	/// </summary>
	public int GetLatestEpisodeVersion(int episodeId)
	{
		if (LatestEpisodeVersions.ContainsKey (episodeId.ToString())) {
			return LatestEpisodeVersions [episodeId.ToString ()];
		}
		return 1;
	}

	public string GetLatestEpisodeDetailsName(int episodeId)
	{
		if (LatestEpisodeDetails.ContainsKey (episodeId.ToString())) {
			return LatestEpisodeDetails [episodeId.ToString ()];
		}
		return string.Empty;
	}

    public override string ToString()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("Episodes Data\n-----------------------------------\nCalendar:");
        for (int i = 0; i < Calendar.Count; i ++)
        {
            builder.AppendLine("    " + Calendar[i].ToString());
        }
        builder.AppendLine("\nQuote Pairs");
        for (int i = 0; i < Pairs.Count; i ++)
        {
            builder.AppendLine("    " + Pairs[i].ToString());
        }
        return builder.ToString();
    }
}

[System.Serializable]
public class EpisodeSchedule
{
	/// <summary>
	/// Data1 holds EventID in bits 0-11, LevelIndexOffset in bits 12-27 and LevelCount in bits
	/// 28-31, going by the start bit and width each property passes; a 12-bit field spans 0 to 4095
	/// and a 4-bit one 0 to 15.
	/// </summary>
	public int Data1;
	/// <summary>
	/// Data2 holds StartDay in bits 0-13 and Duration in bits 14-21; a 14-bit field spans 0 to
	/// 16383 and an 8-bit one 0 to 255.
	/// </summary>
	public int Data2;
	public string Name;

	public EpisodeSchedule() { }

	/// <summary>
	/// A new entry covers one day and one level, starting at the global base level offset.
	/// </summary>
	public EpisodeSchedule (int id, int day)
	{
		EventID = id;
		StartDay = day;
		Duration = 1;
		LevelCount = 1;
		LevelIndexOffset = Globals.EpisodeBaseOffset;
	}

	public int EventID {
		get {
            return BitUtil.ReadBitsAsInt(0, 12, Data1);
		}
		set {
			BitUtil.SetBits (0, 12, value, ref this.Data1);
		}

	}

	public int LevelIndexOffset {
		get {
			return BitUtil.ReadBitsAsInt (12, 16, Data1);
		}
		set {
			BitUtil.SetBits (12, 16, value, ref this.Data1);
		}
	}

	public int LevelCount {
		get {
			return BitUtil.ReadBitsAsInt (28, 4, Data1);
		}
		set {
			BitUtil.SetBits (28, 4, value, ref this.Data1);
		}
	}

	public int StartDay {
		get {
			return BitUtil.ReadBitsAsInt (0, 14, Data2);
		}
		set {
			BitUtil.SetBits (0, 14, value, ref this.Data2);
		}
	}

	public int Duration {
		get {
			return BitUtil.ReadBitsAsInt (14, 8, Data2);
		}
		set {
			BitUtil.SetBits (14, 8, value, ref this.Data2);
		}
	}

    /// <summary>
    /// The range is half-open: StartDay 10 with Duration 3 contains days 10, 11 and 12 but not 13.
    /// </summary>
    public bool ContainsDay(int day)
    {
        if (day >= StartDay && day < (StartDay + Duration))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public override string ToString()
    {
        return string.Format("[EventID={0}, LevelIndexOffset={1}, LevelCount={2}, StartDay={3}, Duration={4}]", EventID, LevelIndexOffset, LevelCount, StartDay, Duration);
    }
}

[Serializable]
public class EpisodeQuotePairing
{
    public int LevelIndex;
    public long QuoteId;
    public int EventId;

	public EpisodeQuotePairing() { }

    public EpisodeQuotePairing(int index, long quote, int episode)
    {
        LevelIndex = index;
        QuoteId = quote;
        EventId = episode;
    }

    public override string ToString()
    {
        return string.Format("[Pair: EventID={0}, Level={1}, Quote={2}]", EventId, LevelIndex, QuoteId);
    }
}
