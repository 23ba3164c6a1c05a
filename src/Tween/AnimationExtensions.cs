/*
 * Alpha uses a fresh AnimateAlpha component; scale, rotation and UI position go through Animate,
 * which wraps a setup function and the ease into one tween clip on a sequence played at once. Each
 * setup applies from, reads its start and returns a setter taking the eased value.
 */
using System;
using UnityEngine;

/// Animations started from a GameObject. from is the start value (null: the current one); delay is
/// waited first; onComplete is called once the value is reached.
public static class AnimationExtensions
{
	public static AnimateAlpha AnimateAlphaTo(this GameObject target, float alpha, float duration, EaseMode mode, EaseFunctionType function, float? from = null, float delay = 0f, Action onComplete = null)
	{
		// Every call adds another component, so two fades started on one object both write its
		// alpha.
		AnimateAlpha animation = target.AddComponent<AnimateAlpha>();
		animation.Begin(alpha, duration, Ease(mode, function), from, delay, onComplete);
		return animation;
	}

	public static TweenSequence AnimateScaleTo(this GameObject target, Vector3 scale, float duration, EaseMode mode, EaseFunctionType function, Vector3? from = null, float delay = 0f, Action onComplete = null)
	{
		return Animate(target, owner =>
		{
			// from is applied inside the setup, not at call time.
			if (from.HasValue)
			{
				owner.transform.localScale = from.Value;
			}
			return Tween.ScaleApplier(owner.transform, scale);
		}, duration, mode, function, delay, onComplete);
	}

	public static TweenSequence AnimateRotationTo(this GameObject target, Vector3 eulerAngles, float duration, EaseMode mode, EaseFunctionType function, Vector3? from = null, float delay = 0f, Action onComplete = null)
	{
		return Animate(target, owner =>
		{
			if (from.HasValue)
			{
				owner.transform.localEulerAngles = from.Value;
			}
			return Tween.RotateApplier(owner.transform, eulerAngles);
		}, duration, mode, function, delay, onComplete);
	}

	/// Animates a UI object's anchored position.
	public static TweenSequence AnimateUIPositionTo(this GameObject target, Vector2 position, float duration, EaseMode mode, EaseFunctionType function, Vector2? from = null, float delay = 0f, Action onComplete = null)
	{
		return Animate(target, owner =>
		{
			// Needs a RectTransform on the object.
			RectTransform rect = owner.GetComponent<RectTransform>();
			if (from.HasValue)
			{
				rect.anchoredPosition = from.Value;
			}
			// The start is read after from is applied; from (0,0) to (100,50), an eased value of
			// 0.5 gives (50,25).
			Vector2 start = rect.anchoredPosition;
			return e => rect.anchoredPosition = start + (position - start) * e;
		}, duration, mode, function, delay, onComplete);
	}

	static TweenSequence Animate(GameObject target, Func<GameObject, Action<float>> start, float duration, EaseMode mode, EaseFunctionType function, float delay, Action onComplete)
	{
		TweenSequence sequence = Tween.CreateSequence("Animate", target, onComplete, delay);
		sequence.AddClip(new TweenClip(start, duration, Ease(mode, function), 0f, false, null));
		sequence.Play();
		return sequence;
	}

	static Func<float, float> Ease(EaseMode mode, EaseFunctionType function)
	{
		// Binds mode and function into the Func<float, float> form the clips and AnimateAlpha
		// take.
		return t => Easing.Evaluate(mode, function, t);
	}
}
