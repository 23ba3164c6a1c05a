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

	public bool Initialize()
	{
		if (AnimRoot == null)
		{
			AnimRoot = new GameObject("SpineAnims");
			AnimRoot.SetActive(false);
			Object.DontDestroyOnLoad(AnimRoot);
		}
		return true;
	}
}
