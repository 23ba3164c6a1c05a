using UnityEngine;

/// <summary>
/// One letter of the quote on the quote board: its card (blank until the letter is found) and
/// its place in the phrase.
/// </summary>
public class LetterTile
{
	public LetterType Type;
	public int Position;
	public bool Revealed;

	// The card on the quote board.
	public GameObject CardObj;

	public LetterTile(LetterType type, int position, GameObject card)
	{
		Type = type;
		Position = position;
		CardObj = card;
		Show();
	}

	public void Reveal()
	{
		Revealed = true;
		Show();
	}

	void Show()
	{
		if (CardObj == null)
			return;
		TextMesh text = CardObj.GetComponentInChildren<TextMesh>();
		if (text != null)
			text.text = Revealed ? Type.ToString() : "_";
	}
}
