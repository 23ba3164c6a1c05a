/*
 * Builds ordered chains of actions for level start, level restart, level completion, return to the
 * episode view and chapter or episode loading, then starts them playing. Initialize must run
 * before any other method, because every sequence calls CreateGroup or GetGroup on the two
 * ActionManager components it creates. Each step goes into its own action set appended to the back
 * of a named group, so steps run in the order they are added, and a step whose condition fails is
 * simply left out. Level sequences share LevelTransitionActions, while chapter and episode loads
 * use ChapterTransitionActions; NeedsLoad decides whether loading screens and downloads are added.
 */
using System;
using UnityEngine;

public class SequenceManager
{
  public ActionManager LevelTransitionActions;
  public ActionManager ChapterTransitionActions;
  ActionManager LevelTransitionManager;

  #region instance 
  // singleton instance
  static SequenceManager mInstance = null;
  /// <summary>
  /// Lazily creates the shared instance on first access; the constructor is public, so any other
  /// instance made with new has its own managers and is not the one returned here.
  /// </summary>
  public static SequenceManager Instance
  {
    get
    {
      if ( mInstance == null ) mInstance = new SequenceManager();
      return mInstance;
    }
  }

  public SequenceManager()
  {

  }
  #endregion

  /// <summary>
  /// Creates two child objects at the parent's origin; passing false to SetParent keeps their local
  /// position at zero under gameActions. Giving each its own ActionManager lets chapter loads queue
  /// apart from level transitions.
  /// </summary>
  public void Initialize( GameObject gameActions )
  {
    GameObject levelActions = new GameObject( "LevelInitActions" );
    levelActions.transform.position = Vector3.zero;
    levelActions.transform.SetParent( gameActions.transform , false);
    LevelTransitionActions = levelActions.AddComponent<ActionManager>();
    LevelTransitionActions.Initialize();

    GameObject chapterActions = new GameObject( "ChapterTransActions" );
    chapterActions.transform.position = Vector3.zero;
    chapterActions.transform.SetParent( gameActions.transform, false );
    ChapterTransitionActions = chapterActions.AddComponent<ActionManager>();
    ChapterTransitionActions.Initialize();
  }

  public void PauseLevelSequencer()
  {
    LevelTransitionActions.PauseSequencer();
  }

  public void ResumeLevelSequencer()
  {
    LevelTransitionActions.ResumeSequencer();
  }

  /// <summary>
  /// Runs, in order: asset bundle reinit (only when the manager is not initialized), environment
  /// download, scene load, level init, transition clear, HUD, objectives, lesson, cascade, then the
  /// pregame power-up if one is prepped and a countdown in Speed mode.
  /// </summary>
  public void StartLevelInitSequence( LevelData level, LevelSource source, string scene, Action loadAction, Action initAction )
  {
    var group = this.LevelTransitionActions.CreateGroup( "Level Initialization" );
    if (!AssetBundleManager.Instance.Initialized)
    {
      var reinit = group.AddActionSetToBack(String.Empty);
      reinit.AddAction(new ReInitializeAssetBundleManagerAction());
    }

    var setDownloadMapAction = group.AddActionSetToBack(String.Empty);
    setDownloadMapAction.AddAction( new DownloadEnvironmentAction( scene ) );

    var setLoadScene = group.AddActionSetToBack( String.Empty );
    setLoadScene.AddAction( new LevelLoadAction( scene, level.ID, loadAction, source ) );

    var setLevelInit = group.AddActionSetToBack( String.Empty );
    setLevelInit.AddAction( new LevelInitAction( level, source, String.Empty ) );

    var setTransClear = group.AddActionSetToBack( String.Empty );
    setTransClear.AddAction( new TransitionClearAction() );

    var setHud = group.AddActionSetToBack( String.Empty );
    setHud.AddAction( new ShowGameHudAction() );

    var setObjectives = group.AddActionSetToBack( String.Empty );
    setObjectives.AddAction( new ShowObjectivesAction() );

    var setLesson = group.AddActionSetToBack( String.Empty );
    setLesson.AddAction( new ShowLessonAction() );

    var setCascade = group.AddActionSetToBack( String.Empty );
    setCascade.AddAction( new CascadeAction() );


    if ( Game.Instance.PowerUps.IsPregamePowerupPrepped )
    {
      var setPregame = group.AddActionSetToBack( String.Empty );
      setPregame.AddAction( new PregameAction() );
    }

    if (level.Mode == LevelModeType.Speed)
    {
      var setCountdown = group.AddActionSetToBack(String.Empty);
      setCountdown.AddAction(new CountdownAction());
    }

    // The completion callback first resumes the level sequencer and tells Game the level is ready,
    // then runs the caller's initAction when it is not null.
    group.SetCallback( new Action(() => {
      LevelInitComplete();
      if ( initAction != null ) initAction();
    } ) );

    group.Play();
  }

