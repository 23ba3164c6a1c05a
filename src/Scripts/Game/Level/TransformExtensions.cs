using UnityEngine;

/// <summary>
/// Transform look-ups the game's objects use.
/// </summary>
public static class TransformExtensions
{
	/// The first child of that name anywhere below the transform (depth first); null when none.
	public static Transform FindDeepChild(this Transform parent, string name)
	{
		foreach (Transform child in parent)
		{
			if (child.name == name)
				return child;
			Transform found = child.FindDeepChild(name);
			if (found != null)
				return found;
		}
		return null;
	}
}
