using System;
using UnityEngine;

/// Shorthands for moving UI objects by their anchored position.
public static class TweenUtils
{
	/// Moves the object by the offset at once.
	public static void UIMoveInstant(GameObject target, Vector3 by)
	{
		Tween.UIMoveApplier(target.transform, by)(1f);
	}

	/// Slides the object up by the distance, after the delay, then calls onComplete.
	public static TweenSequence UISlideUp(GameObject target, float distance, float duration, Action onComplete, float delay, EaseType ease)
	{
		return UISlide(target, new Vector3(0f, distance, 0f), duration, onComplete, delay, ease);
	}

	/// Slides the object down by the distance, after the delay, then calls onComplete.
	public static TweenSequence UISlideDown(GameObject target, float distance, float duration, Action onComplete, float delay, EaseType ease)
	{
		return UISlide(target, new Vector3(0f, -distance, 0f), duration, onComplete, delay, ease);
	}

	static TweenSequence UISlide(GameObject target, Vector3 by, float duration, Action onComplete, float delay, EaseType ease)
	{
		TweenSequence sequence = Tween.CreateSequence("UISlide", target, onComplete, delay);
		sequence.AddClip(new TweenClip(owner => Tween.UIMoveApplier(owner.transform, by), duration, Tween.EaseFunction(ease), 0f, true, null));
		sequence.Play();
		return sequence;
	}
}
