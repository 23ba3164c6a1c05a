using System.Linq;
using UnityEngine;
using Xunit;

namespace BoldMoves.Tests
{
	/// M3: a level's pre-game dialog, opened from its marker on the map, with its goals; PLAY goes
	/// into the level, closing it goes back to the map.
	public class PreGameTests : OnlineMapTest
	{
		/// <summary>
		/// No starting gems; these tests spend none.
		/// </summary>
		public PreGameTests() : base(0)
		{
		}

		static PreGameController OpenPreGame(long levelId)
		{
			Touch(Game.Instance.CurrentMapManager.GetMarker(levelId));
			PreGameController pre = DialogManager.Instance.GetActiveDialog<PreGameController>("PreGameDialog");
			Assert.NotNull(pre);
			// Presses come only after the dialog has finished entering.
			Assert.True(RunRealTime(() => pre.IsEntered, 3f));
			return pre;
		}

		[Fact]
		public void ALevelsPreGameDialogShowsItsGoalsAndPlaysIt()
		{
			StartAndPlay();
			// Opens the markers of levels 2 and 3, which are touched below.
			Game.Instance.UnlockAllLevels();
			PreGameController pre = OpenPreGame(2);
			Assert.False(DialogManager.Instance.IsActiveUI("MapHUD"));
			Assert.Equal(2, pre.LevelID);
			PG_DynamicController goals = pre.GetComponentInChildren<PG_DynamicController>();
			// Level 2 shows two goals; the third slot stays hidden.
			Assert.Equal(new[] { true, true, false }, goals.Slots.Select(s => s.activeSelf));
			Assert.Equal("12", goals.Amounts[0].text);
			Assert.Equal(4, pre.GetComponentsInChildren<PG_BoosterController>().Length);

			pre.CloseWindow();
			Assert.True(DialogManager.Instance.IsActiveUI("MapHUD"));
			Assert.False(Game.Instance.CurrentMapManager.Locked);
			// A local copy, so the wait watches this instance; `== null` turns true once Unity has
			// destroyed it.
			PreGameController closing = pre;
			Assert.True(RunRealTime(() => closing == null, 3f));

			pre = OpenPreGame(1);
			Assert.NotNull(pre.GetComponentInChildren<PG_SimpleController>());
			Assert.True(pre.ButtonPlay.Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 20f));
			Assert.Equal(1, Game.Instance.CurrentLevel.Data.ID);
		}

