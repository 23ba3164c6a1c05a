using System;

/// <summary>
/// "InstructionDialog": how to play, opened from the settings; SetData gives what to do once it
/// is closed.
/// </summary>
public class InstructionController : DialogController
{
	private Action mOnClose;

	public void SetData(Action onClose)
	{
		mOnClose = onClose;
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

	public void OnClose()
	{
		Action onClose = mOnClose;
		mOnClose = null;
		DialogManager.Instance.Hide(Name, onClose);
	}
}