  /// <summary>
  /// Restart leaves out the download, scene load, transition clear and lesson steps, passes the
  /// already loaded scene name to LevelInitAction, and uses RestartGameHudAction where the full
  /// start shows the HUD.
  /// </summary>
  public void RestartLevelInitSequence( LevelData level, LevelSource source, string loadedScene, Action initAction  )
  {
    var group = this.LevelTransitionActions.CreateGroup( "Level Initialization" );

    var setLevelInit = group.AddActionSetToBack( String.Empty );
    setLevelInit.AddAction( new LevelInitAction( level, source, loadedScene ) );

    var setTransClear = group.AddActionSetToBack( String.Empty );
    setTransClear.AddAction( new RestartGameHudAction() );

    var setObjectives = group.AddActionSetToBack( String.Empty );
    setObjectives.AddAction( new ShowObjectivesAction() );

    var setCascade = group.AddActionSetToBack( String.Empty );
    setCascade.AddAction( new CascadeAction() );

    if (Game.Instance.PowerUps.IsPregamePowerupPrepped)
    {
      var setPregame = group.AddActionSetToBack(String.Empty);
      setPregame.AddAction( new PregameAction() );
    }

    if ( level.Mode == LevelModeType.Speed )
    {
      var setCountdown = group.AddActionSetToBack( String.Empty );
      setCountdown.AddAction( new CountdownAction() );
    }


    group.SetCallback( new Action(() => {
      LevelInitComplete();
      if ( initAction != null ) initAction();
    } ) );

    group.Play();
  }

  public void StartLevelCompleteSequence()
  {
    // The group is named "LevelCompletion" so ContinueLevelComplete and
    // StartLevelToEpisodeSequence can look it up later and append more steps while it plays.
    var group = this.LevelTransitionActions.CreateGroup("LevelCompletion");
    group.SetCallback( new Action(() => {
      Signal.Send( SigType.LevelEndSequenceComplete );
    } ) );

    var setCelebration = group.AddActionSetToBack( String.Empty );
    setCelebration.AddAction( new StartCelebrationFireworksAction() );

    var setHideSolve = group.AddActionSetToBack( String.Empty );
    setHideSolve.AddAction( new HideSolveAction() );


    var setProcessBoosts = group.AddActionSetToBack( String.Empty );
    setProcessBoosts.AddAction( new ProcessBoostsAction() );

    // Speed levels pass false to ProcessRemainingMovesAction and all other modes pass true; the
    // trailing comments tie true to the slower remaining-moves bonus.
    if (Globals.Level.Data.Mode == LevelModeType.Speed)
    {
      var setMoveCoinsBonus = group.AddActionSetToBack(String.Empty);
      setMoveCoinsBonus.AddAction(new ProcessRemainingMovesAction(false)); // no time for that!
    }
    else
    {
      var setTokenBonus = group.AddActionSetToBack( String.Empty );
      setTokenBonus.AddAction( new ProcessRemainingMovesAction( true ) ); // slow is ok
    }


    var setShowQuote = group.AddActionSetToBack( String.Empty );
    setShowQuote.AddAction( new ShowQuoteCardAction() );

    var setShowDialogs = group.AddActionSetToBack( String.Empty );
    setShowDialogs.AddAction( new ShowEndGameDialogsAction() );

    group.Play();
  }

