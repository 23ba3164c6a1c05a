using UnityEngine;

/// <summary>
/// Holds the visual effects the game spawns (particles, flashes) under one object that stays
/// across scenes.
/// </summary>
public class VFXEffectManager
{
	private static VFXEffectManager mInstance;

	public static VFXEffectManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new VFXEffectManager();
			return mInstance;
		}
	}

	/// The parent of the effects on screen.
	public GameObject EffectsRoot { get; private set; }

	/// <summary>
	/// Can be called again, and the root is made only once. Unlike SpineAnims it stays active, so
	/// its effects show.
	/// </summary>
	public bool Initialize()
	{
		if (EffectsRoot == null)
		{
			EffectsRoot = new GameObject("VFXEffects");
			Object.DontDestroyOnLoad(EffectsRoot);
		}
		return true;
	}
}
