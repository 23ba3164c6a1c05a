using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "IntroScreenDialog", shown while the game starts: the phase under way, and a progress bar that
/// each finished step moves on by its points (TotalPoints fill it). When start-up is over the
/// Play button lets the player in, to the map.
/// </summary>
public class IntroScreenController : DialogController
{
	public Text PhaseText;
	public Text PercentText;
	public Image ProgressBar;
	public Button PlayButton;
	// The points of a whole start-up.
	public float TotalPoints = 100f;

	private float mPoints;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		mPoints = 0f;
		ShowProgress();
		// Hidden until AllowInteractable, so the player can't go in during start-up.
		if (PlayButton != null)
			PlayButton.gameObject.SetActive(false);
		return true;
	}

	/// Fades in; start-up begins once it has (InitManager's onEntered).
	public override void Enter()
	{
		base.Enter();
		FadeContents(gameObject, 0f, 1f, 0.5f, Entered);
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	public void SetPhase(string phase)
	{
		PhaseText.text = phase;
	}

	/// Moves the bar on by some points.
	public void Progress(float points)
	{
		// Capped at TotalPoints, so extra steps leave the bar at 100%.
		mPoints = Mathf.Min(mPoints + points, TotalPoints);
		ShowProgress();
	}

	/// Start-up is over: the bar is full and the player may go in.
	public void AllowInteractable()
	{
		mPoints = TotalPoints;
		ShowProgress();
		if (PlayButton != null)
		{
			PlayButton.gameObject.SetActive(true);
			PlayButton.interactable = true;
		}
	}

	/// The player goes in: to the map of the chapter of the level to play next.
	public void OnPlay()
	{
		DialogManager.Instance.Remove(Name, null);
		Game.Instance.ShowMap(Game.Instance.Progress.GetAreaOfLevel(Game.Instance.Progress.CurrentActiveLevel));
	}

	private void ShowProgress()
	{
		// A TotalPoints of zero or less shows a full bar rather than dividing by zero. For
		// example, 37.5 of 100 gives 0.375 and "37%".
		float fill = TotalPoints > 0f ? mPoints / TotalPoints : 1f;
		if (ProgressBar != null)
			ProgressBar.fillAmount = fill;
		if (PercentText != null)
			PercentText.text = Mathf.FloorToInt(fill * 100f) + "%";
	}
}
