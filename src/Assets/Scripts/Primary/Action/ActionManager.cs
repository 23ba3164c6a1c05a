using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs action groups, each on a child object of its own, advancing them every frame until they are
/// done. Pausing holds every group where it is.
/// </summary>
public class ActionManager : MonoBehaviour
{
	public List<ActionGroup> ActiveGroups = new List<ActionGroup>();
	bool mPaused;

	public void Initialize()
	{
		ActiveGroups.Clear();
		mPaused = false;
	}

	public ActionGroup CreateGroup(string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(transform, false);
		ActionGroup group = go.AddComponent<ActionGroup>();
		ActiveGroups.Add(group);
		return group;
	}

	public ActionGroup GetGroup(string name)
	{
		return ActiveGroups.Find(g => g != null && g.name == name && !g.Done);
	}

	public void PauseSequencer()
	{
		mPaused = true;
	}

	public void ResumeSequencer()
	{
		mPaused = false;
	}

	void Update()
	{
		if (mPaused)
			return;
		foreach (ActionGroup group in ActiveGroups.ToArray())
		{
			group.Advance();
			if (group.Done)
			{
				ActiveGroups.Remove(group);
				Destroy(group.gameObject);
			}
		}
	}
}
