/*
 * Downloads data files by name with WebClient and reports results to callbacks on the main thread
 * through JobQueue. Download merges concurrent requests for one name into a single DownloadRequest
 * by adding callbacks, DownloadAsync registers the request in ActiveDownloads and starts the read,
 * and Update cancels requests that run past the timeout. The completion handler moves to the main
 * thread, where OpenReadCallback either deserializes the stream into T, saves it and runs the
 * callbacks, or sends the request to HandleDownloadFail. CancelAllDownloads sets a flag that
 * refuses new downloads until no download is active.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Net;
using System.IO;
using System.Threading;
using System;
using SolneVo;

public class DownloadUtil : MonoBehaviour
{
    /// <summary>
    /// While set, completions that arrive also count as failures.
    /// </summary>
    private bool CancelAll;

    /// <summary>
    /// Seconds of unscaled time a request may stay active before Update times it out.
    /// </summary>
    private const float kTimeOutTime = 4.0f;

    /// <summary>
    /// Keyed by the requested name, which is also the merge key for duplicate requests; each entry
    /// is removed when its request finishes or fails.
    /// </summary>
    private Dictionary<string, DownloadRequest> ActiveDownloads = new Dictionary<string, DownloadRequest>();

	public DownloadUtil() {}

	/// <summary>
	/// A duplicate name only adds the callback to the running request. The later call's type and T
	/// are ignored, and its callback receives the first request's type.
	/// </summary>
	public void Download<T>(DataType type, string name, DownloadRequestCallback callback, bool urlIncluded = false, bool hottest = false) where T : DataFile
	{
        if (ActiveDownloads.Count == 0)
            CancelAll = false; // the canceled downloads have wound up
        if (CancelAll)
        {
            Logger.Log("Downloads have been canceled. cannot download: " + name, 2, LogTag.Data);
            callback(false, type);
            return;
        }

        if (ActiveDownloads.ContainsKey(name))
        {
            Logger.Log("Aldready downloading this file.", 2);
            ActiveDownloads[name].Callbacks.Add(callback);
            return;
        }
		NetworkConnectionTestCallback<T>(true, type, name, callback, urlIncluded, hottest);
	}

    /// <summary>
    /// Cancelling makes each client's completion fire as cancelled. Requests without a client are
    /// left for Update's timeout.
    /// </summary>
    public void CancelAllDownloads()
    {
        CancelAll = true;
        foreach (DownloadRequest request in ActiveDownloads.Values)
        {
            if (request.Client != null)
            {
                request.Client.CancelAsync();
            }
        }
    }

    void Update()
    {
        if (ActiveDownloads != null && ActiveDownloads.Count > 0)
        {
            // Names are collected first because removing from ActiveDownloads inside the foreach
            // would invalidate the enumerator.
            List<string> failedRequests = new List<string>();
            foreach (DownloadRequest request in ActiveDownloads.Values)
            {
                request.Time += Time.unscaledDeltaTime;
                if (request.Time > kTimeOutTime)
                {
                    Logger.Log("Download Timed Out: " + request.FileName, 2);
                    request.TimeOut = true;
                    failedRequests.Add(request.FileName);
                }
            }
            if (failedRequests.Count > 0)
            {
                for (int i = 0; i < failedRequests.Count; i++)
                {
                    DownloadRequest req = ActiveDownloads[failedRequests[i]];
                    // With a client, cancelling lets the completion handler report the failure and
                    // remove the entry. Without a client nothing else would do so, so the request
                    // is failed here.
                    if (req.Client != null)
                    {
                        req.Client.CancelAsync();
                    }
                    else
                    {
                        ActiveDownloads.Remove(req.FileName);
                        req.RunCallbacks(false, req.Type);
                    }
                }
            }
        }
    }

    private void NetworkConnectionTestCallback<T>(bool success, DataType type, string name, DownloadRequestCallback callback, bool urlIncluded = false, bool hottest = false) where T : DataFile
    {
        if (!success)
        {
            Logger.Log("Network failed while pulling: " + name, 2, LogTag.Data);
            callback(false, type);
            return;
        }

        DownloadRequest request = new DownloadRequest(type, name, callback);
        request.Hot = hottest;
        DownloadAsync<T>(request, urlIncluded);
    }

    private void DownloadAsync<T>(DownloadRequest request, bool urlIncluded) where T : DataFile
    {
        Logger.Log("Begin Download Async", 1, LogTag.Data);

        // The request is registered before the client starts, so a duplicate call made meanwhile
        // merges into it.
        ActiveDownloads.Add(request.FileName, request);

        WebClient client = new WebClient();

        string url = request.FileName;

        // Without urlIncluded, the name is a path relative to Globals.URL.
        if (!urlIncluded)
        {
            url = Globals.URL + request.FileName;
        }

        Logger.Log("Downloading File at: " + url, 1, LogTag.Data);

        request.Client = client;

        // the client completes on a worker thread: ActiveDownloads belongs to the main thread
        client.OpenReadCompleted += (object s, OpenReadCompletedEventArgs e) => JobQueue.Instance.AddMainThreadJob(new DelegateJob(() =>
        {
            // The client is disposed and nulled first, so Update and CancelAllDownloads stop
            // trying to cancel a finished download.
            if (request.Client != null)
            {
                request.Client.Dispose();
                request.Client = null;
            }
            Logger.Log("Web Client Download Complete Event.", 2, LogTag.Data);
            OpenReadCallback<T>(e, request);
        }), true);

        using (client)
        {
            try
            {
                // Errors during the read arrive in the completion event. This catch covers
                // exceptions thrown while building the Uri or starting the read, and fails the
                // request at once.
                client.OpenReadAsync(new Uri(url));
            }
            catch (Exception e)
            {
                Logger.Log("Warning: Error downlaoding [" + request.FileName + "] exception: " + e.Message + "\n" + e.ToString(), 2, LogTag.Data);
                ActiveDownloads.Remove(request.FileName);
                request.RunCallbacks(false, request.Type);
            }
        }
    }

    private void OpenReadCallback<T>(OpenReadCompletedEventArgs e, DownloadRequest request) where T : DataFile
    {

        Logger.Log("Open Read Callback for: " + request.FileName, 1);

        // Removed before anything else, so a new Download for this name starts a fresh request
        // even though callbacks run later.
        if (ActiveDownloads.ContainsKey(request.FileName))
        {
            ActiveDownloads.Remove(request.FileName);
        }

        bool fail = false;

        // A timed-out request was cancelled by Update, so TimeOut is tested alongside Cancelled.
        if (e.Cancelled || request.TimeOut || e.Error != null)
        {
            fail = true;
        }

        T data = null;
        if (!fail && !CancelAll)
        {
			// e.Result is read only when the transfer succeeded and no cancel-all is pending.
			if (!DataManager.Instance.Deserialize<T>(request.FileName, e.Result, out data))
            {
                fail = true;
            }
        }
        if (fail || CancelAll)
        {
            Logger.Log("Main Thread on Fail or Cancel...", 1);
            HandleDownloadFail(e, request);
        }
        else
        {
			if (request.Hot)
			{
				data.Source = DataSource.Hottest;
			}
			else
			{
				data.Source = DataSource.Internet;
			}

			// Saving and the success callbacks run as a further main-thread job, after the data's
			// Source is set.
			JobQueue.Instance.AddMainThreadJob(
				new DelegateJob((() => 
	            {
	                // The saved file name is the last path segment, so "a/b/c.dat" is saved as
	                // "c.dat".
	                string[] subStrings = request.FileName.Split('/');
	                string fileName = subStrings[subStrings.Length - 1];
					DataManager.Instance.SaveDownloadedFileToPDP<T>(request.Type, data, fileName);
	                HandleDownloadSuccess(e, request);
	            })), true);
        }
    }

    private void HandleDownloadSuccess(OpenReadCompletedEventArgs e, DownloadRequest request)
    {
        Logger.Log("Download " + request.Type.ToString() + " was successful. - " + Time.time, 1, LogTag.Data);
        // The response stream is closed here, once deserialization has used it.
        e.Result.Close();
        request.RunCallbacks(true, request.Type);
    }

    private void HandleDownloadFail(OpenReadCompletedEventArgs e, DownloadRequest request)
    {
        try
        {
            Logger.Log("Handle Download " + request.Type.ToString() + " failed.", 2, LogTag.Data);
            // TimeOut is checked before Cancelled because a timed-out request was also cancelled,
            // so both hold.
            if (request.TimeOut)
            {
                Logger.Log("The download request Timed out at: " + request.Time.ToString(), 2, LogTag.Data);
            }
            else if (e.Cancelled)
            {
                Logger.Log("The download request was canceled.", 2, LogTag.Data);
            }
            else if (e.Error != null)
            {
                Logger.Log("Error: " + e.Error.Message, 2, LogTag.Data);
            }
            else
            {
                Logger.Log("Fail Reason is Unknown", 1, LogTag.Data);
            }

            if (e != null)
            {
                if (e.Result != null)
                {
                    e.Result.Close();
                }
            }

            if (ActiveDownloads.ContainsKey(request.FileName))
            {
                ActiveDownloads.Remove(request.FileName);
            }
        }
        catch (Exception ex){
            Logger.Log("Exception caught " + ex.ToString(), 3);
        }
        finally
        {
            // Runs even if logging or closing the stream throws, so the callers still get a
            // failure result.
            request.RunCallbacks(false, request.Type);
        }
    }
}

/// <summary>
/// One in-flight download shared by every caller that asked for the same name; DownloadUtil.Update
/// drives Time and TimeOut.
/// </summary>
public class DownloadRequest
{
    public bool Complete;
    public string FileName;
    public DataType Type;
    public float Time;
    public WebClient Client;
    public bool Hot;
    public bool TimeOut;
    public List<DownloadRequestCallback> Callbacks = new List<DownloadRequestCallback>();

    public DownloadRequest(DataType type, string name, DownloadRequestCallback callback)
    {
        Type = type;
        FileName = name;
        Callbacks.Add(callback);
        Complete = false;
        Time = 0;
    }

    /// <summary>
    /// Callbacks run later as a main-thread job with the success flag and type given here; null
    /// entries are skipped.
    /// </summary>
    public void RunCallbacks(bool success, DataType type)
    {
        JobQueue.Instance.AddMainThreadJob(
            new DelegateJob((() => 
            {
                for (int i = 0; i < Callbacks.Count; i++)
                {
                    if (Callbacks[i] != null)
                    {
                        Logger.Log("Running Download Request callback: " + i.ToString());
                        Callbacks[i](success, type);
                    }
                }
                // Because the list is cleared after the loop, a second RunCallbacks on the same
                // request finds none of the callbacks already run.
                Callbacks.Clear();
            })), true);
    }
}
