using System;
using System.Collections.Generic;
using REST;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Random = UnityEngine.Random;

#region score keeper

// mostly a logging class for scores and star achievment
// lets us build the final results string for level complete
public class ScoreKeeper
{
  // the cumulative score for the level
  private int mTotalScore;

  // the number of stars achieved
  private int mStarScore;

  // the maximum cascade multiplier
  private int mMaxMultiplier;

  // replay data
  private PlayData PlaySessionData;

  // local move tracking
  int mMoveCount;

  // the scores per batch
  List<Score> mScores = new List<Score>();

  // score for cleared obstacles
  Dictionary<BoardTileType, int> mObstacleScores = new Dictionary<BoardTileType, int>();

  // score given for completing objective
  Dictionary<ObjectiveType, int> mObjectiveScores = new Dictionary<ObjectiveType, int>();

  // these are here for faster access than we get out of tuning file directly
  // base score per match
  Dictionary<MatchType, int> mMatchScores = new Dictionary<MatchType, int>();
  int mScorePerTile;
  int mScorePerBoostedTile;
  int mScorePerLetter;
  int mScorePerStarFallTile;
  int mScorePerSolveLetter;

  // the multiplier based on match run number
  Dictionary<int, int> mMatchMultiplier = new Dictionary<int, int>();

  public ScoreKeeper()
  {

  }

  #region properties

  public int StarScore { get { return mStarScore; } }
  public int TotalScore { get { return mTotalScore; } }
  public List<Score> ScoreDetails { get{return mScores;} }
  public PlayData Data {  get { return PlaySessionData; } }

  #endregion

  #region public functions

  // called after the level is initialized
  public void Initialize()
  {
    Logger.Log("Initializing Score Keeper", 0);

    // build score sheet from tuning
    LoadScoreData();
    mMoveCount = 0;
    // PlaySessionData exists only if DeepPlayData is on at this point. The logging methods check
    // the flag again before touching it.
    if ( Game.Instance.DeepPlayData )
    {
      PlaySessionData = new PlayData();
      PlaySessionData.levelID = Game.Instance.CurrentLevel.Data.ID;
      PlaySessionData.Version = Game.Instance.CurrentLevel.Data.Version;
      PlaySessionData.Moves = new List<MoveData>();
    }

    // Boost signals are scored by ScoreBoost until Terminate removes this listener.
    Signal.AddListener<Boost>( SigType.Boost, ScoreBoost, true );
  }

  public void Terminate()
  {
    Signal.RemoveListener<Boost>( SigType.Boost, ScoreBoost );
  }

  // reset just the total score, other values are globals
  public void Reset()
  {
    // The score list, star count and move count are kept.
    mTotalScore = 0;
  }

  // we got a star fall bonus from using a star
  public void ScoreStarFallBonus( int count, Vector3 pos )
  {
    // No cascade multiplier applies here: e.g. 3 tiles at 50 each give 150.
    int val = count * mScorePerStarFallTile;
    ApplyScore( new Score( val, 1 ) );
    ScoreFeedback( val, pos, GameTileType.Yellow );
  }

  // objective acquired!
  public void ScoreObjectiveCollected( ObjectiveType obj, Vector3 pos )
  {
    // Used when tuning has no ScorePer value for this objective. Objectives show no score popup.
    int val = 100; // default
    if ( mObjectiveScores.ContainsKey( obj ) )
    {
      val = mObjectiveScores[obj];
    }
    ApplyScore( new Score( val, 1 ) );
  }

  #endregion

  #region public scoring functions

  // log a match
  public void ScoreMatch( MatchGroup m )
  {
    int cnt = m.Indices.Count;
    int val = cnt * mScorePerTile;
    int mult = GetMultiplier();
    int total = val * mult;
    // The stored score and the popup match, e.g. 3 tiles × 10 × multiplier 3 = 90.
    ApplyScore( new Score( val * mult, cnt ) );
    ScoreFeedback( total, GetMatchCenter( m ), m.Type );
  }

  // log a star
  public void ScoreBoost( Boost b )
  {
    int cnt = b.StarDustCount;
    int val = cnt * mScorePerBoostedTile;
    int mult = GetMultiplier();
    // A Bonus boost doubles the score: 4 tiles × 20 × multiplier 2 × 2 = 320.
    int boosted = b.Type == BoostType.Bonus ? 2 : 1;
    int total = val * mult * boosted;
    ApplyScore( new Score( total, cnt ) );
    ScoreFeedback( total, Globals.Grid.GetPositionOf( b.SourceIndex ), GameTileType.ColorPurge );
  }

  // let the user know how many points they scored at a particular location
  void ScoreFeedback( int score, Vector3 pos, GameTileType color )
  {
    GameObject fx = ResourceManager.Create( "StarDustIndicator" );
    fx.GetComponent<StarDustCountEffect>().Initialize( score, pos, color );
  }

  // a letter tile was found or solved
  // they only match if we are solving
  public void ScoreLetterCollect(LetterTile letter)
  {
    int val = 0;
    // Letters never take the multiplier.
    if ( Game.Instance.CurrentLevel.Solving )
    {
      val = mScorePerSolveLetter;
    }
    else
    {
      val = mScorePerLetter;
    }
    ApplyScore( new Score( val, 1 ) );
    ScoreFeedback( val, letter.CardObj.transform.position, GameTileType.Yellow );
  }

  #endregion

  #region logging

