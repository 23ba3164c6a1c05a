/*
 * Plays whole levels through the game's own input and UI paths and checks level state, scores,
 * saves, inventory and dialogs. StartGameToMap puts the game on the map. PlayLevel or PlayBoard
 * then starts a level and waits, with frames paced in real time, until the game state is Level.
 * Swipe, TouchSolveButton and PressKey feed moves, the solve button and solve-keyboard letters,
 * and FindButton reaches buttons of the dialogs under the UI parent. PlayBoard appends a LevelData
 * built from character rows to the loaded levels list, so it needs the game already started. Steps
 * that animate over frames are awaited with RunRealTime and a time limit.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// L1-L7: levels played as a player plays them, from the map, against the stand-in server.
	public class LevelPlayTests : OnlineMapTest
	{
		// New accounts have gems enough for one more solve.
		public LevelPlayTests() : base(30)
		{
			// Seeding UnityEngine.Random makes anything the game draws from it come out the same
			// in each run.
			UnityEngine.Random.InitState(7);
		}

		// The game started from its Main prefab, on the map.
		void StartGameToMap()
		{
			StartGame();
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
		}

		// A level of the levels data, as the pre-game dialog starts it.
		static Level PlayLevel(long id)
		{
			// TransitionToLevel takes a position in LevelsList, not an id, so the id is first
			// turned into its index; FindIndex gives -1 for an id not in the list.
			int index = Game.Instance.FullLevelsData.LevelsList.FindIndex(l => l.ID == id);
			Game.Instance.TransitionToLevel(index, false);
			// The transition takes several frames; RunRealTime pumps them for up to ten seconds,
			// and the failure message names the level.
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 10f), "level " + id + " did not reach play");
			return Game.Instance.CurrentLevel;
		}

		// A touch on the solve button, as the input sends it.
		static void TouchSolveButton(Level level)
		{
			// The touch is aimed above the button's position by the top of the lock sprite's
			// bounds times the button's x scale: with a bounds top of 0.5 and a scale of 2, the
			// point is one unit up.
			Vector3 at = level.SolveButton.transform.position + Vector3.up * (level.SolveButton.LockContainer.GetComponent<SpriteRenderer>().sprite.bounds.max.y * level.SolveButton.transform.localScale.x);
			// TouchDown and then Click are sent directly as signals, at the screen point the Game
			// camera gives, without stepping a frame.
			Signal.Send(SigType.TouchDown, ScreenPoint(at));
			Signal.Send(SigType.Click, ScreenPoint(at));
		}

		/// <summary>
		/// Key buttons are children of the SolveHUD dialog named Key_ plus the letter's enum name,
		/// such as Key_Q.
		/// </summary>
		static bool PressKey(LetterType letter)
		{
			return FindButton("SolveHUD/Keyboard/Key_" + letter).Press();
		}

		static Button FindButton(string path)
		{
			// Paths are relative to the UI parent, so the first segment is a dialog's object name,
			// as in GameHUD/EndButtons/MapButton; a missing path fails the test with that path
			// before GetComponent runs.
			Transform t = SceneManager.Instance.UIParent.transform.Find(path);
			Assert.True(t != null, "no " + path);
			return t.GetComponent<Button>();
		}


		// A level of the test's own: rows of squares (R Y G B P a colour, F a dormant fire fly,
		// f a lit one, # a rock, . a hole, I a letter drop item), added to the levels in play and started.
		static Level PlayBoard(string[] rows, int moves, params ObjectiveData[] objectives)
		{
			// The id is 900 plus the list's current count, so boards added in one test get 900,
			// 901 and so on as the list grows. Width is the first row's length and height the
			// number of rows, so all rows must be equally long. The grid starts empty and is
			// filled below.
			var data = new LevelData(900 + Game.Instance.FullLevelsData.LevelsList.Count, "Test", LevelModeType.Normal, rows[0].Length, rows.Length, new List<GameTileData>(), new List<ObjectiveData>(objectives), new List<int> { 100, 200, 300 });
			// Moves is set after construction and so overrides what the constructor put there.
			data.GamePlay.Moves = moves;
			// Rows are read top to bottom and left to right, so a square's index is row × width +
			// column: in kFireFlyBoard the F at row 2, column 1 is 11 and the f is 12, the squares
			// later checked for fire flies.
			foreach (string row in rows)
				foreach (char c in row)
				{
					var square = new GameTileData();
					switch (c)
					{
						// Fire flies and rocks set only the board layer and its ObstacleSettings;
						// the square's Tile keeps its default.
						case 'F': square.Board = BoardTileType.FireFly; square.ObstacleSettings = 1; break;
						case 'f': square.Board = BoardTileType.FireFly; square.ObstacleSettings = 2; break;
						case '#': square.Board = BoardTileType.Block; square.ObstacleSettings = 1; break;
						case '.': square.Board = BoardTileType.Empty; break;
						case 'I': square.Tile = GameTileType.Item; break;
						// Any other character goes through ColorName, which falls back to Purple,
						// so P and any unknown character both give a purple tile.
						default: square.Tile = Utils.ParseEnum<GameTileType>(ColorName(c), false); break;
					}
					data.Grid.Add(square);
				}
			// The level stays in the shared list for the rest of the test, which is why later
			// boards get higher ids.
			Game.Instance.FullLevelsData.LevelsList.Add(data);
			return PlayLevel(data.ID);
		}

		static string ColorName(char c)
		{
			switch (c)
			{
				case 'R': return "Red";
				case 'Y': return "Yellow";
				case 'G': return "Green";
				case 'B': return "Blue";
				default: return "Purple";
			}
		}

		// The player's swipe from a square: a finger put on it, moved (screen up is the board's up)
		// and lifted, a frame each.
		static void Swipe(Level level, int index, Vector2 screenDirection)
		{
			// The swipe starts on the square's world position as the Game camera shows it.
			Vector2 from = ScreenPoint(level.Board.Grid.GetPositionOf(index));
			TouchScreen.Press(from);
			FrameLoop.Step(FrameLoop.kFrameTime);
			// The finger moves 40 pixels in the given direction. Down, move and lift each get
			// their own frame, so input sees them in separate updates.
			TouchScreen.Press(from + screenDirection * 40f);
			FrameLoop.Step(FrameLoop.kFrameTime);
			TouchScreen.Release();
			FrameLoop.Step(FrameLoop.kFrameTime);
		}

		// Yellows at 15 and 16; the yellow at 22 swiped up to 17 makes three under the fire flies.
		static readonly string[] kFireFlyBoard =
		{
			"RYGBP",
			"GBPRY",
			"PFfGB",
			"YYBPR",
			"BPYYG",
		};

		[Fact]
		public void ALevelStartedFromTheMapReachesPlay()
		{
			StartGameToMap();
			Level level = PlayLevel(1);

			// Reaching GameState.Level is not enough: the level's own state must also be kPlaying.
			Assert.Equal(Level.kPlaying, level.LevelState);
			Assert.NotNull(DialogManager.Instance.GetActiveDialog<GameHudController>("GameHUD"));
			Assert.Null(DialogManager.Instance.GetActiveDialog("DarkenDialog"));
			for (int i = 0; i < level.Board.Grid.Size; i++)
				Assert.NotNull(level.Board.Grid.GetGameTileAt(i));
			// Level 1's data gives 20 moves. Its phrase has 19 letters without spaces, so Letters
			// holds one entry per letter and none for spaces.
			Assert.Equal(20, level.Goals.MovesRemaining);
			Assert.Equal("WELL BEGUN IS HALF DONE".Replace(" ", "").Length, level.Quote.Letters.Count);
			Assert.True(level.Board.HasPossibleMove());
		}

		[Fact]
		public void SolvingThePhraseCompletesTheLevelAndSavesItsScore()
		{
			StartGameToMap();
			Level level = PlayLevel(1);

			TouchSolveButton(level);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 2f));
			Assert.True(level.Solving);
			// One press per distinct letter of the phrase is enough to solve it.
			foreach (LetterType letter in GameUtils.GetUniqueLetters(level.Quote.Data))
				Assert.True(PressKey(letter));

			// The win is set as soon as the last key is pressed, with no frame stepped.
			Assert.True(level.Goals.LevelWon);
			// The wait holds until the remaining moves have run down to zero and the map button
			// shows; the score check then expects at least 500 for each of the 20 moves, 10000 in
			// all.
			Assert.True(RunRealTime(() => level.Goals.MovesRemaining == 0 && FindButton("GameHUD/EndButtons/MapButton").gameObject.activeInHierarchy, 10f));
			int score = level.CurrentScore;
			Assert.True(score >= 20 * 500, "score " + score);
			Assert.Equal(score, SaveUtils.GetLevelSaveData(1).Score);
			Assert.Equal(3, SaveUtils.GetLevelSaveData(1).StarCount);
			Assert.Equal(1, SaveUtils.GetAttempts(1));

			Assert.True(FindButton("GameHUD/EndButtons/MapButton").Press());
			// BoardSettled is also awaited so the map has finished moving before its markers are
			// read.
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map && Game.Instance.BoardSettled, 5f));
			Assert.Null(Game.Instance.CurrentLevel);
			Assert.Null(DialogManager.Instance.GetActiveDialog("GameHUD"));
			// Winning level 1 makes level 2 the active level and unlocks its marker.
			Assert.Equal(2, Game.Instance.Progress.CurrentActiveLevel);
			Assert.False(Game.Instance.CurrentMapManager.GetMarker(2).Locked);
		}

		// E4: the shipped rate data asks once a few levels are won (two): the player likes the game and
		// is sent to rate it in the store; then the way back to the map goes on.
		[Fact]
		public void WinningAFewLevelsAsksForARating()
		{
			StartGameToMap();
			// Level 2, to be solved with no objectives first.
			int index = Game.Instance.FullLevelsData.LevelsList.FindIndex(l => l.ID == 2);
			LevelData solveOnly = new LevelData(Game.Instance.FullLevelsData.LevelsList[index]);
			solveOnly.Objectives.Clear();
			Game.Instance.FullLevelsData.LevelsList[index] = solveOnly;
			for (long id = 1; id <= 2; id++)
			{
				Level level = PlayLevel(id);
				TouchSolveButton(level);
				Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 2f));
				foreach (LetterType letter in GameUtils.GetUniqueLetters(level.Quote.Data))
					Assert.True(PressKey(letter));
				Assert.True(RunRealTime(() => FindButton("GameHUD/EndButtons/MapButton").gameObject.activeInHierarchy, 10f));
				Assert.True(FindButton("GameHUD/EndButtons/MapButton").Press());
				// RunRealTime returning false means no prompt came. After level 1 the prompt must
				// not appear within three seconds, and after level 2 it must appear within ten.
				Assert.Equal(id == 2, RunRealTime(() => DialogManager.Instance.GetActiveDialog("RateFirstDialog") != null, id == 2 ? 10f : 3f));
			}

			Assert.True(FindButton("RateFirstDialog/Content/YesButton").Press());
			Assert.Equal(Translator.Instance.GetCopy("rate_ask_store"), SceneManager.Instance.UIParent.transform.Find("RateSecondDialog/Content/Message").GetComponent<Text>().text);
			Assert.True(FindButton("RateSecondDialog/Content/YesButton").Press());
			// The last URL opened is the tuning's rate URL.
			Assert.Equal(Game.Instance.Tuning.URL.RateURL, Application.OpenedURLs[Application.OpenedURLs.Count - 1]);
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map, 5f));
		}

		// E4: a prompt shown without a check of the conditions takes the answer; a quote shared in an
		// earlier run still counts for the prompt after a restart.
		[Fact]
		public void AQuoteSharedInAnEarlierRunCountsForTheRatePrompt()
		{
			// Publishes a rate file with a single condition, one persistently shared quote, before
			// the game starts.
			Publish("Rate.json", Newtonsoft.Json.Linq.JObject.Parse("{ \"Version\": 2, \"Conditions\": [ { \"ID\": 3, \"Criteria\": { \"SharedQuotePersistent\": 1 } } ] }"));
			StartGameToMap();
			// ShowRateAppPrompt opens the prompt without checking conditions, and the yes answer
			// is then given.
			RateAppManager.Instance.ShowRateAppPrompt();
			Assert.True(FindButton("RateFirstDialog/Content/YesButton").Press());
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("RateFirstDialog") == null, 3f));
			Signal.Send(SigType.SharedQuote, 6L);
			RestartGame();
			// The check runs only after the restart, so the prompt opening shows that the share
			// from the earlier run was kept.
			RateAppManager.Instance.CheckShowRatePrompt();
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("RateFirstDialog") != null, 5f));
		}

		[Fact]
		public void AWrongLetterInTheSolveEndsTheLevelWhenThePlayerQuits()
		{
			StartGameToMap();
			// The life count is read before the level so the loss can be measured.
			int lives = Inventory.Instance.CountOf(RCRID.Life);
			Level level = PlayLevel(1);
			TouchSolveButton(level);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 2f));

			// The phrase has no Q, so the key opens the continue dialog, locks the level and
			// disables the Q key.
			Assert.True(PressKey(LetterType.Q));
			SolveContinueController dialog = DialogManager.Instance.GetActiveDialog<SolveContinueController>("SolveContinueDialog");
			Assert.NotNull(dialog);
			Assert.Equal("NO LETTER 'Q'", dialog.TitleText.text);
			Assert.Equal("25", dialog.CostText.text);
			Assert.True(level.Locked);
			Assert.False(FindButton("SolveHUD/Keyboard/Key_Q").interactable);

			// Quit is pressed only once the dialog has finished entering.
			Assert.True(RunRealTime(() => dialog.IsEntered, 3f));
			Assert.True(FindButton("SolveContinueDialog/Content/QuitButton").Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map, 3f));
			Assert.Null(Game.Instance.CurrentLevel);
			Assert.Equal(Level.kFailed, level.LevelState);
			Assert.Equal(1, SaveUtils.GetAttempts(1));
			Assert.Equal(0, SaveUtils.GetLevelSaveData(1).Score);
			// One life is lost, but the count does not go below zero: with no lives it stays 0.
			Assert.Equal(Math.Max(0, lives - 1), Inventory.Instance.CountOf(RCRID.Life));
			// A lost level 1 leaves the active level at 1.
			Assert.Equal(1, Game.Instance.Progress.CurrentActiveLevel);
		}

		[Fact]
		public void AnotherSolveBoughtWithGemsLetsThePlayerGoOn()
		{
			StartGameToMap();
			Level level = PlayLevel(1);
			TouchSolveButton(level);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 2f));
			// Z is also absent from the phrase.
			Assert.True(PressKey(LetterType.Z));
			SolveContinueController dialog = DialogManager.Instance.GetActiveDialog<SolveContinueController>("SolveContinueDialog");
			Assert.True(RunRealTime(() => dialog.IsEntered, 3f));

			Assert.True(FindButton("SolveContinueDialog/Content/ContinueButton").Press());
			Assert.True(RunRealTime(() => level.SolveContinueCount == 1, 10f));
			Assert.False(level.Locked);
			Assert.True(level.Solving);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveContinueDialog") == null, 3f));
			// The account starts with 30 gems and the continue costs 25, leaving 5.
			Assert.Equal(5, Inventory.Instance.CountOf(RCRID.Gem));

			foreach (LetterType letter in GameUtils.GetUniqueLetters(level.Quote.Data))
				PressKey(letter);
			Assert.True(level.Goals.LevelWon);
		}

		[Fact]
		public void AMatchNextToTheLastDormantFireFlyLightsAndCollectsThemAll()
		{
			StartGameToMap();
			bool met = false;
			Callback onMet = () => met = true;
			// Amount is 2, but the target is 1 because the board has one dormant F and one lit f;
			// TotalCount counts both.
			Level level = PlayBoard(kFireFlyBoard, 10, new ObjectiveData { Type = ObjectiveType.FireFly, Amount = 2 });
			Signal.AddListener(SigType.Match3ObjectivesMet, onMet);
			Assert.Equal(1, level.Goals.Objectives[ObjectiveType.FireFly].Target);
			Assert.Equal(2, level.FireFlies.TotalCount);

			// Index 22 is the yellow in row 4, column 2. Moving it up to 17 makes yellows at 15,
			// 16 and 17, directly under the fire flies at 11 and 12.
			Swipe(level, 22, Vector2.up);

			// One move is spent: 10 becomes 9.
			Assert.Equal(9, level.Goals.MovesRemaining);
			Assert.True(level.LevelScore.TotalScore >= 30);
			Assert.True(RunRealTime(() => met, 5f), "objective not met");
			Assert.True(level.Goals.Objectives[ObjectiveType.FireFly].Complete);
			// Lighting the last dormant fly collects both flies, so neither square keeps an
			// obstacle.
			Assert.Null(level.Board.Grid.GetObstacleTileAt(11));
			Assert.Null(level.Board.Grid.GetObstacleTileAt(12));
			Assert.True(RunRealTime(() => Game.Instance.BoardSettled, 3f));
			// Once the board settles, tiles fill the squares the flies left.
			Assert.NotNull(level.Board.Grid.GetGameTileAt(11));
			Assert.NotNull(level.Board.Grid.GetGameTileAt(12));
			Assert.True(level.LevelScore.TotalScore >= 30 + 100, "score " + level.LevelScore.TotalScore);
			Signal.RemoveListener(SigType.Match3ObjectivesMet, onMet);
		}

		[Fact]
		public void ASwapThatMatchesNothingIsNoMove()
		{
			StartGameToMap();
			Level level = PlayBoard(kFireFlyBoard, 10, new ObjectiveData { Type = ObjectiveType.FireFly, Amount = 2 });
			GameTile red = level.Board.Grid.GetGameTileAt(0);

			// Moving the red at 0 right onto the yellow at 1 makes no line of three.
			Swipe(level, 0, Vector2.right);

			Assert.Equal(10, level.Goals.MovesRemaining);
			// The same tile object is still at 0, no move is spent and no score is added, so the
			// swap was undone.
			Assert.Same(red, level.Board.Grid.GetGameTileAt(0));
			Assert.Equal(0, level.LevelScore.TotalScore);
		}

		[Fact]
		public void MatchedLetterTilesFillInTheQuote()
		{
			StartGameToMap();
			Level level = PlayBoard(kFireFlyBoard, 10, new ObjectiveData { Type = ObjectiveType.FireFly, Amount = 2 });
			Assert.Equal("BOLD MOVES", (string)level.Quote);
			// The letter O goes on the yellow at 15, one of the three the swipe matches.
			level.Board.Grid.GetGameTileAt(15).SetLetter(LetterType.O);
			Assert.True(level.Quote.IsAvailable(LetterType.O));

			Swipe(level, 22, Vector2.up);

			Assert.False(level.Quote.IsAvailable(LetterType.O));
			Assert.False(level.Quote.IsUntried(LetterType.O));
			// Both O's of the phrase are revealed; unrevealed letters show as underscores and the
			// space is kept.
			Assert.Equal("_O__ _O___", level.Quote.Shown);
			// The score is at least 30 for the match plus 50 for each of the two O's filled in.
			Assert.True(level.LevelScore.TotalScore >= 30 + 2 * 50, "score " + level.LevelScore.TotalScore);
		}

		[Fact]
		public void OutOfMovesWithTheObjectivesUnmetTheLevelIsLost()
		{
			StartGameToMap();
			// The board has three reds and only one move, so 30 reds cannot be collected.
			Level level = PlayBoard(kFireFlyBoard, 1, new ObjectiveData { Type = ObjectiveType.CollectRed, Amount = 30 });

			Swipe(level, 22, Vector2.up);

			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map, 5f));
			Assert.Equal(Level.kFailed, level.LevelState);
			// The attempt is saved under the test board's own id.
			Assert.Equal(1, SaveUtils.GetAttempts(level.Data.ID));
		}

		// L1: a lost event level counts its try under its index in the event, not its level id.
		[Fact]
		public void ALostEventLevelCountsItsTryInTheEvent()
		{
			PublishEvent(EpisodeType.Completion);
			StartGameToMap();
			Game.Instance.TransitionToLevel(10001, true);
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 10f));
			Game.Instance.CurrentLevel.LevelGiveUp(true);
			Assert.Equal(1, SaveUtils.GetAttempts(10001));
			Assert.Equal(0, SaveUtils.GetAttempts(501));
		}

		// L5: with every fire fly lit from the start there is nothing to collect: the solve button is open.
		[Fact]
		public void WithEveryFireFlyLitTheSolveButtonIsOpen()
		{
			StartGameToMap();
			// Every F becomes f, so both flies start lit.
			Level level = PlayBoard(Array.ConvertAll(kFireFlyBoard, r => r.Replace('F', 'f')), 10, new ObjectiveData { Type = ObjectiveType.FireFly, Amount = 2 });
			TouchSolveButton(level);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 2f));
		}

		[Fact]
		public void OutOfMovesWithTheObjectivesMetThePlayerSolvesWithNoWayBack()
		{
			StartGameToMap();
			// The single move lights the last fly and meets the objective, using up the moves.
			Level level = PlayBoard(kFireFlyBoard, 1, new ObjectiveData { Type = ObjectiveType.FireFly, Amount = 2 });

			Swipe(level, 22, Vector2.up);

			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 5f));
			Assert.True(level.Solving);
			// The board button is hidden, so the player cannot go back from solving to the board.
			Assert.False(SceneManager.Instance.UIParent.transform.Find("SolveHUD/BoardButton").gameObject.activeSelf);
			Assert.Equal(Level.kPlaying, level.LevelState);
		}

		// L1: the top corners of level 2 are holes: the columns under them are fed by their spawners,
		// so after every move every square of the board holds a tile.
		[Fact]
		public void Level2PlayedForFortyMovesKeepsEverySquareFilled()
		{
			StartGameToMap();
			Level level = PlayLevel(2);
			// Forty moves are set so the loop can play forty whatever the level's data gives.
			level.Goals.MovesRemaining = 40;
			for (int move = 1; move <= 40; move++)
			{
				int index;
				Direction direction;
				Assert.True(level.Board.FindPossibleMove(out index, out direction));
				// A horizontal move is played as a swipe to the right and any other as a swipe
				// down the screen.
				Swipe(level, index, direction.x != 0 ? Vector2.right : -Vector2.up);
				Assert.True(RunRealTime(() => Game.Instance.BoardSettled, 5f));
				Assert.Equal(40 - move, level.Goals.MovesRemaining);
				for (int i = 0; i < level.Board.Grid.Size; i++)
					Assert.True(!level.Board.Grid.IsPlayable(i) || level.Board.Grid.GetGameTileAt(i) != null, "square " + i + " empty after move " + move);
			}
		}

		[Fact]
		public void ASpeedLevelIsCountedInAndRunsOnTheClock()
		{
			StartGameToMap();
			int index = Game.Instance.FullLevelsData.LevelsList.FindIndex(l => l.ID == 5);
			Game.Instance.TransitionToLevel(index, false);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("Countdown_UI") != null, 5f));
			// Level 5 shows its countdown before play, so the state is not yet Level.
			Assert.NotEqual(GameState.Level, Game.Instance.CurrentState);

			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 6f));
			Level level = Game.Instance.CurrentLevel;
			Assert.Equal(90, level.Goals.SecondsLeft);
			// A condition that never holds makes RunRealTime run the full 1.5 seconds of frames.
			RunRealTime(() => false, 1.5f);
			Assert.True(level.Goals.SecondsLeft < 90);
			Assert.Null(DialogManager.Instance.GetActiveDialog("Countdown_UI"));
			// On a timed level the HUD's moves text shows the seconds left.
			Assert.Equal(level.Goals.SecondsLeft.ToString(), DialogManager.Instance.GetActiveDialog<GameHudController>("GameHUD").MovesText.text);
		}

		[Fact]
		public void TheLevelsSceneWavesAndGoesWithTheLevel()
		{
			StartGameToMap();
			PlayLevel(1);
			GameObject scene = GameObject.Find("GrassEnvironment");
			Assert.NotNull(scene);
			WaveBreakEffect waves = scene.GetComponentInChildren<WaveBreakEffect>();
			float start = waves.ControlObject.transform.localPosition.x;
			// The wave object's local x must grow within eight seconds.
			Assert.True(RunRealTime(() => waves.ControlObject.transform.localPosition.x > start, 8f));

			Game.Instance.TransitionToMap(false, 0);
			// One frame after the transition, the level's scene is gone.
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.Null(GameObject.Find("GrassEnvironment"));
		}

		[Fact]
		public void AnUnknownLevelIndexStaysOnTheMap()
		{
			StartGameToMap();
			// 99 is taken as an index; with no level there, the game stays on the map.
			Game.Instance.TransitionToLevel(99, false);
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
			Assert.Null(Game.Instance.CurrentLevel);
		}

		[Fact]
		public void WinningTheLastLevelOfAPackShowsItsThemeAndNextPlaysOn()
		{
			StartGameToMap();
			// Level 3, to be solved with no objectives first.
			int index = Game.Instance.FullLevelsData.LevelsList.FindIndex(l => l.ID == 3);
			LevelData solveOnly = new LevelData(Game.Instance.FullLevelsData.LevelsList[index]);
			solveOnly.Objectives.Clear();
			// Every square is made Normal, so none of the level's obstacles remain.
			solveOnly.Grid.ForEach(square => { square.Board = BoardTileType.Normal; square.Rand = true; });
			Game.Instance.FullLevelsData.LevelsList[index] = solveOnly;
			Level level = PlayLevel(3);
			Assert.Equal("FORTUNE FAVORS THE BOLD", (string)level.Quote);

			TouchSolveButton(level);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("SolveHUD") != null, 2f));
			foreach (LetterType letter in GameUtils.GetUniqueLetters(level.Quote.Data))
				PressKey(letter);
			// The fireworks appear as soon as the last key is pressed.
			Assert.NotNull(GameObject.Find("FX_CelebrationFireworks"));
			Assert.True(RunRealTime(() => FindButton("GameHUD/EndButtons/NextButton").gameObject.activeInHierarchy, 10f));
			SliceCompleteController slice = DialogManager.Instance.GetActiveDialog<SliceCompleteController>("SliceCompleteDialog");
			Assert.NotNull(slice);
			Assert.Equal("HAPPINESS", slice.Title.text);
			Assert.True(RunRealTime(() => GameObject.Find("FX_CelebrationFireworks") == null, 3f), "the fireworks stay");

			Assert.True(FindButton("GameHUD/EndButtons/NextButton").Press());
			// Next starts level 4, which is in area 1.
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level && Game.Instance.CurrentLevel.Data.ID == 4, 10f));
			Assert.Equal(1, Game.Instance.CurrentArea);
			Assert.Null(DialogManager.Instance.GetActiveDialog("SliceCompleteDialog"));
			Assert.True(SaveUtils.GetAlreadyBeat(3));
		}

		[Fact]
		public void ARestartedLevelBeginsAgainOnItsScene()
		{
			StartGameToMap();
			Level first = PlayBoard(kFireFlyBoard, 10, new ObjectiveData { Type = ObjectiveType.FireFly, Amount = 2 });
			// A move is played first, so the restarted level has something to undo.
			Swipe(first, 22, Vector2.up);
			GameObject scene = GameObject.Find("GrassEnvironment");

			Game.Instance.RestartLevel(null);
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 5f));
			Level again = Game.Instance.CurrentLevel;
			Assert.NotSame(first, again);
			Assert.Equal(first.Data.ID, again.Data.ID);
			// The restart brings back 10 moves, a zero score and the dormant fly at 11.
			Assert.Equal(10, again.Goals.MovesRemaining);
			Assert.Equal(0, again.CurrentScore);
			Assert.NotNull(again.Board.Grid.GetObstacleTileAt(11));
			// The same scene object is kept across the restart.
			Assert.Same(scene, GameObject.Find("GrassEnvironment"));
			Assert.NotNull(DialogManager.Instance.GetActiveDialog<GameHudController>("GameHUD"));
		}

		[Fact]
		public void ADropItemThatFallsToTheBottomIsCollected()
		{
			StartGameToMap();
			string[] board =
			{
				"RYGBP",
				"GBPRY",
				"PRYGB",
				"YGIPR",
				"BBRBG",
			};
			Level level = PlayBoard(board, 10, new ObjectiveData { Type = ObjectiveType.DropLetter, Amount = 1 });
			// The item is at row 3, column 2, index 17.
			GameTile item = level.Board.Grid.GetGameTileAt(17);
			Assert.Equal(GameTileType.Item, item.Type);

			// Swapping the red at 22 with the blue at 23 makes blues at 20, 21 and 22. Clearing 22
			// lets the item fall into the bottom row.
			Swipe(level, 22, Vector2.right);

			// Right after the swipe, no square holds an item.
			for (int i = 0; i < level.Board.Grid.Size; i++)
				Assert.NotEqual(GameTileType.Item, level.Board.Grid.GetGameTileAt(i).Type);
			Assert.True(RunRealTime(() => level.Goals.Match3ObjectivesComplete, 3f));
		}

		// L3: a controlled drop stops at its total: three new tiles bring one item when its Max is one.
		[Fact]
		public void ControlledDropsStopAtTheirMax()
		{
			StartGameToMap();
			Level level = PlayBoard(new[] { "RYGBP", "GBPRY", "PRYGB", "YGRPR", "BBRBG" }, 10);
			// The spawn entry goes into the level's data and the level is restarted, so the new
			// run starts with it.
			level.Data.SpawnTiles.Add(new SpawnData { Type = GameTileType.Item, Active = true, Max = 1, MaxAtOnce = 3 });
			Game.Instance.RestartLevel(null);
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 5f));
			level = Game.Instance.CurrentLevel;

			// The same swap clears three tiles of the bottom row, so three new tiles drop.
			Swipe(level, 22, Vector2.right);

			Assert.True(RunRealTime(() => Game.Instance.BoardSettled, 3f));
			// Only one of the 25 squares holds an item, as Max allows.
			Assert.Equal(1, Enumerable.Range(0, 25).Count(i => level.Board.Grid.GetGameTileAt(i).Type == GameTileType.Item));
		}

		[Fact]
		public void MatchedTilesOfAnObjectivesColourCountForIt()
		{
			StartGameToMap();
			Level level = PlayBoard(kFireFlyBoard, 10, new ObjectiveData { Type = ObjectiveType.CollectYellow, Amount = 3 }, new ObjectiveData { Type = ObjectiveType.ClearRocks, Amount = 0 });
			// An objective with an amount of 0 is not added to the goals.
			Assert.False(level.Goals.Objectives.ContainsKey(ObjectiveType.ClearRocks));

			Swipe(level, 22, Vector2.up);

			Assert.True(RunRealTime(() => level.Goals.Match3ObjectivesComplete, 3f));
			// The swipe matches three yellows, which brings the yellow target from 3 to 0.
			Assert.Equal(0, level.Goals.Objectives[ObjectiveType.CollectYellow].Target);
		}

		[Fact]
		public void AClearAllObjectiveCountsItsObstaclesOnTheBoard()
		{
			StartGameToMap();
			Level level = PlayLevel(4);
			Assert.Equal(4, level.Goals.Objectives[ObjectiveType.ClearRocks].Target);
			// Square 15 holds a rock in the obstacle layer and no game tile.
			Assert.Equal(BoardTileType.Block, level.Board.Grid.GetObstacleTileAt(15).Type);
			Assert.Null(level.Board.Grid.GetGameTileAt(15));
		}
	}
}
