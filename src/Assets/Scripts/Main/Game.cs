using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game itself: its state (map, level, episode, transition), the core data it plays from
/// (levels, tuning, notification texts), the player's progress and the systems that hang off it
/// (retention, tutorials, power-ups, star map). InitManager starts it up; FinishInitialization
/// takes it to the map.
/// </summary>
public partial class Game
{
	private static Game mInstance;

	private readonly List<GameObject> mRemoveableObjects = new List<GameObject>();
	private GameObject mRoot;
	private string mABTag = Globals.UnassignedTag;

	public static Game Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new Game();
			return mInstance;
		}
	}

	public GameState CurrentState { get; private set; }

	public ProgressManager Progress { get; private set; }
	public RetentionManager Retention { get; private set; }
	public TutorialManager Tutorials { get; private set; }
	public PowerUpManager PowerUps { get; private set; }
	public StarMap TheStarMap { get; private set; }

	public TuningData Tuning { get; private set; }
	public NotificationsData Notifications { get; private set; }
	public LevelsData FullLevelsData { get; private set; }

	/// The level being played; null on the map.
	public Level CurrentLevel { get; private set; }

	/// The map on screen, while there is one.
	public MapManager CurrentMapManager { get; set; }

	/// Runs the sequences of the board's tiles.
	public ActionManager TileActions { get; private set; }

	/// The autoplayer is playing the levels.
	public bool AutoPlayEngaged { get; set; }

	/// The player's A/B test group, given by the server at log in ("u" = none).
	public string ABTag
	{
		get { return mABTag; }
		set { mABTag = string.IsNullOrEmpty(value) ? Globals.UnassignedTag : value; }
	}

	public bool HasABTag
	{
		get { return mABTag != Globals.UnassignedTag && !Globals.ABTestExclude; }
	}

	/// The normal levels' IDs in play order.
	public List<long> LevelSequence
	{
		get { return FullLevelsData != null && FullLevelsData.LevelSequence != null ? FullLevelsData.LevelSequence : new List<long>(); }
	}

	/// The map's chapters.
	public List<AreaData> Areas
	{
		get { return FullLevelsData != null && FullLevelsData.AreasList != null ? FullLevelsData.AreasList : new List<AreaData>(); }
	}

	public bool Initialize()
	{
		CurrentState = GameState.Transition;
		CurrentLevel = null;
		Progress = new ProgressManager();
		Retention = new RetentionManager();
		Tutorials = new TutorialManager();
		PowerUps = new PowerUpManager();
		TheStarMap = new StarMap();
		if (mRoot == null)
		{
			mRoot = new GameObject("Game");
			Object.DontDestroyOnLoad(mRoot);
			TileActions = mRoot.AddComponent<ActionManager>();
			TileActions.Initialize();
		}
		return true;
	}

	/// The data every part of the game reads: levels, tuning and notification texts.
	public bool LoadCoreData()
	{
		Tuning = DataManager.Instance.GetData<TuningData>(DataType.Tuning, AccessLevel.StartAtServer);
		Notifications = DataManager.Instance.GetData<NotificationsData>(DataType.Notifications, AccessLevel.StartAtServer);
		FullLevelsData = DataManager.Instance.GetData<LevelsData>(DataType.Levels, AccessLevel.StartAtServer);
		return Tuning != null && Notifications != null && FullLevelsData != null && FullLevelsData.LevelsList != null;
	}

	/// Replaces the levels in play (a live refresh brought new ones).
	public void OverwriteLevelsData(LevelsData data)
	{
		if (data != null)
			FullLevelsData = data;
	}

	/// The last start-up step, run while the intro screen shows: loads the first chapter's
	/// resources and the star goals of the levels.
	public IEnumerator StartUp(IntroScreenController screen)
	{
		int area = Progress.GetAreaOfLevel(Progress.CurrentActiveLevel);
		ResourceManager.Instance.LoadArea(area < 0 ? 0 : area);
		screen.Progress(1f);
		yield return null;

		TheStarMap.Load(FullLevelsData);
		screen.Progress(1f);
		yield return null;
	}

	/// Server syncs that the log in could not finish: the server's gem count (the log in set it
	/// before the inventory was loaded), and the local progress the server has not seen yet goes up
	/// with the profile. False when there is no server to take it.
	public bool ResolveWilliamWorkaround()
	{
		if (!AccountManager.Instance.IsLoggedIn)
			return false;
		AccountManager.Instance.GetInventory();
		Dictionary<string, int> unsent = Progress.GetScoresMissingOnServer();
		if (unsent.Count > 0)
		{
			AccountManager.Instance.UpdateDirtyLevels(unsent);
			AccountManager.Instance.PutProfileData();
		}
		return true;
	}

	/// Start-up is over: the game goes to the map.
	public void FinishInitialization()
	{
		CurrentLevel = null;
		CurrentState = GameState.Map;
		Logger.Log("Game initialized: on the map, next level " + Progress.CurrentActiveLevel, LogLevel.Info, LogTag.Init);
	}

	/// The play order of a normal level (1 = the first); 0 when it is not in the sequence.
	public int GetUltimateLevelOrder(long levelId)
	{
		return Progress.GetLevelOrder(levelId);
	}

	/// Rebuilds the map's markers from the progress saved (the map on screen lays them out again).
	public void ResetMap()
	{
		Progress.ReloadLevels();
		if (CurrentMapManager != null && CurrentState == GameState.Map)
			CurrentMapManager.Initialize();
	}

	/// Shows the board's squares smaller, so that the tile-lock indicators show.
	public void SetInnerGridScale(bool debug)
	{
		if (CurrentLevel != null && CurrentLevel.Board != null)
			CurrentLevel.Board.InnerGridScale = debug ? 0.8f : 1f;
	}

	/// Objects made during a level, destroyed when the game leaves it.
	public void AddRemoveableObject(GameObject go)
	{
		if (go != null && !mRemoveableObjects.Contains(go))
			mRemoveableObjects.Add(go);
	}
}
