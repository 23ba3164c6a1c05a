using System;
using System.Collections.Generic;
using UnityEngine;

/// Clips played one after another on one GameObject, after a delay. It stops if that object is destroyed.
public class TweenSequence : ITweenTick
{
	enum Status { Idle, Playing, Done, Killed }

	readonly string mName;
	readonly GameObject mObject;
	readonly bool mHasObject;
	readonly List<TweenClip> mClips = new List<TweenClip>();
	readonly TweenComp mComp;
	Action mOnComplete;
	float mDelayLeft;
	int mIndex;
	Status mStatus;

	internal TweenSequence(string name, GameObject target, Action onComplete, float delay, TweenComp comp)
	{
		mName = name;
		mObject = target;
		mHasObject = !ReferenceEquals(target, null);
		mOnComplete = onComplete;
		mDelayLeft = delay;
		mComp = comp;
	}

	internal bool IsDone
	{
		get { return mStatus == Status.Done; }
	}

	public TweenSequence AddClip(TweenClip clip)
	{
		mClips.Add(clip);
		return this;
	}

	/// Starts the sequence (on the next frame); a sequence plays once, so a second Play does nothing.
	public void Play()
	{
		if (mStatus != Status.Idle)
		{
			return;
		}
		mStatus = Status.Playing;
		TweenRunner.Add(this);
	}

	/// Stops the sequence where it is; its completion action is not called.
	public void ForceKill()
	{
		if (mStatus != Status.Done)
		{
			mStatus = Status.Killed;
		}
	}

	/// Sets the action called once the last clip has played.
	public TweenSequence SetOnComplete(Action action)
	{
		mOnComplete = action;
		return this;
	}

	bool ITweenTick.Tick()
	{
		if (mStatus != Status.Playing || (mHasObject && mObject == null))
		{
			return true;
		}

		float dt = Time.deltaTime;
		if (mDelayLeft > 0f)
		{
			mDelayLeft -= dt;
			if (mDelayLeft > TweenClip.kEpsilon)
			{
				return false;
			}
			dt = Math.Max(0f, -mDelayLeft);
			mDelayLeft = 0f;
		}

		while (mIndex < mClips.Count)
		{
			TweenClip clip = mClips[mIndex];
			if (clip.TargetLost)
			{
				mStatus = Status.Killed;
				return true;
			}
			dt = clip.Advance(mObject, dt);
			if (mStatus != Status.Playing)
			{
				return true;
			}
			if (dt < 0f)
			{
				return false;
			}
			mIndex++;
		}

		mStatus = Status.Done;
		if (mOnComplete != null)
		{
			mOnComplete();
		}
		if (mComp != null)
		{
			mComp.SequenceDone();
		}
		return true;
	}

	public override string ToString()
	{
		return "TweenSequence " + mName;
	}
}
