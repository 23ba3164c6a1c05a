using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

namespace BoldMoves.Tests
{
	/// S4-S6: live data refresh, asset packs and pooled prefabs in the running game.
	public class ContentTests : OnlineGameTest
	{
		/// The server publishes a manifest naming newer files (old name -> new name).
		void PublishManifest(params string[] renames)
		{
			// Renames come in pairs (old name, new name); an odd count reads past the end of the
			// array and throws.
			string manifest = Shipped("Manifest.json");
			for (int i = 0; i < renames.Length; i += 2)
				manifest = manifest.Replace("Data/" + renames[i], "Data/" + renames[i + 1]);
			Publish("Data/Manifest.json", manifest);
		}

		/// <summary>
		/// Waits up to 20 s of real-time frames for the callback, and fails the test if it never
		/// comes.
		/// </summary>
		static bool Refresh()
		{
			bool? result = null;
			RefreshManager.Instance.DataRefresh(success => result = success);
			Assert.True(RunRealTime(() => result != null, 20f));
			return result.Value;
		}

		// S4: the server publishes newer quotes (a data file of a higher Version) while the game runs;
		// the player leaves the app and comes back: the game logs in again, hears of it and downloads
		// the file; the next map load (PLAY) puts it in use. A later refresh calls back only its own
		// caller; an older or equal version is no refresh; new levels wait for a chapter transition.
		// A refresh one of whose files fails to download fails.
		[Fact]
		public void APublishedQuoteIsInUseAfterTheNextMapLoad()
		{
			StartGame();
			Publish("Data/Phrases.json", Shipped("Phrases.json").Replace("\"Version\": 1", "\"Version\": 2").Replace("\"Bold moves.\"", "\"Bold moves, daily.\""));
			// Pausing and resuming is the player leaving the app and coming back. The resume makes
			// the game log in again and hear of the newer file.
			FrameLoop.Pause(true);
			FrameLoop.Pause(false);
			Assert.True(RunRealTime(() => RefreshManager.Instance.NeedsSystemsRefresh, 20f));
			Assert.True(DialogManager.Instance.GetActiveDialog<IntroScreenController>("IntroScreenDialog").PlayButton.Press());
			Assert.True(RunRealTime(() => DialogManager.Instance.IsActiveUI("MenuPanelDialog"), 10f));
			// Pressing PLAY loads the map, and that load applies the downloaded file and clears
			// the flag.
			Assert.False(RefreshManager.Instance.NeedsSystemsRefresh);
			Assert.Equal("Bold moves, daily.", QuoteManager.Instance.GetQuoteById(0).Data.Full);
			Assert.Contains("Bold moves, daily.", File.ReadAllText(Path.Combine(DataFolder, "Data", "Phrases.json")));

			int firstCalls = 0;
			RefreshManager.Instance.DataRefresh(success => firstCalls++);
			Assert.True(RunRealTime(() => firstCalls > 0, 20f));
			Publish("Data/Episodes.json", Shipped("Episodes.json").Replace("\"Version\": 1", "\"Version\": 2").Replace("\"NextID\": 1", "\"NextID\": 7"));
			// Version 1 is older than the Version 2 already held, so this is no refresh and the
			// quote stays as it is.
			Publish("Data/Phrases.json", Shipped("Phrases.json"));
			Assert.True(Refresh());
			// Still 1: the second refresh called back only its own caller, not this earlier one.
			Assert.Equal(1, firstCalls);
			// Episodes apply at once, without waiting for a chapter transition.
			Assert.True(RefreshManager.Instance.RefreshEpisodesOnly());
			Assert.Equal(7, EpisodeManager.Instance.Data.NextID);
			Assert.Equal("Bold moves, daily.", QuoteManager.Instance.GetQuoteById(0).Data.Full);

			Publish("Data/Levels.json", Shipped("Levels.json").Replace("\"Version\": 1", "\"Version\": 2"));
			Assert.True(Refresh());
			// Levels are not applied here; they wait for a chapter transition, so the flag stays
			// set.
			Assert.False(RefreshManager.Instance.RefreshLevelsOnly());
			Assert.True(RefreshManager.Instance.NeedsSystemsRefresh);

			// The manifest now names a Phrases_9.json that is never published, so its download
			// fails and so does the whole refresh.
			PublishManifest("Phrases.json", "Phrases_9.json");
			Assert.False(Refresh());
		}

