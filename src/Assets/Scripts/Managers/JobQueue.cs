using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// A piece of work for the JobQueue: a delegate to run.
/// </summary>
public class DelegateJob
{
	private readonly Action mAction;

	public DelegateJob(Action action)
	{
		mAction = action;
	}

	public void Execute()
	{
		try
		{
			// Failures are logged and swallowed, so one job can't stop the worker or the frame's
			// other jobs.
			mAction();
		}
		catch (Exception e)
		{
			Logger.Log("Job failed: " + e, LogLevel.Error);
		}
	}
}

/// <summary>
/// Runs jobs off the main thread (one worker, in order) and hands work back to the main thread:
/// main-thread jobs wait until Update, which GameControl calls once a frame. Priority main-thread
/// jobs run before the others.
/// </summary>
public class JobQueue
{
	private static JobQueue mInstance;

	private readonly BlockingCollection<DelegateJob> mBackgroundJobs = new BlockingCollection<DelegateJob>();
	private readonly List<DelegateJob> mPriorityJobs = new List<DelegateJob>();
	private readonly List<DelegateJob> mMainThreadJobs = new List<DelegateJob>();
	private Thread mWorker;

	public static JobQueue Instance
	{
		get
		{
			if (mInstance == null)
				Interlocked.CompareExchange(ref mInstance, new JobQueue(), null);
			return mInstance;
		}
	}

	/// Starts the worker thread; jobs added before this wait for it.
	public bool Initialize()
	{
		// The lock makes sure two Initialize calls start a single worker.
		lock (mBackgroundJobs)
		{
			if (mWorker == null)
			{
				mWorker = new Thread(RunBackgroundJobs) { IsBackground = true, Name = "JobQueue" };
				mWorker.Start();
			}
		}
		return true;
	}

	public void AddBackgroundJob(DelegateJob job)
	{
		mBackgroundJobs.Add(job);
	}

	public void AddMainThreadJob(DelegateJob job, bool priority)
	{
		lock (mMainThreadJobs)
		{
			(priority ? mPriorityJobs : mMainThreadJobs).Add(job);
		}
	}

	/// Runs the main-thread jobs queued so far; jobs they add run on the next call.
	public void Update()
	{
		List<DelegateJob> jobs;
		lock (mMainThreadJobs)
		{
			if (mPriorityJobs.Count == 0 && mMainThreadJobs.Count == 0)
				return;
			// Priority jobs run first, then the rest, each in the order added. They are taken
			// under the lock but run outside it, so other threads can queue meanwhile.
			jobs = new List<DelegateJob>(mPriorityJobs);
			jobs.AddRange(mMainThreadJobs);
			mPriorityJobs.Clear();
			mMainThreadJobs.Clear();
		}
		for (int i = 0; i < jobs.Count; i++)
			jobs[i].Execute();
	}

	private void RunBackgroundJobs()
	{
		// Blocks while the queue is empty and runs jobs one at a time in order.
		foreach (DelegateJob job in mBackgroundJobs.GetConsumingEnumerable())
			job.Execute();
	}
}
