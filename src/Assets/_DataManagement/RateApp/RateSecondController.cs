using UnityEngine.UI;

/// <summary>
/// "RateSecondDialog", the rate prompt's second step: a player who likes the game is asked to rate
/// it in the store, one who does not to tell us why (support). The choice goes to RateAppManager,
/// and the prompt is over: what waited on it goes on.
/// </summary>
public class RateSecondController : DialogController
{
	public Text Message;

	private bool mLikesGame;

	public void SetData(bool likesGame)
	{
		mLikesGame = likesGame;
		if (Message != null)
			Message.text = Translator.Instance.GetCopy(likesGame ? "rate_ask_store" : "rate_ask_feedback");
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

	public void OnYes()
	{
		RateAppManager.Instance.ChooseRateNow();
		UnityEngine.Application.OpenURL(mLikesGame ? Game.Instance.Tuning.URL.RateURL : Game.Instance.Tuning.URL.SupportURL);
		DialogManager.Instance.Remove(Name, RateAppManager.Instance.CloseRateAppPrompt);
	}

	public void OnNo()
	{
		RateAppManager.Instance.ChooseNo();
		DialogManager.Instance.Remove(Name, RateAppManager.Instance.CloseRateAppPrompt);
	}
}
