using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Leaderboard;
using REST;

/// <summary>
/// "LeaderboardDialog", the pre-game dialog's leaderboard of a level (for a player logged in with
/// Facebook): asked of the game server, best first, a row each (rank, name, score).
/// </summary>
public class LeaderboardController : DialogController
{
	public Text[] Rows;
	public GameObject Waiting;

	private int mLevel;

	public void SetData(int level)
	{
		mLevel = level;
		Waiting.SetActive(true);
		ShowLeaders(new List<Leader>());
		AccountManager.Instance.GetLeaderboard(level, HandleLeaderboard);
	}

	private void HandleLeaderboard(bool success)
	{
		if (this == null)
			return;
		Waiting.SetActive(false);
		if (success)
			ShowLeaders(LeaderboardManager.GetLeaderboard(mLevel.ToString()));
	}

	private void ShowLeaders(List<Leader> leaders)
	{
		for (int i = 0; i < Rows.Length; i++)
		{
			Rows[i].gameObject.SetActive(i < leaders.Count);
			if (i < leaders.Count)
				Rows[i].text = (i + 1) + ". " + NameOf(leaders[i]) + "  " + string.Format("{0:n0}", leaders[i].Score);
		}
	}

	// A friend by name; the player as "YOU".
	private static string NameOf(Leader leader)
	{
		if (leader.FBID == FacebookManager.Instance.UserID)
			return "YOU";
		FacebookFriend friend = FacebookManager.Instance.GetFriendWithFBID(leader.FBID ?? string.Empty);
		return friend == null ? leader.AccountId : friend.Name;
	}
}
