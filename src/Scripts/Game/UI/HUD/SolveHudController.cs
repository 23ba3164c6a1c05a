using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "SolveHUD": the player solves the quote, a letter at a time, from a keyboard of the letters
/// not tried yet. A letter in the quote turns its cards over; the quote complete wins the level;
/// a letter not in it ends the solve (SolveContinueDialog offers another). With moves left the
/// player may go back to the board; out of moves (spray and pray) this is the last chance.
/// </summary>
public class SolveHudController : DialogController
{
	public Text PhraseText;
	public GameObject Keyboard;
	public Button Key;
	public GameObject BoardButton;

	readonly Dictionary<LetterType, Button> mKeys = new Dictionary<LetterType, Button>();
	bool mLastChance;
	SolveBackgroundControl mBackground;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Key.gameObject.SetActive(false);
		foreach (LetterType letter in Globals.Quote.GetPlayableLetters())
		{
			LetterType guess = letter;
			Button key = Instantiate(Key.gameObject).GetComponent<Button>();
			key.name = "Key_" + letter;
			key.transform.SetParent(Keyboard.transform, false);
			key.gameObject.SetActive(true);
			key.GetComponentInChildren<Text>().text = letter.ToString();
			key.onClick.AddListener(() => Guess(guess));
			mKeys[letter] = key;
		}
		mLastChance = false;
		return true;
	}

	public override void Enter()
	{
		base.Enter();
		Globals.Level.ActivateSolve();
		if (mBackground == null)
		{
			mBackground = ResourceManager.Create("SolveBackground").GetComponent<SolveBackgroundControl>();
			mBackground.Enter();
		}
		Refresh();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		if (mBackground != null)
			mBackground.Exit();
		mBackground = null;
		Exited();
	}

	public void Guess(LetterType letter)
	{
		if (!ParticleSystemManager.Instance.ReadyToGuess || !Globals.Quote.IsUntried(letter))
			return;
		Globals.Level.GuessLetter(letter);
		Refresh();
	}

	/// Another solve was bought: the player goes on guessing.
	public void PurchasedContinue()
	{
		Globals.Level.SolveContinueCount++;
		Globals.Level.Solving = true;
		Refresh();
	}

	/// Out of moves: no way back to the board.
	public void SprayAndPray()
	{
		mLastChance = true;
		Refresh();
	}

	/// Back to the board, while there are moves to play.
	public void HandleBoard()
	{
		Level level = Globals.Level;
		if (mLastChance || level.Goals.OutOfMoves)
			return;
		level.Solving = false;
		DialogManager.Instance.Remove(Name);
		level.SolveButton.UnHideSolve();
	}

	void Refresh()
	{
		Phrase quote = Globals.Quote;
		if (quote == null)
			return;
		PhraseText.text = quote.Shown;
		foreach (KeyValuePair<LetterType, Button> key in mKeys)
			key.Value.interactable = quote.IsUntried(key.Key);
		BoardButton.SetActive(!mLastChance && !Globals.Level.Goals.OutOfMoves);
	}
}
