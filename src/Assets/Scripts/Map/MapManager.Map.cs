using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The map of a chapter: its SceneController sets it up when its scene comes in. It lays out a
/// marker for each of the chapter's points (levels and theme markers, in map order, MarkerStep
/// apart), puts the player's marker over the level to play next and takes the player's touches
/// (SigType.Click, a screen position) on the markers.
/// </summary>
public partial class MapManager
{
	// Where the markers go, and how far apart (in world units).
	public Transform MarkerContainer;
	public Vector2 MarkerStep = new Vector2(0f, 2f);

	private readonly List<BaseMapMarker> mMarkers = new List<BaseMapMarker>();
	private readonly MapProgressSequence mProgressSequence = new MapProgressSequence();
	private PlayerMarker mPlayer;

	public MapProgressSequence ProgressSequence
	{
		get { return mProgressSequence; }
	}

	/// The map takes over: it is Game.CurrentMapManager, unlocked, with its markers laid out, centred
	/// on the level to play next; the scene's parallax layers follow the Game camera.
	public void Initialize()
	{
		Game.Instance.CurrentMapManager = this;
		mLocked = false;
		mModalLocks = 0;
		// Markers must exist before GetMarker below can find the level to show.
		BuildMarkers();
		ParallaxSceneController parallax = GetComponentInParent<ParallaxSceneController>();
		if (parallax != null)
			parallax.ParallaxCam = CameraManager.Instance.GetCameraObject("Game");
		ShowcaseMarker(GetMarker(Game.Instance.Progress.CurrentActiveLevel));
		// OnDestroy removes this listener.
		Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
	}

	/// The map is idle again (a dialog over it closed): it takes touches and shows off the level
	/// to play next.
	public void Rest()
	{
		Resume();
		ShowcaseMarker(GetMarker(Game.Instance.Progress.CurrentActiveLevel));
	}

	/// The markers take the progress again (levels opened or beaten).
	public void RefreshMarkers()
	{
		foreach (BaseMapMarker marker in mMarkers)
			marker.Refresh();
		PlacePlayer();
	}

	/// The marker of a level on this map; null when the level is on another chapter.
	public BaseMapMarker GetMarker(long levelId)
	{
		// Only level markers match, so a theme marker with the same Id is never returned. The
		// first match wins.
		return mMarkers.Find(m => m.MarkerType == MapMarkerType.Normal && m.Data.Id == levelId);
	}

	public void HandleClick(Vector2 position)
	{
		// Touches are ignored while the map is locked or its object is inactive.
		if (Locked || !gameObject.activeInHierarchy)
			return;
		Vector3 world = CameraManager.Instance.GetCamera("Game").ScreenToWorldPoint(new Vector3(position.x, position.y, 0f));
		// Markers are tested in layout order, and the first whose collider holds the point takes
		// the touch. Markers without a Collider2D never do.
		foreach (BaseMapMarker marker in mMarkers)
		{
			Collider2D col = marker.GetComponent<Collider2D>();
			if (col != null && col.OverlapPoint(new Vector2(world.x, world.y)))
			{
				SelectMarker(marker);
				return;
			}
		}
	}

	/// A touched marker: an open one is shown off, and an open level's pre-game dialog comes up.
	public void SelectMarker(BaseMapMarker marker)
	{
		// Logged for locked markers too, before they are turned away.
		Logger.Log("Map marker " + marker.Data.Id + (marker.Locked ? " (locked)" : ""), LogLevel.Debug, LogTag.Interactions);
		// A pre-game dialog still leaving would come back as it was.
		if (marker.Locked || DialogManager.Instance.IsActiveUI("PreGameDialog"))
			return;
		ShowcaseMarker(marker);
		// Only level markers open the pre-game dialog; other markers are just shown off.
		if (marker.MarkerType == MapMarkerType.Normal)
			DialogManager.Instance.Show<PreGameController>("PreGameDialog", d => d.SetUpForNormalLevel(marker.Data.Id, false));
	}

	private void OnDestroy()
	{
		Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);
		// A newer map may already have taken over, and it is left in place.
		if (Game.Instance.CurrentMapManager == this)
			Game.Instance.CurrentMapManager = null;
	}

	private void BuildMarkers()
	{
		// Old markers are removed first. The null check skips markers Unity already destroyed, and
		// Destroy takes effect at the end of the frame.
		foreach (BaseMapMarker marker in mMarkers)
			if (marker != null)
				Destroy(marker.gameObject);
		mMarkers.Clear();

		Transform parent = MarkerContainer != null ? MarkerContainer : transform;
		int area = Game.Instance.CurrentArea;
		List<Chapter> chapters = Game.Instance.ChapterList;
		// An area past the chapter list falls back to the player's progress markers.
		List<ProgressPoint> points = area < chapters.Count ? chapters[area].Markers : Game.Instance.Progress.Markers;
		for (int i = 0; i < points.Count; i++)
		{
			GameObject go = Instantiate(ResourceManager.Instance.GetPrefab("LevelMarker"));
			go.name = "Marker" + points[i].Id;
			go.transform.SetParent(parent, false);
			// The i-th marker sits at MarkerStep × i. With the default (0, 2), marker 3 is at (0,
			// 6).
			go.transform.localPosition = new Vector3(MarkerStep.x * i, MarkerStep.y * i, 0f);
			// The LevelMarker prefab must carry a BaseMapMarker, or the Initialize call below
			// throws.
			BaseMapMarker marker = go.GetComponent<BaseMapMarker>();
			marker.Initialize(points[i], i, area);
			mMarkers.Add(marker);
		}
		PlacePlayer();
	}

	private void PlacePlayer()
	{
		BaseMapMarker current = GetMarker(Game.Instance.Progress.CurrentActiveLevel);
		// When the current level is on another chapter, the player's marker is hidden, not
		// destroyed.
		if (current == null)
		{
			if (mPlayer != null)
				mPlayer.gameObject.SetActive(false);
			return;
		}
		// Made once and reused. It sits under the same parent as the markers, so both share one
		// space.
		if (mPlayer == null)
		{
			GameObject go = Instantiate(ResourceManager.Instance.GetPrefab("PlayerMarker"));
			go.name = "PlayerMarker";
			go.transform.SetParent(MarkerContainer != null ? MarkerContainer : transform, false);
			mPlayer = go.GetComponent<PlayerMarker>();
			mPlayer.Initialize();
		}
		mPlayer.gameObject.SetActive(true);
		mPlayer.PlaceAboveMarker(current);
	}
}
