/*
 * Holds one episode level's data together with the player's score and stars, taken either from
 * saved normal progress or from a marathon record.
 */
using UnityEngine;

public class EpisodeLevel
{
    public LevelData Data;
    public int Score;
    public int Stars;
    public long Quote;

    public int Sequence;
    public int DisplayNumber;
    public bool Available;
    public int Index;

    public EpisodeLevel(int seq, int index, LevelData data)
    {
        Sequence = seq;
        Index = index;
        // DisplayNumber is one-based: sequence 0 is shown as 1.
        DisplayNumber = seq+1;

        Data = data;
        // The quote is looked up by the level index, not by the sequence within the episode.
        Quote = EpisodeManager.Instance.GetQuoteForLevelIndex(index);
    }

    public bool Complete
    {
        get
        {
            // Only a positive score counts as complete, so a saved score of zero leaves the level
            // incomplete.
            return (Score > 0);
        }
    }

    public void SetNormalProgress()
    {
        LevelSaveData progress = SaveUtils.GetLevelSaveData(Index);

        Score = progress.Score;
        Stars = progress.StarCount;
    }

    public void SetMarathonProgress(EpisodeLevelRecord progress)
    {
        Score = progress.Score;
        Stars = progress.Stars;
    }
}
