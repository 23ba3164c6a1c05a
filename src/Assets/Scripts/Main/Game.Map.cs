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

	/// A chapter's map on screen with the HUD and the menu panel (start-up's PLAY, leaving an event).
	public void ShowMap(int area)
	{
		CurrentArea = Mathf.Clamp(area, 0, Mathf.Max(0, ChapterList.Count - 1));
		CurrentState = GameState.Map;
		// Back from an event's map: its HUD (with the way back) goes, the chapter's comes up.
		if (mEpisodeScene != null)
			DialogManager.Instance.Remove("MapHUD");
		DropScene(ref mEpisodeScene);

		string map = MapSceneName(CurrentArea);
		if (mMapScene != null && mMapScene.name != map)
			DropScene(ref mMapScene);
		if (mMapScene == null)
			mMapScene = LoadScene(map, "Map");
		if (mMapScene == null || mMapScene.GetComponentInChildren<MapManager>(true) == null)
		{
			Logger.Log("The map scene " + map + " has no map.", LogLevel.Error, LogTag.Default);
			DropScene(ref mMapScene);
			return;
		}
		mMapScene.SetActive(true);
		mMapScene.GetComponent<SceneController>().Initialize(mMapScene, false);

		DialogManager.Instance.Show("MapHUD");
		DialogManager.Instance.Show("MenuPanelDialog");
	}

	/// The event's map on screen with the HUD; the chapter's map waits behind it.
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
		mEpisodeScene = LoadScene("Episode" + episode.Id + "_Map", "Episode");
		if (mEpisodeScene == null || mEpisodeScene.GetComponentInChildren<EpisodeMapManager>() == null)
		{
			DropScene(ref mEpisodeScene);
			EpisodeManager.Instance.CatastrophicFailure();
			return;
		}
		mEpisodeScene.GetComponent<SceneController>().Initialize(mEpisodeScene, false);
		DialogManager.Instance.Show("MapHUD");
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

	private static GameObject LoadScene(string name, string scene)
	{
		GameObject prefab = Resources.Load<GameObject>("Scenes/" + name);
		if (prefab == null || prefab.GetComponent<SceneController>() == null)
		{
			Logger.Log("No map scene " + name, LogLevel.Error, LogTag.Default);
			return null;
		}
		GameObject go = Object.Instantiate(prefab);
		go.name = name;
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
			Object.Destroy(scene);
		}
		scene = null;
	}
}
