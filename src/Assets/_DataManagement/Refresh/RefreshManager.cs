/*
 * Brings server data up to date in two phases. First, DataRefresh fetches the newest manifest and
 * lets ManifestManager update in place what it can. It downloads the rest and keeps each file
 * newer than the version in use in mRefreshFiles. Callers that ask during a run are all called
 * back once with the overall result. Later, FullSystemsRefresh, RefreshEpisodesOnly or
 * RefreshLevelsOnly write pending files to storage and restart the quote, level and episode
 * systems. They only do so in game states that allow it; otherwise the files stay pending. Init
 * must run first because it creates mRefreshFiles.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;

public class RefreshManager
{
    private static RefreshManager                      mInstance;
    
    /// <summary>
    /// True from the start of DataRefresh until the callbacks run; overlapping calls join the
    /// running refresh instead of starting another.
    /// </summary>
    private        bool                                mRefreshingData = false;
    /// <summary>
    /// Types whose download has not reported back yet; the refresh ends when this empties.
    /// </summary>
    private        HashSet<DataType>                   mTypesToReload;
    /// <summary>
    /// Set by any failed download in the current run; the whole refresh is then reported as failed.
    /// </summary>
    private        bool                                mReloadFailed;

    /// <summary>
    /// Downloaded files awaiting a systems refresh; UpdateDataFile removes each entry once it is
    /// written.
    /// </summary>
    private Dictionary<DataType, DataFile>             mRefreshFiles;
    private ManifestData                               mFreshManifest;
    private List<ServerRequestCallback>                mRefreshCompleteCallback = new List<ServerRequestCallback>();
    /// <summary>
    /// Server change times from SetManifestChangedTimes, compared with ManifestManager's download
    /// times.
    /// </summary>
    private DateTime                                   mManifestChangeTime;
    private DateTime                                   mRedirectChangeTime;

    public bool NeedsDataRefresh
    {
        get
        {
            // Example: manifest downloaded 08:00 and changed on the server at 09:00 makes this
            // true whatever the redirect says. The redirect's age only counts when the player has
            // an AB tag.
            var manifestOutOfDate = ManifestManager.Instance.ManifestDownloadTime < mManifestChangeTime;
            var redirectOutOfDate = ManifestManager.Instance.RedirectDownloadTime < mRedirectChangeTime;
            if (!manifestOutOfDate && (!ManifestManager.Instance.HasABTag || !redirectOutOfDate))
                return false;
            return true;
        }
    }

    public bool NeedsSystemsRefresh
    {
        get
        {
            return mRefreshFiles.Count > 0;
        }
    }

    /// <summary>
    /// Episodes refresh only outside the episode state, with no episode level being played, and
    /// with no pending Levels or Phrases file. That is why the refresh methods run the quote and
    /// level steps first: they remove those entries.
    /// </summary>
    private bool CanRefreshEpisodes
    {
        get
        {
            var isInEpisodeState = Game.Instance.CurrentState == GameState.Episode;
            var isPlayingEpisodeLevel = Game.Instance.CurrentLevel != null &&
                                        Globals.Level.Source == LevelSource.Episode;
            var firstTimeDataLoading = !mRefreshFiles.ContainsKey(DataType.Levels) &&
                                       !mRefreshFiles.ContainsKey(DataType.Phrases);
            if (isInEpisodeState || isPlayingEpisodeLevel || !firstTimeDataLoading)
                return false;
            return true;
        }
    }

    private bool CanRefreshLevels
    {
        get
        {
            // Levels can only be swapped during the transition state.
            return Game.Instance.CurrentState == GameState.Transition;
        }
    }

    private bool CanRefreshQuotes
    {
        get
        {
            // Quotes can refresh in any state except while a level is being played.
            var isNotPlayingLevel = !(Game.Instance.CurrentState == GameState.Level);
            if (!isNotPlayingLevel)
                return false;
            return true;
        }
    }

    public static RefreshManager Instance
    {
        get
        {
            
            if (mInstance == null)
                mInstance = new RefreshManager();

            return mInstance;
        }
    }
    
    public bool Init()
    {
        mRefreshFiles = new Dictionary<DataType, DataFile>();
        return true;
    }

    public void Update()
    {
        
    }

    public void SetManifestChangedTimes(DateTime manifest, DateTime redirect)
    {
        mManifestChangeTime = manifest;
        mRedirectChangeTime = redirect;
    }

    /// <summary>
    /// Each caller's onComplete runs exactly once, either at the end of this run or at the end of
    /// the run already in progress.
    /// </summary>
    public void DataRefresh(ServerRequestCallback onComplete)
    {
        Logger.Log("Refreshing Data",Logger.Level.INFO,LogTag.Data);
        if (mRefreshingData)
        {
            mRefreshCompleteCallback.Add(onComplete);
            return;
        }
        mRefreshingData                                                             = true;
        try
        {
            mRefreshCompleteCallback.Add(onComplete);
            // The result arrives later in FinishManifestDownload; the catch only covers exceptions
            // thrown while starting the request.
            ManifestManager.Instance.GetHottestAsync(ManifestManager.Instance.CurrentBuildType, FinishManifestDownload);
        }
        catch (Exception e)
        {
            Logger.Log("Error Downloading Manifest: " + e, Logger.Level.ERROR, LogTag.Data);
            RunRefreshCompleteCallbacks(false);
        }
    }

    private void RunRefreshCompleteCallbacks(bool success)
    {
        Logger.Log("End Refreshing Data", Logger.Level.INFO, LogTag.Data);
        mRefreshingData       = false;
        Globals.RefreshDataOnLogin = false;
        // Copying before clearing means a callback that starts a new refresh adds its own callback
        // to the emptied list and waits for that run, instead of being called in this loop.
        ServerRequestCallback[] callbacks = mRefreshCompleteCallback.ToArray();
        mRefreshCompleteCallback.Clear(); // each refresh calls back its own callers once
        for (int i            = 0; i < callbacks.Length; i++)
        {
            if (callbacks[i] != null)
                callbacks[i](success);
        }
    }

    /// <summary>
    /// Sorts the manifest's data types into those ManifestManager updates in place and those that
    /// need a full download.
    /// </summary>
    private void FinishManifestDownload(bool success, ManifestData manifest)
    {
        if (!success || manifest == null)
        {
            Logger.Log("Manifest Refresh Download failed.", Logger.Level.WARN, LogTag.Data);
            mRefreshingData = false;
            RunRefreshCompleteCallbacks(success);
            return;
        }


        try
        {
            Logger.Log("Successfully Refreshed Manifest Data.", Logger.Level.INFO, LogTag.Data);
            mFreshManifest               = manifest;
            mTypesToReload               = new HashSet<DataType>();
            mReloadFailed                = false;
            foreach (string manifestData in manifest.DataPaths.Keys)
            {
                // Each manifest key names a DataType; types outside CanHandleRefresh are left
                // alone.
                var type                 = Utils.ParseEnum<DataType>(manifestData, true);
                if (!CanHandleRefresh(type))
                    continue;
                //If the targeted update succeeds, then it was just an image file that can be overwritten for display
                if (!ManifestManager.Instance.TargetedUpdate(type, manifest.DataPaths[manifestData]))
                {
                    mTypesToReload.Add(type);
                }
            }
        }
        catch (Exception e)
        {
            Logger.Log("Exception caught In RefreshManager.FinishManifestDownload: "+e.Message,Logger.Level.ERROR,LogTag.Data);
            
        }
        

        // Nothing needs downloading, so the run succeeds at once without updating the download
        // times.
        if (mTypesToReload.Count == 0)
        {
            Logger.Log("There are no data files that need to be refreshed.", Logger.Level.INFO, LogTag.Data);
            RunRefreshCompleteCallbacks(true); //for this x-prod, but we return true, since no failures
            return;
        }
        //This could be a problem in saving behind if I don't or do request data sequentially
        foreach (DataType t in mTypesToReload)
        {
            // Each download reports back through RegisterDataFinished; whichever finishes last
            // ends the run.
            DataManager.Instance.SpecificDownload(t,RegisterDataFinished);         
        }
    }

    private void RegisterDataFinished(DataType type, string name, DataFile data, bool success)
    {
        // Removed first so the countdown advances on every outcome, failures included.
        mTypesToReload.Remove(type);
        if (!success)
        {
            Logger.Log("Refresh Download Failed for data type: " + type,Logger.Level.WARN,LogTag.Data);
            mReloadFailed = true;
            if(mTypesToReload.Count == 0)
                DataRefreshSuccess();
            return;
        }
        // Example: with version 12 in use, a downloaded version 12 or lower is not kept.
        if (data.Version <= DataManager.Instance.GetDataVersion(type))
        {
            Logger.Log(type + " version " + data.Version + " is already in use: nothing to refresh.", Logger.Level.INFO, LogTag.Data);
            if (mTypesToReload.Count == 0)
                DataRefreshSuccess();
            return;
        }
        try
        {
            Logger.Log(type+" finished downloading data for refresh.",Logger.Level.INFO,LogTag.Data);
            // A newer file for a type that is already pending replaces it, so only the latest one
            // waits.
            if(!mRefreshFiles.ContainsKey(type))
                mRefreshFiles.Add(type,data);
            else
            {
                mRefreshFiles[type] = data;
                Logger.Log("Refresh Manager Overwriting previously storeddata for:"+type+" data.",Logger.Level.INFO,LogTag.Data);
            }
        }
        catch (Exception e)
        {
            Logger.Log("Exception caught while saving refresh data for:"+type+" data: "+e,Logger.Level.ERROR,LogTag.Data);
            return;
        }

        if (mTypesToReload.Count == 0)
            DataRefreshSuccess();
    }

    /// <summary>
    /// The download times and manifest source only advance when every download succeeded.
    /// </summary>
    private void DataRefreshSuccess()
    {
        if (mReloadFailed)
        {
            RunRefreshCompleteCallbacks(false); // the failed files stay due: the next log in refreshes again
            return;
        }
        ManifestManager.Instance.UpdateDownloadTimes();
        ManifestManager.Instance.UpdateManifestSource();
        RunRefreshCompleteCallbacks(true);
        PrintRefreshTimes();
    }

    /// <summary>
    /// Runs quotes, levels, then episodes, and stops at the first false. That step's file and later
    /// ones stay pending, while earlier steps are already applied.
    /// </summary>
    public bool FullSystemsRefresh()
    {
        try
        {
            Logger.Log("Full Systems Refresh", Logger.Level.INFO);
            if (!RefreshQuotesSystem())
                return false;
            if (!RefreshLevelsSystem())
                return false;
            if (!RefreshEpisodesSystem())
                return false;
        }
        catch (Exception e)
        {
            Logger.Log("Exception caught while refreshing Full Systems Data: " + e.Message, Logger.Level.ERROR);
            return false;
        }
        return true;
    }

    public bool RefreshEpisodesOnly()
    {
        try
        {
            if (!RefreshQuotesSystem())
                return false;
            if (!RefreshEpisodesSystem())
                return false;
        }
        catch (Exception e)
        {
            Logger.Log("Exception caught while refreshing Episodes Data: " + e.Message, Logger.Level.ERROR);
            return false;
        }
        return true;
    }

    public bool RefreshLevelsOnly()
    {
        try
        {
            if (!RefreshQuotesSystem())
                return false;
            if (!RefreshLevelsSystem())
                return false;
        }
        catch (Exception e)
        {
            Logger.Log("Exception caught while refreshing Episodes Data: " + e.Message, Logger.Level.ERROR);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns true when no episodes file is pending, so callers treat that as success.
    /// </summary>
    private bool RefreshEpisodesSystem()
    {
        var toRefresh = mRefreshFiles.ContainsKey(DataType.Episodes);
        if(!toRefresh)
            return true;
        if (!CanRefreshEpisodes)
        {
            Logger.Log("Refresh Episode System Failed: Refresh conditions are not met.", Logger.Level.WARN, LogTag.Episodes);
            return false;
        }
        UpdateDataFile(DataType.Episodes);

        if (!EpisodeManager.Instance.StartUp())
        {
            Logger.Log("Refresh Episode System Failed.", Logger.Level.WARN, LogTag.Episodes);
            return false;
        }
        return true;
    }

    private bool RefreshLevelsSystem()
    {
        // Either file triggers the step, and both are written because UpdateDataFile skips an
        // absent type. Levels data is then reloaded and progress restarted on the new files.
        var toRefresh = mRefreshFiles.ContainsKey(DataType.Levels) ||
                        mRefreshFiles.ContainsKey(DataType.Content);
        if (!toRefresh)
            return true;
        if (!CanRefreshLevels)
        {
            Logger.Log("Refresh Levels System Failed: Refresh conditions are not met.", Logger.Level.WARN);
            return false;
        }
        try
        {
            UpdateDataFile(DataType.Content);
            UpdateDataFile(DataType.Levels);
            Game.Instance.OverwriteLevelsData(DataManager.Instance.GetData<LevelsData>(DataType.Levels, AccessLevel.StartAtServer));
            Game.Instance.Progress.StartUp();
            Game.Instance.Progress.ReloadLevels();
        }
        catch (Exception e)
        {
            Logger.Log("Exception Caught while refreshing Levels System: " + e.Message, Logger.Level.ERROR);
            return false;
        }
        return true;
    }

    private bool RefreshQuotesSystem()
    {
        var toRefresh = mRefreshFiles.ContainsKey(DataType.Phrases);
        if(!toRefresh)
            return true;
        if (!CanRefreshQuotes)
        {
            Logger.Log("Refresh Quotes System Failed: Refresh conditions are not met.", Logger.Level.WARN,
                LogTag.Episodes);
            return false;
        }
        // The file is written and dropped from pending before the restart, so a failed Restart
        // does not leave it pending for a retry.
        UpdateDataFile(DataType.Phrases);

        if (!QuoteManager.Instance.Restart())
        {
            Logger.Log("Refresh Quotes System Failed.", Logger.Level.WARN,
                LogTag.Episodes);
            return false;
        }
        return true;
    }

    /// <summary>
    /// Writes the pending file to the path ManifestManager's current manifest lists for that type,
    /// then removes it from mRefreshFiles.
    /// </summary>
    private void UpdateDataFile(DataType type)
    {
        if(!mRefreshFiles.ContainsKey(type))
            return;
        var path = ManifestManager.Instance.Manifest.DataPaths[type.ToString()];
        DataManager.Instance.SaveDownloadedFileToPDP(type, mRefreshFiles[type], path);
        mRefreshFiles.Remove(type);
    }
    
    private bool CanHandleRefresh(DataType t)
    {
        // Only these five types go through the refresh; others in the manifest are skipped.
        if (t == DataType.Episodes || t == DataType.Phrases || t == DataType.Assets ||
            t == DataType.Levels || t == DataType.Content)
            return true;
        return false;
    }

    public void PrintRefreshTimes()
    {
        var st                      = new StringBuilder();
        st.AppendLine("REFRESH MANAGER\n-------------------------------------------\n");
        st.AppendLine("Last time the Manifest was downloaded: " + ManifestManager.Instance.ManifestDownloadTime.ToString("u"));
        st.AppendLine("Last time the Redirect was downloaded: " + ManifestManager.Instance.RedirectDownloadTime.ToString("u")+"\n");
        st.AppendLine("Last time the Manifest was Changed on the Server: " + mManifestChangeTime.ToString("u"));
        st.AppendLine("Last time the Redirect was Changed on the Server: " + mRedirectChangeTime.ToString("u") +"\n");
        st.AppendLine("The current time is: "+TimeKeeper.SafeUtcTime.ToString("u"));
        if (NeedsDataRefresh)
        {
            // Example: changed at 10:00 and downloaded at 08:30 gives an age of 01:30:00.
            var age = mManifestChangeTime - ManifestManager.Instance.ManifestDownloadTime;
            st.AppendLine("The current Manifest is old by: "+age.ToString()+" - and needs to be Refreshed");
        }
        else
        {
            st.AppendLine("The current Manifest is the most current.");
        }
        Debug.Log(st);
    }

    public override string ToString()
    {
        var st = new StringBuilder();
        st.AppendLine("DATA REFRESH");
        st.AppendLine("Last time the Manifest was downloaded: " + ManifestManager.Instance.ManifestDownloadTime.ToString("u"));
        st.AppendLine("Last time the Redirect was downloaded: " + ManifestManager.Instance.RedirectDownloadTime.ToString("u"));
        st.AppendLine("Last time the Manifest was Changed on the Server: " + mManifestChangeTime.ToString("u"));
        st.AppendLine("Last time the Redirect was Changed on the Server: " + mRedirectChangeTime.ToString("u"));
        st.AppendLine("The current time is: "+TimeKeeper.SafeUtcTime.ToString("u")+"\n");
        if (mRefreshFiles.Count > 0)
        {
            st.AppendLine("New Data Waiting for System Refresh:");

            foreach (var key in mRefreshFiles)
            {
                // Lists each pending file as Type_Special.Branch.Version.
                st.AppendLine(key.Key + "_" + key.Value.Special + "." + key.Value.Branch + "." + key.Value.Version);
            }
        }
        else
        {
            st.AppendLine("There are no new data files to refresh.");
        }

        return st.ToString();
    }

}
