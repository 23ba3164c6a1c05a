using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// S1: the game started as a player starts it, from its Main prefab, against the stand-in server.
	public class StartUpTests : EngineTest
	{
		readonly int mPort;
		readonly GameServer.Server mServer;
		readonly string mResources;

		public StartUpTests()
		{
			mPort = FreePort();
			mResources = Path.Combine(DataFolder, "cdn-resources");
			Directory.CreateDirectory(Path.Combine(mResources, "Data"));
			foreach (string file in Directory.GetFiles(Path.Combine(Resources.Root, "Data")))
				File.Copy(file, Path.Combine(mResources, "Data", Path.GetFileName(file)));
			mServer = new GameServer.Server(mPort, Path.Combine(DataFolder, "server"), mResources);
			string url = "http://127.0.0.1:" + mPort + "/";
			Environment.SetEnvironmentVariable(REST.Restful.kServerUrlSetting, url);
			Globals.URL = url;
			Globals.AssetURL = url + "AssetBundles/android_";
		}

		public override void Dispose()
		{
			mServer.Dispose();
			base.Dispose();
		}


		static InitManager StartGame()
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Objects/Main")).name = "Main";
			FrameLoop.Step(FrameLoop.kFrameTime);
			return GameControl.Instance.Init;
		}

		[Fact]
		public void StartUpFromTheMainPrefabReachesTheMap()
		{
			InitManager init = StartGame();
			IntroScreenController intro = DialogManager.Instance.GetActiveDialog<IntroScreenController>("IntroScreenDialog");
			Assert.NotNull(intro);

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
			File.WriteAllText(Path.Combine(mResources, "Data", "Levels.json"), "{ \"Version\": 2 }");
			InitManager init = StartGame();

			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("InitLogDialog") != null, 30f), init.GetLog());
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
