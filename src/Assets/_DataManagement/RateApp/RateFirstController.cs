/// <summary>
/// "RateFirstDialog", the rate prompt's first step, over "RateSecondDialog": does the player like
/// the game? Yes leaves the second step asking for a store rating; no turns it into asking what we
/// can do better. The answer goes to RateAppManager.
/// </summary>
public class RateFirstController : DialogController
{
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

	public void OnYes()
	{
		Answer(RateResponse.Yes);
	}

	public void OnNo()
	{
		Answer(RateResponse.No);
	}

	private void Answer(RateResponse response)
	{
		RateAppManager.Instance.RateAnalytics(response);
		RateSecondController second = DialogManager.Instance.GetActiveDialog<RateSecondController>("RateSecondDialog");
		if (second != null)
			second.SetData(response == RateResponse.Yes);
		DialogManager.Instance.Remove(Name);
	}
}
