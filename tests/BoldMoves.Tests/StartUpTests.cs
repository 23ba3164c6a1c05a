using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// S1: the game started as a player starts it, from its Main prefab, against the stand-in server.
	public class StartUpTests : OnlineGameTest
	{
		// The game from its Main prefab, its first frame run: start-up has begun.
		static InitManager Launch()
		{
			// The clone is renamed "Main" because Instantiate appends "(Clone)", and the
			// boot-scene test finds the game object by that exact name.
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Objects/Main")).name = "Main";
			// One frame runs the prefab's start-up, so GameControl.Instance and its Init exist
			// when they are read.
			FrameLoop.Step(FrameLoop.kFrameTime);
			return GameControl.Instance.Init;
		}

		[Fact]
		public void StartUpFromTheMainPrefabReachesTheMap()
		{
			InitManager init = Launch();
			// The intro dialog is taken while start-up is still running, so its texts can be
			// checked once start-up ends.
			IntroScreenController intro = DialogManager.Instance.GetActiveDialog<IntroScreenController>("IntroScreenDialog");
			Assert.NotNull(intro);

			// If the wait times out, the init log is the failure message.
			Assert.True(RunRealTime(() => init.Initialized, 30f), init.GetLog());
			FrameLoop.Step(FrameLoop.kFrameTime);

			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
			Assert.True(AccountManager.Instance.IsLoggedIn);
			Assert.Equal(DataSource.Internet, DataManager.Instance.GetDataSource(DataType.Levels));
			Assert.Equal(1, Game.Instance.Progress.CurrentActiveLevel);
			Assert.Equal("Starting", intro.PhaseText.text);
			Assert.Equal("100%", intro.PercentText.text);
			Assert.True(intro.PlayButton.Press());
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.Null(DialogManager.Instance.GetActiveDialog("IntroScreenDialog"));
		}

		// A start-up step that fails (the levels published without their levels) stops start-up and
		// shows the init log.
		[Fact]
		public void AFailedStartUpStepShowsTheInitLog()
		{
			// A levels file with a version but no LevelsList makes the core-data step fail.
			Publish("Data/Levels.json", "{ \"Version\": 2 }");
			InitManager init = Launch();

			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("InitLogDialog") != null, 30f), init.GetLog());
			// Half a second more shows that start-up stays stopped and does not finish late.
			RunRealTime(() => false, 0.5f);

			Assert.False(init.Initialized);
			InitLogController log = DialogManager.Instance.GetActiveDialog<InitLogController>("InitLogDialog");
			Assert.Contains("LoadCoreData Failed StartUp - Initialization Cannot continue.", log.Log.text);
			Assert.NotEqual(GameState.Map, Game.Instance.CurrentState);
		}

		// S9: the boot scene's loading screen loads the Main scene and lets it in once it is ready.
		[Fact]
		public void TheBootSceneLoadsTheMainScene()
		{
			var boot = new GameObject("IntroLoading");
			// The object is inactive while the text fields are set, so the screen's Awake and
			// OnEnable run only once both fields are there.
			boot.SetActive(false);
			IntroLoadingScreen screen = boot.AddComponent<IntroLoadingScreen>();
			screen.TextLoading = new GameObject("TextLoading").AddComponent<Text>();
			screen.TextPercent = new GameObject("TextPercent").AddComponent<Text>();
			boot.SetActive(true);

			Assert.True(RunRealTime(() => GameObject.Find("Main") != null, 2f));
			Assert.NotNull(GameObject.Find("Main").GetComponent<GameControl>());
		}
	}
}
