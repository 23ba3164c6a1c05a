/*
 * Builds quotes from phrase data, with their like counts and saved favorite flags, and indexes
 * them by quote ID. It also maps level order indices and level IDs to quote IDs. StartUp must run
 * first because it creates the dictionaries that every other method reads. Initialize then copies
 * completion, theme, chapter and map position from episode archives and level progress, and pairs
 * levels with quotes. GetQuotes filters and sorts quotes for display. The lookup methods fall back
 * to the quote keyed 0 when a mapping or quote is missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class QuoteManager
{	
	#region INSTANCING	
	/// <summary>
	/// Created lazily on first access; getting the instance does not call StartUp, so the
	/// dictionaries stay null until StartUp runs.
	/// </summary>
	public static QuoteManager Instance
	{
		get 
		{	
			if (mInstance == null)
			{
				mInstance = new QuoteManager();
			}
			return mInstance;	
		}
	}	
	private static QuoteManager mInstance;
	#endregion
	
	/// <summary>
	/// Keyed by each phrase's UniqueID.
	/// </summary>
	private Dictionary<long, Quote> Quotes;
	/// <summary>
	/// Maps a normal level's order, or an episode pair's level index, to a quote ID.
	/// </summary>
	private Dictionary<int,long> LevelIndices;
	/// <summary>
	/// Maps a level ID to a quote ID.
	/// </summary>
	private Dictionary<long,long> LevelIds;

	/// <summary>
	/// Replaces all three dictionaries, so calling it again discards what Initialize and the
	/// pairing methods filled in. Any exception is caught and reported as false, including a
	/// duplicate UniqueID in Quotes.Add or missing data. Quotes added before the failure stay in
	/// the new dictionary.
	/// </summary>
	public bool StartUp()
	{
		Quotes = new Dictionary<long, Quote>();
		LevelIndices = new Dictionary<int, long>();
		LevelIds = new Dictionary<long, long>();

		try
		{
			PhrasesData baseQuotes = DataManager.Instance.GetData<PhrasesData>(DataType.Phrases, AccessLevel.StartAtServer);
			LikesData likes = DataManager.Instance.GetData<LikesData>(DataType.Likes, AccessLevel.StartAtServer);

			for(int i = 0; i < baseQuotes.Phrases.Count; i++)
			{
				Quote newQuote = new Quote(baseQuotes.Phrases[i], SaveUtils.GetQuoteFavorite(baseQuotes.Phrases[i].UniqueID));
				Quotes.Add(baseQuotes.Phrases[i].UniqueID, newQuote);
				// Like counts are keyed by the decimal string of the quote ID; quotes with no
				// entry keep the Likes value their constructor gave them.
				if(likes.Likes.ContainsKey(newQuote.Id.ToString()))
				{
					newQuote.Likes = likes.Likes[newQuote.Id.ToString()];
				}
			}		
		}
		catch
		{
			Logger.Log("Quote Manager Failed to Start Up", Logger.Type.Error, LogTag.Init);
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// Rebuilds the dictionaries and re-pairs levels, but does not repeat the archive and progress
	/// pass in Initialize. Completion, chapter and type therefore stay as the Quote constructor
	/// sets them.
	/// </summary>
	public bool Restart()
	{
		if(!StartUp())
		{
			return false;
		}
		
		PairEpisodeQuotes();
		PairNormalLevelQuotes();
		
		return true;
	}
	
	public void Initialize()
	{				
		// Episode quotes: key 0 is skipped. A true value marks the quote complete, while false
		// leaves the flag unchanged. Chapter comes from the archive's event ID, and the type is
		// set to Event.
		foreach(EpisodeArchive archive in EpisodeManager.Instance.Archive.Values)
		{
			foreach(KeyValuePair<long,bool> quote in archive.Quotes)
			{
				if(quote.Key != 0 && Quotes.ContainsKey(quote.Key))
				{
					if(quote.Value)
					{
						Quotes[quote.Key].Complete = true;
					}
					Quotes[quote.Key].Chapter = archive.EventId;
					Quotes[quote.Key].Type = LifeFocusType.Event;
				}
			}
		}
		
		// Normal levels take their theme, chapter, pie, slice and order from the progress marker
		// for that level. Levels whose phrase is 0 or unknown are skipped.
		for(int i = 0; i < Game.Instance.LevelSequence.Count; i++)
		{
			long levelId = Game.Instance.LevelSequence[i];
			long quoteId = Game.Instance.Progress.GetLevelPhrase(levelId);
			
			if(quoteId != 0 && Quotes.ContainsKey(quoteId))
			{			
				ProgressPoint point = Game.Instance.Progress.GetMarkerForLevel(levelId);
				if(point.Complete)
				{
					Quotes[quoteId].Complete = true;
				}
				Quotes[quoteId].Type = point.Theme;
				Quotes[quoteId].Chapter = Game.Instance.Progress.GetAreaOfSlice(point.Pie, point.Slice);
				Quotes[quoteId].Pie = point.Pie;
				Quotes[quoteId].Slice = point.Slice;
				Quotes[quoteId].LevelIndex = Game.Instance.Progress.GetLevelOrder(levelId);
			}
		}
		
		// Episode pairs are written first. If a normal level order equals an episode level index,
		// PairNormalLevelQuotes overwrites that entry.
		PairEpisodeQuotes();
		PairNormalLevelQuotes();
	}
	
	/// <summary>
	/// Called when a theme is chosen for a set of levels. Each quote gets the theme and position,
	/// and its order and level ID are registered in both maps, replacing earlier entries. Levels
	/// with no quote (0) or an unknown quote are logged and skipped.
	/// </summary>
	public void UpdateThemeSelection(List<long> levels, int pie, int slice, LifeFocusType theme)
	{
		for(int i = 0; i < levels.Count; i++)
		{
			long quoteId = Game.Instance.Progress.GetLevelPhrase(levels[i]);
			if(quoteId == 0)
			{
				Logger.Log("Error: Quote was not properly assigned to the level: "+levels[i], Logger.Type.Error, LogTag.Default);
				continue;
			}
			else if(!Quotes.ContainsKey(quoteId))
			{
				Logger.Log("Error: QuoteManager could not find the Quote: "+quoteId, Logger.Type.Error, LogTag.Default);
				continue;
			}
			
			
			Quotes[quoteId].Type = theme;
			Quotes[quoteId].Chapter = Game.Instance.Progress.GetAreaOfSlice(pie, slice);
			Quotes[quoteId].Pie = pie;
			Quotes[quoteId].Slice = slice;
			Quotes[quoteId].LevelIndex = Game.Instance.Progress.GetLevelOrder(levels[i]);
				
			if(LevelIndices.ContainsKey(Quotes[quoteId].LevelIndex))
			{
				LevelIndices[Quotes[quoteId].LevelIndex] = quoteId;
			}
			else
			{
				LevelIndices.Add(Quotes[quoteId].LevelIndex, quoteId);
			}
			
			if(LevelIds.ContainsKey(levels[i]))
			{
				LevelIds[levels[i]] = quoteId;
			}
			else
			{
				LevelIds.Add(levels[i], quoteId);
			}
		}
	}
	
	/// <summary>
	/// Levels whose order is 0 are skipped. The quote ID is stored even when it is 0 or missing
	/// from Quotes, so later lookups for that level fall back to the quote keyed 0.
	/// </summary>
	public void PairNormalLevelQuotes()
	{
		for(int i = 0; i < Game.Instance.LevelSequence.Count; i++)
		{
			long quoteId = Game.Instance.Progress.GetLevelPhrase(Game.Instance.LevelSequence[i]);
			int levelOrder = Game.Instance.Progress.GetLevelOrder(Game.Instance.LevelSequence[i]);
			
			if(levelOrder == 0)
			{
				continue;
			}
			
			if(LevelIndices.ContainsKey(levelOrder))
			{
				LevelIndices[levelOrder] = quoteId;
			}
			else
			{
				LevelIndices.Add(levelOrder, quoteId);
			}
			
			if(LevelIds.ContainsKey(Game.Instance.LevelSequence[i]))
			{
				LevelIds[Game.Instance.LevelSequence[i]] = quoteId;
			}
			else
			{
				LevelIds.Add(Game.Instance.LevelSequence[i], quoteId);
			}
		}
	}
	
	/// <summary>
	/// Only pairs whose level index is at least Globals.EpisodeBaseOffset are registered. A
	/// matching quote also gets that index as its LevelIndex.
	/// </summary>
	public void PairEpisodeQuotes()
	{
		for(int i = 0; i < EpisodeManager.Instance.Data.Pairs.Count; i++)
		{
			int levelIndex = EpisodeManager.Instance.Data.Pairs[i].LevelIndex;
			
			if(levelIndex < Globals.EpisodeBaseOffset )
			{
				continue;
			}
			
			if(LevelIndices.ContainsKey(levelIndex))
			{
				LevelIndices[levelIndex] = EpisodeManager.Instance.Data.Pairs[i].QuoteId;
			}
			else
			{
				LevelIndices.Add(levelIndex, EpisodeManager.Instance.Data.Pairs[i].QuoteId);
			}
			
			if(Quotes.ContainsKey(EpisodeManager.Instance.Data.Pairs[i].QuoteId))
			{
				Quotes[EpisodeManager.Instance.Data.Pairs[i].QuoteId].LevelIndex = EpisodeManager.Instance.Data.Pairs[i].LevelIndex;
			}
		}
		
		// For the current episode, each sequence position is turned into a level index and then
		// into level data. Positions with no data are skipped; for the rest, the level ID is
		// mapped to the episode's quote for that index.
		if(EpisodeManager.Instance.Current != null)
		{
			for(int i = 0; i < EpisodeManager.Instance.Current.LevelCount; i++)
			{
				int levelIndex = EpisodeManager.Instance.Current.GetLevelIndexBySequence(i);
				LevelData level = EpisodeManager.Instance.Current.GetLevelDataAtIndex(levelIndex);

				if(level == null)
				{
					continue;
				}

				long levelId = level.ID;
				
				if(LevelIds.ContainsKey(levelId))
				{
					LevelIds[levelId] = EpisodeManager.Instance.GetQuoteForLevelIndex(levelIndex);
				}
				else
				{
					LevelIds.Add(levelId, EpisodeManager.Instance.GetQuoteForLevelIndex(levelIndex));
				}
			}
		}
	}
	
	/// <summary>
	/// A quote is dropped when any active filter rejects it. With the defaults, the result is every
	/// completed quote of any type and chapter, in ascending level order. For the favorite filter,
	/// a quote is skipped when FilterFavorite returns true.
	/// </summary>
	public List<Quote> GetQuotes(LifeFocusType includeType = LifeFocusType.None, LifeFocusType excludeType = LifeFocusType.None, FavoriteFilter favorite = FavoriteFilter.None, bool includeIncomplete = false, int chapter = -1, QuoteSort sortBy = QuoteSort.Level, bool ascending = true)
	{
		List<Quote> returnList = new List<Quote>();
		
		foreach(Quote quote in Quotes.Values)
		{
			if(includeType != LifeFocusType.None && includeType != quote.Type)
			{
				continue;
			}
			
			if(excludeType != LifeFocusType.None && excludeType == quote.Type)
			{
				continue;
			}
			
			if(favorite != FavoriteFilter.None && quote.FilterFavorite(favorite))
			{
				continue;
			}
			
			if(!includeIncomplete && !quote.Complete)
			{
				continue;
			}
			
			if(chapter != -1 && chapter != quote.Chapter)
			{
				continue;
			}
			
			returnList.Add(quote);
		}
		
		// Level order is always sorted first. Chapter, Favorite, Likes and Type then re-sort the
		// list by that key, while Level or any other value keeps this order.
		returnList.Sort((q1, q2) => 
			{
				if(ascending)
				{
					return q1.LevelIndex.CompareTo(q2.LevelIndex);
				}
				else
				{
					return q2.LevelIndex.CompareTo(q1.LevelIndex);
				}
			});

		switch(sortBy)
		{
			case QuoteSort.Chapter:
			{
				returnList.Sort((q1, q2) => 
					{
						if(ascending)
						{
							return q1.Chapter.CompareTo(q2.Chapter);
						}
						else
						{
							return q2.Chapter.CompareTo(q1.Chapter);
						}
					});
				
				break;
			}
			case QuoteSort.Favorite:
			{
				returnList.Sort((q1, q2) => 
					{
						if(ascending)
						{
							return q1.Favorite.CompareTo(q2.Favorite);
						}
						else
						{
							return q2.Favorite.CompareTo(q1.Favorite);
						}
					});
				
				break;
			}
			case QuoteSort.Likes:
			{
				returnList.Sort((q1, q2) => 
					{
						if(ascending)
						{
							return q1.Likes.CompareTo(q2.Likes);
						}
						else
						{
							return q2.Likes.CompareTo(q1.Likes);
						}
					});
				
				break;
			}
			case QuoteSort.Type:
			{
				returnList.Sort((q1, q2) => 
					{
						if(ascending)
						{
							return q1.Type.CompareTo(q2.Type);
						}
						else
						{
							return q2.Type.CompareTo(q1.Type);
						}
					});
				
				break;
			}
		}
		
		return returnList;
	}
	
	/// <summary>
	/// Returns the IDs in the same order GetQuotes gives.
	/// </summary>
	public List<long> GetQuoteIds(LifeFocusType includeType = LifeFocusType.None, LifeFocusType excludeType = LifeFocusType.None, FavoriteFilter favorite = FavoriteFilter.None, bool includeIncomplete = false, int chapter = -1, QuoteSort sortBy = QuoteSort.Level, bool ascending = true)
	{
		List<Quote> qList = GetQuotes(includeType, excludeType, favorite, includeIncomplete, chapter, sortBy, ascending);
		
		List<long> returnList = new List<long>();
		for(int i = 0; i < qList.Count; i++)
		{
			returnList.Add(qList[i].Id);
		}
		
		return returnList;
	}
	
	/// <summary>
	/// If the level ID is unmapped or its quote is missing, the quote keyed 0 is returned. The
	/// phrase data must contain that key, or the indexer throws KeyNotFoundException.
	/// </summary>
	public Quote GetQuoteForLevelId(long id)
	{
		if(!LevelIds.ContainsKey(id))
		{
			Logger.Log("QuoteManager has no reference to Level Id: "+id, Logger.Type.Debug, LogTag.Default);
			return Quotes[0];
		}
		
		if(!Quotes.ContainsKey(LevelIds[id]))
		{
			Logger.Log("QuoteManager cannot find Quote: "+LevelIds[id], Logger.Type.Debug, LogTag.Default);
			return Quotes[0];
		}
		
		return Quotes[LevelIds[id]];
	}
	
	/// <summary>
	/// Same fallback as GetQuoteForLevelId, but looked up by level order or episode level index.
	/// </summary>
	public Quote GetQuoteForLevelIndex(int index)
	{
		if(!LevelIndices.ContainsKey(index))
		{
			Logger.Log("QuoteManager has no reference to Level Index: "+index, Logger.Type.Debug, LogTag.Default);
			return Quotes[0];
		}
		
		if(!Quotes.ContainsKey(LevelIndices[index]))
		{
			Logger.Log("QuoteManager cannot find Quote: "+LevelIndices[index], Logger.Type.Debug, LogTag.Default);
			return Quotes[0];
		}
		
		return Quotes[LevelIndices[index]];
	}
	
	/// <summary>
	/// An unknown ID returns the quote keyed 0, which must exist.
	/// </summary>
	public Quote GetQuoteById(long quoteId)
	{
		if(!Quotes.ContainsKey(quoteId))
		{
			return Quotes[0];
		}
			
		return Quotes[quoteId];
	}
		
	public void PrintQuotes()
	{
		StringBuilder sb = new StringBuilder("----- QUOTE MANAGER -----");
		foreach(Quote q in Quotes.Values)
		{
			sb.Append(q+"\n");
		}
		Logger.Log(sb.ToString(), LogTag.Default);
	}
}
