/*
 * Decides whether to show the rate-the-app prompt after a level. Signal handlers registered in
 * Setup copy per-level stats into fields: moves or seconds left, stars, score, continues, and
 * episode and end-of-content position. LevelStart wipes these through ClearStats, while a few
 * player choices (said no, chose rate now, shared a quote, new level count) are persisted through
 * SaveUtils. CheckShowRatePrompt tests each server-supplied RateCondition against those fields via
 * PassCriteria. If any condition passes, it runs a network test and then shows the dialogs. Setup
 * must succeed for a check to do anything beyond running its end callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class RateAppManager
{
    private static  RateAppManager mInstance;
    /// <summary>
    /// Set only by a successful Setup and cleared by ShutItDown; while false, CheckShowRatePrompt
    /// skips every check and just runs the end callback.
    /// </summary>
    private         bool            mActive;
    /// <summary>
    /// Server-delivered conditions, null until Setup assigns them, which is why CheckShowRatePrompt
    /// tests mActive before reading them.
    /// </summary>
    private         RateData        mRateData;

    /* Victory Stats */
    private int  mStars                               = 0;
    private int  mMovesLeft                           = 0; //-1 if level was a speed level
    private int  mSecondsLeft                         = 0; //-1 if level was a normal level
    /// <summary>
    /// Reset to false by ClearStats on every level start, unlike mSharedQuotePersistent, which is
    /// loaded from SaveUtils and never cleared here.
    /// </summary>
    private bool mSharedQuote                         = false;
    private bool mSharedQuotePersistent               = false;
    private int  mEpisodeLevelCompleted               = -1; //-1 if not episode or not finished with episode
    private int  mFinalScore                          = 0;
    private bool mBeatLevel                           = false;
    /// <summary>
    /// ClearStats does not reset this, so it keeps the value from the most recent WinConditionMet.
    /// </summary>
    private bool mFirstWinForLevel                    = false;
    private int  mMatch3Continues                     = 0;
    private int  mSolveContinues                      = 0;
    private bool mRecentlyCompletedEpisode            = false;
    private int  mLevelsFromEndLeft                   = -1; //this value tells us how many levels away the completed one is from the end
    private int  mCompletedNewContentCount            = -1; //the count of levels in the new content system completed from levels remaining
    /// <summary>
    /// Ultimate level order at the last shown prompt; LevelsPassed measures mCurrentLevel against
    /// it.
    /// </summary>
    private int  mLastLevelRated                      = 0;
    private int  mLevelAttempts                       = 0; //How many times has the player beat this level in promoted play
    private int  mLevelsStartedThisSession            = 0;
    private int  mLevelsBeatThisSession               = 0;
    private int  mNewLevelCount                       = 0; //How many new levels are actually available/or new levels have been clicked by the player
    private bool mChoseNo                             = false;
    private bool mChoseRateNow                        = false;
    /// <summary>
    /// UTC time of the last shown prompt, written by FinishNetworkTest; HoursPassed compares it
    /// with DateTime.UtcNow.
    /// </summary>
    private DateTime mLastTimeRated;
    private bool mJustClosedQuoteBrowser              = false; //If the player has opened the quote browser, then this one likes it
    /// <summary>
    /// Callback from CheckShowRatePrompt or ShowRateAppPrompt; CloseRateAppPrompt runs it once and
    /// then drops it.
    /// </summary>
    private System.Action             mCloseAction;
    /// <summary>
    /// IDs of the conditions that passed in the latest CheckShowRatePrompt; RateAnalytics sends one
    /// telemetry event per entry.
    /// </summary>
    private List<int>                 mTriggeredCriteria = new List<int>();

    /// <summary>
    /// Creates the shared instance on first access.
    /// </summary>
    public static RateAppManager Instance
    {
        get
        {
            if (mInstance == null) mInstance = new RateAppManager();
            return mInstance;
        }
    }

    /// <summary>
    /// Read fresh from Game.Instance on each access, so it reflects whatever level is active at
    /// check time, not the one the stats were taken from.
    /// </summary>
    private int mCurrentLevel
    {
        get
        {
            return Game.Instance.GetUltimateLevelOrder(Game.Instance.Progress.CurrentActiveLevel);
        }
    }

    /// <summary>
    /// Resets per-level stats, then reloads the saved long-term choices; always returns true.
    /// </summary>
    public bool Initialize()
    {
        Logger.Log("Rate App Manager Init.");
        ClearStats();
        SetLongTermStats();
        return true;
    }

    public void Parse()
    {
    }

    /// <summary>
    /// Any exception from loading RateData or subscribing leaves mActive false and returns false,
    /// so later CheckShowRatePrompt calls only run their end callback.
    /// </summary>
    public    bool     Setup()
    {
        try
        {
            mRateData                                                              = DataManager.Instance.GetData<RateData>(DataType.Rate, AccessLevel.StartAtServer);
            SetListeners();
            // Reads back the prompt time and level that FinishNetworkTest saved, passing new
            // DateTime() and 0 into the calls.
            mLastTimeRated                                                         = SaveUtils.LastRatePromptTime(new DateTime());
            mLastLevelRated                                                        = SaveUtils.LastRatePromptLevel(0);
            mActive                                                                = true;
            return true;
        }
        catch
        {
            Debug.Log("Rate AppManager Failed Setup");
            return false;
        }
    }

    private void SetLongTermStats()
    {
        mChoseNo     = SaveUtils.GetChoseRateNo();
        mChoseRateNow = SaveUtils.GetChoseRateNow();
        mSharedQuotePersistent = SaveUtils.GetSharedQuote();
        // A saved count of zero leaves the in-memory value as it is.
        if (SaveUtils.GetNewLevelCount() != 0)
            mNewLevelCount = SaveUtils.GetNewLevelCount();
    }

    /// <summary>
    /// Each handler fills a different slice of the stats. SolvePhraseSelected sets moves or seconds
    /// and match-3 continues, and WinConditionMet sets attempts and the first-win flag.
    /// LevelComplete sets score, solve continues and end-of-content figures. StarReached sets
    /// stars, SharedQuote sets the share flags, and StartLevel resets the rest.
    /// </summary>
    private void SetListeners()
    {
        Signal.AddListener(SigType.SolvePhraseSelected, SolveButtonPressed, true);
        Signal.AddListener<long>(SigType.LevelComplete, LevelFinalResults, true);
        Signal.AddListener<long>(SigType.SharedQuote, RecordQuoteShare, true);
        Signal.AddListener<int>(SigType.StarReached, RecordStars, true);
        Signal.AddListener(SigType.WinConditionMet, PhraseSolved,true);
        Signal.AddListener<long>(SigType.StartLevel, LevelStart, true);
    }

    /// <summary>
    /// Manually set new level count. This is designated to be called in test harnesses, which may
    /// have different requirements on what "new levels" means than RateAppManager.
    /// </summary>
    public void SetNewLevelCount(int count)
    {
        // Saved as well as kept in memory, so SetLongTermStats restores it on the next Initialize.
        mNewLevelCount = count;
        SaveUtils.SetNewLevelCount(count);
    }

    public void CompletedEpisode()
    {
        // ClearStats clears this again on the next StartLevel, so RecentlyCompletedEpisode can
        // only pass until another level starts.
        mRecentlyCompletedEpisode = true;
    }

    public void ChooseNo()
    {
        mChoseNo = true;
        SaveUtils.SetChoseRateNo();
    }
    /// <summary>
    /// Chose to rate now via the dialog prompt or through settings activation
    /// </summary>
    public void ChooseRateNow()
    {
        mChoseRateNow = true;
        SaveUtils.SetChoseRateNow();
    }

    private void RecordStars(int star)
    {
        // The latest StarReached value replaces the previous one; StarsEarned compares it with >=.
        mStars = star;
    }

    public void ClosedQuoteBrowser()
    {
        mJustClosedQuoteBrowser = true;
    }

    private void PhraseSolved()
    {
        // Reads the saved attempt count and beat record for the level being played; the first-win
        // flag is true while no beat is recorded yet.
        mLevelAttempts    = SaveUtils.GetAttempts(Globals.Level.Data.ID);
        mFirstWinForLevel = !SaveUtils.GetAlreadyBeat(Globals.Level.Data.ID);
    }

    private void SolveButtonPressed()
    {
        // Speed levels record seconds and other levels record moves. The other value becomes -1,
        // so Moves criteria fail on speed levels and Seconds criteria fail on normal ones.
        if (Globals.Level.Data.Mode == LevelModeType.Speed)
        {
            mSecondsLeft     = Globals.Level.Goals.SecondsLeft;
            mMovesLeft       = -1;
        }
        else
        {
            mMovesLeft       = Globals.Level.Goals.MovesRemaining;
            mSecondsLeft     = -1;
        }
        mMatch3Continues     = Globals.Level.ContinueCount;
    }

    private void RecordQuoteShare(long toSatisfy)
    {
        mSharedQuote           = true;
        mSharedQuotePersistent = true;
        SaveUtils.SetSharedQuote();
    }

    /// <summary>
    /// Example: LastPlayableLevel 50 with the beaten level at order 47 gives mLevelsFromEndLeft 3.
    /// With mNewLevelCount 5, the player has finished 2 of the new levels, so
    /// mCompletedNewContentCount becomes 2. With mNewLevelCount 3 or less, it keeps its previous
    /// value, -1 after ClearStats.
    /// </summary>
    private void LevelFinalResults(long levelID)
    {
        mFinalScore            = Globals.Level.CurrentScore;
        mBeatLevel             = true;
        mSolveContinues        = Globals.Level.SolveContinueCount;
        mLevelsBeatThisSession++;

        // Without a current episode, the sequence stays at the -1 set by ClearStats.
        if (EpisodeManager.Instance.Current != null)
        {
            mEpisodeLevelCompleted = EpisodeManager.Instance.Current.GetLevelSequenceById(levelID);
        }
        var beatOrder     = Game.Instance.GetUltimateLevelOrder(levelID);
        mLevelsFromEndLeft = Game.Instance.Progress.LastPlayableLevel - beatOrder; //to start at 0
        if (mNewLevelCount > mLevelsFromEndLeft)
        {
            mCompletedNewContentCount = mNewLevelCount - mLevelsFromEndLeft; //How many levels there were in the player's reserve
        }
    }

    /// <summary>
    /// Call when the player has clicked one of the rate app prompt buttons
    /// </summary>
    /// <param name="response">The value of the response</param>
    public void RateAnalytics(RateResponse response)
    {
        // Only the counter matching the response is incremented; any other response just reads
        // both totals.
        int yes = 0;
        int no  = 0;
        switch (response)
        {
            case RateResponse.Yes:
                yes = SaveUtils.IncreaseYesRates();
                no  = SaveUtils.GetNoRates();
                break;
            case RateResponse.No:
                yes = SaveUtils.GetYesRates();
                no  = SaveUtils.IncreaseNoRates();
                break;
            default:
                yes = SaveUtils.GetYesRates();
                no  = SaveUtils.GetNoRates();
                break;
        }

        // Each event carries one triggered condition ID, the number of triggered conditions and
        // the yes/no totals; all of them go out in the single SendEvents call.
        for (int i = 0; i < mTriggeredCriteria.Count; i++)
        {
            TelemetryManager.ProcessRateAppResponse(response, mTriggeredCriteria[i], mTriggeredCriteria.Count, yes, no);
        }

        TelemetryManager.SendEvents();
    }

    /// <summary>
    /// Shows the first dialog directly, with no condition check or network test and no prompt time
    /// or level recorded.
    /// </summary>
    public void ShowRateAppPrompt(System.Action end = null)
    {
        mCloseAction = end;
        DialogManager.Instance.Show("RateFirstDialog");
    }

    public void CloseRateAppPrompt()
    {
        // Clearing after the call means a second close does nothing until a new callback is
        // stored.
        if (mCloseAction != null)
        {
            mCloseAction();
            mCloseAction = null;
        }
    }

    private void LevelStart(long toSatisfy)
    {
        // Clears the previous level's stats before counting the start, so criteria only see values
        // from the level now being played.
        ClearStats();
        mLevelsStartedThisSession++;
    }

    /// <summary>
    /// Leaves the session counters, mLevelAttempts, mFirstWinForLevel and the persisted choices
    /// untouched.
    /// </summary>
    private void ClearStats()
    {
        mStars                    = 0;
        mMovesLeft                = -1;
        mSecondsLeft              = -1;
        mSharedQuote              = false;
        mFinalScore               = 0;
        mBeatLevel                = false;
        mMatch3Continues          = 0;
        mSolveContinues           = 0;
        mEpisodeLevelCompleted    = -1;
        mRecentlyCompletedEpisode = false;
        mLevelsFromEndLeft        = 0;
        mCompletedNewContentCount = -1;
        mJustClosedQuoteBrowser   = false;
    }

    /// <summary>
    /// Removes every handler that SetListeners added and deactivates the manager.
    /// </summary>
    private bool ShutItDown()
    {
        Signal.RemoveListener(SigType.SolvePhraseSelected, SolveButtonPressed);
        Signal.RemoveListener<long>(SigType.LevelComplete, LevelFinalResults);
        Signal.RemoveListener<long>(SigType.SharedQuote, RecordQuoteShare);
        Signal.RemoveListener<int>(SigType.StarReached, RecordStars);
        Signal.RemoveListener(SigType.WinConditionMet, PhraseSolved);
        Signal.RemoveListener<long>(SigType.StartLevel, LevelStart);
        mActive = false;
        return  false;
    }

    public void CheckShowRatePrompt(System.Action end = null)
    {
        mCloseAction = end;
        // Inactive: no checks at all, just finish the caller's flow through the stored callback.
        if (!mActive)
        {
            CloseRateAppPrompt();
            return;
        }
        // Once this version is rated the manager shuts down, so later calls take the inactive path
        // above.
        if (SaveUtils.RatedThisVersion())
        {
            Logger.Log("Player has rated app, Dont show rate app.", Logger.Level.INFO, LogTag.FileLoading);
            ShutItDown();
            CloseRateAppPrompt();
            return;
        }
        // A fresh list each check, so RateAnalytics reports only the conditions of the prompt
        // actually shown.
        mTriggeredCriteria                                                                                   = new List<int>();
        Logger.Log("Checking Rate App Conditions", Logger.Level.INFO, LogTag.Dialogs);
        // Conditions are alternatives and criteria within one condition must all pass; a condition
        // with no criteria passes. Example: {MovesLessThan 5, StarsEarned 3} passes with 3 moves
        // left and 3 stars, but fails on a speed level where mMovesLeft is -1.
        for (int i                                                                                           = 0; i < mRateData.Conditions.Count; i++)
        {
            bool pass                                                                                        = true;
            foreach (var c                                                                                   in mRateData.Conditions[i].Criteria)
            {
                if (!PassCriteria(c))
                {
                    pass                                                                                     = false;
                    break;
                }
            }
            if (pass)
            {
                mTriggeredCriteria.Add(mRateData.Conditions[i].ID);
                Logger.Log("Passed condition " + mRateData.Conditions[i].ID, Logger.Level.INFO);
            }
        }
        if (mTriggeredCriteria.Count == 0)
        {
            CloseRateAppPrompt();
            return;
        }

        // The prompt only goes ahead if the connection test succeeds; the result is handled in
        // FinishNetworkTest.
        NetworkTest.TestConnectionInBackground(PriorityType.Low,FinishNetworkTest);
    }

    private void FinishNetworkTest(bool success)
    {
        // Offline: no prompt and no new prompt time or level, so HoursPassed and LevelsPassed keep
        // counting from the previous prompt.
        if (!success)
        {
            CloseRateAppPrompt();
            return;
        }
        // The list is non-empty here because CheckShowRatePrompt returns before the network test
        // when no condition passed.
        Logger.Log("Finished Checking Rate App Conditions - Return " + mTriggeredCriteria[0], Logger.Level.INFO, LogTag.Dialogs);
        // Records the prompt level and time in memory and in SaveUtils before showing the dialogs,
        // so later checks and the next Setup measure from this prompt.
        mLastLevelRated                                                                                      = mCurrentLevel;
        SaveUtils.LastRatePromptLevel(mLastLevelRated);
        mLastTimeRated                                                                                       = DateTime.UtcNow;
        SaveUtils.LastRatePromptTime(mLastTimeRated);
        // Both dialogs are requested here; mCloseAction stays pending until CloseRateAppPrompt is
        // called.
        DialogManager.Instance.Show("RateSecondDialog", (RateSecondController ctrl) => { ctrl.SetData(true); });
        DialogManager.Instance.Show("RateFirstDialog");
    }
    /// <summary>
    /// Key names the criterion and Value is its threshold; the flag criteria ignore Value.
    /// Comparisons are strict except StarsEarned. An unknown key logs an error and returns false,
    /// so its condition can never pass.
    /// </summary>
    private bool PassCriteria(KeyValuePair<string, int> c)
    {
        switch (c.Key)
        {
            case "MovesLessThan":
                // -1 marks a speed level, or no solve since the last ClearStats, and is excluded
                // so it never counts as few moves.
                if (mMovesLeft < c.Value && mMovesLeft != -1)
                    return true;
                return false;
            case "MovesMoreThan":
                if (mMovesLeft > c.Value && mMovesLeft != -1)
                    return true;
                return false;
            case "SecondsLessThan":
                if (mSecondsLeft < c.Value && mSecondsLeft != -1)
                    return true;
                return false;
            case "SecondsMoreThan":
                if (mSecondsLeft > c.Value && mSecondsLeft != -1)
                    return true;
                return false;
            case "ScoreLessThan":
                if (mFinalScore < c.Value)
                    return true;
                return false;
            case "ScoreMoreThan":
                if (mFinalScore > c.Value)
                    return true;
                return false;
            case "AfterLevel":
                if (mCurrentLevel > c.Value)
                    return true;
                return false;
            case "BeforeLevel":
                if (mCurrentLevel < c.Value)
                    return true;
                return false;
            case "StarsEarned":
                if (mStars >= c.Value)
                    return true;
                return false;
            case "HoursPassed":
                // Example: a prompt at 09:00 UTC with Value 24 passes only after 09:00 UTC the
                // next day.
                if (mLastTimeRated.AddHours(c.Value) < DateTime.UtcNow)
                    return true;
                return false;
            case "LevelsPassed":
                // Example: last prompt at level 20, current level 26, Value 5: 6 > 5, so it
                // passes.
                if (mCurrentLevel - mLastLevelRated > c.Value)
                    return true;
                return false;
            case "Match3ContinuesLessThan":
                if (mMatch3Continues < c.Value)
                    return true;
                return false;
            case "Match3ContinuesMoreThan":
                if (mMatch3Continues > c.Value)
                    return true;
                return false;
            case "SolveContinuesLessThan":
                if (mSolveContinues < c.Value)
                    return true;
                return false;
            case "SolveContinuesMoreThan":
                if (mSolveContinues > c.Value)
                    return true;
                return false;
            case "LevelAttemptsLessThan":
                if (mLevelAttempts < c.Value)
                    return true;
                return false;
            case "LevelAttemptsMoreThan":
                if (mLevelAttempts > c.Value)
                    return true;
                return false;
            case "TimeThisSessionLessThan":
                // Time.time is Unity's seconds since the app started, so Value is in seconds.
                if (Time.time < c.Value)
                    return true;
                return false;
            case "TimeThisSessionMoreThan":
                if (Time.time > c.Value)
                    return true;
                return false;
            case "LevelsBeatThisSessionLessThan":
                if (mLevelsBeatThisSession < c.Value)
                    return true;
                return false;
            case "LevelsBeatThisSessionMoreThan":
                if (mLevelsBeatThisSession > c.Value)
                    return true;
                return false;
            case "LevelsStartedThisSessionLessThan":
                if (mLevelsStartedThisSession < c.Value)
                    return true;
                return false;
            case "LevelsStartedThisSessionMoreThan":
                if (mLevelsStartedThisSession > c.Value)
                    return true;
                return false;
            case "SharedQuote":
                return mSharedQuote;
            case "SharedQuotePersistent":
                return mSharedQuotePersistent;
            case "BeatLevel":
                return mBeatLevel;
            case "FirstWinForLevel":
                return mFirstWinForLevel;
            case "HasInfiniteLives":
                return LifeManager.Instance.HasInfinite;
            case "HasNotInfiniteLives":
                return !LifeManager.Instance.HasInfinite;
            case "TotalPlayTimeMoreThan":
                // Total play time is truncated to whole seconds before comparing.
                if ((int)TimeKeeper.TotalPlayTime.TotalSeconds > c.Value)
                    return true;
                return false;
            case "TotalPlayTimeLessThan":
                if ((int)TimeKeeper.TotalPlayTime.TotalSeconds < c.Value)
                    return true;
                return false;
            case "NeverChoseNo":
                return !mChoseNo;
            case "ChoseRateNow":
                return mChoseRateNow;
            case "CompletedEpisodeSeqMoreThan":
                // The -1 for no episode never exceeds a non-negative threshold; the LessThan form
                // below excludes it explicitly.
                if (mEpisodeLevelCompleted > c.Value)
                    return true;
                return false;
            case "CompletedEpisodeSeqLessThan":
                if (mEpisodeLevelCompleted < c.Value && mEpisodeLevelCompleted >= 0)
                    return true;
                return false;
            case "CompletedNewContentMoreThan":
                if (mCompletedNewContentCount > c.Value && mCompletedNewContentCount >= 0)
                    return true;
                return false;
            case "CompletedNewContentLessThan":
                if (mCompletedNewContentCount < c.Value && mCompletedNewContentCount >= 0)
                    return true;
                return false;
            case "LevelsRemainingMoreThan":
                // ClearStats sets this to 0 rather than -1, so before LevelComplete,
                // LevelsRemainingLessThan passes for any positive Value.
                if (mLevelsFromEndLeft > c.Value)
                    return true;
                return false;
            case "LevelsRemainingLessThan":
                if (mLevelsFromEndLeft < c.Value)
                    return true;
                return false;
            case "PurchaseBeforeSecondsAgo":
                // Compares whole seconds since the last purchase, as reported by StoreManager.
                if ((int)StoreManager.Instance.TimeSincePurchase.TotalSeconds < c.Value)
                    return true;
                return false;
            case "PurchaseAfterSecondsAgo":
                if ((int)StoreManager.Instance.TimeSincePurchase.TotalSeconds > c.Value)
                    return true;
                return false;
            case "ClosedQuoteBrowser":
                return mJustClosedQuoteBrowser;
            case "RecentlyCompletedEpisode":
                return mRecentlyCompletedEpisode;
            default:
                Logger.Log(c.Key + " is not a valid RateCriterion!", Logger.Level.ERROR);
                return false;
        }
    }
}

[Serializable]
public class RateData : DataFile
{
    /// <summary>
    /// Evaluated in list order, which decides the order of IDs in mTriggeredCriteria and the first
    /// ID logged.
    /// </summary>
    public List<RateCondition> Conditions = new List<RateCondition>();
}

[Serializable]
public class RateCondition
{
    public int ID;
    /// <summary>
    /// Maps criterion name to threshold; as a dictionary, each name can appear at most once per
    /// condition.
    /// </summary>
    public Dictionary<string, int> Criteria = new Dictionary<string, int>();
}
