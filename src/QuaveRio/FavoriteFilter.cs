/// <summary>
/// Which quotes QuoteManager.GetQuotes keeps by favourite: all (None, the default), or only one side.
/// </summary>
public enum FavoriteFilter
{
	None,
	OnlyFavorites,
	OnlyNotFavorites
}
