using UnityEngine;

/// <summary>
/// A marker on a chapter's map: a level (with its number in the play order) or a theme's
/// progress marker. Locked it shows its lock; completed, its check.
/// </summary>
public class LevelMarker : BaseMapMarker
{
	public TextMesh LevelNumber;
	public GameObject LockedObj;
	public GameObject Unlocked;
	public GameObject Check;

	public override void EnterInitialized()
	{
		// Set only on the first Initialize. Non-level markers show no number.
		LevelNumber.text = Data.Type == MapMarkerType.Normal ? Data.LevelIndex.ToString() : string.Empty;
	}

	/// <summary>
	/// Serves both Locked and LockedThemed.
	/// </summary>
	public override void EnterLocked()
	{
		LockedObj.SetActive(true);
		Unlocked.SetActive(false);
		Check.SetActive(false);
	}

	public override void EnterActive()
	{
		LockedObj.SetActive(false);
		Unlocked.SetActive(true);
		Check.SetActive(false);
	}

	public override void EnterCompleted()
	{
		LockedObj.SetActive(false);
		Unlocked.SetActive(true);
		// Completed shows Unlocked as well as Check.
		Check.SetActive(true);
	}
}
