/// <summary>
/// The quote being solved in a level.
/// </summary>
public partial class Phrase
{
	public PhraseData Data;

	public Phrase(PhraseData data)
	{
		Data = data;
	}
}
