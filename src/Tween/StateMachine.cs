using System.Collections.Generic;

/// A named set of states, one of them current. States are names made with CreateState; Begin picks
/// the first one, ForceSetState moves to any of them.
public class StateMachine
{
	readonly string mName;
	readonly List<string> mStates = new List<string>();
	string mCurrent;

	public StateMachine(string name)
	{
		mName = name;
	}

	/// The current state's name (null before Begin).
	public string CurrentState
	{
		get { return mCurrent; }
	}

	public void CreateState(string state)
	{
		if (!mStates.Contains(state))
		{
			mStates.Add(state);
		}
	}

	public void Begin(string state)
	{
		SetState(state);
	}

	public void ForceSetState(string state)
	{
		SetState(state);
	}

	void SetState(string state)
	{
		if (!mStates.Contains(state))
		{
			UnityEngine.Debug.LogError(mName + ": no state " + state);
			return;
		}
		mCurrent = state;
	}
}
