using System;
using UnityEngine;

/// Makes sequences, comps and the clips they play. A clip's delay is waited before it starts; its
/// start value is read when it starts.
public static class Tween
{
	public static TweenSequence CreateSequence(string name, GameObject target, Action onComplete = null, float delay = 0f)
	{
		return new TweenSequence(name, target, onComplete, delay, null);
	}

	public static TweenComp CreateComp(string name)
	{
		return new TweenComp(name);
	}

	/// Calls update with the eased value (0 to 1) every frame of the clip.
	public static TweenClip OnUpdate(Action<float> update, float duration, EaseType ease, float delay = 0f)
	{
		return new TweenClip(owner => update, duration, EaseFunction(ease), delay, false, null);
	}

	/// Scales the sequence's object to the given local scale.
	public static TweenClip ScaleTo(Vector3 scale, float duration, EaseType ease, float delay = 0f)
	{
		return new TweenClip(owner => ScaleApplier(owner.transform, scale), duration, EaseFunction(ease), delay, false, null);
	}

	/// Moves the sequence's object to the given local position.
	public static TweenClip LocalMoveTo(Vector3 position, float duration, EaseType ease, float delay = 0f)
	{
		return new TweenClip(owner => MoveApplier(owner.transform, position), duration, EaseFunction(ease), delay, false, null);
	}

	/// Turns the sequence's object to the given local Euler angles, through every degree between
	/// (so -36000 turns it a hundred times).
	public static TweenClip RotateTo(Vector3 eulerAngles, float duration, EaseType ease, float delay = 0f)
	{
		return new TweenClip(owner => RotateApplier(owner.transform, eulerAngles), duration, EaseFunction(ease), delay, false, null);
	}

	/// Moves a UI object's anchored position by the given offset. The move adds to whatever else
	/// moves the object at the same time.
	public static TweenClip UIMoveBy(RectTransform target, Vector3 by, float duration, EaseType ease, float delay = 0f)
	{
		return new TweenClip(owner => UIMoveApplier(target, by), duration, EaseFunction(ease), delay, true, target);
	}

	internal static Func<float, float> EaseFunction(EaseType ease)
	{
		return t => Easing.Evaluate(ease, t);
	}

	internal static Action<float> ScaleApplier(Transform transform, Vector3 scale)
	{
		Vector3 from = transform.localScale;
		return e => transform.localScale = Vector3.LerpUnclamped(from, scale, e);
	}

	internal static Action<float> MoveApplier(Transform transform, Vector3 position)
	{
		Vector3 from = transform.localPosition;
		return e => transform.localPosition = Vector3.LerpUnclamped(from, position, e);
	}

	internal static Action<float> RotateApplier(Transform transform, Vector3 eulerAngles)
	{
		Vector3 current = transform.localEulerAngles;
		Vector3 from = new Vector3(Signed(current.x), Signed(current.y), Signed(current.z));
		return e => transform.localRotation = Quaternion.Euler(Vector3.LerpUnclamped(from, eulerAngles, e));
	}

	/// Moves by the eased part of the offset not yet moved.
	internal static Action<float> UIMoveApplier(Transform transform, Vector3 by)
	{
		float done = 0f;
		return e =>
		{
			Vector3 step = by * (e - done);
			done = e;
			RectTransform rect = transform as RectTransform;
			if (rect != null)
			{
				rect.anchoredPosition3D += step;
			}
			else
			{
				transform.localPosition += step;
			}
		};
	}

	// An angle in (-180, 180], so a turn to a small angle takes the short way.
	static float Signed(float angle)
	{
		angle %= 360f;
		return angle > 180f ? angle - 360f : angle <= -180f ? angle + 360f : angle;
	}
}
