using UnityEngine.UI;

/// <summary>
/// "AccountFieldDialog", opened from the settings: the id of the player's account (GameUtils.AccountString,
/// the id the privacy policy asks for) and a close button.
/// </summary>
public class AccountFieldController : DialogController
{
	public Text AccountID;

	public override void Enter()
	{
		base.Enter();
		AccountID.text = GameUtils.AccountString();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	public void OnClose()
	{
		DialogManager.Instance.Hide(Name);
	}
}
