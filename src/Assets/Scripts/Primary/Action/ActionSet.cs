using System.Collections.Generic;

/// <summary>
/// Actions that run side by side; the set is finished when all of them are.
/// </summary>
public class ActionSet
{
	public string Name;
	List<BaseAction> mActions = new List<BaseAction>();

	public ActionSet(string name)
	{
		Name = name;
	}

	public void AddAction(BaseAction action)
	{
		mActions.Add(action);
	}

	public bool Finished
	{
		get { return mActions.TrueForAll(a => a.Finished); }
	}

	public int UnfinishedCount
	{
		get { return mActions.FindAll(a => !a.Finished).Count; }
	}

	public BaseAction FirstUnfinished
	{
		get { return mActions.Find(a => !a.Finished); }
	}

	/// <summary>
	/// Starts every action that has not started and may start now.
	/// </summary>
	public void Advance()
	{
		for (int i = 0; i < mActions.Count; ++i)
		{
			BaseAction action = mActions[i];
			if (!action.Started && action.CanStart())
				action.Start();
		}
	}
}
