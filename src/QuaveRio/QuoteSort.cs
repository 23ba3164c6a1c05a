/// <summary>
/// How QuoteManager.GetQuotes orders the quotes. Level (0, the default) keeps the level order it sorts by first.
/// </summary>
public enum QuoteSort
{
	Level,
	Chapter,
	Favorite,
	Likes,
	Type
}
