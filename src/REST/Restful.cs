using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Pathfinding.Serialization.JsonFx;

namespace REST
{
	/// <summary>
	/// The client of the game's own server ("RED server"). One request at a time runs in the background;
	/// Update (pumped every frame) notices its end and sets Finished, ResponseCode and Details.
	/// ResponseCode is "200" on success, the server's own code ("001" not logged in, "003" no such account)
	/// or the HTTP status otherwise, "000" when the server cannot be reached or the request timed out, and
	/// "700" when a success reply is not JSON. The server's address is the setting BOLDMOVES_SERVER_URL.
	/// </summary>
	public class Restful
	{
		public enum eRequestType
		{
			APPSFLYER,
			GETDATA,
			INVENTORY,
			LEADERBOARD,
			LOGIN,
			LOGOUT,
			MANIFEST,
			PURCHASE,
			PUTDATA,
		}

		public const string kServerUrlSetting = "BOLDMOVES_SERVER_URL";
		public const string kDefaultServerUrl = "http://127.0.0.1:8642/";
		/// <summary>
		/// This 20 s limit covers the whole request, body included. The client's own timeout is
		/// off, so every timeout ends as a cancellation.
		/// </summary>
		public const int kTimeoutSeconds = 20;

		private static Restful sInstance;

		public static Restful Instance
		{
			get
			{
				if (sInstance == null) { sInstance = new Restful(); }
				return sInstance;
			}
		}

		private static readonly HttpClient sClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		private Task<Reply> mRequest;
		private CancellationTokenSource mCancel;

		public bool Finished { get; private set; } = true;
		public string ResponseCode { get; private set; } = string.Empty;
		public string Details { get; private set; } = string.Empty;
		public eRequestType RequestType { get; private set; }

		/// The server's address, always ending in '/'.
		public static string ServerUrl
		{
			get
			{
				string url = Environment.GetEnvironmentVariable(kServerUrlSetting);
				if (string.IsNullOrEmpty(url)) { url = kDefaultServerUrl; }
				// The paths given to Send have no leading '/', so the address must end in one.
				return url.EndsWith("/") ? url : url + "/";
			}
		}

		public void Update(float deltaTime)
		{
			// Finished changes only here, so it stays false until Update is pumped, even after the
			// request has ended.
			if (mRequest == null || !mRequest.IsCompleted) { return; }

			// Run turns every failure into a Reply, so Result does not throw here.
			Reply reply = mRequest.Result;
			mRequest = null;
			mCancel.Dispose();
			mCancel = null;
			ResponseCode = reply.Code;
			Details = reply.Details;
			Finished = true;
			Logger.Log("REST " + RequestType + " answered " + ResponseCode, Logger.Level.INFO, LogTag.Server);
		}

		/// Overrides the outcome of the last request (the caller's own reading of it).
		public void SetConnectionDetails(string code, string details)
		{
			ResponseCode = code;
			Details = details ?? string.Empty;
		}

		/// Logs in with a device account id or a Facebook id, or creates an account (create), a Facebook
		/// one moving the device account's progress (deviceId) when a Facebook id is given.
		public void Login(string id, string platform, bool create, string deviceId, string accessToken, string friendsCsv)
		{
			var body = new LoginBody { id = id, platform = platform, create = create, device_id = deviceId, access_token = accessToken, friends = friendsCsv };
			Send(eRequestType.LOGIN, HttpMethod.Post, "api/login", body, null, null);
		}

		public void Logout(string csrfToken, string sessionId)
		{
			Send(eRequestType.LOGOUT, HttpMethod.Post, "api/logout", null, csrfToken, sessionId);
		}

		public void GetCurrentUser(string csrfToken, string sessionId)
		{
			Send(eRequestType.GETDATA, HttpMethod.Get, "api/user", null, csrfToken, sessionId);
		}

		public void UpdateCurrentUser(ProfileDetails profile, string csrfToken, string sessionId)
		{
			Send(eRequestType.PUTDATA, HttpMethod.Put, "api/user", profile, csrfToken, sessionId);
		}

		public void SendAppsFlyerData(string csrfToken, string sessionId)
		{
			var body = new AppsFlyerBody { appsflyer_id = AppsFlyerContol.AppsFlyerController.AppsFlyerId, platform = Platform };
			Send(eRequestType.APPSFLYER, HttpMethod.Post, "api/appsflyer", body, csrfToken, sessionId);
		}

		public void GetInventory(string csrfToken, string sessionId)
		{
			Send(eRequestType.INVENTORY, HttpMethod.Get, "api/inventory", null, csrfToken, sessionId);
		}

