using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's level play: going from the map into a level (through SequenceManager's level
/// init sequence), the level in play, restarting it and going back to the map.
/// </summary>
public partial class Game
{
	private TileManager mTiles;

	/// The chapter (index in the areas) of the level played last, or shown on the map.
	public int CurrentArea { get; private set; }

	/// What the board's tile types are.
	public TileManager Tiles
	{
		get
		{
			if (mTiles == null)
				mTiles = new TileManager();
			return mTiles;
		}
	}

	/// Every move of a level is recorded (ScoreKeeper's play data) while the autoplayer plays.
	public bool DeepPlayData
	{
		get { return AutoPlayEngaged; }
	}

	/// Seconds the level in play has been played.
	public float LevelTime
	{
		get { return CurrentLevel == null ? 0f : CurrentLevel.PlayTime; }
	}

	/// No move of the board is being worked on.
	public bool BoardSettled
	{
		get { return TileActions == null || TileActions.ActiveGroups.TrueForAll(g => g == null || g.Done); }
	}

	/// A normal level, by its index in the levels data (as the pre-game dialog gives it), or the
	/// current episode's level at that index.
	public void TransitionToLevel(int levelIndex, bool episode)
	{
		LevelData data;
		if (episode)
			data = EpisodeManager.Instance.Current == null ? null : EpisodeManager.Instance.Current.GetLevelDataAtIndex(levelIndex);
		else
			data = FullLevelsData != null && levelIndex >= 0 && levelIndex < FullLevelsData.LevelsList.Count ? FullLevelsData.LevelsList[levelIndex] : null;
		if (data == null)
		{
			Logger.Log("No level at index " + levelIndex + (episode ? " of the episode" : ""), LogLevel.Error, LogTag.Default);
			return;
		}
		StartLevel(data, episode ? LevelSource.Episode : LevelSource.Normal, null);
	}

	/// The normal level at a place in the play order (0 = the first), straight from the map.
	public void StartNormalLevel(int sequenceIndex)
	{
		if (sequenceIndex < 0 || sequenceIndex >= LevelSequence.Count)
		{
			Logger.Log("No level at " + sequenceIndex + " in the play order", LogLevel.Error, LogTag.Default);
			return;
		}
		long id = LevelSequence[sequenceIndex];
		LevelData data = FullLevelsData.LevelsList.Find(l => l.ID == id);
		if (data != null)
			StartLevel(data, LevelSource.Normal, null);
	}

	/// Plays the level in play again from its start, on the board's scene.
	public void RestartLevel(Action onInitialized)
	{
		if (CurrentLevel == null)
			return;
		Level old = CurrentLevel;
		EndLevel(old.SceneName);
		CurrentState = GameState.Transition;
		InitializeSequences();
		SequenceManager.Instance.RestartLevelInitSequence(old.Data, old.Source, old.SceneName, onInitialized);
	}

	/// The level init sequence has run: the level is in play.
	public void LevelInitComplete()
	{
		CurrentState = GameState.Level;
		if (CurrentLevel != null)
			CurrentLevel.Begin();
	}

	/// Leaves the level for the map of a chapter. When the next level follows at once (auto
	/// advance) the map stays locked and its HUD stays off.
	public void TransitionToMap(bool autoAdvance, int area)
	{
		EndLevel();
		CurrentArea = area < 0 ? 0 : area;
		CurrentState = GameState.Map;
		if (autoAdvance)
			return;
		ShowMap(CurrentArea);
		if (CurrentMapManager != null)
			CurrentMapManager.Resume();
	}

	/// Leaves whatever is played for the map, with no dialogs on it (a level started next
	/// comes up on a clean screen).
	public void ExitToMain()
	{
		EndLevel();
		CurrentState = GameState.Map;
		DialogManager.Instance.Remove("MapHUD");
		DialogManager.Instance.Remove("MenuPanelDialog");
	}

	/// Leaves the level for the map of its event (episode).
	public void TransitionToEpisode()
	{
		EndLevel();
		// The level's quote card leaves with it (the way to the event's map does not collect it).
		DialogManager.Instance.Remove("LevelQuoteCardDialog");
		if (EpisodeManager.Instance.HasCurrentEpisode)
			ShowEpisodeMap(EpisodeManager.Instance.Current);
		else
			TransitionToMap(false, CurrentArea);
	}

	/// The scene a level is played on: its chapter's environment (the editor's own for a level
	/// being edited).
	public string LevelSceneName(LevelSource source)
	{
		return source == LevelSource.Editor ? "EditorEnvironment" : GameUtils.GetBackgroundSceneNameForChapter(CurrentArea);
	}

	/// The tip shown for an objective ("tooltip_" + its name in the translations).
	public string GetToolTipText(string objective)
	{
		return Translator.Instance.GetCopy("tooltip_" + objective.ToLower());
	}

	/// Makes the level the one in play and sets it up (SequenceManager's LevelInitAction).
	public Level CreateLevel(LevelData data, LevelSource source, string scene)
	{
		EndLevel();
		CurrentLevel = new Level(data, source);
		CurrentLevel.SceneName = scene;
		CurrentLevel.Initialize();
		return CurrentLevel;
	}

	private void StartLevel(LevelData data, LevelSource source, Action onInitialized)
	{
		if (source == LevelSource.Normal)
		{
			int area = Progress.GetAreaOfLevel(data.ID);
			CurrentArea = area < 0 ? 0 : area;
		}
		CurrentState = GameState.Transition;
		if (CurrentMapManager != null)
			CurrentMapManager.Lock();
		// The board is laid out where the camera rests (the map moves it over its markers).
		CameraManager.Instance.ResetCamera("Game");
		// An event's map goes (it comes back fresh after the level): it takes no touches under the board.
		DropScene(ref mEpisodeScene);
		DialogManager.Instance.Remove("MapHUD");
		DialogManager.Instance.Remove("MenuPanelDialog");
		// The transition's cover, until the board is ready (TransitionClearAction).
		DialogManager.Instance.Show("DarkenDialog");
		InitializeSequences();
		SequenceManager.Instance.StartLevelInitSequence(data, source, LevelSceneName(source), null, onInitialized);
	}

	// The sequences run on the game's own object; the level's particles have their own. The
	// tile-to-objective tables are filled once (no static manager does it).
	private void InitializeSequences()
	{
		if (GameUtils.GetObjectiveTypeFromGameTile(GameTileType.Blue) == ObjectiveType.None)
			GameUtils.Initialize();
		if (SequenceManager.Instance.LevelTransitionActions != null)
			return;
		SequenceManager.Instance.Initialize(mRoot);
		ParticleSystemManager.Instance.Initialize();
	}

	// Takes the level in play off the screen, with what was made for it (but the scene kept, if any).
	private void EndLevel(string keepScene = null)
	{
		if (CurrentLevel == null)
			return;
		CurrentLevel.Terminate();
		CurrentLevel = null;
		foreach (GameObject go in mRemoveableObjects)
			if (go != null && (keepScene == null || go.name != keepScene))
				UnityEngine.Object.Destroy(go);
		mRemoveableObjects.RemoveAll(go => go == null || keepScene == null || go.name != keepScene);
	}
}
