using System;
using UnityEngine;

/// <summary>
/// "RET_TodayRewardModule", today's row of the daily-reward calendar: the gift appears, then opens
/// to show today's reward (with a burst when the player skips ahead).
/// </summary>
public class RET_TodayRewardController : DialogController
{
	public GameObject Gift;
	public GameObject Reward;
	public GameObject Burst;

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

	/// The closed gift drops in.
	public void GiftAppear(Action onDone)
	{
		Show(Gift, true);
		Gift.transform.localScale = Vector3.zero;
		Tween.CreateSequence("GiftAppear", Gift, onDone).AddClip(Tween.ScaleTo(Vector3.one, 0.4f, EaseType.EaseOutBack)).Play();
	}

	public void GiftAppearQuick()
	{
		Show(Gift, true);
		Gift.transform.localScale = Vector3.one;
	}

	/// The gift opens onto today's reward.
	public void PlayDisplayReward(Action onDone)
	{
		Show(Reward, true);
		Reward.transform.localScale = Vector3.zero;
		Tween.CreateSequence("DisplayReward", Reward, () => { Show(Gift, false); if (onDone != null) onDone(); })
			.AddClip(Tween.ScaleTo(Vector3.one, 0.5f, EaseType.EaseOutBack)).Play();
	}

	public void SkipToDisplayReward()
	{
		Show(Gift, false);
		Show(Reward, true);
		Reward.transform.localScale = Vector3.one;
	}

	public void SkipToDisplayRewardWithBurst()
	{
		SkipToDisplayReward();
		Show(Burst, true);
	}

	private static void Show(GameObject go, bool show)
	{
		if (go != null)
			go.SetActive(show);
	}
}
