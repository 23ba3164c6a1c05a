/*
 * Wraps PhraseData as a quote record carrying type, likes, completion, level position and a
 * favorite flag persisted through SaveUtils.
 */
using System;

public class Quote
{
	private bool mFavorite;
	public LifeFocusType Type;
	public int Likes;
	public long Id;
	public bool Complete;
	public PhraseData Data;
	
	public int Chapter;
	public int Pie;
	public int Slice;
	public int LevelIndex;

	
	public Quote(PhraseData data, bool favorite)
	{
		Data = data;
		Id = data.UniqueID;
		Complete = false;
		mFavorite = favorite;
	}
	
	public string NaturalTheme
	{
		get{return GameUtils.GetNaturalThemeName(Type);}
	}
	
	public bool Favorite
	{
		get	{return mFavorite;}
		// Every assignment saves under Id; the constructor bypasses this and saves nothing.
		set	
		{
			mFavorite = value;
			SaveUtils.SaveQuoteFavorite(Id, mFavorite);
		}
	}
	
	/// <summary>
	/// Returns false only when OnlyFavorites meets a favorite or OnlyNotFavorites a non-favorite;
	/// otherwise true.
	/// </summary>
	public bool FilterFavorite(FavoriteFilter filter)
	{
		if(((filter == FavoriteFilter.OnlyFavorites) && Favorite) || 
			((filter == FavoriteFilter.OnlyNotFavorites) && !Favorite))
		{
			return false;
		}
		
		return true;
	}
	
	public override string ToString()
	{
		return "Quote: "+Id+" Type: "+Type+", Level: "+LevelIndex.ToString()+
			(Complete ? ", Complete" : ", Incomplete")+", "+Likes+" Likes, "+
				(Favorite ? " Favorite" : string.Empty);
	}
}
