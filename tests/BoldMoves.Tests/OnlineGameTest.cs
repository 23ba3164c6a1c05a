using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// The game started from its Main prefab, as a player starts it, against the stand-in server
	/// (account server and CDN) started in this process on a free loopback port.
	public abstract class OnlineGameTest : EngineTest
	{
		/// <summary>
		/// Each test gets its own free port, so servers of different tests don't collide.
		/// </summary>
		protected readonly int Port = FreePort();
		protected readonly string ServerState;
		protected GameServer.Server Server;

		/// A server whose new accounts start with startGems gems.
		protected OnlineGameTest(int startGems = 0)
		{
			ServerState = Path.Combine(DataFolder, "server");
			// The server reads this when it is made, so it is set just around StartServer and
			// cleared after it; servers started later don't see it.
			Environment.SetEnvironmentVariable("BOLDMOVES_SERVER_START_GEMS", startGems.ToString());
			StartServer();
			Environment.SetEnvironmentVariable("BOLDMOVES_SERVER_START_GEMS", null);
			PointGameAt("http://127.0.0.1:" + Port + "/");
		}

		public override void Dispose()
		{
			// Server is null after StopServer, hence the null check.
			Server?.Dispose();
			Environment.SetEnvironmentVariable(REST.Restful.kServerUrlSetting, null);
			// The device's Facebook log-in, push topics and notifications end with the test.
			Facebook.Unity.FB.LogOut();
			// Copied to a list first, so unsubscribing doesn't change the collection being walked.
			foreach (string topic in new System.Collections.Generic.List<string>(Firebase.Messaging.FirebaseMessaging.Topics))
				Firebase.Messaging.FirebaseMessaging.Unsubscribe(topic);
			// Copied first for the same reason as the topics.
			foreach (LocalNotification.Scheduled notification in new System.Collections.Generic.List<LocalNotification.Scheduled>(LocalNotification.Pending))
				LocalNotification.CancelNotification(notification.Id);
			base.Dispose();
		}


		protected void StartServer()
		{
			Server = new GameServer.Server(Port, ServerState, Resources.Root);
		}

		protected void StopServer()
		{
			Server.Dispose();
			Server = null;
		}

		/// A data file as the game ships it.
		protected static string Shipped(string file)
		{
			return File.ReadAllText(Path.Combine(Resources.Root, "Data", file));
		}

		/// The server publishes a file on its CDN (path from the CDN's root, e.g. "Data/Rate.json").
		protected void Publish(string path, string text)
		{
			using (var http = new System.Net.Http.HttpClient())
				Assert.Equal(HttpStatusCode.OK, http.PutAsync(Server.BaseUrl + path, new System.Net.Http.StringContent(text, System.Text.Encoding.UTF8, "application/json")).Result.StatusCode);
		}

		/// Points the account server and the CDN at a URL, as the host does.
		protected static void PointGameAt(string url)
		{
			Environment.SetEnvironmentVariable(REST.Restful.kServerUrlSetting, url);
			Globals.URL = url;
			Globals.AssetURL = url + "AssetBundles/android_";
		}

		/// Starts the game, as a new run of the app, and runs it until start-up is over.
		protected InitManager StartGame()
		{
			// Forgetting the singletons makes the new Main build fresh managers, as a new run of
			// the app would.
			ForgetSingletons();
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Game/Objects/Main")).name = "Main";
			// One frame lets Main's components start, so GameControl.Instance.Init exists below.
			FrameLoop.Step(FrameLoop.kFrameTime);
			InitManager init = GameControl.Instance.Init;
			// Up to 30 seconds of real time; on failure the init log is the message.
			Assert.True(RunRealTime(() => init.Initialized, 30f), init.GetLog());
			FrameLoop.Step(FrameLoop.kFrameTime);
			return init;
		}

		/// Leaves the game and starts it again on the same device (the same persistent-data folder); the
		/// Facebook SDK starts again too, with only what it kept on the device.
		protected InitManager RestartGame()
		{
			FrameLoop.Reset();
			// The SDK keeps this static state in-process, so a restart clears it by reflection, as
			// a new process would.
			typeof(Facebook.Unity.FB).GetProperty("IsInitialized").SetValue(null, false);
			typeof(Facebook.Unity.AccessToken).GetProperty("CurrentAccessToken").SetValue(null, null);
			return StartGame();
		}

		/// The text of a dialog's Text at a path.
		protected static string TextAt(DialogController dialog, string path)
		{
			return dialog.transform.Find(path).GetComponent<Text>().text;
		}

		/// Shows the map of a chapter and runs the game until its load sequence has brought it up.
		protected static void ShowMap(int area)
		{
			Game.Instance.ShowMap(area);
			Assert.True(RunRealTime(() => Game.Instance.CurrentState == GameState.Map && DialogManager.Instance.IsActiveUI("MenuPanelDialog"), 10f));
		}

		/// Makes a server request through the game and runs the game until its callback reports.
		protected static bool Await(Action<ServerRequestCallback> request, float seconds = 30f)
		{
			// Stays null until the callback answers, so "no answer" differs from a false one.
			bool? result = null;
			request(success => result = success);
			Assert.True(RunRealTime(() => result != null, seconds), "no answer from the request");
			return result.Value;
		}
	}
}