  // track moves
  public void LogMove( Move m )
  {
    // Moves are always counted. Only the recorded moves and final results need DeepPlayData.
    ++mMoveCount;

    if ( !Game.Instance.DeepPlayData ) return;

    PlaySessionData.Moves.Add( new MoveData( m ) );
  }

  // send the final data bundle
  public void LogFinalResults()
  {
    if ( !Game.Instance.DeepPlayData ) return;

    PlaySessionData.Results = new PlayResultsData();
    PlaySessionData.Results.MoveCount = mMoveCount;
    // Reads the level's state at the time of the call.
    PlaySessionData.Results.Time = Game.Instance.LevelTime;
    PlaySessionData.Results.Score = mTotalScore;
    PlaySessionData.Results.MovesRemaining = Game.Instance.CurrentLevel.Goals.MovesRemaining;
    PlaySessionData.Results.UnfilledLetters = Game.Instance.CurrentLevel.Quote.MissingLetterCount;
    PlaySessionData.Results.Win = Game.Instance.CurrentLevel.Goals.AllWinConditionsMet();
  }

  #endregion

  #region protected functions

  // log a score
  private void ApplyScore( Score s )
  {
    mTotalScore += s.Value;
    mScores.Add(s);
    // Star achievements are rechecked after every score added.
    Game.Instance.CurrentLevel.Goals.ProcessStarAchievements();
  }

  // called when the level target is met to the level manager
  public void SetStars( int starCount )
  {
    mStarScore = starCount;
  }

  // build a report of all the scores
  public void PrintScoreHistory()
  {
    string result = "----------SCORE HISTORY--------------\n";
    for ( int i = 0; i < mScores.Count; i++ )
    {
      result += mScores[i].ToString() + "\n";
    }
    result += "\n---------------------------------\n";
    result += "    TOTAL SCORE: " + mTotalScore.ToString();
    Logger.Log(result, LogLevel.Verbose);
  }
  #endregion

  // given the turn count, how many points do we score?
  int GetMultiplier()
  {
    int count = Game.Instance.CurrentLevel.Board.MatchRunCount;
    // A first run (or none) scores ×1. Runs 2–5 use the table and longer runs use the maximum, so
    // run 7 gives ×5.
    if ( count <= 1 ) return 1;
    if ( mMatchMultiplier.ContainsKey( count ) ) return mMatchMultiplier[ count ];
    return mMaxMultiplier;
  }

  // get the center of a matched group to show points
  Vector3 GetMatchCenter( MatchGroup m )
  {
    if ( m.Awards.Count > 0 )
    {
      // there is an award
      return Globals.Grid.GetPositionOf( m.Awards[0].Index );
    }

    // no award, add up all the positions match then divide average for center
    Vector3 sum = Vector3.zero;
    for ( int i = 0; i < m.Indices.Count; ++i )
    {
      sum += Globals.Grid.GetPositionOf( m.Indices[ i ] );
    }
    // Needs at least one index. With none, the division by zero makes each component NaN.
    sum /= m.Indices.Count;
    return sum;
  }

  // Load up recipe from tuning
  public void LoadScoreData()
  {
    // Runs once per ScoreKeeper, as Initialize does: the Add calls below throw on keys already
    // loaded.
    mScorePerTile = Game.Instance.Tuning.Scoring.ScorePerTile;
    mScorePerBoostedTile = Game.Instance.Tuning.Scoring.ScorePerBoostedTile;
    mScorePerLetter = Game.Instance.Tuning.Scoring.ScorePerLetter;
    mScorePerStarFallTile = Game.Instance.Tuning.Scoring.ScorePerStarFallTile;
    mScorePerSolveLetter = Game.Instance.Tuning.Scoring.ScorePerSolveLetter;

    var objType = Utils.GetEnumArray<ObjectiveType>();
    for ( int i = 0; i < objType.Length; ++i )
    {
      // Tuning key per objective, e.g. member X is looked up as "ScorePerX". Objectives without
      // one score 100.
      var name = "ScorePer" + objType[ i ];
      int val;
      if ( Game.Instance.Tuning.Scoring.GetIntValue( name, out val ) )
      {
        mObjectiveScores.Add( objType[ i ], val );
      }
    }

    // this is list of items that can block matches
    var blockType = Utils.GetEnumArray<BoardTileType>();
    for ( int i = 0; i < blockType.Length; ++i )
    {
      // Obstacles use the same pattern, with "Obstacle" after the type name.
      var name = "ScorePer" + blockType[ i ] + "Obstacle";
      int val;
      if ( Game.Instance.Tuning.Scoring.GetIntValue( name, out val ) )
      {
        mObstacleScores.Add( blockType[ i ], val );
      }
    }

    // Run counts map to themselves up to 5, and GetMultiplier uses mMaxMultiplier beyond that.
    mMatchMultiplier.Add( 2, 2 );
    mMatchMultiplier.Add( 3, 3 );
    mMatchMultiplier.Add( 4, 4 );
    mMatchMultiplier.Add(5, 5);
    mMaxMultiplier = 5;
  }
}

// score record
public class Score
{
  int mValue;
  int mCount;
  float mTime;

  public Score(int val, int tileCount)
  {
    mValue = val;
    mCount = tileCount;
    // Each score records the level time at which it was made.
    mTime = Game.Instance.LevelTime;
  }

  public int Value { get { return mValue; } }
}

#endregion
