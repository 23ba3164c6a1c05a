using System;
using System.Net.Http;

/// How much a connection test matters: a Low test is skipped while Normal ones are failing.
public enum PriorityType
{
	Normal,
	Low,
}

/// <summary>
/// Can the game reach its server? A test asks the server (Globals.URL) for an answer, any answer.
/// A failed Normal test (or a failed request reported by FailedConnection) is remembered for a minute.
/// </summary>
public static class NetworkTest
{
	private const double kFailMemorySeconds = 60.0;

	private static readonly HttpClient sHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };
	private static DateTime mLastFailure = DateTime.MinValue;

	public static bool NormalFailedRecently
	{
		get { return (DateTime.UtcNow - mLastFailure).TotalSeconds < kFailMemorySeconds; }
	}

	public static void FailedConnection()
	{
		mLastFailure = DateTime.UtcNow;
	}

	/// Tests now, runs onSuccess or onFail, and returns whether the server answered.
	public static bool ConnectionTest(Action onSuccess = null, Action onFail = null)
	{
		bool success = Reach(PriorityType.Normal);
		Action then = success ? onSuccess : onFail;
		if (then != null)
			then();
		return success;
	}

	/// Tests on the job queue's worker; the callback runs on the main thread.
	public static void TestConnectionInBackground(PriorityType priority, Action<bool> callback)
	{
		JobQueue.Instance.AddBackgroundJob(new DelegateJob(() =>
		{
			bool success = Reach(priority);
			JobQueue.Instance.AddMainThreadJob(new DelegateJob(() => callback(success)), priority == PriorityType.Normal);
		}));
	}

	private static bool Reach(PriorityType priority)
	{
		if (priority == PriorityType.Low && NormalFailedRecently)
			return false;
		try
		{
			using (sHttp.GetAsync(Globals.URL, HttpCompletionOption.ResponseHeadersRead).GetAwaiter().GetResult())
				return true;
		}
		catch (Exception e)
		{
			Logger.Log("Connection test failed: " + e.Message, LogLevel.Warning, LogTag.Server);
			if (priority == PriorityType.Normal)
				FailedConnection();
			return false;
		}
	}
}