		/// Tells the server that the manifest, or the named redirect file, changed.
		public void UpdateManifest(string csrfToken, string sessionId, bool manifest, string name)
		{
			var body = new ManifestBody { manifest = manifest, name = name };
			Send(eRequestType.MANIFEST, HttpMethod.Post, "api/manifest", body, csrfToken, sessionId);
		}

		/// Buys a store item: with a store receipt (certificate) for a real-money item, or for gems without one.
		public void PurchaseItem(string csrfToken, string sessionId, int itemID, string certificate, string transactionID)
		{
			var body = new PurchaseBody { item_id = itemID, certificate = certificate, transaction_id = transactionID };
			Send(eRequestType.PURCHASE, HttpMethod.Post, "api/purchase", body, csrfToken, sessionId);
		}

		/// The leaderboards of levels start to end (end below start: level start alone).
		public void GetLeaderboard(int start, int end, string csrfToken, string sessionId)
		{
			// start 5, end 3 sends "start=5&end=3"; the server decides what that means.
			Send(eRequestType.LEADERBOARD, HttpMethod.Get, "api/leaderboard?start=" + start + "&end=" + end, null, csrfToken, sessionId);
		}

		private static string Platform
		{
			get { return UnityEngine.Application.platform.ToString(); }
		}

		private void Send(eRequestType type, HttpMethod method, string path, object body, string csrfToken, string sessionId)
		{
			// The old request is cancelled and replaced, so its result is never reported to
			// Update.
			if (mRequest != null)
			{
				Logger.Log("REST " + RequestType + " is dropped for " + type, Logger.Level.WARNING, LogTag.Server);
				mCancel.Cancel();
			}

			var message = new HttpRequestMessage(method, ServerUrl + path);
			if (body != null)
			{
				message.Content = new StringContent(JsonWriter.Serialize(body), Encoding.UTF8, "application/json");
			}
			// Headers are added only when given, so login sends neither.
			if (!string.IsNullOrEmpty(csrfToken)) { message.Headers.Add("X-CSRFToken", csrfToken); }
			if (!string.IsNullOrEmpty(sessionId)) { message.Headers.Add("X-SessionId", sessionId); }

			Logger.Log("REST " + type + ": " + method + " " + message.RequestUri, Logger.Level.INFO, LogTag.Server);
			RequestType = type;
			Finished = false;
			ResponseCode = string.Empty;
			Details = string.Empty;
			mCancel = new CancellationTokenSource(TimeSpan.FromSeconds(kTimeoutSeconds));
			mRequest = Run(message, mCancel.Token);
		}

		private static async Task<Reply> Run(HttpRequestMessage message, CancellationToken cancel)
		{
			try
			{
				using (message)
				using (HttpResponseMessage response = await sClient.SendAsync(message, cancel))
				{
					string text = await response.Content.ReadAsStringAsync(cancel);
					return Read((int)response.StatusCode, text);
				}
			}
			catch (OperationCanceledException)
			{
				// This covers both the 20 s limit and a request dropped for a newer one.
				return new Reply("000", "Request Aborted: no answer within " + kTimeoutSeconds + " s");
			}
			catch (Exception e)
			{
				return new Reply("000", "No connection: " + e.Message);
			}
		}

		/// A reply's code: 200, else the server's own "code" in its JSON, else the HTTP status.
		private static Reply Read(int status, string text)
		{
			object value = null;
			bool isJson = true;
			try { value = JsonReader.Deserialize<object>(text); }
			catch (Exception) { isJson = false; }

			if (status == 200)
			{
				// A 200 whose body is not JSON, or is JSON null, counts as failed ("700").
				if (!isJson || value == null) { return new Reply("700", "Reply is not JSON: " + text); }
				return new Reply("200", text);
			}

			var fields = value as System.Collections.Generic.Dictionary<string, object>;
			// The code is taken as the server wrote it: the string "003" stays "003", but the
			// number 3 becomes "3".
			if (fields != null && fields.TryGetValue("code", out object code) && code != null)
			{
				return new Reply(code.ToString(), text);
			}
			// Formatted to three digits: 500 gives "500".
			return new Reply(status.ToString("000"), string.IsNullOrEmpty(text) ? "HTTP " + status : text);
		}

		private class Reply
		{
			public readonly string Code;
			public readonly string Details;

			public Reply(string code, string details)
			{
				Code = code;
				Details = details;
			}
		}

		// Request bodies, as the server reads them.
		private class LoginBody { public string id; public string platform; public bool create; public string device_id; public string access_token; public string friends; }
		private class AppsFlyerBody { public string appsflyer_id; public string platform; }
		private class ManifestBody { public bool manifest; public string name; }
		private class PurchaseBody { public int item_id; public string certificate; public string transaction_id; }
	}
}
