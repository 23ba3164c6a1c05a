/// <summary>
/// The older name of a level's quote in the collection: QuoteCardController takes the quote of a
/// level (QuoteManager.GetQuoteForLevelId) as one. It points at the Quote and reads its phrase.
/// </summary>
public class PhraseController
{
	private readonly Quote mQuote;

	private PhraseController(Quote quote)
	{
		mQuote = quote;
	}

	public PhraseData Data
	{
		get { return mQuote.Data; }
	}

	public static implicit operator PhraseController(Quote quote)
	{
		return quote == null ? null : new PhraseController(quote);
	}
}
