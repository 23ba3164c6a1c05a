// Stand-in of the Spine runtime (spine-unity), a renderer of skeletal animations: it draws nothing.
// Setting a SkeletonAnimation's AnimationName plays that animation, which ends on the next frame
// and raises the state's End event, so the game's code waiting on it runs on.
using UnityEngine;

namespace Spine
{
	public class AnimationState
	{
		public delegate void StartEndDelegate(AnimationState state, int trackIndex);

		public event StartEndDelegate End;

		internal void RaiseEnd(int trackIndex)
		{
			if (End != null)
				End(this, trackIndex);
		}
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	string mAnimationName;
	bool mPlaying;

	public Spine.AnimationState state = new Spine.AnimationState();
	public bool loop;
	public float timeScale = 1f;

	public string AnimationName
	{
		get { return mAnimationName; }
		set
		{
			mAnimationName = value;
			mPlaying = !string.IsNullOrEmpty(value);
		}
	}

	void Update()
	{
		if (!mPlaying || loop)
			return;
		mPlaying = false;
		state.RaiseEnd(0);
	}
}
