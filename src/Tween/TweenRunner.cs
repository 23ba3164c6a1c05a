using System;
using System.Collections.Generic;
using UnityEngine;

/// Something the runner advances once a frame until it says it is done.
interface ITweenTick
{
	bool Tick();
}

/// The hidden behaviour that drives every running tween and wait, on a GameObject of its own made on
/// first use. Whatever is added starts on the frame after.
sealed class TweenRunner : MonoBehaviour
{
	static TweenRunner sInstance;

	readonly List<ITweenTick> mRunning = new List<ITweenTick>();
	readonly List<int> mAddedOnFrame = new List<int>();

	static TweenRunner Instance
	{
		get
		{
			if (sInstance == null)
			{
				GameObject go = new GameObject("TweenRunner");
				DontDestroyOnLoad(go);
				sInstance = go.AddComponent<TweenRunner>();
			}
			return sInstance;
		}
	}

	public static void Add(ITweenTick item)
	{
		Instance.mRunning.Add(item);
		Instance.mAddedOnFrame.Add(Time.frameCount);
	}

	void Update()
	{
		int frame = Time.frameCount;
		int count = mRunning.Count;
		for (int i = 0; i < count && i < mRunning.Count; i++)
		{
			if (mAddedOnFrame[i] == frame)
			{
				continue;
			}

			bool done;
			try
			{
				done = mRunning[i].Tick();
			}
			catch (Exception e)
			{
				UnityEngine.Debug.LogException(e);
				done = true;
			}

			if (done)
			{
				mRunning.RemoveAt(i);
				mAddedOnFrame.RemoveAt(i);
				i--;
				count--;
			}
		}
	}
}
