/*
 * Keeps one event's record across its scheduled runs: the schedules, the quotes tied to its levels
 * with a completed flag for each, and a score for each level index. The constructor seeds
 * everything from the first schedule. Each AddSchedule keeps the schedules sorted, collects quotes
 * for that run's levels, then loads saved scores for levels not seen before. UpdateProgress later
 * overwrites a level's score and recomputes its quote flag.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Used to summarize the progress and stages of Episodic events
/// </summary>
public class EpisodeArchive
{
    public Dictionary<long, bool> Quotes;
    public int EventId;

    private bool Participated;
    private List<EpisodeSchedule> Occurrences;
    private Dictionary<int,int> LevelProgress;//level index:score

    public EpisodeArchive(EpisodeSchedule schedule)
    {
        Occurrences = new List<EpisodeSchedule>();
        Quotes = new Dictionary<long, bool>();
        LevelProgress = new Dictionary<int, int>();

        EventId = schedule.EventID;

        AddSchedule(schedule);
    }

    /// <summary>
    /// Occurrences is kept newest-first by StartDay, so element 0 is the run with the latest start.
    /// </summary>
    public EpisodeSchedule LastOccurrence { get { return Occurrences[0]; } }

    public void AddSchedule(EpisodeSchedule schedule)
    {
        // Finds the first slot whose StartDay is older than the new one. With start days [10, 5]
        // and a new 7, index becomes 1 and the list becomes [10, 7, 5]. An equal StartDay goes
        // after the existing entries.
        int index = 0;
        for (int i = 0; i < Occurrences.Count; ++i)
        {
            if (schedule.StartDay > Occurrences[i].StartDay)
                break;

            index = i+1;
        }
        Occurrences.Insert(index, schedule);

        // New quotes are added as not completed. SetProgress then sets those with a saved score to
        // true.
        GetQuotesForOccurrence(schedule.LevelIndexOffset, schedule.LevelCount);

        SetProgress(schedule);
    }

    void GetQuotesForOccurrence(int indexOffset, int levelCount)
    {
        // Level indices are 1-based past the offset. With offset 20 and count 3, the loop covers
        // 21, 22 and 23. A quote of 0 means the level has no quote.
        for (int i = (indexOffset + 1); i < (indexOffset + 1 + levelCount); ++i)
        {
            long quote = EpisodeManager.Instance.GetQuoteForLevelIndex(i);
            if (quote == 0)
                continue;

            if (!Quotes.ContainsKey(quote))
                Quotes.Add(quote, false);
        }
    }

    void SetProgress(EpisodeSchedule schedule)
    {
        //progress for occurances use current progress
        for (int i = 0; i < schedule.LevelCount; ++i)
        {
            int levelIndex = schedule.LevelIndexOffset + 1 + i;
            // Levels already tracked from an earlier schedule keep their current score and are not
            // read from save data again.
            if (!LevelProgress.ContainsKey(levelIndex))
            {
                LevelSaveData save = SaveUtils.GetLevelSaveData(levelIndex);
                LevelProgress.Add(levelIndex, save.Score);
                if (save.Score > 0)
                {
                    long quote = EpisodeManager.Instance.GetQuoteForLevelIndex(levelIndex);
                    if (!Quotes.ContainsKey(quote) && quote != 0)
                        Quotes.Add(quote, true);
                    if (quote != 0)
                        Quotes[quote] = true;
                }
            }
        }
    }

    /// <summary>
    /// Unlike SetProgress, this overwrites the stored score. The quote flag follows the new score,
    /// so a score of 0 sets it back to false.
    /// </summary>
    public void UpdateProgress(int levelIndex, int score)
    {
        if (!LevelProgress.ContainsKey(levelIndex))
            LevelProgress.Add(levelIndex, score);
        else
            LevelProgress[levelIndex] = score;


        long quote = EpisodeManager.Instance.GetQuoteForLevelIndex(levelIndex);
        if (!Quotes.ContainsKey(quote) && quote != 0)
            Quotes.Add(quote, false);
        if (quote != 0)
            Quotes[quote] = score > 0;
    }

    /// <summary>
    /// Returns quote keys whose flag is true, in the dictionary's enumeration order.
    /// </summary>
    public List<long> GetCompletedQuotes()
    {
        List<long> quotes = new List<long>();
        foreach(var kvp in Quotes)
        {
            if (kvp.Value)
                quotes.Add(kvp.Key);
        }
        return quotes;
    }

    public override string ToString()
    {
        return "Event " + EventId + " - Last ran on " + EpisodeManager.GetDateFromDay(LastOccurrence.StartDay).ToString("d") + " for " + LastOccurrence.Duration +" days.\n";
    }
}
