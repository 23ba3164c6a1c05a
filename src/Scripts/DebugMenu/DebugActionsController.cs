/*
 * Debug readout that, at most once per SecondsBetweenUpdates, writes each active tile action
 * group's name, unfinished count and first unfinished action into the matching Text slot. Slots
 * beyond the number of active groups are blanked.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DebugActionsController : DialogController
{
	public List<Text> ActiveActions = new List<Text>();

	public float SecondsBetweenUpdates = 1.0f;
	private float NextUpdate = 0;

	#region Overrides
	public override void Enter()
	{
		base.Enter();
		Entered();		
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	void Update()
	{
		// NextUpdate starts at 0, so the first Update writes straight away.
		if (Time.time < NextUpdate) return;
		NextUpdate = Time.time + SecondsBetweenUpdates;

		for (int i = 0; i < ActiveActions.Count; i++)
		{
			if (i < Game.Instance.TileActions.ActiveGroups.Count)
			{
				ActionGroup action = Game.Instance.TileActions.ActiveGroups[i];
				ActiveActions[i].text = "Group: " + action.name + 
										"\t\tUnfinshed Count: " + action.UnfinishedActionCountInSet() +
										"\n\t\tActionName: " + action.FirstUnfinishedActionInSet();
			}
			else
			{
				ActiveActions[i].text = string.Empty;
			}
		}
	}
	#endregion
}
