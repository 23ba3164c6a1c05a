using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// "EpisodeRewardDialog": every level of the event is complete (EpisodeMapManager.CheckAward). It
/// shows the event's prize (its details' Prizes); its button gives the prize and marks the reward
/// collected in the event's progress, so that the event's map gives it once.
/// </summary>
public class EpisodeRewardController : DialogController
{
	public Text EventTitle;
	public Text PrizeText;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Episode episode = EpisodeManager.Instance.Current;
		EventTitle.text = episode.DisplayName.ToUpper();
		var lines = new List<string>();
		foreach (RCR prize in Prizes(episode))
			lines.Add("+" + prize.Quantity + " " + prize.ID);
		PrizeText.text = string.Join("\n", lines);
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

	/// The player takes the prize, as the other rewards are given; the event's progress keeps it
	/// collected.
	public void Collect()
	{
		Episode episode = EpisodeManager.Instance.Current;
		// The RewardReceived check keeps a second Collect from giving the prize again. The dialog
		// closes either way.
		if (episode != null && !episode.RewardReceived)
		{
			foreach (RCR prize in Prizes(episode))
				Inventory.GiveBonusReward(prize.ID, prize.Quantity, ItemSource.Episode, "Episode" + episode.Id);
			episode.Progress.RewardCollected = true;
			episode.SaveProgress();
		}
		DialogManager.Instance.Remove(Name);
	}

	private static List<RCR> Prizes(Episode episode)
	{
		// With no prizes in the data, an empty list leaves the text blank and Collect gives
		// nothing.
		return episode.Data.Prizes == null ? new List<RCR>() : episode.Data.Prizes.Goodies;
	}
}
