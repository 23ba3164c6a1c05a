using System;
using UnityEngine;

/// Calls an action back later, on the frame loop.
public static class Wait
{
	/// Calls the action once the seconds have passed (counted from the next frame); unscaled counts
	/// real time, whatever Time.timeScale is. An action on a destroyed object is not called.
	public static void For(float seconds, Action action, bool unscaled = false)
	{
		TweenRunner.Add(new Waiting(seconds, action, unscaled));
	}

	/// Calls the action on the next frame.
	public static void NextFrame(Action action)
	{
		For(0f, action);
	}

	sealed class Waiting : ITweenTick
	{
		readonly Action mAction;
		readonly bool mUnscaled;
		float mLeft;

		public Waiting(float seconds, Action action, bool unscaled)
		{
			mLeft = seconds;
			mAction = action;
			mUnscaled = unscaled;
		}

		public bool Tick()
		{
			mLeft -= mUnscaled ? Time.unscaledDeltaTime : Time.deltaTime;
			if (mLeft > TweenClip.kEpsilon)
			{
				return false;
			}
			UnityEngine.Object owner = mAction == null ? null : mAction.Target as UnityEngine.Object;
			if (mAction != null && (ReferenceEquals(owner, null) || owner != null))
			{
				mAction();
			}
			return true;
		}
	}
}