		// S5: a quote card is fetched with its pack, looked up from it, and kept: the pack's other
		// cards come from memory with the server gone.
		[Fact]
		public void QuoteCardIsFetchedFromItsPackAndKept()
		{
			InitManager init = StartGame();
			AssetBundleManager bundles = AssetBundleManager.Instance;
			Assert.True(bundles.AssetExists("quotecard_lg_1.jpg"));
			Assert.False(bundles.IsAssetLoaded("quotecard_lg_1.jpg"));
			// The init log is the failure message, so a failed fetch shows what the game tried.
			Assert.True(Preload("quotecard_lg_1.jpg"), init.GetLog());
			Assert.True(bundles.IsAssetLoaded("quotecard_lg_1.jpg"));
			Assert.Equal(8, bundles.GetPreloadedAsset<Sprite>("quotecard_lg_1.jpg").texture.width);

			// With the server gone, only what the loaded pack already holds can still load.
			StopServer();
			Assert.True(Preload("quotecard_sm_2.jpg"));
			Assert.NotNull(bundles.GetPreloadedAsset<Sprite>("quotecard_sm_2.jpg"));
			Assert.False(Preload("quotecard_lg_9.jpg"));
		}

		// S5: a pack download that stalls past its time-out fails; the pack queued behind it loads, even
		// when the stalled one ends while it downloads.
		[Fact]
		public void APackQueuedBehindAStalledOneLoads()
		{
			StartGame();
			// Port 0 lets the system pick a port. The listener accepts connections and never
			// answers, so the download stalls until its time-out.
			var stalled = new TcpListener(IPAddress.Loopback, 0);
			stalled.Start();
			string cdn = Globals.AssetURL;
			Globals.AssetURL = "http://127.0.0.1:" + ((IPEndPoint)stalled.LocalEndpoint).Port + "/AssetBundles/android_";
			bool? first = null, second = null;
			AssetBundleManager.Instance.PreLoadPack("store", () => first = true, () => first = false);
			// The URL is put back before the second pack is queued, so only "store" goes to the
			// silent listener.
			Globals.AssetURL = cdn;
			AssetBundleManager.Instance.PreLoadPack("quotecards", () => second = true, () => second = false);

			Assert.True(RunRealTime(() => first != null, 20f));
			// The listener ends while the second pack may still be downloading; that must not
			// disturb the second pack.
			stalled.Stop();
			Assert.True(RunRealTime(() => second != null, 20f));
			Assert.False(first.Value);
			Assert.True(second.Value);
			Assert.True(AssetBundleManager.Instance.IsPackLoaded("quotecards"));
		}

		// S5: a pack published under another path than its name counts as loaded once fetched.
		[Fact]
		public void PackPublishedUnderAnotherPathIsLoaded()
		{
			// The pack's files sit on the CDN under quotecards_v2, and Assets_2.json maps
			// "quotecards" to that path. All of this is published before StartGame, so the game
			// reads the new mapping at start-up.
			string packs = Path.Combine(ServerState, "cdn", "AssetBundles", "quotecards_v2");
			Directory.CreateDirectory(packs);
			foreach (string card in Directory.GetFiles(Path.Combine(Resources.Root, "AssetBundles", "quotecards")))
				File.Copy(card, Path.Combine(packs, Path.GetFileName(card)));
			Publish("Data/Assets_2.json", Shipped("Assets.json").Replace("\"quotecards\": \"quotecards\"", "\"quotecards\": \"quotecards_v2\""));
			PublishManifest("Assets.json", "Assets_2.json");
			StartGame();

			Assert.True(Preload("quotecard_lg_2.jpg"));
			// The pack is tracked as loaded under the path it was fetched from, not under its
			// name.
			Assert.True(AssetBundleManager.Instance.IsPackLoaded("quotecards_v2"));
			Assert.True(AssetBundleManager.Instance.IsAssetLoaded("quotecard_lg_2.jpg"));
		}

		static bool Preload(string asset)
		{
			bool? loaded = null;
			AssetBundleManager.Instance.PreLoadAsset(asset, () => loaded = true, () => loaded = false);
			Assert.True(RunRealTime(() => loaded != null, 20f));
			return loaded.Value;
		}

		// S6: game tiles come from their pool and go back to it; a prefab without a pool is made and destroyed.
		[Fact]
		public void PooledGameTileIsCreatedAndFreed()
		{
			StartGame();
			GameObject first = ResourceManager.Create("GameTile");
			GameObject second = ResourceManager.Create("GameTile");
			Assert.NotSame(first, second);
			Assert.True(first.activeSelf);
			Assert.Contains(first, ResourceManager.Instance.GetAllPooledObjects("GameTile"));

			ResourceManager.Destroy(first);
			Assert.False(first.activeSelf);
			// A freed tile is parked under the ResourcePool object.
			Assert.Equal("ResourcePool", first.transform.parent.name);
			// The freed tile is the next one handed out.
			Assert.Same(first, ResourceManager.Create("GameTile"));
			Assert.Equal(Vector3.one, ResourceManager.Create("GameTile", Vector3.one).transform.position);

			GameObject loose = ResourceManager.Create("Default");
			Assert.Equal("Default", loose.name);
			ResourceManager.Destroy(loose);
			// Destroy takes effect at the end of the frame, so one frame is run first. `loose ==
			// null` uses Unity's overloaded ==, which is true for a destroyed object; Assert.Null
			// would not see that.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.True(loose == null);
		}
	}
}
