using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The quote in play on the quote board: each of its letters a card, blank until the letter is
/// found (a letter tile matched on the board, or guessed in the solve). The play letters are the
/// alphabet, those in the quote being the useful ones.
/// </summary>
public partial class Phrase
{
	/// A letter the player can play: useful when the quote has it.
	public class PlayLetter
	{
		public LetterType Type;
		public bool Useful;

		public PlayLetter(LetterType type, bool useful)
		{
			Type = type;
			Useful = useful;
		}
	}

	private const int kLineLength = 12;

	private readonly HashSet<LetterType> mTried = new HashSet<LetterType>();
	private List<LetterType> mInPhrase = new List<LetterType>();

	public List<LetterTile> Letters { get; private set; }
	public List<PlayLetter> PlayLetters { get; private set; }
	public int LineCount { get; private set; }

	/// The quote's text, as it is solved.
	public static implicit operator string(Phrase phrase)
	{
		return phrase == null || phrase.Data == null ? string.Empty : phrase.Data.Phrase;
	}

	/// Lays the quote's letters out on the quote board (lines of at most 12 characters, words kept
	/// whole), above the board.
	public void Initialize()
	{
		Letters = new List<LetterTile>();
		mInPhrase = GameUtils.GetUniqueLetters(Data);
		PlayLetters = new List<PlayLetter>();
		for (LetterType l = LetterType.A; l <= LetterType.Z; l++)
			PlayLetters.Add(new PlayLetter(l, mInPhrase.Contains(l)));

		List<string> lines = new List<string>();
		foreach (string part in Data.Phrase.Split('^'))
		{
			string line = string.Empty;
			foreach (string word in part.Split(' '))
			{
				if (line.Length > 0 && line.Length + 1 + word.Length > kLineLength)
				{
					lines.Add(line);
					line = string.Empty;
				}
				line = line.Length == 0 ? word : line + " " + word;
			}
			lines.Add(line);
		}
		LineCount = lines.Count;

		float height = Game.Instance.Tuning.Board.QuoteLetterHeight;
		float top = Globals.Grid.Origin.y + Globals.Grid.SquareDimensions.y + height * LineCount;
		int position = 0;
		for (int row = 0; row < lines.Count; row++)
		{
			string line = lines[row];
			for (int col = 0; col < line.Length; col++, position++)
			{
				LetterType type = Utils.ParseEnum<LetterType>(line.Substring(col, 1), true);
				if (type < LetterType.A || type > LetterType.Z)
					continue;
				GameObject card = ResourceManager.Create("LetterCard", new Vector3((col - line.Length * 0.5f) * height * 0.8f, top - row * height, 0f));
				Letters.Add(new LetterTile(type, position, card));
			}
		}
	}

	public bool IsInPhrase(LetterType letter)
	{
		return mInPhrase.Contains(letter);
	}

	/// In the quote and not found yet.
	public bool IsAvailable(LetterType letter)
	{
		return Letters.Exists(l => l.Type == letter && !l.Revealed);
	}

	/// Neither found nor guessed yet.
	public bool IsUntried(LetterType letter)
	{
		return !mTried.Contains(letter);
	}

	/// The letters of the alphabet that can be played.
	public List<LetterType> GetPlayableLetters()
	{
		return PlayLetters.ConvertAll(l => l.Type);
	}

	/// A letter for a hint tile: a useful one is still to find in the quote, another is not in the
	/// quote and has not been tried. None when there is none left.
	public LetterType GetRandomAvailableLetter(bool useable)
	{
		List<LetterType> pick = new List<LetterType>();
		foreach (PlayLetter letter in PlayLetters)
			if (useable ? IsAvailable(letter.Type) : (!letter.Useful && IsUntried(letter.Type)))
				pick.Add(letter.Type);
		return pick.Count == 0 ? LetterType.None : pick[Random.Range(0, pick.Count)];
	}

	/// Letters of the quote not found yet.
	public int MissingLetterCount
	{
		get { return Letters.FindAll(l => !l.Revealed).Count; }
	}

	public bool IsComplete
	{
		get { return MissingLetterCount == 0; }
	}

	/// Turns over every card of the letter; the cards turned (none when the quote has no more of it).
	public List<LetterTile> Reveal(LetterType letter)
	{
		mTried.Add(letter);
		List<LetterTile> revealed = Letters.FindAll(l => l.Type == letter && !l.Revealed);
		foreach (LetterTile tile in revealed)
			tile.Reveal();
		return revealed;
	}

	/// The quote as the player sees it: found letters, and a blank for each one still to find.
	public string Shown
	{
		get
		{
			char[] text = Data.Phrase.Replace('^', ' ').ToCharArray();
			for (int i = 0; i < text.Length; i++)
			{
				LetterType type = Utils.ParseEnum<LetterType>(text[i].ToString(), true);
				if (type >= LetterType.A && type <= LetterType.Z && IsAvailable(type))
					text[i] = '_';
			}
			return new string(text);
		}
	}

	/// Takes the quote board off the screen.
	public void Clear()
	{
		if (Letters == null)
			return;
		foreach (LetterTile tile in Letters)
			if (tile.CardObj != null)
				Object.Destroy(tile.CardObj);
		Letters.Clear();
	}
}
