using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named sequence of action sets, played one set after another; its callback runs when the last
/// set is finished.
/// </summary>
public class ActionGroup : MonoBehaviour
{
	List<ActionSet> mSets = new List<ActionSet>();
	int mCurrent;
	Action mCallback;

	public bool Playing { get; private set; }
	public bool Done { get; private set; }

	public ActionSet AddActionSetToBack(string name)
	{
		ActionSet set = new ActionSet(name);
		mSets.Add(set);
		return set;
	}

	public void SetCallback(Action callback)
	{
		mCallback = callback;
	}

	public void Play()
	{
		Playing = true;
		Advance();
	}

	public int UnfinishedActionCountInSet()
	{
		return mCurrent < mSets.Count ? mSets[mCurrent].UnfinishedCount : 0;
	}

	public string FirstUnfinishedActionInSet()
	{
		BaseAction action = mCurrent < mSets.Count ? mSets[mCurrent].FirstUnfinished : null;
		return action == null ? string.Empty : action.Name;
	}

	/// <summary>
	/// Starts what may start in the current set and moves on past finished sets.
	/// </summary>
	public void Advance()
	{
		if (!Playing || Done)
			return;
		while (mCurrent < mSets.Count)
		{
			mSets[mCurrent].Advance();
			if (!mSets[mCurrent].Finished)
				return;
			mCurrent++;
		}
		Done = true;
		Playing = false;
		if (mCallback != null)
			mCallback();
	}
}
