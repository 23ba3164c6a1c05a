using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scenes and canvases. The canvases are those of the Main object: the UI canvas
/// (CanvasBeacon Main) and the alert canvas above it (CanvasBeacon Tutorial). A scene is a root
/// object by name ("Game", "Map" …) that whole groups of objects are moved into and cleared with.
/// </summary>
public partial class SceneManager
{
	/// <summary>
	/// Made on first use of Instance. It is a plain class, not a component, so no scene load
	/// removes it.
	/// </summary>
	private static SceneManager mInstance;

	private readonly Dictionary<string, GameObject> mScenes = new Dictionary<string, GameObject>();
	private GameObject mUIParent;
	private GameObject mAlertParent;

	public static SceneManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new SceneManager();
			return mInstance;
		}
	}

	/// The canvas of the dialogs.
	public GameObject UIParent
	{
		get
		{
			// Unity's == null is also true for a destroyed canvas, so a lost canvas is searched
			// for again. While none exists, every call searches.
			if (mUIParent == null)
				mUIParent = FindCanvas(DialogType.Main);
			return mUIParent;
		}
	}

	/// The canvas of the alerts and tutorials, drawn over the dialogs.
	public GameObject AlertParent
	{
		get
		{
			if (mAlertParent == null)
				mAlertParent = FindCanvas(DialogType.Tutorial);
			return mAlertParent;
		}
	}

	/// Puts a root object into the named scene, making the scene on first use.
	public void MoveToScene(GameObject go, string scene)
	{
		GameObject root;
		// A root destroyed by Unity still sits in the dictionary but compares null, so it is made
		// again under the same name.
		if (!mScenes.TryGetValue(scene, out root) || root == null)
		{
			root = new GameObject(scene);
			// Scene roots survive scene loads.
			Object.DontDestroyOnLoad(root);
			mScenes[scene] = root;
		}
		// false keeps the object's local position, rotation and scale under the root.
		go.transform.SetParent(root.transform, false);
	}

	private static GameObject FindCanvas(DialogType type)
	{
		// FindObjectsOfType skips inactive objects. The first beacon of the type wins.
		foreach (CanvasBeacon beacon in Object.FindObjectsOfType<CanvasBeacon>())
			if (beacon.Type == type)
				return beacon.gameObject;
		return null;
	}
}
