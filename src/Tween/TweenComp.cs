using System;
using System.Collections.Generic;
using UnityEngine;

/// Sequences played side by side; OnComplete is called once all of them have played.
public class TweenComp
{
	readonly string mName;
	readonly List<TweenSequence> mSequences = new List<TweenSequence>();
	bool mPlaying;
	bool mFinished;

	/// Called once, after the last of the sequences has played.
	public Action OnComplete;

	internal TweenComp(string name)
	{
		mName = name;
	}

	/// Adds a sequence on the given object, which starts after the delay once the comp plays.
	public TweenSequence AddSequence(GameObject target, Action onComplete = null, float delay = 0f)
	{
		TweenSequence sequence = new TweenSequence(mName, target, onComplete, delay, this);
		mSequences.Add(sequence);
		return sequence;
	}

	public void Play()
	{
		if (mPlaying)
		{
			return;
		}
		mPlaying = true;
		foreach (TweenSequence sequence in mSequences)
		{
			sequence.Play();
		}
		if (AllDone)
		{
			Wait.NextFrame(SequenceDone);
		}
	}

	/// Stops every sequence where it is; no completion action is called.
	public void Kill()
	{
		mFinished = true;
		foreach (TweenSequence sequence in mSequences)
		{
			sequence.ForceKill();
		}
	}

	bool AllDone
	{
		get { return mSequences.TrueForAll(s => s.IsDone); }
	}

	internal void SequenceDone()
	{
		if (!mPlaying || mFinished || !AllDone)
		{
			return;
		}
		mFinished = true;
		if (OnComplete != null)
		{
			OnComplete();
		}
	}

	public override string ToString()
	{
		return "TweenComp " + mName;
	}
}
