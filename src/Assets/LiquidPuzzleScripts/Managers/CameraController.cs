using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One of the game's cameras (a child of "Cameras", see CameraManager): its name, whether it draws
/// the UI canvas or the alert canvas, and the behaviours (CameraBehavior) moving it, by priority.
/// </summary>
public class CameraController : MonoBehaviour
{
	public string Name;
	// This camera draws the UI canvas / the alert canvas.
	public bool UICamera;
	public bool AlertCamera;

	private Camera mCam;
	private readonly List<CameraBehavior> mBehaviors = new List<CameraBehavior>();

	public Camera Cam
	{
		get
		{
			if (mCam == null)
				mCam = GetComponent<Camera>();
			return mCam;
		}
	}

	public GameObject Obj
	{
		get { return gameObject; }
	}

	public bool ContainsBehavior(CBType type)
	{
		return mBehaviors.Exists(b => b.Type == type);
	}

	/// Adds a behaviour of the type; the ones of higher priority run first.
	public CameraBehavior AddBehavior(CBType type, int priority)
	{
		CameraBehavior behavior = gameObject.AddComponent<CameraBehavior>();
		behavior.Type = type;
		behavior.Priority = priority;
		mBehaviors.Add(behavior);
		mBehaviors.Sort((a, b) => b.Priority.CompareTo(a.Priority));
		return behavior;
	}

	public void RemoveBehavior(CBType type)
	{
		CameraBehavior behavior = mBehaviors.Find(b => b.Type == type);
		if (behavior == null)
			return;
		mBehaviors.Remove(behavior);
		Destroy(behavior);
	}
}
