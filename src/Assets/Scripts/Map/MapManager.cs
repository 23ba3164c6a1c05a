using UnityEngine;

/// <summary>
/// The map on screen (set as Game.CurrentMapManager while it shows): whether it takes the
/// player's touches, and the marker it shows off. A dialog over the map locks it and resumes it
/// when it leaves; modal dialogs stack their locks.
/// </summary>
public partial class MapManager : MonoBehaviour
{
	private int mModalLocks;
	private bool mLocked;

	/// The marker the map is centred on.
	public BaseMapMarker CurrentFocus { get; private set; }

	/// The map takes no touches.
	public bool Locked
	{
		get { return mLocked || mModalLocks > 0; }
	}

	public void Lock()
	{
		mLocked = true;
	}

	public void Resume()
	{
		mLocked = false;
	}

	public void ModalLock()
	{
		mModalLocks++;
	}

	public void ModalUnlock()
	{
		if (mModalLocks > 0)
			mModalLocks--;
	}

	/// Centres the map on a marker (the Game camera moves over it) and shows it off.
	public void ShowcaseMarker(BaseMapMarker marker)
	{
		CurrentFocus = marker;
		if (marker == null)
			return;
		marker.gameObject.SetActive(true);
		Vector3 at = marker.transform.position;
		CameraManager.Instance.MoveCameraTo("Game", new Vector2(at.x, at.y));
	}

	/// Stops showing off the focused level.
	public void HideShowcaseLevel()
	{
		CurrentFocus = null;
	}

	/// The player's marker takes the player's current picture.
	public void UpdatePlayerMarkerPicture()
	{
		if (mPlayer != null)
			mPlayer.Initialize();
	}
}
