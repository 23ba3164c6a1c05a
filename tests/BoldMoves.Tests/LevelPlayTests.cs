using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// L1-L7: levels played as a player plays them, from the map, against the stand-in server.
	public class LevelPlayTests : EngineTest
	{
		readonly GameServer.Server mServer;

		public LevelPlayTests()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			string resources = Path.Combine(DataFolder, "cdn-resources");
			Directory.CreateDirectory(Path.Combine(resources, "Data"));
			foreach (string file in Directory.GetFiles(Path.Combine(Resources.Root, "Data")))
				File.Copy(file, Path.Combine(resources, "Data", Path.GetFileName(file)));
			mServer = new GameServer.Server(port, Path.Combine(DataFolder, "server"), resources);
			string url = "http://127.0.0.1:" + port + "/";
			Environment.SetEnvironmentVariable(REST.Restful.kServerUrlSetting, url);
			Globals.URL = url;
			Globals.AssetURL = url + "AssetBundles/android_";
			UnityEngine.Random.InitState(7);
			// The resource pools of a game started before hold objects of its (gone) scene.
			typeof(ResourceManager).GetField("_instance", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
		}

		public override void Dispose()
		{
			mServer.Dispose();
			base.Dispose();
		}

		// The game started from its Main prefab, on the map.
		static void StartGameToMap()
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Objects/Main")).name = "Main";
			FrameLoop.Step(FrameLoop.kFrameTime);
			InitManager init = GameControl.Instance.Init;
			Assert.True(RunRealTime(() => init.Initialized, 30f), init.GetLog());
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
		}

		// A level of the levels data, as the pre-game dialog starts it.
		static Level PlayLevel(long id)
		{
			int index = Game.Instance.FullLevelsData.LevelsList.FindIndex(l => l.ID == id);
			Game.Instance.TransitionToLevel(index, false);
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Level, 10f), "level " + id + " did not reach play");
			return Game.Instance.CurrentLevel;
		}

		static Vector2 ScreenPoint(Vector3 world)
		{
			return CameraManager.Instance.GetCamera("Game").WorldToScreenPoint(world);
		}

		// A touch on the solve button, as the input sends it.
		static void TouchSolveButton(Level level)
		{
			Vector3 at = level.SolveButton.transform.position + Vector3.up * (level.SolveButton.LockContainer.GetComponent<SpriteRenderer>().sprite.bounds.max.y * level.SolveButton.transform.localScale.x);
			Signal.Send(SigType.TouchDown, ScreenPoint(at));
			Signal.Send(SigType.Click, ScreenPoint(at));
		}

		static bool PressKey(LetterType letter)
		{
			return FindButton("SolveHUD/Keyboard/Key_" + letter).Press();
		}

		static Button FindButton(string path)
		{
			Transform t = SceneManager.Instance.UIParent.transform.Find(path);
			Assert.True(t != null, "no " + path);
			return t.GetComponent<Button>();
		}

		[Fact]
		public void ALevelStartedFromTheMapReachesPlay()
		{
			StartGameToMap();
			Level level = PlayLevel(1);

			Assert.Equal(Level.kPlaying, level.LevelState);
			Assert.NotNull(DialogManager.Instance.GetActiveDialog<GameHudController>("GameHUD"));
			Assert.Null(DialogManager.Instance.GetActiveDialog("DarkenDialog"));
			for (int i = 0; i < level.Board.Grid.Size; i++)
				Assert.NotNull(level.Board.Grid.GetGameTileAt(i));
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
			foreach (LetterType letter in GameUtils.GetUniqueLetters(level.Quote.Data))
				Assert.True(PressKey(letter));

			Assert.True(level.Goals.LevelWon);
			Assert.True(RunRealTime(() => level.Goals.MovesRemaining == 0 && FindButton("GameHUD/EndButtons/MapButton").gameObject.activeInHierarchy, 10f));
			int score = level.CurrentScore;
			Assert.True(score >= 20 * 500, "score " + score);
			Assert.Equal(score, SaveUtils.GetLevelSaveData(1).Score);
			Assert.Equal(3, SaveUtils.GetLevelSaveData(1).StarCount);
			Assert.Equal(1, SaveUtils.GetAttempts(1));

			Assert.True(FindButton("GameHUD/EndButtons/MapButton").Press());
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map && Game.Instance.BoardSettled, 5f));
			Assert.Null(Game.Instance.CurrentLevel);
			Assert.Null(DialogManager.Instance.GetActiveDialog("GameHUD"));
			Assert.Equal(2, Game.Instance.Progress.CurrentActiveLevel);
		}
	}
}
