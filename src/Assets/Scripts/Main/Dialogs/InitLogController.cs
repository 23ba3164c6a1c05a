using UnityEngine.UI;

/// <summary>
/// "InitLogDialog": shown when start-up fails, with the start-up log (InitManager.GetLog) so that
/// the player can tell support what went wrong.
/// </summary>
public class InitLogController : DialogController
{
	public Text Log;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Log.text = GameControl.Instance.Init.GetLog();
		return true;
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
}
