/*
 * Nested result holders: a session, then per-level results keyed by level ID and version, then
 * single plays with win, score and move counts.
 */
using System.Collections.Generic;

public class AutoPlaySession
{
    private List<AutoPlayLevelResults> Results = new List<AutoPlayLevelResults>();
}

public class AutoPlayLevelResults
{
    public long LevelID;

    public int LevelVersion;

    public List<AutoPlayResults> Plays;
}

public class AutoPlayResults
{
    public bool Win;

    public int Score;

    public int MovesRemaining;

    public int MovesToWin;
}
