using System;
using System.Collections.Generic;

namespace RedTween
{
	/// Tracks played side by side. When all have played, the set's completion action is called, then
	/// its end action.
	public class Set
	{
		readonly TweenComp mComp;
		readonly List<Track> mTracks = new List<Track>();
		readonly Action mOnComplete;
		Action mEndAction;

		internal Set(string name, Action onComplete)
		{
			mComp = global::Tween.CreateComp(name);
			mOnComplete = onComplete;
			mComp.OnComplete = Complete;
		}

		/// The track at the index, made (with any below it) if it is not there yet.
		public Track AddTrack(int index)
		{
			while (mTracks.Count <= index)
			{
				mTracks.Add(new Track(mComp.AddSequence(null)));
			}
			return mTracks[index];
		}

		public Track Track(int index)
		{
			return AddTrack(index);
		}

		public void SetEndAction(Action action)
		{
			mEndAction = action;
		}

		public void Play()
		{
			mComp.Play();
		}

		/// Stops the set where it is; neither action is called.
		public void Kill()
		{
			mComp.Kill();
		}

		void Complete()
		{
			if (mOnComplete != null)
			{
				mOnComplete();
			}
			if (mEndAction != null)
			{
				mEndAction();
			}
		}
	}
}
