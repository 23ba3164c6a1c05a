using UnityEngine;

/// <summary>
/// The Spine animations (skeletal art made in Spine, prefabs under Resources/Spine) and the object
/// that holds the ones not on screen.
/// </summary>
public class SpineAnimManager
{
	private static SpineAnimManager mInstance;

	public static SpineAnimManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new SpineAnimManager();
			return mInstance;
		}
	}

	/// The parent of the animations not shown.
	public GameObject AnimRoot { get; private set; }

	/// <summary>
	/// Can be called again: the root is made only once.
	/// </summary>
	public bool Initialize()
	{
		if (AnimRoot == null)
		{
			AnimRoot = new GameObject("SpineAnims");
			// Inactive, so anything parented here is hidden without being destroyed.
			AnimRoot.SetActive(false);
			Object.DontDestroyOnLoad(AnimRoot);
		}
		return true;
	}

	/// An animation (the prefab Resources/Spine/<name>) made under a parent; null when there is none.
	public SpineAnim GetSpineAnim(string name, Transform parent, bool worldPositionStays)
	{
		// Loaded on every call, and each call makes a new copy that the caller owns.
		GameObject prefab = Resources.Load<GameObject>("Spine/" + name);
		if (prefab == null)
		{
			Logger.Log("No Spine animation " + name, LogLevel.Error, LogTag.Default);
			return null;
		}
		GameObject go = Object.Instantiate(prefab);
		go.name = name;
		go.transform.SetParent(parent, worldPositionStays);
		SpineAnim anim = go.GetComponent<SpineAnim>();
		// Prefabs without a SpineAnim get one added, so the result is non-null whenever the prefab
		// exists.
		return anim != null ? anim : go.AddComponent<SpineAnim>();
	}
}
