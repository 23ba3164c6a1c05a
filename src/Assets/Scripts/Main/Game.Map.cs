using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's maps: the map of a chapter and the map of the event running. A map is a scene,
/// the prefab Resources/Scenes/<name> (a chapter's AreaData.Map, an event's "Episode<ID>_Map"),
/// loaded once and set up by its SceneController (MapManager or EpisodeMapManager); the map's
/// dialogs (the HUD, and on a chapter's map the menu panel) show over it.
/// </summary>
public partial class Game
{
	private GameObject mMapScene;
	private GameObject mEpisodeScene;

	/// The map's chapters with their markers.
	public List<Chapter> ChapterList
	{
		get { return Progress.Chapters; }
	}

	/// A chapter's map on screen with the HUD and the menu panel (start-up's PLAY, back from a level,
	/// leaving an event), through the chapter load sequence: the map's pack and the chapter's offer
	/// fetched, data refreshed since put in use (the game is in transition meanwhile), the scene loaded.
	public void ShowMap(int area)
	{
		InitializeSequences();
		// A chapter load under way brings its map up itself.
		if (SequenceManager.Instance.ChapterTransitionActions.GetGroup("Load Chapter") != null)
			return;
		CurrentArea = Mathf.Clamp(area, 0, Mathf.Max(0, ChapterList.Count - 1));
		CurrentState = GameState.Transition;
		// Back from an event's map: its HUD (with the way back) goes, the chapter's comes up.
		if (mEpisodeScene != null)
			DialogManager.Instance.Remove("MapHUD");
		DropScene(ref mEpisodeScene);

		string map = MapSceneName(CurrentArea);
		if (mMapScene != null && mMapScene.name != map)
			DropScene(ref mMapScene);
		// The map kept from before is found by the load, not loaded again.
		if (mMapScene != null)
			mMapScene.SetActive(true);
		SequenceManager.Instance.StartChapterLoadSequence(CurrentArea, map, () => MapLoaded(map));
	}

	/// The event's map on screen with the HUD, through the episode load sequence; the chapter's map
	/// waits behind it.
	public void ShowEpisodeMap(Episode episode)
	{
		CurrentState = GameState.Episode;
		DialogManager.Instance.Remove("MenuPanelDialog");
		DialogManager.Instance.Remove("MapHUD");
		if (CurrentMapManager != null)
			CurrentMapManager.Lock();
		if (mMapScene != null)
			mMapScene.SetActive(false);

		DropScene(ref mEpisodeScene);
		InitializeSequences();
		SequenceManager.Instance.StartEpisodeLoadSequence(episode.Id, () => EpisodeMapLoaded(episode));
	}

	/// Debug: every level on the map open to play.
	public void UnlockAllLevels()
	{
		foreach (ProgressPoint marker in Progress.Markers)
			marker.Locked = false;
		if (CurrentMapManager != null)
			CurrentMapManager.RefreshMarkers();
	}

	private string MapSceneName(int area)
	{
		if (Globals.UseMapOverride && !string.IsNullOrEmpty(Globals.MapOverride))
			return Globals.MapOverride;
		if (area < ChapterList.Count && ChapterList[area].Data != null && !string.IsNullOrEmpty(ChapterList[area].Data.Map))
			return ChapterList[area].Data.Map;
		return Globals.DefaultMap;
	}

	// The chapter load sequence is over: the map comes up with the progress as saved.
	private void MapLoaded(string map)
	{
		CurrentState = GameState.Map;
		if (mMapScene == null)
			mMapScene = TakeScene(map, "Map");
		if (mMapScene == null || mMapScene.GetComponentInChildren<MapManager>(true) == null)
		{
			Logger.Log("The map scene " + map + " has no map.", LogLevel.Error, LogTag.Default);
			DropScene(ref mMapScene);
			return;
		}
		Progress.UpdateAllProgress();
		mMapScene.GetComponent<SceneController>().Initialize(mMapScene, false);

		DialogManager.Instance.Show("MapHUD");
		DialogManager.Instance.Show("MenuPanelDialog");
	}

	private void EpisodeMapLoaded(Episode episode)
	{
		mEpisodeScene = TakeScene("Episode" + episode.Id + "_Map", "Episode");
		if (mEpisodeScene == null || mEpisodeScene.GetComponentInChildren<EpisodeMapManager>() == null)
		{
			DropScene(ref mEpisodeScene);
			EpisodeManager.Instance.CatastrophicFailure();
			return;
		}
		mEpisodeScene.GetComponent<SceneController>().Initialize(mEpisodeScene, false);
		DialogManager.Instance.Show("MapHUD");
	}

	// The scene the load sequence loaded (LoadChapterAction), moved into the game's scene of that name.
	private static GameObject TakeScene(string name, string scene)
	{
		GameObject go = GameObject.Find(name);
		if (go == null || go.GetComponent<SceneController>() == null)
		{
			Logger.Log("No map scene " + name, LogLevel.Error, LogTag.Default);
			return null;
		}
		SceneManager.Instance.MoveToScene(go, scene);
		return go;
	}

	private static void DropScene(ref GameObject scene)
	{
		if (scene != null)
		{
			// An event's map stops taking touches before it goes.
			EpisodeMapManager episodeMap = scene.GetComponentInChildren<EpisodeMapManager>();
			if (episodeMap != null)
				episodeMap.Terminate();
			// It leaves the screen at once (a load looking for a scene of its name finds none).
			scene.SetActive(false);
			Object.Destroy(scene);
		}
		scene = null;
	}
}
