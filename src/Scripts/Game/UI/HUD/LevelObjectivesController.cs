using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "LevelObjectivesDialog": the level's objectives, shown as the level begins, until the player
/// taps it or a moment passes.
/// </summary>
public partial class LevelObjectivesController : DialogController
{
	public Text Objectives;
	public float ShowTime = 1.5f;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		string text = string.Empty;
		foreach (Objective objective in Globals.Level.Goals.Objectives.Values)
			text += Translator.Instance.GetCopy("objective_" + objective.Type.ToString().ToLower()) + " " + objective.Target + "\n";
		if (text.Length == 0)
			text = Translator.Instance.GetCopy("objective_solve");
		Objectives.text = text.TrimEnd();
		return true;
	}

	public override void Enter()
	{
		base.Enter();
		Wait.For(ShowTime, Close);
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	/// Tapped, or its time is up.
	public void Close()
	{
		if (DialogManager.Instance.IsActiveUI(this) && !IsExiting)
			DialogManager.Instance.Remove(Name);
	}
}
