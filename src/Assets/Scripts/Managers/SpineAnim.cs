using System;
using UnityEngine;

/// <summary>
/// A Spine animation on screen (one of SpineAnimManager's prefabs): plays its skeleton's
/// animations by name and tells when a one-shot animation ends.
/// </summary>
public class SpineAnim : MonoBehaviour
{
	private SkeletonAnimation mSkeleton;
	private Action mOnComplete;

	private SkeletonAnimation Skeleton
	{
		get
		{
			// The End handler is hooked only once, when the skeleton is first found. With no
			// SkeletonAnimation child this throws.
			if (mSkeleton == null)
			{
				mSkeleton = GetComponentInChildren<SkeletonAnimation>();
				mSkeleton.state.End += HandleEnd;
			}
			return mSkeleton;
		}
	}

	/// Plays an animation; a one-shot one calls onComplete when it ends (not when the one it replaces
	/// ends). Speed is its time scale.
	public void PlayAnimation(string animation, bool loop, Action onComplete = null, float speed = 1f)
	{
		// Cleared before the switch and set after it, so an End the replaced animation raises here
		// finds no callback.
		mOnComplete = null;
		Skeleton.timeScale = speed;
		Skeleton.loop = loop;
		Skeleton.AnimationName = animation;
		mOnComplete = onComplete;
	}

	private void HandleEnd(Spine.AnimationState state, int trackIndex)
	{
		// Taken and cleared before the call, so it runs at most once and may itself start another
		// animation with a new callback.
		Action done = mOnComplete;
		mOnComplete = null;
		if (done != null)
			done();
	}
}
