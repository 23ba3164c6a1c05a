/*
 * Serializable data records for tuning configuration: TuningData groups its settings into section
 * objects for URLs, scoring, board layout, lives, store tiers, gameplay and power-up unlocks, plus
 * a timeout length. It inherits DataFile's version, source, branch, special and build-type fields,
 * as TestData does. The classes hold values only; GetIntValue is the one lookup method.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FileLockData
{
    /// <summary>
    /// Locks has no initializer, so it stays null until assigned.
    /// </summary>
    public Dictionary<string, string> Locks;
}

[Serializable]
public class TestData : DataFile
{
    public RetentionSystemType Type;
}

public class TuningData : DataFile
{
    public URLData URL;
    public ScoreTuningData Scoring;
    public BoardTuningData Board;
    public LivesTuningData Lives;
    public StoreTuningData Store;
    public GameplayTuningData Gameplay;
    public PowerupTuningData UnlockPowerUp;
    public int TimeOutLength;

    /// <summary>
    /// Creating every section object here means a freshly constructed TuningData never has a null
    /// section; TimeOutLength stays at 0.
    /// </summary>
    public TuningData() : base()
    {
        URL = new URLData();
        Scoring = new ScoreTuningData();
        Board = new BoardTuningData();
        Lives = new LivesTuningData();
        Store = new StoreTuningData();
        Gameplay = new GameplayTuningData();
        UnlockPowerUp = new PowerupTuningData();
    }
}

[Serializable]
public class URLData
{
    public string SupportURL;
    public string RateURL;
    public string PrivacyPolicyURL;
    public string TwitterMessage;
    public string FacebookMessage;
    public string OtherMediaMessage;
    public string InviteFriendsURL;
    public string InviteFriendsImageURL;
    public string AndroidRateURL;
}
[Serializable]

public class ScoreTuningData
{
    public int ScorePerTile;
    public int ScorePerBoostedTile;
    public int ScorePerLetter;
    public int ScorePerStarFallTile;
    public int BoostTypeNormal;
    public int BoostTypeColorPurge;
    public int ScorePerSolveLetter;
    /// <summary>
    /// Starts empty rather than null, so GetIntValue can be called on a new instance.
    /// </summary>
    public Dictionary<string, int> ScoreCategories = new Dictionary<string, int>();

    /// <summary>
    /// Example: with ScoreCategories holding "Combo" mapped to 50, GetIntValue("Combo", out v)
    /// returns true with v = 50; an unknown name returns false with v = 0, and a null name makes
    /// ContainsKey throw.
    /// </summary>
    public bool GetIntValue(string name, out int val)
    {
        val = 0;

        if (!ScoreCategories.ContainsKey(name))
        {
            return false;
        }

        val = ScoreCategories[name];

        return true;
    }
}

[Serializable]
public class BoardTuningData
{
    public float MaxBoardSize;
    public float BoardSizeScalar;
    public float GapBetweenBoardAndBottom;
    public float GapBetweenBoardAndButton;
    public float GapBetweenQuoteAndTop;
    public float GapBetweenButtonAndQuote;
    public float QuoteLetterHeight;
    public float SolveButtonHeight;
    public float Header;
    public float Footer;
}

[Serializable]
public class LivesTuningData
{
    public int MinutesToGainLife;
    public int MinMinutesForGainLifeNotification;
    public int StartingLives;
    public int MaxLives;
}

[Serializable]
public class StoreTuningData
{
    public string MaxTimeToDropTier;
    public string MinTimeToDropTier;
    /// <summary>
    /// Starts as an empty list, never null on a new instance.
    /// </summary>
    public List<int> TierThreshold = new List<int>();
}

[Serializable]
public class GameplayTuningData
{
    public float HintThreashold;
}

[Serializable]
public class PowerupTuningData
{
    public Dictionary<string, int> UnlockedAt;

    /// <summary>
    /// UnlockedAt is created here, so a new instance holds an empty map instead of null.
    /// </summary>
    public PowerupTuningData()
    {
        UnlockedAt = new Dictionary<string, int>();
    }
}
[Serializable]
public class DataFile
{
    public int Version;
    public DataSource Source;
    public int Branch;
    public string Special;
    public BuildType BuildSource;
}
