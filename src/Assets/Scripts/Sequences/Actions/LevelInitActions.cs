using System;
using System.Collections.Generic;
using UnityEngine;

// The steps of SequenceManager's level init sequence: the level's scene is fetched and loaded,
// the level set up, the screen cleared onto the board, the HUD, objectives and any lesson shown,
// the board filled, pre-game boosters placed and a speed level counted in.

/// <summary>
/// The asset bundle manager starts again (it may have stopped after network failures).
/// </summary>
public class ReInitializeAssetBundleManagerAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		if (!AssetBundleManager.Instance.Initialized)
			AssetBundleManager.Instance.ReStartUp();
		End();
		return true;
	}
}

/// <summary>
/// Fetches the pack of a scene the game does not have yet (a scene the assets data does not
/// know is played without).
/// </summary>
public class DownloadEnvironmentAction : BaseAction
{
	readonly string mScene;

	public DownloadEnvironmentAction(string scene)
	{
		mScene = scene;
	}

	public override bool Start()
	{
		base.Start();
		AssetsData assets = AssetBundleManager.Instance.Assets;
		string pack = string.IsNullOrEmpty(mScene) ? null : mScene.ToLower();
		if (pack == null || Application.CanStreamedLevelBeLoaded(mScene) || assets == null || !assets.PackToPath.ContainsKey(pack))
		{
			End();
			return true;
		}
		AssetBundleManager.Instance.PreLoadPack(assets.PackToPath[pack], End, End);
		return true;
	}
}

/// <summary>
/// Loads the scene a level is played on (once: a scene already up is kept), then runs the
/// caller's load action.
/// </summary>
public class LevelLoadAction : BaseAction
{
	readonly string mScene;
	readonly long mLevelId;
	readonly Action mLoadAction;
	readonly LevelSource mSource;
	AsyncOperation mLoading;

	// A level's scene goes with the level; a map's stays.
	protected bool mRemoveWithLevel = true;

	public LevelLoadAction(string scene, long levelId, Action loadAction, LevelSource source)
	{
		mScene = scene;
		mLevelId = levelId;
		mLoadAction = loadAction;
		mSource = source;
	}

	public override bool Start()
	{
		base.Start();
		Logger.Log("Loading scene " + mScene + " for " + mSource + " level " + mLevelId, LogLevel.Verbose, LogTag.Default);
		if (string.IsNullOrEmpty(mScene) || GameObject.Find(mScene) != null || !Application.CanStreamedLevelBeLoaded(mScene))
		{
			Loaded();
			return true;
		}
		mLoading = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(mScene);
		Wait.NextFrame(Poll);
		return true;
	}

	void Poll()
	{
		if (!mLoading.isDone)
		{
			Wait.NextFrame(Poll);
			return;
		}
		GameObject scene = GameObject.Find(mScene);
		if (scene != null && mRemoveWithLevel)
			Game.Instance.AddRemoveableObject(scene);
		Loaded();
	}

	void Loaded()
	{
		if (mLoadAction != null)
			mLoadAction();
		End();
	}
}

/// <summary>
/// Makes the level the one in play and sets it up (on the scene already loaded, when restarting).
/// </summary>
public class LevelInitAction : BaseAction
{
	readonly LevelData mLevel;
	readonly LevelSource mSource;
	readonly string mLoadedScene;

	public LevelInitAction(LevelData level, LevelSource source, string loadedScene)
	{
		mLevel = level;
		mSource = source;
		mLoadedScene = loadedScene;
	}

	public override bool Start()
	{
		base.Start();
		string scene = string.IsNullOrEmpty(mLoadedScene) ? Game.Instance.LevelSceneName(mSource) : mLoadedScene;
		Game.Instance.CreateLevel(mLevel, mSource, scene);
		End();
		return true;
	}
}

/// <summary>
/// The transition's cover (DarkenDialog) goes: the board shows.
/// </summary>
public class TransitionClearAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		DialogManager.Instance.Remove("DarkenDialog", End);
		return true;
	}
}

/// <summary>
/// The level's HUD comes up.
/// </summary>
public class ShowGameHudAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		if (DialogManager.Instance.Show("GameHUD", End) == null)
			End();
		return true;
	}
}

/// <summary>
/// A restarted level's HUD comes up afresh, with no solve over it.
/// </summary>
public class RestartGameHudAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		DialogManager.Instance.Remove("SolveHUD");
		DialogManager.Instance.Remove("GameHUD", () =>
		{
			if (DialogManager.Instance.Show("GameHUD", End) == null)
				End();
		});
		return true;
	}
}

/// <summary>
/// The level's objectives: their list shows while their locks close on the solve button.
/// </summary>
public class ShowObjectivesAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		DialogManager.Instance.Show("LevelObjectivesDialog");
		Globals.Level.SolveButton.StartHUD(End);
		return true;
	}
}

/// <summary>
/// A lesson asked for and not seen yet is shown (an event's level asks for the event's lessons);
/// the level waits until it is closed.
/// </summary>
public class ShowLessonAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		if (Globals.Level.Source == LevelSource.Episode && EpisodeManager.Instance.Current != null)
			foreach (LessonType lesson in EpisodeManager.Instance.Current.Data.Lessons)
				LessonManager.Instance.RequestLesson(lesson);
		if (!LessonManager.Instance.ShowNextLesson(End))
			End();
		return true;
	}
}

/// <summary>
/// The board fills with the level's first tiles.
/// </summary>
public class CascadeAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		Globals.Board.Fill();
		End();
		return true;
	}
}

/// <summary>
/// The pre-game boosters the player chose go on the board, each as a boosted tile, and are spent.
/// </summary>
public class PregameAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		foreach (PowerUpType powerUp in Game.Instance.PowerUps.TakePregamePowerups())
		{
			RCRID item = GameUtils.GetRCRIDForPowerUpType(powerUp);
			BoostType boost = BoostOf(powerUp);
			if (boost != BoostType.Normal && Inventory.Instance.Contains(item) && Globals.Board.PlaceBoost(boost))
				Inventory.Spend(item, 1);
		}
		End();
		return true;
	}

	// Bomb: a bomb; purge: a colour purge; line clear: a row clear; star: a double-score tile.
	static BoostType BoostOf(PowerUpType powerUp)
	{
		switch (powerUp)
		{
			case PowerUpType.PGBomb: return BoostType.Bomb;
			case PowerUpType.PGPurge: return BoostType.ColorPurge;
			case PowerUpType.PGLineClear: return BoostType.Horz;
			case PowerUpType.PGStar: return BoostType.Bonus;
			default: return BoostType.Normal;
		}
	}
}

/// <summary>
/// A speed level is counted in (3, 2, 1, go) on "Countdown_UI"; the level begins at go.
/// </summary>
public class CountdownAction : BaseAction
{
	const float kTick = 1f;
	const int kCount = 3;

	public override bool Start()
	{
		base.Start();
		CountdownController countdown = DialogManager.Instance.Show<CountdownController>("Countdown_UI");
		if (countdown == null)
		{
			End();
			return true;
		}
		countdown.SetOnGoAction(End);
		// The count's animation: a tick a second, then go, then it leaves.
		for (int i = 0; i < kCount; i++)
			Wait.For(i * kTick, countdown.OnTickHandler);
		Wait.For(kCount * kTick, countdown.OnGoHandler);
		Wait.For(kCount * kTick + 0.5f, countdown.OnFinishedHandler);
		return true;
	}
}
