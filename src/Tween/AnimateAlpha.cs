/*
 * Begin picks the alpha target and stores the fade; until then Update does nothing because mEase
 * is null. Each frame first spends the delay, then eases toward mTo, and on the last frame snaps
 * to mTo, removes the component and then calls onComplete.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// Fades its GameObject's alpha (its CanvasGroup, else its Graphic; a CanvasGroup is added when it
/// has neither) while enabled, then removes itself. Destroying it stops the fade.
public class AnimateAlpha : MonoBehaviour
{
	float mFrom;
	float mTo;
	float mDuration;
	float mDelayLeft;
	Func<float, float> mEase;
	Action mOnComplete;
	float mTime;
	CanvasGroup mGroup;
	Graphic mGraphic;

	internal void Begin(float to, float duration, Func<float, float> ease, float? from, float delay, Action onComplete)
	{
		mGroup = GetComponent<CanvasGroup>();
		mGraphic = mGroup == null ? GetComponent<Graphic>() : null;
		if (mGroup == null && mGraphic == null)
		{
			mGroup = gameObject.AddComponent<CanvasGroup>();
		}
		mTo = to;
		mDuration = duration;
		mEase = ease;
		mDelayLeft = delay;
		mOnComplete = onComplete;
		// A null from reads the alpha at Begin.
		mFrom = from.HasValue ? from.Value : Alpha;
	}

	float Alpha
	{
		get { return mGroup != null ? mGroup.alpha : mGraphic.color.a; }
		set
		{
			if (mGroup != null)
			{
				mGroup.alpha = value;
			}
			else
			{
				Color c = mGraphic.color;
				mGraphic.color = new Color(c.r, c.g, c.b, value);
			}
		}
	}

	void Update()
	{
		if (mEase == null)
		{
			return;
		}

		float dt = Time.deltaTime;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > TweenClip.kEpsilon)
			{
				return;
			}
			// Carries the frame time left past the delay into the fade: delay 0.1 with a 0.25
			// frame leaves -0.15, so 0.15 counts toward the fade.
			dt = Math.Max(0f, -mDelayLeft);
			mDelayLeft = 0f;
		}

		mTime += dt;
		if (mTime < mDuration - TweenClip.kEpsilon)
		{
			Alpha = Mathf.LerpUnclamped(mFrom, mTo, mEase(mTime / mDuration));
			return;
		}

		Alpha = mTo;
		enabled = false;
		Destroy(this);
		if (mOnComplete != null)
		{
			mOnComplete();
		}
	}
}
