using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "RET_TodayRewardModule", today's row of the daily-reward calendar: today's present (its image
/// named by the retention data) appears, then opens to show today's reward (with a burst when the
/// player skips ahead).
/// </summary>
public class RET_TodayRewardController : DialogController
{
	private const float kRewardSpacing = 120f;

	public GameObject Gift;
	public GameObject Reward;
	public GameObject Burst;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		string present = Game.Instance.Retention.GetPresentNameForToday();
		Gift.GetComponent<Image>().sprite = ResourceManager.GetSprite("Present_" + present);
		Gift.transform.localPosition = new Vector3(0f, Game.Instance.Retention.GetPresentOffset(present) * 0.8f, 0f);

		List<RCR> goodies = Game.Instance.Retention.GetPresentForToday().Goodies;
		for (int i = 0; i < goodies.Count; i++)
		{
			RCRUIController item = (RCRUIController)DialogManager.Instance.AddModuleOld("RCRUIModule", this, Reward);
			item.SetData(goodies[i], true, 100);
			item.SetPosition(new Vector2((i - (goodies.Count - 1) / 2f) * kRewardSpacing, 0f));
		}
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
