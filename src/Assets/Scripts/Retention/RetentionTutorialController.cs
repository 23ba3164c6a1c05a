using System;

/// <summary>
/// "RetentionTutorialDialog": explains the daily rewards the first time; what to do once the
/// player closes it is given by OnExit. "RetentionLostDialog" (a streak of days broken) is the
/// same message and OK.
/// </summary>
public class RetentionTutorialController : DialogController
{
	private Action mOnExit;

	public void OnExit(Action onExit)
	{
		mOnExit = onExit;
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
		Action onExit = mOnExit;
		mOnExit = null;
		DialogManager.Instance.Hide(Name, onExit);
	}
}
