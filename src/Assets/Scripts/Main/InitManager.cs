/*
 * Runs the game's start-up as a chain of Unity coroutines behind an intro screen. The chain covers
 * system initialisation, data download and start-up. FullInitialization starts each phase and
 * polls that phase's completion flag every frame, then checks mFailed before moving on. Systems
 * are brought up through InitSystem and StartUpJob, which log each result into InitLog and advance
 * the load screen's progress bar. Downloads go through DataManager on a job queue, and any type
 * left without data is loaded from local copies. Any critical failure goes through FailInitialize,
 * which raises every phase flag so the waiting loops end and the chain stops.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;

/// <summary>
/// Stays idle until StartInit is called. Update then finishes the hand-off to Game once
/// mInitComplete is set.
/// </summary>
public class InitManager : MonoBehaviour
{
    /// <summary>
    /// Signature of the bool-returning Initialize methods that InitSystem runs; false means the
    /// system failed to come up.
    /// </summary>
    private delegate bool InitDelegate();

    /// <summary>
    /// Signature of the StartUp methods that StartUpJob runs; false is a failed start-up.
    /// </summary>
    public delegate bool StartUpDelegate();

    /// <summary>
    /// Load screen returned by DialogManager in StartCore. Every phase reports progress and phase
    /// text through it, so it must exist before FullInitialization runs.
    /// </summary>
    private IntroScreenController mLoadScreen;
    /// <summary>
    /// Set only by FailInitialize. Each phase checks it after its wait ends, to tell a real
    /// completion from a forced one.
    /// </summary>
    private bool mFailed;
    private bool mLogInComplete;
    /// <summary>
    /// Human-readable trace of the run, shown through PrintLog and GetLog. Entries are timestamped
    /// with Time.time unless they are indented detail lines.
    /// </summary>
    public List<string> InitLog = new List<string>();
    private bool mInitializing;
    private bool mInitializePhaseComplete;
    private bool mDownloadDataPhaseComplete;
    private bool mStartUpPhaseComplete;
    private bool mCoreDataDownloaded;
    private bool mBranchesChosen;
    private bool mManifestDataDownloaded;
    private bool mAssetsDataDownloaded;
    private bool mOtherDataDownloaded;
    private bool mDownloadAssetsComplete;
    private bool mInitComplete;
    private bool mInitDataAllClear;
    private bool mAppsFlyerFinished;
    /// <summary>
    /// Progress budget for the wait on login in InitializePhase. Progress added there is counted in
    /// mCurrentLoginPoints, and the total is topped up to this value once login ends.
    /// </summary>
    private float mTotalLoginPoints = 10.0f;
    private float mCurrentLoginPoints;
    private bool mDataSent;
    private bool mDataAndResourcesInitialized;
    private bool mCommunicationSystemsInitialized;
    private bool mAVSystemsInitialized;
    
    /// <summary>
    /// Types whose download is still in flight. DownloadOtherData waits until this set is empty or
    /// a timeout clears it.
    /// </summary>
    private HashSet<DataType> DataDownloads = new HashSet<DataType>();
    private HashSet<string> mStartUpJobs = new HashSet<string>();
    /// <summary>
    /// Read in FinishDownloadData to choose which log line a successful download gets.
    /// DownloadOtherData clears it before starting and after finishing.
    /// </summary>
    public HashSet<DataType> mUpToDateTypes = new HashSet<DataType>();
    /// <summary>
    /// Types still waiting for a branch choice. Each branch dialog's callback removes its type,
    /// which releases the matching wait in ChooseBranches.
    /// </summary>
    private HashSet<DataType> mBranchResolves = new HashSet<DataType>();
    /// <summary>
    /// Data types that must have data before start-up. Filled by LoadInitDataTypes and checked with
    /// DataManager.HasData once downloads end.
    /// </summary>
    public List<DataType> mInitDataTypes = new List<DataType>();

    /// <summary>
    /// True only after FullInitialization has finished every phase without failing and has tried
    /// the notifications set-up.
    /// </summary>
    public bool Initialized
    {
        get
        {
            return mInitComplete;
        }
    }

    /// <summary>
    /// Entry point. It clears the login and failure flags, sets mInitializing so Update starts
    /// watching for completion, then builds the core services.
    /// </summary>
    public void StartInit()
    {
        mLogInComplete = false;
        mFailed = false;
        mInitializing = true;

        StartCore();
    }

    /// <summary>
    /// Sets up the data type list, the logger and the camera before any UI appears. The coroutine
    /// chain starts only from the intro dialog's callback.
    /// </summary>
    private void StartCore()
    {
        LoadInitDataTypes();

        Logger.Initialize(GameControl.Instance.LogLevel, LogTag.Default);
        Log("BOLD MOVES Initialization Log:");

        // A camera failure logs and returns without calling FailInitialize. The intro dialog is
        // then never shown and the coroutine chain never starts.
        if(!CameraManager.Instance.Initialize())
        {
            Debug.LogError("Camera Manager Failed.");
            return;
        }

        // StartInitialization is passed as the dialog's callback, so FullInitialization starts
        // only when DialogManager invokes it, presumably once the intro screen is ready.
        mLoadScreen = DialogManager.Instance.Show<IntroScreenController>("IntroScreenDialog", CanvasTarget.Main, StartInitialization);
    }

    private void StartInitialization()
    {
        StartCoroutine(FullInitialization());
    }

    /// <summary>
    /// Polls each frame. Clearing mInitializing after the first completion means
    /// Game.FinishInitialization, AllowInteractable and PrintLog run once per StartInit.
    /// </summary>
    private void Update()
    {
        if(mInitializing)
        {
            if(mInitComplete)
            {
                Game.Instance.FinishInitialization();
                mLoadScreen.AllowInteractable();
                PrintLog();
                mInitializing = false;
            }
        }
    }

    /// <summary>
    /// Sends the message to Logger under the Init tag and also keeps a copy in InitLog. With
    /// timeStamp false the entry is indented instead, e.g. "   detail", so it reads as a sub-line
    /// of the entry above.
    /// </summary>
    public void Log(string log, bool timeStamp = true)
    {
        Logger.Log(log,LogLevel.Info,LogTag.Init);

        if (timeStamp)
        {
            InitLog.Add(log + " - " + Time.time);
        }
        else
        {
            InitLog.Add("   " + log);
        }
    }

    /// <summary>
    /// Drives the three phases in strict order. Each phase runs as its own coroutine while this one
    /// waits on the phase's flag. Notifications come last, then completion is flagged and
    /// SigType.InitailizationComplete is sent.
    /// </summary>
    private IEnumerator FullInitialization()
    {
        // ------------------- Initialize Phase --------------------
        mLoadScreen.SetPhase(Translator.Instance.GetCopy("intro_initSys"));
        StartCoroutine(InitializePhase());
        // The flag is set either by the phase at its end or by FailInitialize, so the mFailed
        // check below is what tells the two apart.
        while (mInitializePhaseComplete == false)
        { yield return null; }

        if(mFailed)
        {
            yield break;
        }

        // ------------------- Download Data Phase --------------------
        mLoadScreen.SetPhase(Translator.Instance.GetCopy("intro_download"));
        StartCoroutine(DownloadDataPhase());
        while (mDownloadDataPhaseComplete == false)
        { yield return null; }

        if (mFailed)
        {
            yield break;
        }

        // ------------------- Start Up Phase --------------------
        mLoadScreen.SetPhase(Translator.Instance.GetCopy("intro_starting"));
        StartCoroutine(StartUpPhase());
        while (mStartUpPhaseComplete == false)
        { yield return null; }

        if (mFailed)
        {
            yield break;
        }

        // ------------------- Initialize Notifications -------------------
        InitializeNotifications();

        Log("FULL GAME INITIALIZATION COMPLETE");
        // Update watches this flag; setting it here lets the next frame finish the hand-off to
        // Game and unlock the intro screen.
        mInitComplete = true;
        Signal.Send(SigType.InitailizationComplete);
    }

    /// <summary>
    /// Marks login as finished whether it succeeded or not. A failed login is logged but does not
    /// fail initialisation.
    /// </summary>
    private void LogInComplete(bool success)
    {
        if (success)
        { Log("Log In to RED Server was Successful"); }
        else
        { Log("Log In to RED Server Failed"); }

        mLogInComplete = true;
    }

    public void FullShutDown()
    {
        
    }

    #region Player Initialization
    /// <summary>
    /// Brings systems up in groups: accounts and login, then data and resources, then
    /// communication, then audio/visual, then Game. Each group is its own coroutine with a
    /// completion flag this one waits on. Order matters because later groups use managers started
    /// earlier.
    /// </summary>
    private IEnumerator InitializePhase()
    {
        Log("Begin Initialization");
        yield return null;
        mLoadScreen.Progress(1.0f);

        StartCoroutine(InitializeAccounts());
        // Login completes through the AccountManager callback, so this wait spans GameCenter
        // authentication and the server round trip.
        while ( mLogInComplete == false)
        { yield return null; }

        StartCoroutine(InitializeDataAndResources());

        while (mDataAndResourcesInitialized == false)
        { yield return null; }

        StartCoroutine(InitializeCommunicationSystems());

        while (mCommunicationSystemsInitialized == false)
        { yield return null; }

        StartCoroutine(InitializeAVSystems());

        while (mAVSystemsInitialized == false)
        { yield return null; }

        if (!InitSystem(Game.Instance.Initialize, "Game"))
            yield break;
        yield return null;

        // Adds 0.05 progress per frame while login is still pending, capped at mTotalLoginPoints.
        // That gives the bar about 200 frames of movement.
        while (mLogInComplete == false)
        {
            if(mCurrentLoginPoints < mTotalLoginPoints)
            {
                mCurrentLoginPoints += 0.05f;
                mLoadScreen.Progress(0.05f);
            }
            yield return null;
        }
        // Tops the login share of the bar up to the full budget. For example, if 3.0 points were
        // added while waiting, 7.0 more are added here, so login always counts as 10 points.
        if(mCurrentLoginPoints < mTotalLoginPoints)
        { mLoadScreen.Progress(mTotalLoginPoints - mCurrentLoginPoints); }
        mLoadScreen.Progress(1.0f);

        Log("--- INITIALIZE PHASE COMPLETE ---");
        mInitializePhaseComplete = true;
    }

    private void FinishSaveDataSend()
    {
        mDataSent = true;
    }

    /// <summary>
    /// Starts save/load and account systems before authenticating with GameCenter, then requests
    /// login. Login finishes later through LogInComplete, not when this coroutine ends.
    /// </summary>
    private IEnumerator InitializeAccounts()
    {
        if (!InitSystem(SaveLoadManager.Instance.Initialize, "Save Load Manager"))
            yield break;
        yield return null;

        if (!InitSystem(AccountManager.Instance.Initialize, "Account Manager"))
            yield break;
        yield return null;

        GameCenterManager.Instance.Authenticate();

        // Waits with no timeout, so initialisation stays here until GameCenterManager reports that
        // authentication is complete.
        while (GameCenterManager.Instance.AuthenticationComplete == false)
        { yield return null; }
        Log("Passed - Game Center Manager Authenticate.");

        // The false argument is passed through unchanged. The result comes back through
        // LogInComplete, which sets mLogInComplete for InitializePhase.
        AccountManager.Instance.LogIn(false, LogInComplete);
        yield return null;
    }

    /// <summary>
    /// Starts data, resource, refresh, time, blob and manifest services in that order. A failure
    /// leaves mDataAndResourcesInitialized false, and FailInitialize has already released
    /// FullInitialization.
    /// </summary>
    private IEnumerator InitializeDataAndResources()
    {
        Logger.Log("Initializing Data and Resources.");
        mDataAndResourcesInitialized = false;
        if (!InitSystem(DataManager.Instance.Initialize, "Data Manager"))
            yield break;
        yield return null;

        if (!InitSystem(ResourceManager.Instance.Initialize, "Resource Manager"))
            yield break;
        yield return null;

        if (!InitSystem(RefreshManager.Instance.Init, "Refresh Manager"))
            yield break;
        yield return null;

        if (!InitSystem(TimeKeeper.Initialize, "Time Keeper"))
            yield break;
        yield return null;

        if (!InitSystem(BlobUtil.Initialize, "Blob Util"))
            yield break;
        yield return null;

        if (!InitSystem(ManifestManager.Instance.Initialize, "ManifestManager"))
            yield break;
        yield return null;

        mDataAndResourcesInitialized = true;
    }

    /// <summary>
    /// Starts signalling, input, job queue, social, leaderboard, telemetry, inventory and lives
    /// systems. JobQueue must be up before the download phase queues work on it.
    /// </summary>
    private IEnumerator InitializeCommunicationSystems()
    {
        Logger.Log("Initializing Communications systems.");
        mCommunicationSystemsInitialized = false;
        if (!InitSystem(Signal.Initialize, "Signal System"))
            yield break;
        yield return null;

        if (!InitSystem(InputManager.Instance.Initialize, "Input Manager"))
            yield break;

        if (!InitSystem(JobQueue.Instance.Initialize, "Job Queue"))
            yield break;

        if (!InitSystem(RateAppManager.Instance.Initialize, "Rate App Manager"))
            yield break;
        yield return null;

        if (!InitSystem(FacebookManager.Instance.Initialize, "Facebook Manager"))
            yield break;
        yield return null;

        // Leaderboard is checked inline rather than through InitSystem, so a success here logs
        // nothing and adds no progress.
        if (!Leaderboard.LeaderboardManager.Initialize())
        {
            Log("Failed - Leaderboard Manager Initialize");
            FailInitialize();
            yield break;
        }
        yield return null;

        if (!InitSystem(TelemetryManager.Initialize, "Telemetry Manager"))
            yield break;
        yield return null;

        if (!InitSystem(Inventory.Instance.Initialize, "Inventory"))
            yield break;
        yield return null;

        if (!InitSystem(LifeManager.Instance.Initialize, "Life Manager"))
            yield break;
        yield return null;

        mCommunicationSystemsInitialized = true;
    }

    /// <summary>
    /// Starts audio, music, VFX and Spine animation managers. Audio and music start in the same
    /// frame, with no yield between them.
    /// </summary>
    private IEnumerator InitializeAVSystems()
    {
        mAVSystemsInitialized = false;
        if (!InitSystem(AudioManager.Instance.Initialize, "Audio Manager"))
            yield break;
        if (!InitSystem(MusicManager.Instance.Initialize, "Music Manager"))
            yield break;

        yield return null;

        if (!InitSystem(VFXEffectManager.Instance.Initialize, "VFX Manager"))
            yield break;
        yield return null;

        if (!InitSystem(SpineAnimManager.Instance.Initialize, "SpineAnim Manager"))
            yield break;
        yield return null;

        mAVSystemsInitialized = true;
    }

    /// <summary>
    /// Runs one Initialize delegate and logs Passed or Failed under the given name. On failure it
    /// calls FailInitialize and returns false, so the caller must yield break. On success the bar
    /// advances by 1.
    /// </summary>
    private bool InitSystem(InitDelegate init, string name)
    {
        if (init())
            Log("Passed - " + name + " Initialize");
        else
        {
            Log("Failed - " + name + " Initialize");
            FailInitialize();
            return false;
        }
        mLoadScreen.Progress(1.0f);
        return true;
    }

    #endregion

    #region Download Data Phase
    /// <summary>
    /// Runs manifest download, then branch choice, then data download. Each step's flag is reset or
    /// set false before its coroutine starts, so a value left over from an earlier run cannot end a
    /// wait early.
    /// </summary>
    private IEnumerator DownloadDataPhase()
    {
        mCoreDataDownloaded = false;
        StartCoroutine(ParseManifestData());
        while(mCoreDataDownloaded == false)
        { yield return null; }

        mBranchesChosen = false;
        StartCoroutine(ChooseBranches());
        while(mBranchesChosen == false)
        { yield return null; }

        // StartCoroutine runs DownloadOtherData up to its first yield before returning, so
        // mOtherDataDownloaded is already false when this loop first checks it.
        StartCoroutine(DownloadOtherData());
        while(mOtherDataDownloaded == false)
        { yield return null; }

        if(mFailed)
        { yield break; }

        mDownloadDataPhaseComplete = true;

        Log("--- DOWNLOAD PHASE COMPLETE ---");
        yield return null;
    }

    /// <summary>
    /// Asks ManifestManager for the manifest and waits for FinishManifest. Success and failure both
    /// set the flag, so a failed manifest only gets logged and the phase continues.
    /// </summary>
    private IEnumerator ParseManifestData()
    {
        // C# forbids yield inside a try that has a catch. The wait therefore sits below, and the
        // catch sets the flag itself so the wait ends after an exception.
        try
        {
            Logger.Log("Start Manifest Download: " + Time.time, LogLevel.Verbose, LogTag.Default);
            mManifestDataDownloaded = false;
            ManifestManager.Instance.DownloadManifest(FinishManifest);
        }
        catch (Exception e)
        {
            Log("Error Downloading Manifest: " + e);
            mManifestDataDownloaded = true;
        }

        while (mManifestDataDownloaded == false)
        {
            yield return null;
        }
        mLoadScreen.Progress(1f);

        yield return null;
        mCoreDataDownloaded = true;
    }

    /// <summary>
    /// Shows one branch-choice dialog per type listed in DataManager.Branches, one at a time in a
    /// fixed order. Each dialog must complete before the next appears. With no branches listed, no
    /// dialog is shown.
    /// </summary>
    private IEnumerator ChooseBranches()
    {
        // toCheck is a separate copy because the dialog callbacks remove entries from
        // mBranchResolves while the checks below still need the original list.
        mBranchResolves = new HashSet<DataType>(DataManager.Instance.Branches);
        HashSet<DataType> toCheck = new HashSet<DataType>(mBranchResolves);
        if (toCheck.Contains(DataType.Assets))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog",(cbd) =>
            {
                cbd.SetData(DataType.Assets, () => { mBranchResolves.Remove(DataType.Assets); });
            });
            // Released when the dialog's callback removes the type. If the dialog never calls it,
            // this loop waits forever.
            while (mBranchResolves.Contains(DataType.Assets))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Levels))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Levels, () => { mBranchResolves.Remove(DataType.Levels); });
            });
            while (mBranchResolves.Contains(DataType.Levels))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Content))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Content, () => { mBranchResolves.Remove(DataType.Content); });
            });
            while (mBranchResolves.Contains(DataType.Content))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Phrases))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Phrases, () => { mBranchResolves.Remove(DataType.Phrases); });
            });
            while (mBranchResolves.Contains(DataType.Phrases))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Store))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Store, () => { mBranchResolves.Remove(DataType.Store); });
            });
            while (mBranchResolves.Contains(DataType.Store))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Shop))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Shop, () => { mBranchResolves.Remove(DataType.Shop); });
            });
            while (mBranchResolves.Contains(DataType.Shop))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Rate))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Rate, () => { mBranchResolves.Remove(DataType.Rate); });
            });
            while (mBranchResolves.Contains(DataType.Rate))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Tutorials))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog",(cbd) =>
            {
                cbd.SetData(DataType.Tutorials, () => { mBranchResolves.Remove(DataType.Tutorials); });
            });
            while (mBranchResolves.Contains(DataType.Tutorials))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Episodes))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Episodes, () => { mBranchResolves.Remove(DataType.Episodes); });
            });
            while (mBranchResolves.Contains(DataType.Episodes))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Retention))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Retention, () => { mBranchResolves.Remove(DataType.Retention); });
            });
            while (mBranchResolves.Contains(DataType.Retention))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Tuning))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Tuning, () => { mBranchResolves.Remove(DataType.Tuning); });
            });
            while (mBranchResolves.Contains(DataType.Tuning))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Likes))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Likes, () => { mBranchResolves.Remove(DataType.Likes); });
            });
            while (mBranchResolves.Contains(DataType.Likes))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Rewards))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Rewards, () => { mBranchResolves.Remove(DataType.Rewards); });
            });
            while (mBranchResolves.Contains(DataType.Rewards))
            { yield return null; }
        }
        if (toCheck.Contains(DataType.Notifications))
        {
            DialogManager.Instance.Show<ChooseBranchController>("ChooseBranchDialog", (cbd) =>
            {
                cbd.SetData(DataType.Notifications, () => { mBranchResolves.Remove(DataType.Notifications); });
            });
            while (mBranchResolves.Contains(DataType.Notifications))
            { yield return null; }
        }

        // Set only after every listed type has been resolved; DownloadDataPhase waits on this.
        mBranchesChosen = true;
    }

    /// <summary>
    /// Starts every data download, waits for them with a timeout, then loads any required type that
    /// still lacks data from local copies. The progress budget it did not use is added at the end,
    /// so this step always gives the bar about 12 points plus per-type ticks.
    /// </summary>
    private IEnumerator DownloadOtherData()
    {
        mOtherDataDownloaded = false;
        mUpToDateTypes.Clear();
        // Types skipped by StartDownloadData because the network is down are loaded locally at
        // once and never enter DataDownloads.
        StartDownloadData<AssetsData>(DataType.Assets, false);
        StartDownloadData<LevelsData>(DataType.Levels);
        StartDownloadData<ContentData>(DataType.Content);
        StartDownloadData<PhrasesData>(DataType.Phrases);
        StartDownloadData<StoreData>(DataType.Store);
        StartDownloadData<ShopData>(DataType.Shop);
        StartDownloadData<RateData>(DataType.Rate);
        StartDownloadData<TutorialsData>(DataType.Tutorials);
        StartDownloadData<EpisodesData>(DataType.Episodes);
        StartDownloadData<RetentionData>(DataType.Retention);
        StartDownloadData<TuningData>(DataType.Tuning);
        StartDownloadData<LikesData>(DataType.Likes);
        StartDownloadData<RewardsData>(DataType.Rewards);
        StartDownloadData<NotificationsData>(DataType.Notifications);

        // Progress budget, spent at 0.1 per 0.1-second tick for up to about 120 ticks. Any
        // remainder is added in one step after loading.
        float downloadingPoints = 12;
        bool timedOut = false;
        bool forceProceed = false;
        float startDownloadTime = TimeKeeper.GameSeconds;
        float timeOutTime = TimeKeeper.GameSeconds;
        while (DataDownloads.Count > 0)
        {
            if (downloadingPoints > 0)
            {
                mLoadScreen.Progress(0.1f);
                downloadingPoints -= 0.1f;
            }
            // After 12 game seconds, DataManager is told to kill the remaining downloads once.
            // Their callbacks are expected to empty DataDownloads.
            if (!timedOut && TimeKeeper.GameSeconds - startDownloadTime > 12)
            {
                Log("All Downloads Timed Out! Canceling Remaining Downloads.");
                DataManager.Instance.KillDataDownloads();
                timeOutTime = TimeKeeper.GameSeconds;
                timedOut = true;
            }
            // If cancelled downloads still have not reported 4 seconds after the kill, the set is
            // emptied by force. forceProceed then sends the run to the local-data fallback below.
            if (timedOut)
            {
                if(TimeKeeper.GameSeconds - timeOutTime > 4)
                {
                    Logger.Log("Canceled Downloads Could not Wrap Up!", LogLevel.Error, LogTag.Init);
                    Log(DataDownloads.Count + " Canceled Downloads Could not Wrap Up!. Force Continue...");
                    DataDownloads.Clear();
                    forceProceed = true;
                }
            }
            yield return new WaitForSeconds(0.1f);
        }
        mLoadScreen.Progress(1f);

        mInitDataAllClear = true;

        float loadFromResourcesStartTime = TimeKeeper.GameSeconds;
        // Local loading runs as a queued job, and mInitDataAllClear gates the wait below. The job
        // sets it true whether loading worked or not; on failure it has already called
        // FailInitialize.
        if (forceProceed || !mInitDataTypes.TrueForAll(DataManager.Instance.HasData)) // a download failed without a local copy
        {
            mInitDataAllClear = false;
            JobQueue.Instance.AddMainThreadJob(new DelegateJob(() =>
            {
                bool success = LoadAllMissingData();
                if(!success)
                {
                    Log("Unable to Load all Initialization data from Resources.");
                    this.FailInitialize();
                }
                mInitDataAllClear = true;
            }), false);
        }
        // Gives the local-loading job 5 game seconds. On timeout it fails initialisation and
        // releases the wait itself.
        while(mInitDataAllClear == false)
        {
            if(TimeKeeper.GameSeconds - loadFromResourcesStartTime > 5)
            {
                Log("Loading all Initialization data from Resources Timed Out");
                this.FailInitialize();
                mInitDataAllClear = true;
            }
            yield return null;
        }

        Logger.Log("DownloadingPoints Left = " + downloadingPoints, LogLevel.Info);
        // Adds the unspent budget. For example, if downloads ended after 30 ticks, about 9 points
        // remain and are added here, so the bar ends in the same place however long the downloads
        // took.
        mLoadScreen.Progress(downloadingPoints);

        mUpToDateTypes.Clear();
        mOtherDataDownloaded = true;
    }

    /// <summary>
    /// Callback for DownloadManifest. Both outcomes release ParseManifestData, so a failed manifest
    /// does not stop initialisation.
    /// </summary>
    private void FinishManifest(bool success)
    {
        if (success)
        { Log("Mainfest Download Complete! "); }
        else
        { Log("Mainfest Download Failed!"); }

        ManifestManager.Instance.PrintManifestData();
        mManifestDataDownloaded = true;
    }

    /// <summary>
    /// Queues one typed download, or loads the local copy at once when the network is known to be
    /// down. Only queued types are added to DataDownloads and waited on by DownloadOtherData.
    /// </summary>
    private void StartDownloadData<T>(DataType type, bool chooseBranch=false) where T : DataFile
    {
        // Skipped types get 0.5 progress, the same tick a finished download gets in
        // FinishDownloadData.
        if(NetworkTest.NormalFailedRecently || Application.internetReachability == NetworkReachability.NotReachable)
        {
            Log("Failed - Network Failed Already. Skipped Download of " + type);
            LoadDataFromLocal(type);
            mLoadScreen.Progress(0.5f);
            return;
        }
        Logger.Log("Start " + type + " Download: " + Time.time, LogLevel.Info);
        // Added before the job is queued, so the type is already counted when the wait loop first
        // checks DataDownloads.
        DataDownloads.Add(type);
        JobQueue.Instance.AddBackgroundJob(new DelegateJob(() =>
        { DataManager.Instance.DownloadData<T>(type, FinishDownloadData); }));
    }

    /// <summary>
    /// Download callback from DataManager. The handling goes onto JobQueue's main-thread queue
    /// rather than running in the callback. That keeps DataDownloads, the log and the progress bar
    /// out of the download job's context.
    /// </summary>
    private void FinishDownloadData(bool success, DataType type)
    {
        // A failed download falls back to the local copy right away. Either way the type is
        // removed from DataDownloads, which is what lets DownloadOtherData's wait end.
        JobQueue.Instance.AddMainThreadJob(new DelegateJob(() =>
        {
            if (success)
            {
                int version = DataManager.Instance.GetDataVersion(type);
                DataSource source = DataManager.Instance.GetDataSource(type);
                if (mUpToDateTypes.Contains(type))
                {
                    Log("Current File Exists in PDP - " + type + " Data - Version: " + version + " - Source: " + source.ToString());
                }
                else
                {
                    Log("Download Complete - " + type + " Data - Version: " + version + " - Source: " + source.ToString());
                }
            }
            else
            {
                Log("Download Failed - " + type + " Data");
                LoadDataFromLocal(type);
            }
            mLoadScreen.Progress(0.5f);
            DataDownloads.Remove(type);
        }), true);
    }

    private void LoadLocalData(DataType type)
    {
    }

    /// <summary>
    /// Loads from local every required type that DataManager has no data for, stopping at the first
    /// one that cannot be loaded. Types that already have data are left as they are.
    /// </summary>
    public bool LoadAllMissingData()
    {
        for (int i = 0; i < mInitDataTypes.Count; i++)
        {
            DataType type = mInitDataTypes[i];
            if (!DataManager.Instance.HasData(type))
            {
                Log("Force Loading " + type + " Data from Local");
                if (!LoadDataFromLocal(type))
                {
                    Logger.Log("Unable to get " + type + " Data from Local", LogLevel.Error, LogTag.Init);
                    Log("Unable to get " + type + " Data from Local");
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Maps a DataType to its DataFile class so LoadLocalData can be called with the right generic
    /// type. Each new data type needs a case here.
    /// </summary>
    private bool LoadDataFromLocal(DataType type)
    {
        switch (type)
        {
            case DataType.Assets:
                return DataManager.Instance.LoadLocalData<AssetsData>(DataType.Assets);
            case DataType.Levels:
                return DataManager.Instance.LoadLocalData<LevelsData>(DataType.Levels);
            case DataType.Content:
                return DataManager.Instance.LoadLocalData<ContentData>(DataType.Content);
            case DataType.Phrases:
                return DataManager.Instance.LoadLocalData<PhrasesData>(DataType.Phrases);
            case DataType.Store:
                return DataManager.Instance.LoadLocalData<StoreData>(DataType.Store);
            case DataType.Rate:
                return DataManager.Instance.LoadLocalData<RateData>(DataType.Rate);
            case DataType.Shop:
                return DataManager.Instance.LoadLocalData<ShopData>(DataType.Shop);
            case DataType.Tutorials:
                return DataManager.Instance.LoadLocalData<TutorialsData>(DataType.Tutorials);
            case DataType.Episodes:
                return DataManager.Instance.LoadLocalData<EpisodesData>(DataType.Episodes);
            case DataType.Retention:
                return DataManager.Instance.LoadLocalData<RetentionData>(DataType.Retention);
            case DataType.Tuning:
                return DataManager.Instance.LoadLocalData<TuningData>(DataType.Tuning);
            case DataType.Likes:
                return DataManager.Instance.LoadLocalData<LikesData>(DataType.Likes);
            case DataType.Rewards:
                return DataManager.Instance.LoadLocalData<RewardsData>(DataType.Rewards);
            case DataType.Notifications:
                return DataManager.Instance.LoadLocalData<NotificationsData>(DataType.Notifications);
        }
        // Any type without a case reports failure, and LoadAllMissingData then fails
        // initialisation.
        return false;
    }

    #endregion

    #region Start Up Phase

    /// <summary>
    /// Starts up game systems in dependency order. Critical ones go through StartUpJob with
    /// critical true and end the run on failure. Progress sync, Game.StartUp and the closing
    /// AppsFlyer and rate-app set-ups are logged but never fail it.
    /// </summary>
    private IEnumerator StartUpPhase()
    {
        Logger.Log("Begin Start Up Phase.", LogLevel.Verbose, LogTag.Init);

        mStartUpPhaseComplete = false;
        // The AppsFlyer post is sent only until one succeeds. AppsFlyerCallback saves the success
        // flag, and the post is fired without this coroutine waiting for it.
        if (!SaveUtils.GetSuccessfulAFPost())
        {
            AccountManager.Instance.PostAppsFlyerData(AppsFlyerCallback);
        }
        else
        {
            mAppsFlyerFinished = true;
        }

        // The asset bundle start-up result is only logged; a failure does not call FailInitialize.
        if (AssetBundleManager.Instance.StartUp())
        { Log("Passed - Assets Startup"); }
        else
        { Log("Failed - Assets Startup"); }

        StartUpJob(Game.Instance.LoadCoreData, "LoadCoreData", true);
        yield return null;


        StartUpJob(Game.Instance.Progress.StartUp, "Progress Manager", true);
        yield return null;

        StartUpJob(QuoteManager.Instance.StartUp, "Quote Manager", true);
        yield return null;

        StartUpJob(EpisodeManager.Instance.StartUp, "Episode Manager");
        yield return null;

        // StartUpJob only flags failure and returns. These checks are where the coroutine actually
        // stops after a critical job has failed.
        if (mFailed)
        { yield break; }

        //do not error handle this. If it fails we can continue, just sync from server next Start Up
        bool success = Game.Instance.Progress.SyncServerProgress();
        if (!success)
        {
            Log("Syncing Server Progress Failed StartUp but is not a critical. Continue Initialization.");
        }
        else
        {
            Log("Passed - Synching Server Progress StartUp");
        }
        mLoadScreen.Progress(1f);
        yield return null;

        StartUpJob(Game.Instance.Progress.RefreshAllContent, "Refresh All Content", true);
        yield return null;

        StartUpJob(Inventory.Instance.StartUp, "Inventory", true);
        yield return null;

        StartUpJob(LifeManager.Instance.StartUp, "Life Manager", true);
        yield return null;

        StartUpJob(StoreManager.Instance.StartUp, "Store Manager");
        yield return null;

        StartUpJob(Game.Instance.Retention.StartUpNew, "Retention");
        yield return null;

        StartUpJob(Game.Instance.Tutorials.StartUp, "Load Tutorials");
        yield return null;

        if (mFailed)
        { yield break; }

        // Game.StartUp is given the load screen and its result is yielded to Unity's coroutine
        // scheduler before the start-up is logged as passed.
        yield return Game.Instance.StartUp(mLoadScreen);
        Log("Passed - Game StartUp");

        if (Game.Instance.ResolveWilliamWorkaround())
        {
            Log("Passed - Resolved other server syncs");
        }
        else
        {
            Log("Failed - Resolved other server syncs (non-critical)");
        }

        //-------------------Not Critical Class Start Ups------------------

        if (AppsFlyerContol.AppsFlyerController.StartUp())
        {
            Log("Passed - Apps Flyer Controller Instantiate");
        }
        else
        {
            Log("Failed - Apps Flyer Controller Failed to StartUp, but is not Critical.");
        }

        if (RateAppManager.Instance.Setup())
        {
            Log("Passed - RateApp Manager Instantiate");
        }
        else
        {
            Log("Failed - Rate App Manager Failed to StartUp, but is not Critical.");
        }

        mStartUpPhaseComplete = true;
    }

    /// <summary>
    /// Runs one StartUp delegate. A critical failure calls FailInitialize, and a non-critical one
    /// is only logged. Only a success advances the bar by 1.
    /// </summary>
    private void StartUpJob(StartUpDelegate action, string jobName, bool critical=false)
    {
        // Once any step has failed, every later job is skipped without being run.
        if (mFailed)
        { return; }

        bool success = action();

        if (!success)
        {
            if (critical)
            {
                Log(jobName + " Failed StartUp - Initialization Cannot continue.");
                FailInitialize();
                return;
            }
            Log(jobName + "Failed StartUp, but is not a critical. Continue Initialization");
        }
        else
        {
            mLoadScreen.Progress(1f);
            Log("Passed - " + jobName + " StartUp");
        }
    }

    /// <summary>
    /// Saves the success flag only when the post worked, so a failed post is retried on the next
    /// start-up.
    /// </summary>
    private void AppsFlyerCallback(bool success)
    {
        if(success)
        {
            SaveUtils.SetSuccessfulAFPost(true);
        }
        mAppsFlyerFinished = true;
    }

    /// <summary>
    /// Any exception from NotificationManager is caught, logged and shown to the player in a
    /// generic dialog. Initialisation still completes afterwards.
    /// </summary>
    private void InitializeNotifications()
    {
        try
        {
            NotificationManager.Instance.Initialize();
        }
        catch (Exception)
        {
            //popup to notify user of an error.
            Logger.Log("Notificaitons Initialization Failed.", LogLevel.Error);
            // DialogSetup fills the dialog with its message once DialogManager has created it.
            DialogManager.Instance.Show<GenericDialogController>("GenericDialog", DialogSetup);
            Log("Notifications Manager StartUp - Failed");
            return;
        }

        Log("Notifications Manager StartUp - Passed");
    }

    private void DialogSetup(GenericDialogController ctrl)
    {
        ctrl.SetData("Notification Manager Failed",null,true);
    }

    /// <summary>
    /// Central failure path. It sets mFailed and raises every phase flag, so whichever wait
    /// FullInitialization is in ends and it stops. It then shows the log dialog and prints the log.
    /// </summary>
    private void FailInitialize()
    {
        Logger.Log("FAILED INITIALIZATION", LogLevel.Error);
        mFailed = true;
        mInitializePhaseComplete = true;
        // Setting all phase flags at once means it does not matter which phase failed.
        mDownloadDataPhaseComplete = mStartUpPhaseComplete = true; // a later phase's failure ends the wait too
        DialogManager.Instance.Show("InitLogDialog");
        PrintLog();
    }
    #endregion

    /// <summary>
    /// Clears the list first, so calling StartInit again does not add each type twice. These are
    /// the same 14 types DownloadOtherData requests.
    /// </summary>
    private void LoadInitDataTypes()
    {
        mInitDataTypes.Clear();
        mInitDataTypes.Add(DataType.Assets);
        mInitDataTypes.Add(DataType.Levels);
        mInitDataTypes.Add(DataType.Content);
        mInitDataTypes.Add(DataType.Phrases);
        mInitDataTypes.Add(DataType.Store);
        mInitDataTypes.Add(DataType.Shop);
        mInitDataTypes.Add(DataType.Rate);
        mInitDataTypes.Add(DataType.Tutorials);
        mInitDataTypes.Add(DataType.Episodes);
        mInitDataTypes.Add(DataType.Retention);
        mInitDataTypes.Add(DataType.Tuning);
        mInitDataTypes.Add(DataType.Likes);
        mInitDataTypes.Add(DataType.Rewards);
        mInitDataTypes.Add(DataType.Notifications);
    }

    /// <summary>
    /// Sends the whole InitLog to Logger as one Init message, one entry per line.
    /// </summary>
    private void PrintLog()
    {
        StringBuilder sb = new StringBuilder();
        for(int i = 0; i < InitLog.Count; ++i)
        {
            sb.AppendLine(InitLog[i]);
        }
        Logger.Log(sb.ToString(), LogLevel.Info, LogTag.Init);
    }

    /// <summary>
    /// Returns the same newline-joined InitLog text that PrintLog sends to Logger.
    /// </summary>
    public string GetLog()
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < InitLog.Count; ++i)
        {
            sb.AppendLine(InitLog[i]);
        }

        return sb.ToString();
    }
}
