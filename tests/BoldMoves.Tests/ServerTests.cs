using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Pathfinding.Serialization.JsonFx;
using REST;
using UnityEngine;
using Xunit;

namespace BoldMoves.Tests
{
	/// The game's server client (REST.Restful) against the server stand-in, started in-process.
	public class ServerTests : EngineTest
	{
		readonly string mStateFolder = Path.Combine(Path.GetTempPath(), "boldmoves-tests", Guid.NewGuid().ToString("N"));
		readonly int mPort = FreePort();
		readonly GameServer.Server mServer;

		public ServerTests()
		{
			mServer = new GameServer.Server(mPort, mStateFolder, Path.Combine(mStateFolder, "resources"));
			Environment.SetEnvironmentVariable(Restful.kServerUrlSetting, mServer.BaseUrl);
		}

		public override void Dispose()
		{
			mServer.Dispose();
			Environment.SetEnvironmentVariable(Restful.kServerUrlSetting, null);
			Directory.Delete(mStateFolder, true);
			base.Dispose();
		}

		static int FreePort()
		{
			var listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			int port = ((IPEndPoint)listener.LocalEndpoint).Port;
			listener.Stop();
			return port;
		}

		/// Pumps Restful every frame, as AccountManager.Update does, until the request ends.
		static void Finish()
		{
			DateTime end = DateTime.UtcNow.AddSeconds(Restful.kTimeoutSeconds + 5);
			while (!Restful.Instance.Finisihed && DateTime.UtcNow < end)
			{
				FrameLoop.Step(FrameLoop.kFrameTime);
				Restful.Instance.Update(Time.unscaledDeltaTime);
				Thread.Sleep(2);
			}
			Assert.True(Restful.Instance.Finisihed);
		}

		static LoginDetails LogIn(string id, bool create)
		{
			Restful.Instance.Login(id, "editor", create, null, null, null);
			Finish();
			Assert.Equal("200", Restful.Instance.ResponseCode);
			var details = JsonReader.Deserialize<LoginDetails>(Restful.Instance.Details);
			details.SetFriendsProgress(Restful.Instance.Details);
			return details;
		}

		// A1: a new device account is logged in to again by its id; a profile put is read back; the
		// leaderboard ranks the stored scores.
		[Fact]
		public void NewAccountLogsInAgainByDeviceIdWithItsProfileAndLeaderboard()
		{
			LoginDetails first = LogIn(null, true);
			Assert.False(string.IsNullOrEmpty(first.AccountId));
			Assert.False(string.IsNullOrEmpty(first.csrftoken));
			Assert.False(string.IsNullOrEmpty(first.sessionid));

			var profile = new ProfileDetails();
			profile.blob = "saved-progress";
			profile.level_scores["1"] = 1200;
			profile.level_scores["2"] = 800;
			Restful.Instance.UpdateCurrentUser(profile, first.CSRFToken, first.SessionId);
			Finish();
			Assert.Equal("200", Restful.Instance.ResponseCode);

			LoginDetails again = LogIn(first.AccountId, false);
			Assert.Equal(first.AccountId, again.AccountId);
			Assert.NotEqual(first.SessionId, again.SessionId);
			Assert.Equal("saved-progress", again.profile.blob);
			Assert.Equal(1200, again.profile.level_scores["1"]);

			Restful.Instance.GetCurrentUser(again.CSRFToken, again.SessionId);
			Finish();
			var read = JsonReader.Deserialize<ProfileDetails>(Restful.Instance.Details);
			Assert.Equal(800, read.level_scores["2"]);

			LoginDetails other = LogIn(null, true);
			var better = new ProfileDetails();
			better.level_scores["1"] = 1500;
			Restful.Instance.UpdateCurrentUser(better, other.CSRFToken, other.SessionId);
			Finish();

			Restful.Instance.GetLeaderboard(1, 2, again.CSRFToken, again.SessionId);
			Finish();
			var boards = new LeaderBoardResponse(1, 2);
			boards.ConvertFromString(Restful.Instance.Details);
			Assert.Equal(new[] { other.AccountId, first.AccountId }, boards.LeaderBoards["1"].ConvertAll(l => l.AccountId));
			Assert.Equal(800, Assert.Single(boards.LeaderBoards["2"]).Score);
		}

		[Fact]
		public void UnknownAccountAnswers003AndAnEndedSession001()
		{
			Restful.Instance.Login("no-such-device", "editor", false, null, null, null);
			Finish();
			Assert.Equal("003", Restful.Instance.ResponseCode);

			LoginDetails login = LogIn(null, true);
			Restful.Instance.Logout(login.CSRFToken, login.SessionId);
			Finish();
			Assert.Equal("200", Restful.Instance.ResponseCode);
			Restful.Instance.GetInventory(login.CSRFToken, login.SessionId);
			Finish();
			Assert.Equal("001", Restful.Instance.ResponseCode);
		}

		[Fact]
		public void ServerDownAnswers000()
		{
			mServer.Dispose();
			Restful.Instance.Login(null, "editor", true, null, null, null);
			Finish();
			Assert.Equal("000", Restful.Instance.ResponseCode);
		}

		[Fact]
		public void ReplyThatIsNotJsonIsNotASuccess()
		{
			int port = FreePort();
			var listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
			listener.Start();
			listener.BeginGetContext(result =>
			{
				HttpListenerContext context = listener.EndGetContext(result);
				byte[] page = Encoding.UTF8.GetBytes("<html>Service Unavailable</html>");
				context.Response.OutputStream.Write(page, 0, page.Length);
				context.Response.Close();
			}, null);
			Environment.SetEnvironmentVariable(Restful.kServerUrlSetting, "http://127.0.0.1:" + port);

			Restful.Instance.Login(null, "editor", true, null, null, null);
			Finish();
			listener.Close();

			Assert.Equal("700", Restful.Instance.ResponseCode);
			Assert.Contains("Service Unavailable", Restful.Instance.Details);
		}
	}
}
