using System;
using System.Collections.Generic;

/// <summary>
/// The quotes of the game (Data/Phrases.json): every phrase a level can be solved with.
/// </summary>
[Serializable]
public class PhrasesData : DataFile
{
	public List<PhraseData> Phrases = new List<PhraseData>();
}
