using System;
using UnityEngine;

/// One step of a TweenSequence: a value eased from 0 to 1 over a duration, after a delay, applied to
/// the sequence's object (or to the clip's own target) when the clip starts.
public class TweenClip
{
	// Float drift of summed frame times must not cost a whole extra frame.
	internal const float kEpsilon = 1e-5f;

	readonly Func<GameObject, Action<float>> mStart;
	readonly float mDuration;
	readonly Func<float, float> mEase;
	readonly bool mRelative;
	readonly UnityEngine.Object mTarget;
	float mDelayLeft;
	int mLoops = 1;
	Action mOnComplete;

	Action<float> mApply;
	float mTime;
	int mLoop;

	/// start makes, from the sequence's object, what applies an eased value; a relative clip makes it
	/// anew for each loop. A clip with a target stops its sequence once that target is destroyed.
	internal TweenClip(Func<GameObject, Action<float>> start, float duration, Func<float, float> ease, float delay, bool relative, UnityEngine.Object target)
	{
		mStart = start;
		mDuration = duration;
		mEase = ease;
		mDelayLeft = delay;
		mRelative = relative;
		mTarget = target;
	}

	/// Plays the clip count times over, each from where it started.
	public TweenClip Loop(int count)
	{
		mLoops = Math.Max(1, count);
		return this;
	}

	/// Called once, when the clip has played (all its loops).
	public TweenClip SetOnComplete(Action action)
	{
		mOnComplete = action;
		return this;
	}

	internal bool TargetLost
	{
		get { return !ReferenceEquals(mTarget, null) && mTarget == null; }
	}

	/// Advances by dt seconds: the time left over once the clip is done, or -1 while it runs.
	internal float Advance(GameObject owner, float dt)
	{
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > kEpsilon)
			{
				return -1f;
			}
			dt = Math.Max(0f, -mDelayLeft);
			mDelayLeft = 0f;
		}

		while (true)
		{
			if (mApply == null)
			{
				mApply = mStart(owner);
			}

			mTime += dt;
			if (mTime < mDuration - kEpsilon)
			{
				mApply(mEase(mTime / mDuration));
				return -1f;
			}

			dt = Math.Max(0f, mTime - mDuration);
			mApply(1f);
			if (++mLoop >= mLoops)
			{
				if (mOnComplete != null)
				{
					mOnComplete();
				}
				return dt;
			}

			mTime = 0f;
			if (mRelative)
			{
				mApply = null;
			}
		}
	}
}