		// A tap on an open booster the player holds chooses it for the level, again no longer; the level
		// starts with the chosen booster on the board and spends it.
		[Fact]
		public void AChosenBoosterStartsOnTheBoardAndIsSpent()
		{
			StartAndPlay();
			Game.Instance.UnlockAllLevels();
			Inventory.Add(RCRID.PGBomb, 1);
			PreGameController pre = OpenPreGame(3);
			// The booster controllers follow GetPreGamePowerUpList's order, so its index finds the
			// bomb.
			PG_BoosterController bomb = pre.GetComponentsInChildren<PG_BoosterController>()[GameUtils.GetPreGamePowerUpList().IndexOf(PowerUpType.PGBomb)];
			UnityEngine.UI.Button tap = bomb.Icon.GetComponent<UnityEngine.UI.Button>();
			Assert.True(tap.Press());
			Assert.True(bomb.Selected.activeSelf);
			// A second tap takes the choice back and clears the prepped booster; a third chooses
			// it again.
			Assert.True(tap.Press());
			Assert.False(Game.Instance.PowerUps.IsPregamePowerupPrepped);
			Assert.True(tap.Press());

			Assert.True(pre.ButtonPlay.Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level && !Globals.Level.Locked, 20f));
			Grid grid = Game.Instance.CurrentLevel.Board.Grid;
			// Exactly one bomb tile on the board; cells without a tile give null, hence `?.`.
			Assert.Single(Enumerable.Range(0, grid.Size).Where(i => grid.GetGameTileAt(i)?.Boost == BoostType.Bomb));
			// The one bomb held is spent by starting the level.
			Assert.Equal(0, Inventory.Instance.CountOf(RCRID.PGBomb));
		}

		// In the level, QUIT asks first: the back key keeps playing, giving up costs a life and goes
		// back to the map, once however often it is tapped.
		[Fact]
		public void QuittingALevelAsksFirstAndCostsALife()
		{
			StartAndPlay();
			Assert.True(OpenPreGame(1).ButtonPlay.Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level && !Globals.Level.Locked, 20f));
			Assert.True(ButtonAt("GameHUD", "Top/QuitButton").Press());
			QuitConfirmController quit = DialogManager.Instance.GetActiveDialog<QuitConfirmController>("QuitConfirmDialog");
			Assert.Equal("QUIT", quit.DestinationText.GetComponent<UnityEngine.UI.Text>().text);
			// The level stays locked while the confirm dialog is up.
			Assert.True(Globals.Level.Locked);
			Assert.True(RunRealTime(() => quit.IsEntered, 3f));
			// Escape acts as the back key: the dialog closes and the level unlocks.
			TouchScreen.PressKey(KeyCode.Escape);
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.False(Globals.Level.Locked);
			Assert.True(DialogManager.Instance.IsActiveUI("GameHUD"));
			QuitConfirmController closing = quit;
			Assert.True(RunRealTime(() => closing == null, 3f));

			Assert.True(ButtonAt("GameHUD", "Top/QuitButton").Press());
			quit = DialogManager.Instance.GetActiveDialog<QuitConfirmController>("QuitConfirmDialog");
			Assert.True(RunRealTime(() => quit.IsEntered, 3f));
			// A second tap while the heart breaks gives up no more.
			int gaveUp = 0;
			System.Action giveUp = quit.GiveUpAction;
			// The original action is wrapped to count how often a give-up actually runs.
			quit.GiveUpAction = () => { gaveUp++; giveUp(); };
			UnityEngine.UI.Button giveUpButton = quit.transform.Find("Content/QuitButton").GetComponent<UnityEngine.UI.Button>();
			Assert.True(giveUpButton.Press());
			// The second press's result isn't checked; only that it gives up no more.
			giveUpButton.Press();
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map && DialogManager.Instance.IsActiveUI("MapHUD"), 10f));
			// 5 − 1: only the give-up cost a life, not the backed-out first quit.
			Assert.Equal(4, Inventory.Instance.CountOf(RCRID.Life));
			Assert.Equal(1, gaveUp);
		}

		// Out of lives, PLAY offers more lives instead of the level.
		[Fact]
		public void WithoutLivesPlayOffersMoreLives()
		{
			StartAndPlay();
			// All 5 lives spent, so PLAY can't start the level.
			Inventory.Spend(RCRID.Life, 5);
			PreGameController pre = OpenPreGame(1);
			Assert.True(pre.ButtonPlay.Press());
			Assert.NotNull(DialogManager.Instance.GetActiveDialog<MoreLivesController>("MoreLivesDialog"));
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
		}

		// On the event map, an open level's marker opens the pre-game dialog for that event level.
		// L7: the event's lesson shows, page by page, before its first level begins; once seen, not again.
		[Fact]
		public void AnEventLevelsPreGameDialogComesFromTheEventMapAndItsLessonShowsOnce()
		{
			PublishEvent(EpisodeType.Completion, 1, LessonType.HowToPlay);
			StartAndPlay();
			EpisodeMapManager map = ShowEventMap();
			Touch(map.Levels[0]);
			PreGameController pre = DialogManager.Instance.GetActiveDialog<PreGameController>("PreGameDialog");
			Assert.NotNull(pre);
			Assert.Equal(501, pre.LevelID);
			Assert.Equal("LEVEL 1", pre.LevelTitle.text);
			Assert.Equal("SPRING\nEVENT", pre.EventTitle.text);
			Assert.True(RunRealTime(() => pre.IsEntered, 3f));
			Assert.True(pre.ButtonPlay.Press());

			Assert.True(RunRealTime(() => LessonManager.Instance.IsActive, 20f));
			Lesson lesson = Object.FindObjectOfType<Lesson>();
			Assert.Equal("Swipe a tile to match three or more of a colour.", lesson.Messages[1].text);
			// A second of real time: the state stays Transition while the lesson is up.
			RunRealTime(() => false, 1f);
			Assert.Equal(GameState.Transition, Game.Instance.CurrentState);
			Assert.True(lesson.transform.Find("Panel/RightButton").GetComponent<UnityEngine.UI.Button>().Press());
			Assert.Equal("Letters found on the board fill in the quote.\nSolve it to win!", lesson.Messages[1].text);
			Assert.True(lesson.CancelButton.GetComponent<UnityEngine.UI.Button>().Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 5f));
			Assert.Equal(LevelSource.Episode, Game.Instance.CurrentLevel.Source);

			// Giving up returns to the event map so the same level can be opened again.
			Game.Instance.CurrentLevel.LevelGiveUp(true);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD") is MapHudController hud && hud.BackToMap.activeSelf, 10f));
			Touch(Object.FindObjectOfType<EpisodeMapManager>().Levels[0]);
			pre = DialogManager.Instance.GetActiveDialog<PreGameController>("PreGameDialog");
			Assert.True(RunRealTime(() => pre.IsEntered, 3f));
			Assert.True(pre.ButtonPlay.Press());
			// Waits for either, so a lesson shown a second time fails at once instead of timing
			// out.
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level || LessonManager.Instance.IsActive, 20f));
			Assert.False(LessonManager.Instance.IsActive);
		}
	}
}
