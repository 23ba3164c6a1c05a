using System;
using UnityEngine;

namespace RedTween
{
	/// Steps of a Set played one after another.
	public class Track
	{
		readonly TweenSequence mSequence;

		internal Track(TweenSequence sequence)
		{
			mSequence = sequence;
		}

		/// Moves a UI object's anchored position by the offset; the track stops if the object is destroyed.
		public Track AddUIMoveBy(RectTransform target, Vector3 by, float duration, EaseType ease)
		{
			mSequence.AddClip(global::Tween.UIMoveBy(target, by, duration, ease));
			return this;
		}

		/// Calls step with the eased value (0 to 1) every frame of the step.
		public Track AddStepFunction(Action<float> step, float duration, EaseType ease)
		{
			mSequence.AddClip(global::Tween.OnUpdate(step, duration, ease));
			return this;
		}
	}
}
