using UnityEngine;

/// <summary>
/// The game's start: sits on the "Main" object beside the InitManager. Its Start begins the
/// initialization; each frame it pumps what no other object drives (the account server's requests,
/// the job queue's main-thread jobs, the touches, the lives coming back); pausing and resuming the
/// app reach the notifications, and back in the app the game logs in again, which refreshes its
/// data when the server has newer.
/// </summary>
public class GameControl : MonoBehaviour
{
	private static GameControl mInstance;

	// How much the game logs (see Logger).
	public LogLevel LogLevel = LogLevel.Info;

	private InitManager mInit;
	private bool mPaused;
	private bool mSessionStarted;

	public static GameControl Instance
	{
		get { return mInstance; }
	}

	/// The InitManager beside this one on the Main object.
	public InitManager Init
	{
		get
		{
			if (mInit == null)
				mInit = GetComponent<InitManager>();
			return mInit;
		}
	}

	private void Awake()
	{
		if (mInstance != null && mInstance != this)
		{
			// One Main object at a time (a scene may carry its own copy).
			Destroy(gameObject);
			return;
		}
		mInstance = this;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		Init.StartInit();
	}

	private void Update()
	{
		AccountManager.Instance.Update();
		JobQueue.Instance.Update();
		InputManager.Instance.Update();
		MusicManager.Instance.Update();
		if (Init.Initialized)
			LifeManager.Instance.Update();
		if (!mSessionStarted && Init.Initialized)
		{
			// The session begins unpaused: the come-back notifications count from now.
			mSessionStarted = true;
			NotificationManager.Instance.SetUnpausedTime();
		}
	}

	private void OnApplicationPause(bool paused)
	{
		PauseApplication(paused);
	}

	private void OnDestroy()
	{
		if (mInstance == this)
			mInstance = null;
	}

	/// Stops game time while the app is away (or covered by the Facebook overlay) and schedules the
	/// player's local notifications; on return, game time runs again, the come-back clock restarts and
	/// a new log-in tells whether the data needs a refresh (or the debug info asked for one).
	public void PauseApplication(bool paused)
	{
		if (paused == mPaused)
			return;
		mPaused = paused;
		Time.timeScale = paused ? 0f : 1f;
		if (!Init.Initialized)
			return;
		if (paused)
		{
			NotificationManager.Instance.DoYourThing();
			TimeKeeper.SavePlayTime();
		}
		else
		{
			NotificationManager.Instance.SetUnpausedTime();
			AccountManager.Instance.LogIn(false, success =>
			{
				if (success && (Globals.RefreshDataOnLogin || RefreshManager.Instance.NeedsDataRefresh))
					RefreshManager.Instance.DataRefresh(null);
			});
		}
	}
}
