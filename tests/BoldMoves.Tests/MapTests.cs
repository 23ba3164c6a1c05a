using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// The game started as a player starts it, from the Main prefab against the stand-in server (new
	/// accounts get the gems given), then PLAY.
	public abstract class OnlineMapTest : OnlineGameTest
	{
		protected OnlineMapTest(int startGems) : base(startGems)
		{
		}

		/// Publishes an event on the CDN: running today, three levels, the lessons given.
		protected void PublishEvent(EpisodeType type, int eventId = 1, params LessonType[] lessons)
		{
			// The marathon test refers to the first event level as 10001, which is this offset
			// plus 1.
			var schedule = new EpisodeSchedule(eventId, TimeKeeper.UtcDay) { Duration = 2, LevelCount = 3, LevelIndexOffset = 10000 };
			var episodes = new EpisodesData { Version = 2 };
			episodes.InitializeLists();
			episodes.Calendar.Add(schedule);
			Publish("Episodes.json", episodes);
			// The caret in the name becomes a line break in the uppercase titles, which the
			// marathon test checks as "SPRING\nEVENT".
			var details = new EpisodeDetailsData(eventId) { Name = "Spring^Event", Type = type, UpperTextColor = "FFFFFF", MidTextColor = "333333", ButtonColor = "FF8800", Lessons = lessons.ToList() };
			// The prize test expects this exact text, "+2 PGBomb", and two more bombs after
			// collecting.
			details.Prizes = new RetentionReward { Goodies = { new RCR(RCRID.PGBomb, 2) } };
			// The event id in this file name and in the levels pack's name must match the
			// schedule's id.
			Publish("Episodes_Episode" + eventId + ".json", details);
			var pack = new LevelsPackData { Version = 1 };
			for (int i = 1; i <= 3; i++)
				pack.LevelsList.Add(new LevelData { ID = 500 + i, Name = "Event level " + i, Objectives = new List<ObjectiveData>() });
			Publish("LevelsPack_Episode" + eventId + "_1.json", pack);
		}

		protected void Publish(string file, object data)
		{
			base.Publish("Data/" + file, JsonConvert.SerializeObject(data));
		}

		/// Starts the game and presses PLAY once start-up is over.
		protected void StartAndPlay()
		{
			StartGame();
			Assert.True(DialogManager.Instance.GetActiveDialog<IntroScreenController>("IntroScreenDialog").PlayButton.Press());
			RunRealTime(() => DialogManager.Instance.GetActiveDialog("MenuPanelDialog") is DialogController d && d.IsEntered, 5f);
		}

		/// The event's map, once its load sequence has brought it up with the HUD's way back.
		protected static EpisodeMapManager ShowEventMap()
		{
			EpisodeManager.Instance.TransitionToEpisode();
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD") is MapHudController hud && hud.BackToMap.activeSelf, 10f));
			return UnityEngine.Object.FindObjectOfType<EpisodeMapManager>();
		}

		/// Spends three lives and opens the lives' offer from the map HUD.
		protected MoreLivesController OfferMoreLives()
		{
			StartAndPlay();
			// The HUD starts at 5 lives, so 5 - 3 leaves the 2 that the offer shows.
			Inventory.Spend(RCRID.Life, 3);
			Assert.True(ButtonAt("MapHUD", "TopContent/TopLeft/LivesModule/AddLives").Press());
			MoreLivesController more = DialogManager.Instance.GetActiveDialog<MoreLivesController>("MoreLivesDialog");
			Assert.NotNull(more);
			Assert.Equal("2", more.LivesCount.text);
			Assert.True(RunRealTime(() => more.IsEntered, 2f));
			return more;
		}

		/// A touch on a marker of the map, where the Game camera shows it.
		protected static void Touch(Component marker)
		{
			Touch(ScreenPoint(marker.transform.position));
		}

		protected static Button ButtonAt(string dialog, string path)
		{
			// Transform.Find gives null on an unknown path, so a wrong path ends in an exception
			// here.
			return DialogManager.Instance.GetActiveDialog(dialog).transform.Find(path).GetComponent<Button>();
		}
	}

	/// M1/M2: the map, its HUD and menu panel, and the event map.
	public class MapTests : OnlineMapTest
	{
		/// <summary>
		/// Zero gems makes the HUD show "0" and keeps a refill of lives out of reach.
		/// </summary>
		public MapTests() : base(0)
		{
		}

		[Fact]
		public void PlayShowsTheChaptersMapWithItsHud()
		{
			StartAndPlay();

			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
			Assert.Null(DialogManager.Instance.GetActiveDialog("IntroScreenDialog"));
			MapHudController hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			Assert.NotNull(hud);
			Assert.Equal("5", TextAt(hud, "TopContent/TopLeft/LivesModule/LivesCount"));
			Assert.Equal("0", TextAt(hud, "TopContent/TopRight/GemsModule/GemCount"));
			Assert.False(hud.BackToMap.activeSelf);
			Assert.False(hud.EpisodeAlertButton.activeSelf);

			// The map of chapter 1: its three levels, the first open, the player over it.
			MapManager map = Game.Instance.CurrentMapManager;
			Assert.NotNull(map);
			Assert.Equal("MountainLake", map.transform.parent.name);
			BaseMapMarker first = map.GetMarker(1);
			Assert.False(first.Locked);
			Assert.True(map.GetMarker(2).Locked);
			Assert.Null(map.GetMarker(4));
			// The player marker stands over the first, open level.
			Assert.Equal(first.transform.position.x, map.GetComponentInChildren<PlayerMarker>().transform.position.x);
			// A locked level takes no touch.
			Touch(map.GetMarker(2));
			// Touching the locked level must leave the focus on level 1.
			Assert.Same(first, map.CurrentFocus);

			// The gems' "+" opens the shop.
			ButtonAt("MapHUD", "TopContent/TopRight/GemsModule/AddGems").Press();
			Assert.NotNull(DialogManager.Instance.GetActiveDialog("ShopDialog"));
		}

		// M1/M4: the debug menu's Complete Current Level opens the next marker at once and the map
		// centres on it: the Game camera moves over it and the parallax layers follow, the nearer
		// (smaller Distance) less.
		[Fact]
		public void ACompletedLevelOpensTheNextMarkerAndTheMapCentresOnIt()
		{
			StartAndPlay();
			Transform scene = Game.Instance.CurrentMapManager.transform.parent;
			Transform sky = scene.Find("Background/Sky");
			Transform lake = scene.Find("Background/Lake");
			Vector3 skyAt = sky.localPosition, lakeAt = lake.localPosition;

			// The press below looks up DebugMainMenu among the active dialogs, so this touch
			// sequence has to open it first.
			Touch(new Vector2(400, 900), new Vector2(460, 900), new Vector2(520, 900), new Vector2(580, 900));
			Assert.True(ButtonAt("DebugMainMenu", "MainPanel/ToolButtons/CompleteLevelButton").Press());
			BaseMapMarker second = Game.Instance.CurrentMapManager.GetMarker(2);
			Assert.False(second.Locked);
			Vector3 camera = CameraManager.Instance.GetCameraObject("Game").transform.position;
			Assert.Equal(second.transform.position.y, camera.y);
			// With the camera at y = 0 both parallax offsets would be 0 and the checks below would
			// pass without any movement.
			Assert.NotEqual(0f, camera.y);
			// The camera is read before this step and the layers after it, because the layers are
			// expected to follow the camera one frame later.
			FrameLoop.Step(FrameLoop.kFrameTime);
			// The layers must shift against the camera by ln(9) ≈ 2.197 and ln(4) ≈ 1.386 times
			// its y, to three decimals. With camera.y = 10 the sky moves by -21.97 and the lake by
			// -13.86, so the lake moves less.
			Assert.Equal(-Mathf.Log(9f) * camera.y, sky.localPosition.y - skyAt.y, 3);
			Assert.Equal(-Mathf.Log(4f) * camera.y, lake.localPosition.y - lakeAt.y, 3);
			Assert.Equal(skyAt.x, sky.localPosition.x);
		}

		[Fact]
		public void TheMenuPanelOpensOnTheMapAndClosesBackToTheHud()
		{
			StartAndPlay();
			MapManager map = Game.Instance.CurrentMapManager;

			Assert.True(ButtonAt("MenuPanelDialog", "MenuButton").Press());
			// The predicate is never true, so this only lets one second of real time pass for the
			// panel's transition.
			RunRealTime(() => false, 1f);
			Assert.False(DialogManager.Instance.IsActiveUI("MapHUD"));
			Assert.True(map.Locked);
			MenuPanelController menu = DialogManager.Instance.GetActiveDialog<MenuPanelController>("MenuPanelDialog");
			Assert.NotNull(menu.GetComponentInChildren<MP_MapController>());

			Assert.True(ButtonAt("MenuPanelDialog", "OtherTabs/SettingsTab").Press());
			MP_SettingsController settings = menu.GetComponentInChildren<MP_SettingsController>();
			Assert.NotNull(settings);
			Assert.StartsWith("CLIENT ID: ", settings.ClientID.text);

			Assert.True(ButtonAt("MenuPanelDialog", "Content/CloseTab").Press());
			RunRealTime(() => false, 1f);
			Assert.True(DialogManager.Instance.IsActiveUI("MapHUD"));
			Assert.False(map.Locked);
			Assert.False(menu.Locked);
		}

		[Fact]
		public void TheEventAlertLeadsToTheEventMapWithItsTimeLeft()
		{
			PublishEvent(EpisodeType.Completion);
			StartAndPlay();
			Assert.True(EpisodeManager.Instance.HasCurrentEpisode);
			MapHudController hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			Assert.True(hud.EpisodeAlertButton.activeSelf);
			Assert.True(RunRealTime(() => EpisodeManager.Instance.Alert != null, 10f));
			Assert.True(EpisodeManager.Instance.Current.Seen);

			Assert.True(hud.EpisodeAlertButton.GetComponent<Button>().Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Episode, 3f));
			RunRealTime(() => false, 1.2f);

			EpisodeMapManager map = UnityEngine.Object.FindObjectOfType<EpisodeMapManager>();
			Assert.NotNull(map);
			TimeSpan left = EpisodeManager.Instance.Current.End - TimeKeeper.SafeUtcTime;
			string[] shown = map.Timer.TimerText.text.Split(':');
			// Each part of the timer text is read as hours, minutes and seconds, so "47:59:58"
			// gives 172798 s. The text must have three colon-separated integer fields or int.Parse
			// throws, and the result must be within 3 s of the real time left.
			Assert.InRange(left.TotalSeconds - (int.Parse(shown[0]) * 3600 + int.Parse(shown[1]) * 60 + int.Parse(shown[2])), -3, 3);
			Assert.Equal("1", map.Levels[0].LevelNumber.text);
			Assert.False(map.Levels[0].Locked);
			Assert.True(map.Levels[1].Locked);
			Assert.False(DialogManager.Instance.IsActiveUI("MenuPanelDialog"));

			// The HUD on the event map leads back to the chapter's map.
			hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			Assert.True(hud.BackToMap.activeSelf);
			Assert.True(hud.BackToMap.GetComponent<Button>().Press());
			RunRealTime(() => false, 1f);
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
			// Unity's overloaded == reports a destroyed object as null, so this shows the event
			// map was torn down on the way back; Assert.Null would still see the C# reference as
			// non-null.
			Assert.True(map == null);
			Assert.True(DialogManager.Instance.IsActiveUI("MenuPanelDialog"));
			Assert.False(Game.Instance.CurrentMapManager.Locked);
			// The HUD come back takes a new alert, which leads to the event map again.
			Assert.True(hud.EpisodeAlertButton.GetComponent<Button>().Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Episode, 3f));
		}

		// The HUD shown again, back from the event's map, still hears of the event's end: its alert goes.
		[Fact]
		public void TheHudBackFromTheEventMapDropsTheAlertWhenTheEventEnds()
		{
			PublishEvent(EpisodeType.Completion);
			StartAndPlay();
			ShowEventMap();
			Assert.True(ButtonAt("MapHUD", "TopContent/BackToMap").Press());
			// The HUD is captured only after it is back with its alert showing, so the end of the
			// event is heard by this instance.
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map && DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD") is MapHudController h && h.EpisodeAlertButton.activeSelf, 10f));
			MapHudController hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			EpisodeManager.Instance.ForceEndCurrentEpisode();
			// No time is run after the forced end, so the alert must be dropped at once.
			Assert.False(hud.EpisodeAlertButton.activeSelf);
		}

		// M2: a past event's archive holds the quotes of its own levels, not of the level after them.
		[Fact]
		public void APastEventsArchiveHoldsOnlyItsLevelsQuotes()
		{
			var episodes = new EpisodesData { Version = 2 };
			episodes.InitializeLists();
			// The event started five days ago with a duration of 2, so it is over and sits in the
			// archive. No LevelIndexOffset is set here.
			episodes.Calendar.Add(new EpisodeSchedule(1, TimeKeeper.UtcDay - 5) { Duration = 2, LevelCount = 3 });
			episodes.Pairs.Add(new EpisodeQuotePairing(10003, 3, 1));
			episodes.Pairs.Add(new EpisodeQuotePairing(10004, 4, 2));
			Publish("Episodes.json", episodes);
			StartGame();
			// Only the quote key 3 is expected. The second pairing's level, 10004, lies past the
			// event's three levels.
			Assert.Equal(new long[] { 3 }, EpisodeManager.Instance.Archive[1].Quotes.Keys);
		}

		// A beaten level replayed to no score stays beaten.
		[Fact]
		public void ABeatenLevelReplayedToNoScoreStaysBeaten()
		{
			StartGame();
			Game.Instance.Progress.SaveLevelProgress(1, 500, 2, false);
			// A zero score and zero stars must not clear the earlier win.
			Game.Instance.Progress.SaveLevelProgress(1, 0, 0, false);
			Assert.True(Game.Instance.Progress.GetMarkerForLevel(1).Complete);
		}

		// The map's quote panel: quotes asked for while others fade in or out leave only the last one.
		[Fact]
		public void TheMapQuotePanelKeepsOnlyTheLastQuoteAskedFor()
		{
			StartGame();
			var panel = (MapQuoteController)DialogManager.Instance.Show("MapQuoteDialog");
			List<ProgressPoint> levels = Game.Instance.Progress.Markers.Where(m => m.Type == MapMarkerType.Normal).ToList();
			// The repeats ask again for a quote that is already fading; 2 is the last one asked
			// for, so it must be the only one left.
			foreach (int i in new[] { 0, 1, 0, 2 })
				panel.ShowQuote(levels[i]);
			RunRealTime(() => false, 1f);
			Assert.Single(panel.Content.GetComponentsInChildren<MapQuoteModuleController>());
			Assert.Equal(levels[2].Id, panel.Content.GetComponentInChildren<MapQuoteModuleController>().Level);
		}

		[Fact]
		public void AMarathonLevelDoneInTheRunShowsItsResult()
		{
			PublishEvent(EpisodeType.Marathon);
			StartAndPlay();
			Episode episode = EpisodeManager.Instance.Current;
			Assert.True(EpisodeManager.Instance.MarathonActive);
			// Level 1 won in this run.
			SaveUtils.SaveLevelResults(10001, 1200, 2);
			episode.RecordMarathonLevel(10001, 1200, 2);

			EpisodeMapManager map = ShowEventMap();
			Assert.True(map.Levels[0].Completed);
			Assert.False(map.Levels[1].Locked);

			Touch(map.Levels[0]);
			MarathonLevelCompleteController done = DialogManager.Instance.GetActiveDialog<MarathonLevelCompleteController>("MarathonLevelCompleteDialog");
			Assert.NotNull(done);
			Assert.Equal("SPRING\nEVENT", done.EventTitle.text);
			Assert.Equal("LEVEL 1", done.LevelTitle.text);
			// The score is shown with a thousands separator.
			Assert.Equal("1,200", done.TextScore.text);
			// Two stars light the first two of the three star images.
			Assert.Equal(new[] { true, true, false }, done.ImageStars.Select(s => s.gameObject.activeSelf));
			RunRealTime(() => done.IsEntered, 2f);
			done.CloseWindow();
			RunRealTime(() => false, 1f);
			Assert.False(DialogManager.Instance.IsActiveUI("MarathonLevelCompleteDialog"));

			// The reward asks for the whole run; a lost level starts the run over: none is its last done.
			Touch(map.Reward);
			EpisodeMessageController message = DialogManager.Instance.GetActiveDialog<EpisodeMessageController>("EpisodeMessageDialog");
			Assert.Equal("Complete all the levels without losing a life to receive the reward!", message.Message.text);
			Assert.Equal("SPRING\nEVENT", message.EventTitle.text);
			// A loss restarts the run, so no level counts as done and LastCompleted drops to 0.
			EpisodeManager.Instance.ProcessLevelFail();
			Assert.False(episode.GetLevel(10001).Complete);
			Assert.Equal(0, episode.Progress.LastCompleted);
		}

		// M2: with every level of the event won, its map gives the prize once: the reward dialog shows
		// it, its button gives it and the event's progress keeps it collected (at the next start too).
		[Fact]
		public void AnEventsPrizeIsGivenOnceItsLevelsAreWon()
		{
			PublishEvent(EpisodeType.Completion);
			StartAndPlay();
			// All levels are won before the map opens, so the reward dialog comes up with it.
			EpisodeManager.Instance.BeatAllLevels();
			int bombs = Inventory.Instance.CountOf(RCRID.PGBomb);

			ShowEventMap();
			EpisodeRewardController reward = DialogManager.Instance.GetActiveDialog<EpisodeRewardController>("EpisodeRewardDialog");
			Assert.NotNull(reward);
			Assert.Equal("+2 PGBomb", reward.PrizeText.text);
			Assert.True(ButtonAt("EpisodeRewardDialog", "Panel/CollectButton").Press());
			Assert.Equal(bombs + 2, Inventory.Instance.CountOf(RCRID.PGBomb));

			// After a restart the reward must not be offered again; RewardReceived is read from
			// the stored progress.
			RestartGame();
			ShowEventMap();
			Assert.False(DialogManager.Instance.IsActiveUI("EpisodeRewardDialog"));
			Assert.True(EpisodeManager.Instance.Current.RewardReceived);
		}

		// An event whose art cannot be had (no alert for event 7 in the asset packs) is dropped: the
		// HUD shows no event and the event map cannot be reached.
		[Fact]
		public void AnEventWithoutItsArtIsDropped()
		{
			// Its files are published like any other event, so only the missing art can drop it.
			PublishEvent(EpisodeType.Completion, 7);
			StartAndPlay();

			Assert.False(EpisodeManager.Instance.HasCurrentEpisode);
			Assert.False(DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD").EpisodeAlertButton.activeSelf);
			// With no current event the transition leaves the game on the map.
			EpisodeManager.Instance.TransitionToEpisode();
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
		}

		// E2: without the gems for a refill of lives, the shop opens on the gem packs that make up the
		// difference (12 gems: not the 10-gem pack); closed, the lives stay as they were.
		[Fact]
		public void ARefillWithoutTheGemsOpensTheShopOnItsGemPacks()
		{
			OfferMoreLives();
			ButtonAt("MoreLivesDialog", "Content/ButtonContainer/PurchaseButtonModule/ButtonBorder").Press();
			// The shop's modules arrive after the dialog does, so the wait is for a module, not
			// for the dialog.
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("ShopDialog")?.GetComponentInChildren<SHOP_ModuleController>() != null, 10f));
			DialogController shop = DialogManager.Instance.GetActiveDialog("ShopDialog");
			// Modules without an ItemName are left out, and only the 30-gem pack may be offered.
			Assert.Equal(new[] { "30 Gems" }, shop.GetComponentsInChildren<SHOP_ModuleController>().Where(m => m.ItemName != null).Select(m => m.ItemName.text));

			Assert.True(RunRealTime(() => shop.IsEntered, 5f));
			Assert.True(ButtonAt("ShopDialog", "TopPanel/CancelButtonArea/CancelButton").Press());
			Assert.True(RunRealTime(() => !DialogManager.Instance.IsActiveUI("ShopDialog"), 5f));
			// Cancelling the shop leaves the 2 lives from the offer and returns to it.
			Assert.Equal(2, Inventory.Instance.CountOf(RCRID.Life));
			Assert.True(DialogManager.Instance.IsActiveUI("MoreLivesDialog"));
		}
	}
}