  /// <summary>
  /// Appends steps to the running "LevelCompletion" group without calling Play; if that group is
  /// not found it logs and adds nothing.
  /// </summary>
  public void ContinueLevelComplete(bool autoAdvance)
  {
    var group = this.LevelTransitionActions.GetGroup( "LevelCompletion" );
    if ( group == null )
    {
      Logger.Log( "Error, trying to find level completion sequencer" );
      return;
    }

    var setTransitionOut = group.AddActionSetToBack(String.Empty);
    setTransitionOut.AddAction( new TransitionOutToMapAction( autoAdvance ) );

    var setCardOut = group.AddActionSetToBack(String.Empty);
    setCardOut.AddAction( new CollectQuoteCardAction( autoAdvance ) );

    var setRateApp = group.AddActionSetToBack( String.Empty );
    setRateApp.AddAction( new CheckRateAppAction() );

    // Example: with autoAdvance true, the shop prompt time AfterWin, area 2 and that chapter's
    // offer not yet seen, SpecialOfferAfterAdvanceAction is queued; if any of the three tests
    // fails, AutoPlayNextLevelAction is queued instead.
    int chapter = Game.Instance.CurrentArea;
    if ( autoAdvance )
    {
      // Area 0 never gets the after-win offer; Progress.Chapters is indexed by the current area
      // number.
      if (   StoreManager.Instance.Shop.PromptTime == SpecialOfferPromptTime.AfterWin
             && chapter != 0
             && !Game.Instance.Progress.Chapters[ chapter ].SeenSpecialOffer )
      {
        var autoPlayNext = group.AddActionSetToBack(String.Empty);
        autoPlayNext.AddAction( new SpecialOfferAfterAdvanceAction() );
      }
      else
      {
        var autoPlayNext = group.AddActionSetToBack(String.Empty);
        autoPlayNext.AddAction( new AutoPlayNextLevelAction() );
      }
    }
    else
    {
      // Without auto advance the same offer test chooses between showing the special offer and
      // resuming the map.
      if (   StoreManager.Instance.Shop.PromptTime == SpecialOfferPromptTime.AfterWin
             && chapter != 0
             && !Game.Instance.Progress.Chapters[ chapter ].SeenSpecialOffer )
      {
        var showSpecialOffer = group.AddActionSetToBack(String.Empty);
        showSpecialOffer.AddAction( new ShowSpecialOfferAction() );
      }
      else
      {
        var setResumeMap = group.AddActionSetToBack(String.Empty);
        setResumeMap.AddAction( new ResumeMapAction() );
      }
    }
  }

  /// <summary>
  /// When continuing, the steps join the running completion group and Play is skipped; when no
  /// group is found, a new one is made and played at once.
  /// </summary>
  public void StartLevelToEpisodeSequence( bool continueSequence )
  {
    ActionGroup group = null;
    if ( continueSequence )
    {
      group = this.LevelTransitionActions.GetGroup( "LevelCompletion" );
    }
    if ( group == null )
    {
      group = this.LevelTransitionActions.CreateGroup( "LevelCompletion" );
      continueSequence = false; // we should never hit this
    }

    var setTransitionIn = group.AddActionSetToBack(String.Empty);
    setTransitionIn.AddAction( new TransitionToEpisodeAction() );

    var setRateApp = group.AddActionSetToBack( String.Empty );
    setRateApp.AddAction( new CheckRateAppAction() );

    if ( !continueSequence ) group.Play();
  }

  public void StartEpisodeLoadSequence( int episodeID, Action onComplete = null )
  {
    var group = this.ChapterTransitionActions.CreateGroup( "Load Episode" );

    // The scene name comes from the episode number, so episode 3 gives "Episode3_Map".
    string mapScene = "Episode" + episodeID + "_Map";

    // Passing -1 as the chapter makes NeedsLoad skip its special offer check, so only the scene
    // and asset bundle tests decide here.
    if ( NeedsLoad( -1, mapScene ) )
    {
      var setLoadingScreenIn = group.AddActionSetToBack( String.Empty );
      setLoadingScreenIn.AddAction( new ShowLoadingScreenAction() );

      // we do this to allow revival of the download manager which may have shutdown due to network failures
      // if its still running nothing happens
      var reinit = group.AddActionSetToBack(String.Empty);
      reinit.AddAction(new ReInitializeAssetBundleManagerAction());

      var setDownloadChapter = group.AddActionSetToBack(String.Empty);
      setDownloadChapter.AddAction( new DownloadChapterAction( mapScene ) );

      var setLoadingScreenOut = group.AddActionSetToBack( String.Empty );
      setLoadingScreenOut.AddAction( new RemoveLoadingScreenAction() );
    }

    // The chapter bundle load is added whether or not the download steps were, so it always runs
    // last.
    var setLoadBundle = group.AddActionSetToBack(String.Empty);
    setLoadBundle.AddAction( new LoadChapterAction( mapScene ) );


    // onComplete may be null when the caller passes nothing.
    group.SetCallback( onComplete );
    group.Play();
  }

