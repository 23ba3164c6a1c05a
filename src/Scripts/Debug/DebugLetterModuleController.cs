/*
 * One letter tile in the debug letters panel. SetLetter stores the letter and shows it in the
 * child Text, and MyColor reports the letter's state in the current level's quote as a colour. The
 * creating panel lays the tile out through SetSize and SetAnchoredPosition.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLetterModuleController : DialogController
{
	private LetterType mLetter;

	public string MyLetter
	{
		get { return mLetter.ToString(); }
	}
	public Color MyColor
	{
		get
		{
			// With no current level the colour is black. Otherwise the checks run in order and the
			// first match wins: available is green, untried is orange, in the phrase is blue, and
			// any other letter is red.
			if (Game.Instance.CurrentLevel == null)
			{
				return Color.black;
			}
			if (Game.Instance.CurrentLevel.Quote.IsAvailable(mLetter))
			{
				return new Color(0.0f, 0.75f, 0.15f);
			}
			if (Game.Instance.CurrentLevel.Quote.IsUntried(mLetter))
			{
				return new Color(0.95f, 0.6f, 0.0f);
			}
			if (Game.Instance.CurrentLevel.Quote.IsInPhrase(mLetter))
			{
				return new Color(0.2f, 0.4f, 1.0f);
			}
			return new Color(0.9f, 0.0f, 0.05f);
		}
	}

	public override bool Initialize(string name)
	{
		base.Initialize(name);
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

	public void SetSize(Vector2 size)
	{
		RectTransform rect = this.gameObject.GetComponent<RectTransform>();
		rect.sizeDelta = size;
	}
	public void SetAnchoredPosition(Vector2 min, Vector2 max)
	{
		RectTransform rect = this.gameObject.GetComponent<RectTransform>();
		rect.anchorMin = min;
		rect.anchorMax = max;
	}

	public void SetLetter(LetterType letter)
	{
		Text letterText = this.gameObject.GetComponentInChildren<Text>();
		letterText.text = letter.ToString();
		mLetter = letter;
	}
}
