/*
 * Debug panel that, on initialization, creates one letter module for each playable letter in the
 * current level's quote and lays the modules out in a grid under LettersContainer.
 */
using UnityEngine;
using System.Collections.Generic;

public class DebugLettersController : DialogController
{
	public GameObject LettersContainer;

	#region Overrides
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		LoadLetters();
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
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
	#endregion

	private void LoadLetters()
	{
		List<LetterType> letters = Game.Instance.CurrentLevel.Quote.GetPlayableLetters();

		int count = letters.Count;
		for (int i = 0; i < count; i++)
		{
			DebugLetterModuleController lm = (DebugLetterModuleController) DialogManager.Instance.AddModuleOld("DebugLetterModule", this, LettersContainer);
			// Each row holds seven tiles. Column i%7 steps 0.12 across from 0.1, and row i/7 steps
			// 0.22 down from 0.85; for example, i=8 gives x 0.22 and y 0.63.
			float x = ((i % 7) * 0.12f) + 0.1f;
			float y = 1 - ((((i / 7) * 0.22f) + 0.15f));
			lm.SetAnchoredPosition(new Vector2(x, y), new Vector2(x, y));
			lm.SetSize(new Vector2(30, 30));
			lm.SetLetter(letters[i]);
		}
	}
}
