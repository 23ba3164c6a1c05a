using UnityEngine;

/// <summary>
/// A reward present on the map: once its reward is collected it shrinks away and is gone.
/// </summary>
public class RewardControl : MonoBehaviour
{
	public float RemoveTime = 0.3f;

	public void Remove()
	{
		Tween.CreateSequence("RemoveReward", gameObject, () => Destroy(gameObject))
			.AddClip(Tween.ScaleTo(Vector3.zero, RemoveTime, EaseType.EaseInBack))
			.Play();
	}
}
