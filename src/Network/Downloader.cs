/*
 * Fetches URLs as bytes through WebClient from a single self-managing GameObject. Download queues
 * a request or attaches to a running one. Each Update starts queued requests, advances their
 * timers, cancels overdue ones, and runs callbacks for completed ones. The WebClient event only
 * flags completion, so callbacks run inside Update. With nothing left active or queued, the object
 * destroys itself.
 */
using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


[ExecuteInEditMode]
public class Downloader : MonoBehaviour 
{

    /// <summary>
    /// Seconds of unscaled time a request may stay incomplete before it is cancelled.
    /// </summary>
    const float                         kDefaultTimeOutTime = 2.0f;

    List<DownloadDetails>               ActiveDownloads = new List<DownloadDetails>();
    bool                                CancelAll = false;

    private static Downloader           _instance;
    bool                                _Initialized = false;

    /// <summary>
    /// Requests accepted by Download but not yet started; the next Update starts all of them and
    /// clears the list.
    /// </summary>
    List<DownloadDetails>  DownloadQueue = new List<DownloadDetails>();

    /// <summary>
    /// Finds a GameObject named "Downloader" carrying this component, or creates one; Terminate
    /// clears the cache so the next access repeats this.
    /// </summary>
    public static Downloader Instance {
        get {
            if (_instance == null) {

                Downloader instance = null;
                GameObject go = GameObject.Find("Downloader");
                if(go != null)
                    instance = go.GetComponent<Downloader>();

                if(instance != null)
                {
                    _instance = instance;
                }
                else
                {
                    var newGo = new GameObject ("Downloader");
                    _instance = newGo.AddComponent<Downloader>();
                }
            }
            return _instance;
        }
    }


    // Use this for initialization
    void Start () 
    {
        _Initialized = true;
    }
    
    // Update is called once per frame
    void Update () 
    {
        if(!_Initialized)
            return;

        if(DownloadQueue.Count > 0)
            RunQueue();

        List<string> FinishedList = new List<string>();

        // Unscaled time keeps timeouts running when timeScale is 0. With the 2 s default, a
        // request still incomplete once its frames sum past 2.0 s is cancelled. Complete requests
        // are skipped, so a finished result is not thrown away.
        for (int i = ActiveDownloads.Count - 1; i >= 0; i--) 
        {
            ActiveDownloads[i].Time += Time.unscaledDeltaTime;
            if(ActiveDownloads[i].Time > ActiveDownloads[i].TimeOut && !ActiveDownloads[i].Complete)
                TimeOutDownload( ActiveDownloads[i] );
        }

        // Iterating backwards keeps RemoveAt from skipping entries.
        for (int i = ActiveDownloads.Count - 1; i >= 0; i--) 
        {
            if(ActiveDownloads[i].Complete)
            {
                Logger.Log("Found Completed Download: " + ActiveDownloads[i].URL, 1);
                HandleDownloadComplete(ActiveDownloads[i]); 
                ActiveDownloads.RemoveAt(i);
            }
        }


        if(ActiveDownloads.Count == 0 && DownloadQueue.Count == 0)
            Terminate();

    }

    void Terminate()
    {
        _instance = null;
        // ExecuteInEditMode lets Update run in edit mode, where Destroy is not allowed, hence
        // DestroyImmediate.
        if(Application.isPlaying)
            Destroy(gameObject);
        else
            DestroyImmediate(gameObject);
    }


    public void Download(string path, string fileName, DownloaderCallback callback, float timeOutTime = kDefaultTimeOutTime)
    {
        // Only active requests are checked. Two calls for "a/" + "b.png" while it runs give one
        // download and two callbacks receiving the same bytes. Duplicates still queued each get
        // their own download.
        for (int i = ActiveDownloads.Count - 1; i >= 0; i--) 
        {
            if(ActiveDownloads[i].URL == path + fileName)
            {
                 ActiveDownloads[i].AddCallback(callback);
                 return;
            }
        }

        DownloadDetails details = new DownloadDetails(path, fileName, callback, timeOutTime);
        DownloadQueue.Add(details);
    }

    void RunQueue()
    {
        for (int i = 0; i < DownloadQueue.Count; i++) 
            DownloadAsync(DownloadQueue[i]);
        
        DownloadQueue.Clear();
    }

