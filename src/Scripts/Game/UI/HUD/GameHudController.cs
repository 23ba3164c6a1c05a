using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "GameHUD": the level's heads-up display, the moves left (a speed level's seconds) and the
/// score. It runs the level's clock. Once a won level's results are in it offers the way on:
/// the next level, or the map.
/// </summary>
public class GameHudController : DialogController
{
	public Text MovesText;
	public Text ScoreText;
	public GameObject EndButtons;

	Action mOnChosen;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		EndButtons.SetActive(false);
		Refresh();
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

	void Update()
	{
		Level level = Globals.Level;
		if (level == null || level.Goals.Objectives == null)
			return;
		level.Goals.Tick(Time.deltaTime);
		ParticleSystemManager.Instance.Update();
		Refresh();
	}

	void Refresh()
	{
		Level level = Globals.Level;
		if (level == null || level.Goals.Objectives == null)
			return;
		bool speed = level.Data.Mode == LevelModeType.Speed;
		MovesText.text = (speed ? level.Goals.SecondsLeft : level.Goals.MovesRemaining).ToString();
		ScoreText.text = level.CurrentScore.ToString();
	}

	/// The level is won and its results are in: the player chooses the way on (the autoplayer, next).
	public void ShowLevelComplete(Action onChosen)
	{
		mOnChosen = onChosen;
		Refresh();
		EndButtons.SetActive(true);
		if (Game.Instance.AutoPlayEngaged)
			HandleNext();
	}

	/// "Next": on to the next level.
	public void HandleNext()
	{
		Continue(true);
	}

	/// "Map": back to the map.
	public void HandleMap()
	{
		Continue(false);
	}

	void Continue(bool autoAdvance)
	{
		if (mOnChosen == null)
			return;
		EndButtons.SetActive(false);
		if (Globals.Level != null && Globals.Level.Source == LevelSource.Episode)
			SequenceManager.Instance.StartLevelToEpisodeSequence(true);
		else
			SequenceManager.Instance.ContinueLevelComplete(autoAdvance);
		Action chosen = mOnChosen;
		mOnChosen = null;
		chosen();
	}

	/// "Quit": asks before the level is given up (a life is lost).
	public void HandleQuit()
	{
		ConfirmGiveUp(false);
	}

	/// "Restart": asks before the level is played again (a life is lost).
	public void HandleRestart()
	{
		ConfirmGiveUp(true);
	}

	void ConfirmGiveUp(bool restarting)
	{
		Level level = Globals.Level;
		if (level == null || level.Locked || EndButtons.activeSelf)
			return;
		level.Lock();
		level.Goals.PauseGame();
		DialogManager.Instance.Remove("GameHUD");
		DialogManager.Instance.Show<QuitConfirmController>("QuitConfirmDialog", c => c.SetCallingFunction(restarting, level.Source == LevelSource.Episode));
	}

	/// The level editor's tile editor, over the board (from the debug menu); asked again, it closes
	/// (saving the edits) and the board plays on.
	public void InGameTileEditor()
	{
		if (Globals.Level == null)
			return;
		if (DialogManager.Instance.IsActiveUI("TileEditorDialog"))
		{
			DialogManager.Instance.Remove("TileEditorDialog");
			Globals.Level.Resume();
			return;
		}
		Globals.Level.Lock();
		DialogManager.Instance.Show("TileEditorDialog");
	}
}
