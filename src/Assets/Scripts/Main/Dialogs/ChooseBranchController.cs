using System;
using UnityEngine.UI;

/// <summary>
/// "ChooseBranchDialog", for the game's editors: a data type has unpublished local edits (a
/// working branch, see DataManager.SerializeAndSave). The editor is told before the published data
/// is downloaded, and goes on with Continue.
/// </summary>
public class ChooseBranchController : DialogController
{
	public Text Message;

	private DataType mType;
	private Action mOnChosen;

	public void SetData(DataType type, Action onChosen)
	{
		mType = type;
		mOnChosen = onChosen;
		Message.text = type + " data has unpublished local edits. The published " + type + " data is used; publish the edits from the editor to keep them.";
	}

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

	public void OnContinue()
	{
		Action onChosen = mOnChosen;
		mOnChosen = null;
		DialogManager.Instance.Remove(Name, onChosen);
	}
}
