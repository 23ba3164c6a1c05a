using System;

/// <summary>
/// A quote as the phrases data keeps it: the phrase to solve (lines split by '^'), the full text
/// shown on the card, and its source (author^work).
/// </summary>
[Serializable]
public class PhraseData
{
	public long UniqueID;

	public string Phrase;

	public string Full;

	public string Source;

	public PhraseData() {}
}
