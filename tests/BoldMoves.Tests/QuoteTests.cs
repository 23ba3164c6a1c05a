using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// Q1/Q2: the quote collection and the journal, in a game started against the stand-in server.
	public class QuoteTests : EngineTest
	{
		readonly GameServer.Server mServer;

		public QuoteTests()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			mServer = new GameServer.Server(port, Path.Combine(DataFolder, "server"), Resources.Root);
			string url = "http://127.0.0.1:" + port + "/";
			Environment.SetEnvironmentVariable(REST.Restful.kServerUrlSetting, url);
			Globals.URL = url;
			Globals.AssetURL = url + "AssetBundles/android_";
		}

		public override void Dispose()
		{
			mServer.Dispose();
			base.Dispose();
		}

		// Starts the game (again, as a player does the next day) and runs it to the map.
		void StartGame()
		{
			FrameLoop.Reset();
			typeof(DialogManager).GetField("s_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Objects/Main")).name = "Main";
			FrameLoop.Step(FrameLoop.kFrameTime);
			InitManager init = GameControl.Instance.Init;
			Assert.True(RunRealTime(() => init.Initialized, 30f), init.GetLog());
			FrameLoop.Step(FrameLoop.kFrameTime);
		}

		// Beats levels in one session; the quotes are in the collection at the next start.
		void BeatLevelsAndRestart(params long[] levels)
		{
			StartGame();
			foreach (long level in levels)
				Game.Instance.Progress.SaveLevelProgress(level, 500, 2, false);
			StartGame();
		}

		static QuoteBrowserController OpenJournal()
		{
			var journal = (QuoteBrowserController)DialogManager.Instance.Show("QuoteBrowserDialog");
			Assert.True(RunRealTime(() => journal.IsEntered, 5f));
			return journal;
		}

		static Transform Find(QuoteBrowserController journal, string path)
		{
			Transform t = journal.transform.Find("Content/" + path);
			Assert.True(t != null, "no " + path);
			return t;
		}

		static string[] Thumbnails(QuoteBrowserController journal)
		{
			return journal.ThumbnailContainer.GetComponentsInChildren<QB_ThumbnailController>().Select(t => t.gameObject.name).ToArray();
		}

		static void Press(QuoteBrowserController journal, string path)
		{
			Assert.True(Find(journal, path).GetComponent<Button>().Press(), path);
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
			RunRealTime(() => !journal.SlidingFilters, 2f);
			Press(journal, "Filters/FilterContainer/QB_Filter_All");
			Assert.Equal(3, Thumbnails(journal).Length);

			// A favourite is saved, counts a like, and the favourites switch keeps only it.
			Press(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_2/FavoriteButton");
			Assert.True(SaveUtils.GetQuoteFavorite(2));
			Assert.Equal("65", Find(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_2/FavoriteButton/LikeCountText").GetComponent<Text>().text);
			Press(journal, "FavoritesButton");
			Assert.Equal(new[] { "QB_Thumbnail_2" }, Thumbnails(journal));
			Press(journal, "FavoritesButton");

			// A thumbnail opens the detail: the quote in front, its neighbours beside it.
			Press(journal, "ThumbnailView/Scroll/ThumbnailContainer/QB_Thumbnail_1/Card");
			Assert.Equal(1, journal.CurrentQuote);
			Assert.Equal("Well begun is half done.", journal.QuoteText.text);
			Assert.Equal("- Aristotle", journal.SourceText.text);
			Assert.Empty(Thumbnails(journal));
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
	}
}
