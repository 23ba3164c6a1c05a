using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// Q1/Q2: the quote collection and the journal, in a game started against the stand-in server.
	public class QuoteTests : OnlineGameTest
	{
		// Beats levels in one session; the quotes are in the collection at the next start.
		void BeatLevelsAndRestart(params long[] levels)
		{
			// Quotes are read into the collection at start, so the levels beaten here show only
			// after RestartGame.
			StartGame();
			foreach (long level in levels)
				Game.Instance.Progress.SaveLevelProgress(level, 500, 2, false);
			RestartGame();
		}

		static QuoteBrowserController OpenJournal()
		{
			var journal = (QuoteBrowserController)DialogManager.Instance.Show("QuoteBrowserDialog");
			Assert.True(RunRealTime(() => journal.IsEntered, 5f));
			return journal;
		}

		static Transform Find(QuoteBrowserController journal, string path)
		{
			// Paths are relative to the journal's Content.
			Transform t = journal.transform.Find("Content/" + path);
			Assert.True(t != null, "no " + path);
			return t;
		}

		static string[] Thumbnails(QuoteBrowserController journal)
		{
			// Thumbnail names in hierarchy order, which is level order.
			return journal.ThumbnailContainer.GetComponentsInChildren<QB_ThumbnailController>().Select(t => t.gameObject.name).ToArray();
		}

		static void Press(QuoteBrowserController journal, string path)
		{
			Assert.True(Find(journal, path).GetComponent<Button>().Press(), path);
			// One frame lets the press's UI changes land before the asserts.
			FrameLoop.Step(FrameLoop.kFrameTime);
		}

		[Fact]
		public void JournalShowsTheCollectedQuotesFiltersThemAndOpensOneToShare()
		{
			BeatLevelsAndRestart(1, 2, 4);
			QuoteBrowserController journal = OpenJournal();

			// The quotes of the beaten levels, in level order, with their theme and likes; the card
			// pictures come from the quote-card pack on the CDN.
			Assert.Equal(new[] { "QB_Thumbnail_1", "QB_Thumbnail_2", "QB_Thumbnail_4" }, Thumbnails(journal));
			// "All" plus one filter per theme of the collected quotes.
			Assert.Equal(new[] { "QB_Filter_All", "QB_Filter_Creativity", "QB_Filter_Wellness" },
				journal.FilterContainer.GetComponentsInChildren<QB_FilterController>().Select(f => f.gameObject.name).ToArray());
			QB_ThumbnailController first = journal.ThumbnailContainer.GetComponentInChildren<QB_ThumbnailController>();
			Assert.Equal("HAPPINESS", first.InfoLevelNumber.text);
			Assert.Equal("128", first.LikeCountText.text);
			Assert.True(RunRealTime(() => first.Loaded, 10f));
			Assert.NotNull(first.CardImg.sprite);

			// The filter narrows by theme, then back to all.
			Press(journal, "Filters/FilterContainer/QB_Filter_Wellness");
			Assert.Equal(new[] { "QB_Thumbnail_4" }, Thumbnails(journal));
			// Lets the filter slide finish before the next press; the result isn't checked.
			RunRealTime(() => !journal.SlidingFilters, 2f);
			Press(journal, "Filters/FilterContainer/QB_Filter_All");
			Assert.Equal(3, Thumbnails(journal).Length);

			// A favourite is saved, counts a like, and the favourites switch keeps only it.
			Press(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_2/FavoriteButton");
			Assert.True(SaveUtils.GetQuoteFavorite(2));
			// Quote 2 has 64 likes (see the next test); favouriting makes it 65.
			Assert.Equal("65", Find(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_2/FavoriteButton/LikeCountText").GetComponent<Text>().text);
			Press(journal, "FavoritesButton");
			Assert.Equal(new[] { "QB_Thumbnail_2" }, Thumbnails(journal));
			// A second press turns the favourites view off.
			Press(journal, "FavoritesButton");

			// A thumbnail opens the detail: the quote in front, its neighbours beside it.
			Press(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_1/Card");
			Assert.Equal(1, journal.CurrentQuote);
			Assert.Equal("Well begun is half done.", journal.QuoteText.text);
			Assert.Equal("- Aristotle", journal.SourceText.text);
			// The thumbnails are cleared while the detail view is shown.
			Assert.Empty(Thumbnails(journal));
			// Two detail cards load: quote 1 and its one neighbour, quote 2.
			Assert.True(RunRealTime(() => journal.DetailContainer.GetComponentsInChildren<QB_DetailController>().Count(d => d.Loaded) == 2, 10f));
			Press(journal, "DetailView/NextButton");
			Assert.Equal(2, journal.CurrentQuote);

			// Sharing records the share and subscribes the player to the quote-shared topic.
			Press(journal, "DetailView/ShareContainer/QB_Share_Facebook");
			Assert.Equal("quote 2 to Facebook from QuoteBrowser", SocialShare.LastShare);
			Assert.Contains(SubscriptionTopic.QuoteShared.ToString(), SaveUtils.GetSubscriptionTopics());

			// Back to the thumbnails, then the journal closes.
			Press(journal, "DetailView/BackButton");
			Assert.Equal(3, Thumbnails(journal).Length);
			Press(journal, "CloseButton");
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("QuoteBrowserDialog") == null, 5f));
		}

		// Q1: a favourite is saved with the player's progress: it is still a favourite at the next
		// start, and taking it back is saved too.
		[Fact]
		public void FavouriteQuoteStaysFavouriteAtTheNextStart()
		{
			BeatLevelsAndRestart(1, 2);
			Assert.Equal(new long[] { 1, 2 }, QuoteManager.Instance.GetQuoteIds());
			Assert.Equal(64, QuoteManager.Instance.GetQuoteById(2).Likes);
			QuoteBrowserController journal = OpenJournal();
			Press(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_1/FavoriteButton");
			Press(journal, "CloseButton");

			RestartGame();
			Assert.True(QuoteManager.Instance.GetQuoteById(1).Favorite);
			journal = OpenJournal();
			Press(journal, "FavoritesButton");
			Assert.Equal(new[] { "QB_Thumbnail_1" }, Thumbnails(journal));
			// Quote 1 had 128 likes; the favourite kept over the restart counts one more: 129.
			Assert.Equal("129", journal.ThumbnailContainer.GetComponentInChildren<QB_ThumbnailController>().LikeCountText.text);

			Press(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_1/FavoriteButton");
			Assert.False(SaveUtils.GetQuoteFavorite(1));
		}

		// Before any level is beaten the journal is empty and says how to fill it; it opens no quote
		// the player has not collected.
		[Fact]
		public void JournalWithoutCollectedQuotesIsEmptyAndOpensNoOtherQuote()
		{
			StartGame();
			QuoteBrowserController journal = OpenJournal();
			Assert.Empty(Thumbnails(journal));
			Assert.True(journal.EmptyMessage.activeInHierarchy);
			Assert.Equal(new[] { "QB_Filter_All" }, journal.FilterContainer.GetComponentsInChildren<QB_FilterController>().Select(f => f.gameObject.name).ToArray());

			// Quote 3 isn't collected: no quote opens and the detail view stays hidden.
			journal.SetData(3);
			Assert.Equal(0, journal.CurrentQuote);
			Assert.False(journal.DetailView.activeSelf);
		}

		// A quote whose card picture is not in the quote-card pack keeps its loading picture; the
		// others load.
		[Fact]
		public void QuoteWithoutACardPictureKeepsItsLoadingPicture()
		{
			BeatLevelsAndRestart(3, 4);
			QuoteBrowserController journal = OpenJournal();
			QB_ThumbnailController[] thumbnails = journal.ThumbnailContainer.GetComponentsInChildren<QB_ThumbnailController>();
			Assert.True(RunRealTime(() => thumbnails[0].Loaded, 10f));
			// Half a second more, so a late load of quote 4's picture would show.
			RunRealTime(() => false, 0.5f);
			Assert.Equal(4, thumbnails[1].QuoteID);
			Assert.False(thumbnails[1].Loaded);
			Assert.True(thumbnails[1].LoadingImage.activeSelf);
		}

		// A card given another quote while its picture loads gets the new quote's picture.
		[Fact]
		public void CardGivenAnotherQuoteWhileLoadingGetsItsPicture()
		{
			BeatLevelsAndRestart(1, 2);
			var journal = (QuoteBrowserController)DialogManager.Instance.Show("QuoteBrowserDialog");
			QB_ThumbnailController card = journal.ThumbnailContainer.GetComponentInChildren<QB_ThumbnailController>();
			// Given quote 2 before its first load has finished, the card must still end up loaded.
			card.SetData(2L);
			card.LoadCard();
			Assert.True(RunRealTime(() => card.Loaded, 10f));
			Assert.NotNull(card.CardImg.sprite);
		}
	}
}
