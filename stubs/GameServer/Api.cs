// Stand-in for the game's account server: the /api/ requests that REST.Restful makes.
// Accounts are made for a device (NEW) or a Facebook id (NEW_FB, taking over the device account's
// progress and gems) and logged in to by account id or Facebook id; a login opens a session whose
// tokens come back in the headers X-CSRFToken and X-SessionId. Each account keeps its profile (save
// blob, best level scores, packs), a gem ledger, its inventory of bought items and its Facebook friends.
// A gem-priced item (its gem cost read from the store data, a "Store*" file under the resources
// folder: items with "UniqueID" and "Costs": [{ "ID": "Gem", "Quantity": n }]) is charged to the
// ledger; a store receipt is never valid, as the billing stand-in never pays. Leaderboards come from
// the stored scores. State: <StateFolder>/accounts/<id>.json, sessions.json, manifest.json.
// New accounts start with the gems the setting BOLDMOVES_SERVER_START_GEMS names (default 0).
//
//   POST /api/login       {id, platform, create, device_id, access_token, friends}  -> login details
//   POST /api/logout
//   GET  /api/user                                   -> profile {blob, gems, level_scores, packs}
//   PUT  /api/user        {blob, level_scores, packs} -> profile (scores keep the best, blob replaced)
//   GET  /api/inventory                              -> {gems, items}
//   POST /api/purchase    {item_id, certificate, transaction_id} -> {gems, item_id, transaction_id}
//   GET  /api/leaderboard?start=&end=                -> {leaderboards: {level: [{AccountId, FBID, Score}]}}
//   POST /api/appsflyer   {appsflyer_id, platform}
//   POST /api/manifest    {manifest, name}            -> {ManifestChangeTime, RedirectChangeTime}
// Failures answer {code, error} (and gems where the client re-syncs them): 001 not logged in,
// 003 no such account, 400 bad request or invalid receipt, 402 not enough gems, 404 no such item,
// 409 transaction already used.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
	class Api
	{
		public const string kStartGemsSetting = "BOLDMOVES_SERVER_START_GEMS";
		const int kLeaderboardSize = 50;
		const int kMaxLeaderboardLevels = 500;
		const string kUnassignedTag = "u";

		readonly Server mServer;
		readonly Dictionary<string, Account> mAccounts = new Dictionary<string, Account>();
		readonly Dictionary<string, Session> mSessions;
		readonly ManifestTimes mManifest;
		readonly int mStartGems;

		string AccountsFolder { get { return Path.Combine(mServer.StateFolder, "accounts"); } }
		string SessionsFile { get { return Path.Combine(mServer.StateFolder, "sessions.json"); } }
		string ManifestFile { get { return Path.Combine(mServer.StateFolder, "manifest.json"); } }

		public Api(Server server)
		{
			mServer = server;
			Directory.CreateDirectory(AccountsFolder);
			foreach (string file in Directory.GetFiles(AccountsFolder, "*.json"))
			{
				var account = JsonConvert.DeserializeObject<Account>(File.ReadAllText(file));
				mAccounts[account.AccountId] = account;
			}
			mSessions = Load<Dictionary<string, Session>>(SessionsFile) ?? new Dictionary<string, Session>();
			mManifest = Load<ManifestTimes>(ManifestFile) ?? new ManifestTimes();
			mStartGems = int.TryParse(Environment.GetEnvironmentVariable(kStartGemsSetting), out int gems) ? gems : 0;
		}

		public void Handle(HttpListenerContext context)
		{
			string path = context.Request.Url.AbsolutePath.TrimEnd('/');
			string method = context.Request.HttpMethod;
			JObject body;
			try
			{
				body = ReadBody(context.Request);
			}
			catch (JsonException e)
			{
				Fail(context, 400, "400", "The body is not JSON: " + e.Message);
				return;
			}

			if (path == "/api/login" && method == "POST")
			{
				Login(context, body);
				return;
			}

			Route route;
			if (!sRoutes.TryGetValue(method + " " + path, out route))
			{
				Fail(context, 404, "404", "No such request: " + method + " " + path);
				return;
			}

			Session session = FindSession(context.Request);
			Account account;
			if (session == null || !mAccounts.TryGetValue(session.AccountId, out account))
			{
				Fail(context, 401, "001", "Not logged in");
				return;
			}
			route(this, context, account, session, body);
		}

		delegate void Route(Api api, HttpListenerContext context, Account account, Session session, JObject body);

		static readonly Dictionary<string, Route> sRoutes = new Dictionary<string, Route>
		{
			{ "POST /api/logout", (api, c, a, s, b) => api.Logout(c, a, s) },
			{ "GET /api/user", (api, c, a, s, b) => Reply(c, 200, api.Profile(a)) },
			{ "PUT /api/user", (api, c, a, s, b) => api.PutProfile(c, a, b) },
			{ "GET /api/inventory", (api, c, a, s, b) => Reply(c, 200, new { gems = a.Gems, items = a.Inventory }) },
			{ "POST /api/purchase", (api, c, a, s, b) => api.Purchase(c, a, b) },
			{ "GET /api/leaderboard", (api, c, a, s, b) => api.Leaderboard(c) },
			{ "POST /api/appsflyer", (api, c, a, s, b) => api.AppsFlyer(c, a, b) },
			{ "POST /api/manifest", (api, c, a, s, b) => api.Manifest(c, b) },
		};

		// ---- accounts and sessions

		void Login(HttpListenerContext context, JObject body)
		{
			string id = (string)body["id"];
			string deviceId = (string)body["device_id"];
			string token = (string)body["access_token"];
			string friends = (string)body["friends"];
			bool create = (bool?)body["create"] ?? false;

			Account account;
			if (create && string.IsNullOrEmpty(id))
			{
				account = NewAccount(null, true);
			}
			else if (create)
			{
				if (string.IsNullOrEmpty(token))
				{
					Fail(context, 400, "400", "A Facebook account needs an access token");
					return;
				}
				account = mAccounts.Values.FirstOrDefault(a => a.FacebookId == id) ?? NewFacebookAccount(id, deviceId);
				if (friends != null)
				{
					account.Friends = friends.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()).ToList();
				}
			}
			else if (string.IsNullOrEmpty(id))
			{
				Fail(context, 400, "400", "No account id");
				return;
			}
			else if (!mAccounts.TryGetValue(id, out account))
			{
				account = mAccounts.Values.FirstOrDefault(a => a.FacebookId == id);
				if (account == null)
				{
					Fail(context, 401, "003", "No such account: " + id);
					return;
				}
			}

			account.Platform = (string)body["platform"] ?? account.Platform;
			account.LastLogin = DateTime.UtcNow;
			Save(account);

			foreach (string old in mSessions.Where(s => s.Value.AccountId == account.AccountId).Select(s => s.Key).ToList())
			{
				mSessions.Remove(old);
			}
			var session = new Session { AccountId = account.AccountId, CSRFToken = NewToken(), Created = DateTime.UtcNow };
			string sessionId = NewToken();
			mSessions[sessionId] = session;
			SaveSessions();

			Reply(context, 200, new
			{
				account.AccountId,
				session.CSRFToken,
				SessionId = sessionId,
				account.Tag,
				TimeStamp = DateTime.UtcNow,
				mManifest.ManifestChangeTime,
				mManifest.RedirectChangeTime,
				profile = Profile(account),
				friends = new { friends_max_levels = FriendsMaxLevels(account) },
			});
		}

		void Logout(HttpListenerContext context, Account account, Session session)
		{
			foreach (string id in mSessions.Where(s => s.Value == session).Select(s => s.Key).ToList())
			{
				mSessions.Remove(id);
			}
			SaveSessions();
			Reply(context, 200, new { account.AccountId, logged_out = true });
		}

		Account NewAccount(string facebookId, bool startGems)
		{
			var account = new Account { AccountId = NewToken().Substring(0, 24), FacebookId = facebookId, Created = DateTime.UtcNow };
			mAccounts[account.AccountId] = account;
			if (startGems && mStartGems > 0)
			{
				account.AddGems(mStartGems, "starting gems");
			}
			return account;
		}

		/// A Facebook account that takes over the progress of the device account it was made from, and its gems.
		Account NewFacebookAccount(string facebookId, string deviceId)
		{
			Account device;
			if (string.IsNullOrEmpty(deviceId) || !mAccounts.TryGetValue(deviceId, out device))
			{
				return NewAccount(facebookId, true);
			}
			var account = NewAccount(facebookId, false);
			account.Blob = device.Blob;
			account.LevelScores = new Dictionary<string, int>(device.LevelScores);
			account.Packs = new Dictionary<string, int>(device.Packs);
			int gems = device.Gems;
			if (gems > 0)
			{
				device.AddGems(-gems, "moved to Facebook account " + account.AccountId);
				account.AddGems(gems, "moved from device account " + device.AccountId);
			}
			Save(device);
			return account;
		}

		Session FindSession(HttpListenerRequest request)
		{
			string sessionId = request.Headers["X-SessionId"];
			string csrf = request.Headers["X-CSRFToken"];
			Session session;
			if (string.IsNullOrEmpty(sessionId) || !mSessions.TryGetValue(sessionId, out session) || session.CSRFToken != csrf)
			{
				return null;
			}
			return session;
		}

		// ---- profile, friends, leaderboards

		object Profile(Account account)
		{
			return new { blob = account.Blob, gems = account.Gems, level_scores = account.LevelScores, packs = account.Packs };
		}

		void PutProfile(HttpListenerContext context, Account account, JObject body)
		{
			if (body["blob"] != null && body["blob"].Type == JTokenType.String)
			{
				account.Blob = (string)body["blob"];
			}
			foreach (var score in Ints(body["level_scores"]))
			{
				if (!account.LevelScores.TryGetValue(score.Key, out int best) || score.Value > best)
				{
					account.LevelScores[score.Key] = score.Value;
				}
			}
			foreach (var pack in Ints(body["packs"]))
			{
				account.Packs[pack.Key] = pack.Value;
			}
			Save(account);
			Reply(context, 200, Profile(account));
		}

		/// The player's Facebook friends who play, grouped by the highest level each has a score on.
		Dictionary<string, List<string>> FriendsMaxLevels(Account account)
		{
			var levels = new Dictionary<string, List<string>>();
			if (string.IsNullOrEmpty(account.FacebookId))
			{
				return levels;
			}
			foreach (Account friend in mAccounts.Values)
			{
				if (friend == account || string.IsNullOrEmpty(friend.FacebookId)
					|| !(account.Friends.Contains(friend.FacebookId) || friend.Friends.Contains(account.FacebookId)))
				{
					continue;
				}
				int max = friend.LevelScores.Keys.Select(k => int.TryParse(k, out int level) ? level : 0).DefaultIfEmpty(0).Max();
				if (max <= 0)
				{
					continue;
				}
				if (!levels.ContainsKey(max.ToString()))
				{
					levels[max.ToString()] = new List<string>();
				}
				levels[max.ToString()].Add(friend.FacebookId);
			}
			return levels;
		}

		void Leaderboard(HttpListenerContext context)
		{
			int start, end;
			if (!int.TryParse(context.Request.QueryString["start"], out start))
			{
				Fail(context, 400, "400", "No start level");
				return;
			}
			if (!int.TryParse(context.Request.QueryString["end"], out end) || end < start)
			{
				end = start;
			}
			end = Math.Min(end, start + kMaxLeaderboardLevels - 1);

			var boards = new Dictionary<string, List<object>>();
			for (int level = start; level <= end; level++)
			{
				string key = level.ToString();
				List<object> leaders = mAccounts.Values
					.Where(a => a.LevelScores.ContainsKey(key))
					.OrderByDescending(a => a.LevelScores[key]).ThenBy(a => a.AccountId)
					.Take(kLeaderboardSize)
					.Select(a => (object)new { a.AccountId, FBID = a.FacebookId, Score = a.LevelScores[key] })
					.ToList();
				if (leaders.Count > 0)
				{
					boards[key] = leaders;
				}
			}
			Reply(context, 200, new { leaderboards = boards });
		}

		// ---- gems and purchases

		void Purchase(HttpListenerContext context, Account account, JObject body)
		{
			int itemId = (int?)body["item_id"] ?? 0;
			string certificate = (string)body["certificate"];
			string transaction = (string)body["transaction_id"];

			if (!string.IsNullOrEmpty(transaction) && account.Transactions.Contains(transaction))
			{
				Fail(context, 409, "409", "Transaction " + transaction + " was already used", account.Gems);
				return;
			}
			if (!string.IsNullOrEmpty(certificate))
			{
				Fail(context, 400, "400", "The store receipt is not valid: the store did not take payment", account.Gems);
				return;
			}

			int? price = GemPrice(itemId);
			if (price == null)
			{
				Fail(context, 404, "404", "No item " + itemId + " is sold for gems", account.Gems);
				return;
			}
			if (account.Gems < price.Value)
			{
				Fail(context, 402, "402", "Not enough gems: item " + itemId + " costs " + price.Value, account.Gems);
				return;
			}

			account.AddGems(-price.Value, "bought item " + itemId);
			account.Inventory[itemId.ToString()] = (account.Inventory.TryGetValue(itemId.ToString(), out int count) ? count : 0) + 1;
			if (!string.IsNullOrEmpty(transaction))
			{
				account.Transactions.Add(transaction);
			}
			Save(account);
			Reply(context, 200, new { gems = account.Gems, item_id = itemId, transaction_id = transaction });
		}

		/// The gem cost of a store item, from the store data in the resources folder; null if it is not sold for gems.
		int? GemPrice(int itemId)
		{
			if (!Directory.Exists(mServer.ResourcesFolder))
			{
				return null;
			}
			foreach (string file in Directory.GetFiles(mServer.ResourcesFolder, "Store*", SearchOption.AllDirectories))
			{
				JContainer data;
				try
				{
					data = JToken.Parse(File.ReadAllText(file)) as JContainer;
				}
				catch (Exception)
				{
					continue;
				}
				foreach (JObject item in data == null ? Enumerable.Empty<JObject>() : data.DescendantsAndSelf().OfType<JObject>())
				{
					if (item["UniqueID"] == null || item["UniqueID"].Type != JTokenType.Integer || (int)item["UniqueID"] != itemId || !(item["Costs"] is JArray costs))
					{
						continue;
					}
					int gems = costs.OfType<JObject>()
						.Where(c => string.Equals((string)c["ID"], "Gem", StringComparison.OrdinalIgnoreCase))
						.Sum(c => (int?)c["Quantity"] ?? 0);
					return gems > 0 ? gems : (int?)null;
				}
			}
			return null;
		}

		// ---- AppsFlyer and manifest

		void AppsFlyer(HttpListenerContext context, Account account, JObject body)
		{
			account.AppsFlyerId = (string)body["appsflyer_id"];
			Save(account);
			Reply(context, 200, new { account.AccountId, appsflyer_id = account.AppsFlyerId });
		}

		void Manifest(HttpListenerContext context, JObject body)
		{
			Changed((bool?)body["manifest"] ?? false, (string)body["name"]);
			Reply(context, 200, new { mManifest.ManifestChangeTime, mManifest.RedirectChangeTime });
		}

		/// The manifest (or the redirect) changed now, with a file published; the next log in reports it.
		internal void Changed(bool manifest, string name)
		{
			DateTime now = DateTime.UtcNow;
			if (manifest)
			{
				mManifest.ManifestChangeTime = now;
			}
			else
			{
				mManifest.RedirectChangeTime = now;
			}
			if (!string.IsNullOrEmpty(name))
			{
				mManifest.Files[name] = now;
			}
			File.WriteAllText(ManifestFile, JsonConvert.SerializeObject(mManifest, Formatting.Indented));
		}

		// ---- helpers

		static JObject ReadBody(HttpListenerRequest request)
		{
			if (!request.HasEntityBody)
			{
				return new JObject();
			}
			string text;
			using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
			{
				text = reader.ReadToEnd();
			}
			if (string.IsNullOrWhiteSpace(text))
			{
				return new JObject();
			}
			JToken token = JToken.Parse(text);
			if (!(token is JObject body))
			{
				throw new JsonReaderException("Expected an object");
			}
			return body;
		}

		static IEnumerable<KeyValuePair<string, int>> Ints(JToken token)
		{
			if (!(token is JObject values))
			{
				yield break;
			}
			foreach (JProperty value in values.Properties())
			{
				if (value.Value.Type == JTokenType.Integer)
				{
					yield return new KeyValuePair<string, int>(value.Name, (int)value.Value);
				}
			}
		}

		static string NewToken()
		{
			return Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
		}

		static void Reply(HttpListenerContext context, int status, object value)
		{
			Server.Reply(context, status, "application/json", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value)));
		}

		static void Fail(HttpListenerContext context, int status, string code, string error, int? gems = null)
		{
			Console.WriteLine("[GameServer] " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + ": " + code + " " + error);
			if (gems.HasValue)
			{
				Reply(context, status, new { code, error, gems = gems.Value });
			}
			else
			{
				Reply(context, status, new { code, error });
			}
		}

		static T Load<T>(string path) where T : class
		{
			return File.Exists(path) ? JsonConvert.DeserializeObject<T>(File.ReadAllText(path)) : null;
		}

		void Save(Account account)
		{
			File.WriteAllText(Path.Combine(AccountsFolder, account.AccountId + ".json"), JsonConvert.SerializeObject(account, Formatting.Indented));
		}

		void SaveSessions()
		{
			File.WriteAllText(SessionsFile, JsonConvert.SerializeObject(mSessions, Formatting.Indented));
		}

		// ---- state

		class Account
		{
			public string AccountId;
			public string FacebookId;
			public string Platform;
			public string Tag = kUnassignedTag;
			public DateTime Created;
			public DateTime LastLogin;
			public string Blob;
			public Dictionary<string, int> LevelScores = new Dictionary<string, int>();
			public Dictionary<string, int> Packs = new Dictionary<string, int>();
			public List<LedgerEntry> Ledger = new List<LedgerEntry>();
			public Dictionary<string, int> Inventory = new Dictionary<string, int>();
			public List<string> Transactions = new List<string>();
			public List<string> Friends = new List<string>();
			public string AppsFlyerId;

			[JsonIgnore]
			public int Gems { get { return Ledger.Count == 0 ? 0 : Ledger[Ledger.Count - 1].Balance; } }

			public void AddGems(int amount, string reason)
			{
				Ledger.Add(new LedgerEntry { Time = DateTime.UtcNow, Amount = amount, Balance = Gems + amount, Reason = reason });
			}
		}

		class LedgerEntry
		{
			public DateTime Time;
			public int Amount;
			public int Balance;
			public string Reason;
		}

		class Session
		{
			public string AccountId;
			public string CSRFToken;
			public DateTime Created;
		}

		class ManifestTimes
		{
			public DateTime ManifestChangeTime;
			public DateTime RedirectChangeTime;
			public Dictionary<string, DateTime> Files = new Dictionary<string, DateTime>();
		}
	}
}