    void DownloadAsync(DownloadDetails request)
    {
        ActiveDownloads.Add(request);

        using( WebClient client = new WebClient() )
        {
            request.Client = client;
            // Disposing and clearing Client here tells TimeOutDownload there is nothing left to
            // cancel.
            client.DownloadDataCompleted += delegate(System.Object s, DownloadDataCompletedEventArgs e)
            { 
                if(request.Client != null)
                {
                    request.Client.Dispose();
                    request.Client = null;
                }

                request.CompletedArgs = e;
                request.Complete = true;
            };

            try
            {
                Logger.Log("Downloading File at: " + request.URL, 1, LogTag.Data);
                client.DownloadDataAsync( new System.Uri(request.URL));
            }

            catch(Exception ex)
            {
                // A synchronous failure, such as a malformed URL rejected by the Uri constructor,
                // fails the request at once and drops it from the active list.
                Logger.Log("Warning: Error downlaoding [" + request.URL +  "] exception: " + ex.Message + "\n" + ex.ToString(), 2, LogTag.Data);
                EndRequest(false, null, request);
                ActiveDownloads.Remove(request);
            }
        }
    }


    void OpenReadCallback( DownloadDataCompletedEventArgs e, DownloadDetails request )
    {
        request.CompletedArgs = e;
        request.Complete = true;
    }

    void HandleDownloadComplete( DownloadDetails request )
    {
        bool failed = false;
        // Cancelled covers timeouts, since TimeOutDownload cancels the client; CancelAll sends
        // even successful results down the failure path.
        if(request.CompletedArgs.Cancelled || request.CompletedArgs.Error != null)
            failed = true;

        if(failed || CancelAll)
        {
            HandleDownloadFail( request.CompletedArgs, request );
        }
        else
        {
            HandleDownloadSuccess( request.CompletedArgs, request );
        }
    }


    void HandleDownloadSuccess( DownloadDataCompletedEventArgs e, DownloadDetails request )
    {
        Logger.Log("Download  was successful. - " + Time.time, 1, LogTag.Data);
        EndRequest(true, e.Result, request );
    }

    void HandleDownloadFail( DownloadDataCompletedEventArgs e, DownloadDetails request )
    {
        // An exception from the logging below is caught, so callbacks still run with failure and
        // no data.
        try
        {
            Logger.Log("Handle Download  failed.", 2, LogTag.Data);

            if(e == null)
                Logger.Log("The download request Timed out.", 2, LogTag.Data);

            if(e.Cancelled)
            {
                Logger.Log("The download request was canceled or Timed out.", 2, LogTag.Data);
            }
            else if(e.Error != null)
            {
                Logger.Log("Error: " + e.Error.Message, 2, LogTag.Data);
            }
            else
                Logger.Log("Fail Reason is Unknown", 2, LogTag.Data);

            EndRequest(false, null, request);

        }
        catch (System.Exception ex)
        {
            Logger.Log("Exception caught " + ex.ToString(), 3);
            if(request != null)
                EndRequest(false, null, request);
        }
    }

    // Controlling the timeout process
    void TimeOutDownload( DownloadDetails details )
    {
        // With a live client, the request stays active until its cancelled completion arrives;
        // without one, its callbacks fail at once.
        if (details.Client != null)
        {
            details.Client.CancelAsync();
        }
        else
            EndRequest(false, null, details);

        if (details.Client == null) // a cancelled client completes later; Update then reports the failure
            ActiveDownloads.Remove(details);
    }

    void EndRequest( bool success, Byte[] data, DownloadDetails request )
    {
        if(request == null)
            return;

        request.RunCallbacks(success, data);
    }
    

}


/// <summary>
/// Shared by Downloader and the WebClient completion handler: URL parts, elapsed and allowed time,
/// the result, and the callbacks waiting for it.
/// </summary>
public class DownloadDetails
{
    private string              FileName;
    private string              Path;

    public WebClient            Client;
    public float                Time;
    public float                TimeOut;
    public DownloadDataCompletedEventArgs  CompletedArgs = null;
    public bool                 Complete;

    private List<DownloaderCallback>      Callbacks = new List<DownloaderCallback>();

    public DownloadDetails(string path, string name, DownloaderCallback callback, float timeOutTime)
    {
        FileName = name;
        Path = path;
        Callbacks.Add(callback);
        TimeOut = timeOutTime;
        Time = 0;
        Complete = false;
    }

    public string URL
    {
        get { return Path + FileName; }
    }

    public void AddCallback(DownloaderCallback callback)
    {
        Callbacks.Add(callback);
    }

    /// <summary>
    /// Runs each non-null callback in the order it was added, then clears the list, so a second
    /// call invokes nothing.
    /// </summary>
    public void RunCallbacks(bool success, byte[] data)
    {
        for (int i = 0; i < Callbacks.Count; i++) 
        {
            if(Callbacks[i] != null)
            {
                Logger.Log("Running Download Request callback: " + i, 1);
                Callbacks[i](success, data);
            }
        }
        Callbacks.Clear();
    }
}
