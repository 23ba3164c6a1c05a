using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's maps: the map of a chapter and the map of the event running. A map is a scene,
/// the prefab Resources/Scenes/<name> (a chapter's AreaData.Map, an event's "Episode<ID>_Map"),
/// loaded once; its MapManager (or an event's EpisodeMapManager) sets it up, and the map's dialogs
/// (the HUD, and on a chapter's map the menu panel) show over it.
/// </summary>
public partial class Game
{
	private GameObject mMapScene;
	private GameObject mEpisodeScene;

	/// The chapter (index in the areas) on the map.
	public int CurrentArea { get; private set; }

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
		mMapScene.GetComponentInChildren<MapManager>().Initialize();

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
		EpisodeMapManager map = mEpisodeScene == null ? null : mEpisodeScene.GetComponentInChildren<EpisodeMapManager>();
		if (map == null)
		{
			DropScene(ref mEpisodeScene);
			EpisodeManager.Instance.CatastrophicFailure();
			return;
		}
		EpisodeManager.Instance.InitializeMap(map);
		DialogManager.Instance.Show("MapHUD");
	}

	/// A level's place in the levels data (its list as published, not the play order); -1 when
	/// it is not there.
	public int GetLevelIndexFromUnorderedList(long levelId)
	{
		return FullLevelsData == null ? -1 : FullLevelsData.LevelsList.FindIndex(l => l.ID == levelId);
	}

	/// The level at a place in the levels data; null past its end.
	public LevelData GetLevelDataFromUnorderedList(int index)
	{
		return FullLevelsData != null && index >= 0 && index < FullLevelsData.LevelsList.Count ? FullLevelsData.LevelsList[index] : null;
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
		if (prefab == null)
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
			Object.Destroy(scene);
		scene = null;
	}
}