  // the seqeunce for loading a new chapter
  public void StartChapterLoadSequence( int chapter, string mapScene, Action onComplete = null )
  {
    var group = this.ChapterTransitionActions.CreateGroup( "Load Chapter" );

    // Either a missing chapter or a pending systems refresh brings up the loading screen;
    // downloads are added only for the first and the full refresh only for the second.
    bool needsLoad = NeedsLoad(chapter, mapScene);
    bool needsSystemsRefresh = RefreshManager.Instance.NeedsSystemsRefresh;

    if (needsLoad || needsSystemsRefresh)
    {
      // Example message: when only a load is needed this logs "Chapter Load : " with an empty
      // second reason.
      Logger.Log("Showing Loading Screen because: " +
        (needsLoad ? "Chapter Load" : String.Empty)
        + " : "
        + (needsSystemsRefresh ? "System Refresh" : String.Empty)
        , LogLevel.Verbose);

      var setLoadingScreenIn = group.AddActionSetToBack(String.Empty);
      setLoadingScreenIn.AddAction( new ShowLoadingScreenAction() );

      if(needsLoad)
      {
        // we do this to allow revival of the download manager which may have shutdown due to network failures
        // if its still running nothing happens
        var reinit = group.AddActionSetToBack(String.Empty);
        reinit.AddAction(new ReInitializeAssetBundleManagerAction());

        var setDownloadChapter = group.AddActionSetToBack(String.Empty);
        setDownloadChapter.AddAction( new DownloadChapterAction( mapScene ) );

        var setDownloadOffer = group.AddActionSetToBack(String.Empty);
        setDownloadOffer.AddAction( new DownloadOfferAction( chapter ) );
      }

      // The refresh step comes after any downloads and before the loading screen is removed.
      if(needsSystemsRefresh)
      {
        var setFullRefresh = group.AddActionSetToBack(String.Empty);
        setFullRefresh.AddAction( new FullSystemsRefreshAction() );
      }

      var setLoadingScreenOut = group.AddActionSetToBack( String.Empty );
      setLoadingScreenOut.AddAction( new RemoveLoadingScreenAction() );
    }

    var setLoadBundle = group.AddActionSetToBack(String.Empty);
    setLoadBundle.AddAction( new LoadChapterAction( mapScene ) );

    group.SetCallback( onComplete );
    group.Play();
  }

  // is a load needed or is the chapter already loaded
  public bool NeedsLoad(int chapter, string mapScene)
  {
    // CanStreamedLevelBeLoaded returns false when the scene is not yet available to load, which
    // here means it still has to be downloaded.
    if ( !Application.CanStreamedLevelBeLoaded( mapScene ) )
    {
      Logger.Log("Scene " + mapScene + " is not already loaded: Show Loading Screen"
          , LogLevel.Verbose, LogTag.Dialogs);
      return true;
    }

    // initializing after pre-touch download issues
    if (!AssetBundleManager.Instance.Initialized)
    {
      Logger.Log("AssetBundleManager is not yet initialized: Show Loading Screen for: " + mapScene
          , LogLevel.Verbose, LogTag.Dialogs);
      return true;
    }

    if ( chapter >= 0 && 
      StoreManager.Instance.IsChapterOfferUnlocked( chapter ) &&
      AssetBundleManager.Instance.IsChapterOfferLoaded( chapter ) == false )
    {
      Logger.Log("The Special offer for " + mapScene + " is not yet loaded. Show Loading Screen.",
                 LogLevel.Verbose,
                 LogTag.Dialogs );
      return true;
    }

    return false;
  }

  /// <summary>
  /// Resumes the level sequencer before calling Game.LevelInitComplete.
  /// </summary>
  void LevelInitComplete()
  {
    LevelTransitionActions.ResumeSequencer();
    Game.Instance.LevelInitComplete();
  }
}
