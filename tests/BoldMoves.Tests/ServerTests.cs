using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Reflection;
using System.Text;
using REST;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// A1: the player's account on the game server, through AccountManager as the game uses it.
	public class ServerTests : OnlineGameTest
	{
		/// New accounts start with 20 gems on the server.
		public ServerTests() : base(20)
		{
		}

		/// The player's other device logs in to the same account: the session here ends on the server.
		void OtherDeviceLogsIn()
		{
			// This client is separate from the game's own requests, so logging in here does not
			// pass through AccountManager's queue.
			using (var http = new HttpClient())
			{
				string body = "{ \"id\": \"" + AccountManager.Instance.Login.AccountId + "\", \"platform\": \"ios\" }";
				// The test thread blocks on the reply. An OK status is required, or the session
				// here would not have ended and the re-login being tested would never happen.
				HttpResponseMessage reply = http.PostAsync(Server.BaseUrl + "api/login", new StringContent(body, Encoding.UTF8, "application/json")).Result;
				Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
			}
		}

		/// The player buys a gem-priced store item and reads the outcome (closing the error dialog, if any).
		static PurchaseRequestResult Buy(int itemId)
		{
			PurchaseRequestResult? heard = null;
			PurchaseManager.Instance.RequestPurchase(StoreManager.Instance.GetStoreItemByUniqueID(itemId), SpendPath.PlainGemStore, (item, result) => heard = result);
			// A failed purchase may show an error dialog and report only once that dialog is
			// closed, so either sign ends the wait.
			Assert.True(RunRealTime(() => heard != null || DialogManager.Instance.IsActiveUI("PurchaseErrorDialog"), 30f), "the purchase never reported back");
			if (heard == null)
			{
				// Closing the dialog is what lets the callback run, so a short second wait
				// follows.
				DialogManager.Instance.GetActiveDialog("PurchaseErrorDialog").transform.Find("Contents/CloseButton").GetComponent<Button>().Press();
				Assert.True(RunRealTime(() => heard != null, 5f));
			}
			// Whichever path was taken, the waiting dialog must be gone once the outcome is known.
			Assert.False(DialogManager.Instance.IsActiveUI("PurchaseWaitDialog"));
			return heard.Value;
		}

		/// Starts the server again with new accounts getting gems.
		/// The server forgets every account (a new server state).
		void ServerLosesItsAccounts()
		{
			// The server is stopped before its state folder goes, and then started on an empty
			// state.
			StopServer();
			Directory.Delete(ServerState, true);
			StartServer();
		}

		// A new device account is created at the first start and logged in to again by its device id;
		// a level result goes up with the profile and comes back down.
		[Fact]
		public void NewAccountLogsInAgainByDeviceIdWithItsProfile()
		{
			StartGame();
			string account = AccountManager.Instance.Login.AccountId;
			// A device account's id is the device id itself.
			Assert.Equal(account, AccountManager.Instance.DeviceID);
			Game.Instance.Progress.SaveLevelProgress(2, 1200, 3, true);
			// The upload must finish before the restart, or the server's profile would not hold
			// the score yet.
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));

			RestartGame();
			Assert.Equal(LoginType.DEVICE, AccountManager.Instance.AccountType);
			Assert.Equal(account, AccountManager.Instance.Login.AccountId);
			// Scores are keyed by the level number as a string.
			Assert.Equal(1200, AccountManager.Instance.Login.profile.level_scores["2"]);
			Assert.True(Await(cb => AccountManager.Instance.GetProfileData(cb)));
		}

		// The gems follow the server's ledger: read with the inventory, spent by a purchase.
		[Fact]
		public void GemsAreSyncedFromTheLedger()
		{
			StartGame();
			Assert.True(Await(cb => AccountManager.Instance.GetInventory(cb)));
			Assert.Equal(20, Inventory.Instance.CountOf(RCRID.Gem));

			// The gem count shows the spend, not the result: item 30 takes 9 gems, so 20 - 9 = 11.
			Assert.Equal(PurchaseRequestResult.UnableToFindProduct, Buy(30));
			Assert.Equal(11, Inventory.Instance.CountOf(RCRID.Gem));
		}

		// The leaderboard of a level ranks the players' best scores.
		[Fact]
		public void LeaderboardRanksTheScores()
		{
			StartGame();
			Game.Instance.Progress.SaveLevelProgress(1, 800, 2, true);
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));
			string first = AccountManager.Instance.Login.AccountId;
			// A new persistent data folder makes the restart a new device, and so a second account
			// on the same level.
			Environment.SetEnvironmentVariable(Application.kPersistentDataSetting, Path.Combine(DataFolder, "other-device"));
			RestartGame();
			Game.Instance.Progress.SaveLevelProgress(1, 1500, 3, true);
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));

			Assert.True(Await(cb => AccountManager.Instance.GetLeaderboard(1, cb)));
			// The boards are kept in a private static field read by reflection; renaming that
			// field breaks this test.
			var boards = (Dictionary<string, List<Leader>>)typeof(Leaderboard.LeaderboardManager).GetField("sLeaderboards", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
			// The higher score ranks first: the second account (1500) comes before the first
			// (800).
			Assert.Equal(new[] { AccountManager.Instance.Login.AccountId, first }, boards["1"].ConvertAll(l => l.AccountId));
			Assert.Equal(new[] { 1500, 800 }, boards["1"].ConvertAll(l => l.Score));
		}

		// A request refused for an ended session ("001") logs in again and is retried once, its
		// callbacks called once; so is a purchase.
		[Fact]
		public void EndedSessionLogsInAgainAndRetries()
		{
			StartGame();
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));
			// The session ends before the request, so the request is refused with "001".
			OtherDeviceLogsIn();
			var answers = new List<bool>();
			AccountManager.Instance.GetProfileData(answers.Add);
			Assert.True(RunRealTime(() => answers.Count > 0 && !AccountManager.Instance.InProgress, 10f));
			// A single true answer shows the retry did not call the callback a second time.
			Assert.Equal(new[] { true }, answers);

			// 11 gems (20 - 9) shows the retried purchase was spent once, not twice.
			OtherDeviceLogsIn();
			Assert.Equal(PurchaseRequestResult.UnableToFindProduct, Buy(30));
			Assert.Equal(11, Inventory.Instance.CountOf(RCRID.Gem));
		}

		// Two purchases queued behind another request are each sent: each spends its gems.
		[Fact]
		public void QueuedPurchasesAreEachSent()
		{
			StartGame();
			// Start-up's sync must be over so the profile request below is the one in flight.
			Assert.True(RunRealTime(() => Inventory.Instance.CountOf(RCRID.Gem) == 20 && !AccountManager.Instance.InProgress, 10f));
			var answers = new List<bool>();
			// With no callback, this request only holds the queue so both purchases wait behind
			// it.
			AccountManager.Instance.GetProfileData();
			AccountManager.Instance.PostPurchase(30, null, null, answers.Add);
			AccountManager.Instance.PostPurchase(30, null, null, answers.Add);
			Assert.True(RunRealTime(() => answers.Count == 2 && !AccountManager.Instance.InProgress, 10f));
			// Both purchases are spent: 20 - 9 - 9 = 2.
			Assert.Equal(2, Inventory.Instance.CountOf(RCRID.Gem));
		}

		// A purchase refused again after the re-login (the server lost the account) reports its failure.
		[Fact]
		public void PurchaseRefusedAfterTheReLoginFails()
		{
			StartGame();
			Assert.True(RunRealTime(() => Inventory.Instance.CountOf(RCRID.Gem) == 20, 10f)); // start-up's inventory sync is over
			// The accounts are lost after start-up, so the purchase is refused and its re-login is
			// refused too.
			ServerLosesItsAccounts();
			Assert.Equal(PurchaseRequestResult.PaymentDeclined, Buy(30));
		}

		// A purchase answered "002" reports its failure.
		[Fact]
		public void PurchaseAnswered002Fails()
		{
			StartGame();
			Assert.True(RunRealTime(() => Inventory.Instance.CountOf(RCRID.Gem) == 20, 10f)); // start-up's inventory sync is over
			using (var refuser = new Refuser("{ \"code\": \"002\", \"error\": \"refused\" }", 403))
			{
				// Pointed at the refuser after start-up: the log-in happened on the real server,
				// and the purchase is the request expected to meet the "002" reply.
				Environment.SetEnvironmentVariable(Restful.kServerUrlSetting, refuser.Url);
				Assert.Equal(PurchaseRequestResult.PaymentDeclined, Buy(30));
			}
		}

		// With the server down the game starts offline, on its own data; once start-up's own requests
		// have given up, a profile request fails.
		[Fact]
		public void ServerDownStartsOffline()
		{
			StopServer();
			StartGame();
			Assert.False(AccountManager.Instance.IsLoggedIn);
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
			Assert.Equal(DataSource.Resources, DataManager.Instance.GetDataSource(DataType.Levels));
			// Start-up's requests must give up first, so the profile request below is not judged
			// while they are still running.
			Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));
			Assert.False(Await(cb => AccountManager.Instance.GetProfileData(cb)));
		}

		// An account the server does not know ("003"): the game starts offline, and at the next log-in
		// (a request of this run that logs in again, or the next start) makes a new account.
		[Fact]
		public void UnknownAccountPlaysOfflineThenGetsANewAccount()
		{
			StartGame();
			string lost = AccountManager.Instance.Login.AccountId;
			// The game still holds the lost account id for the next start.
			ServerLosesItsAccounts();

			// This start logs in with the lost id, is refused, and plays offline.
			InitManager init = RestartGame();
			Assert.Contains("Log In to RED Server Failed", init.GetLog());
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);

			// The second start is the next log-in and makes a new device account.
			RestartGame();
			Assert.True(AccountManager.Instance.IsLoggedIn);
			Assert.NotEqual(lost, AccountManager.Instance.Login.AccountId);
			Assert.Equal(AccountManager.Instance.Login.AccountId, AccountManager.Instance.DeviceID);
		}

		// A server that answers with a page, not JSON: the log-in fails and the game plays offline.
		[Fact]
		public void BadReplyPlaysOffline()
		{
			InitManager init;
			// A success status with a body that is not JSON.
			using (var refuser = new Refuser("<html>Service Unavailable</html>", 200))
			{
				Environment.SetEnvironmentVariable(Restful.kServerUrlSetting, refuser.Url);
				// Only start-up needs the refuser; it is closed before the checks.
				init = StartGame();
			}
			Assert.False(AccountManager.Instance.IsLoggedIn);
			Assert.Contains("Log In to RED Server Failed", init.GetLog());
			Assert.Equal(GameState.Map, Game.Instance.CurrentState);
		}

		// A log in whose reply holds no profile: a level result is saved and sent all the same.
		[Fact]
		public void LevelResultIsSentAfterALogInWithoutAProfile()
		{
			using (var refuser = new Refuser("{ \"AccountId\": \"a1\", \"CSRFToken\": \"c1\", \"SessionId\": \"s1\", \"profile\": null }", 200))
			{
				Environment.SetEnvironmentVariable(Restful.kServerUrlSetting, refuser.Url);
				StartGame();
				Assert.True(AccountManager.Instance.IsLoggedIn);
				Game.Instance.Progress.SaveLevelProgress(1, 900, 2, true);
				// The wait stays inside the block so the level upload reaches the refuser before
				// it closes.
				Assert.True(RunRealTime(() => !AccountManager.Instance.InProgress, 10f));
			}
		}

		/// A server that answers every request with the same reply.
		sealed class Refuser : IDisposable
		{
			readonly HttpListener mListener = new HttpListener();
			readonly byte[] mReply;
			readonly int mStatus;

			public string Url { get; }

			public Refuser(string reply, int status)
			{
				mReply = Encoding.UTF8.GetBytes(reply);
				mStatus = status;
				// HttpListener prefixes must end with "/".
				Url = "http://127.0.0.1:" + FreePort() + "/";
				mListener.Prefixes.Add(Url);
				mListener.Start();
				// Accepts one request at a time; Answer re-arms before replying.
				mListener.BeginGetContext(Answer, null);
			}

			void Answer(IAsyncResult result)
			{
				HttpListenerContext context;
				// EndGetContext throws once the listener is closed, which ends the accept loop.
				try { context = mListener.EndGetContext(result); }
				catch (Exception) { return; }
				// Re-armed before the reply is written, so a second request can be accepted
				// meanwhile.
				mListener.BeginGetContext(Answer, null);
				context.Response.StatusCode = mStatus;
				context.Response.OutputStream.Write(mReply, 0, mReply.Length);
				context.Response.Close();
			}

			public void Dispose()
			{
				// Leaves a pending accept whose EndGetContext then throws and is caught in Answer.
				mListener.Close();
			}
		}
	}
}
