// Stand-in of the Facebook SDK for Unity (Facebook.Unity): FB, AccessToken, the result interfaces,
// FacebookSettings and Utilities, with the members the game calls. Logging in logs in the user that
// the setting BOLDMOVES_FACEBOOK_USER names (no user: the player cancels the login dialog). Graph calls
// (the user, its friends, pictures) are answered from the users' data files <id>.json in the folder
// the setting BOLDMOVES_FACEBOOK_DATA names, e.g.
//   { "id": "1001", "first_name": "Ana", "name": "Ana Silva", "picture": "ana.png", "friends": ["1002"] }
// where "picture" is a file in that folder or a URL, and friends are listed by id (those with a data
// file are the friends who play); "declined": ["user_friends"] are permissions the user turns down in
// the login dialog (without user_friends the user's node has no friends field). App requests and feed shares are printed. Callbacks run at once.
// As the SDK keeps its access token, the log-in is kept in the device's persistent-data folder
// (FacebookSession.json): Init in a later run restores it, LogOut forgets it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Facebook.Unity
{
	public delegate void InitDelegate();

	public delegate void HideUnityDelegate(bool isUnityShown);

	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod
	{
		GET,
		POST,
		DELETE,
	}

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
		IDictionary<string, object> ResultDictionary { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult { }

	public interface IAppRequestResult : IResult { }

	public interface IShareResult : IResult { }

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; }
		public string UserId { get; }
		public DateTime ExpirationTime { get; }
		public IEnumerable<string> Permissions { get; }

		[JsonConstructor]
		internal AccessToken(string tokenString, string userId, DateTime expirationTime, IEnumerable<string> permissions)
		{
			TokenString = tokenString;
			UserId = userId;
			ExpirationTime = expirationTime;
			Permissions = permissions.ToList();
		}
	}

	/// The app's settings: its Facebook app ids (the setting BOLDMOVES_FACEBOOK_APP_ID) and which is in use.
	public static class FacebookSettings
	{
		/// <summary>
		/// The app id is read from the BOLDMOVES_FACEBOOK_APP_ID environment variable, or "0" when
		/// it is unset; the SDK takes its app ids from the settings asset edited in Unity.
		/// </summary>
		public static List<string> AppIds = new List<string> { Environment.GetEnvironmentVariable("BOLDMOVES_FACEBOOK_APP_ID") ?? "0" };
		public static int SelectedAppIndex = 0;
	}

	public static class Utilities
	{
		/// The value under key when it is there and of type T.
		public static bool TryGetValue<T>(IDictionary<string, object> dictionary, string key, out T value)
		{
			object found;
			if (dictionary != null && dictionary.TryGetValue(key, out found) && found is T)
			{
				value = (T)found;
				return true;
			}
			value = default(T);
			return false;
		}
	}

	public static class FB
	{
		public const string kUserSetting = "BOLDMOVES_FACEBOOK_USER";
		public const string kDataSetting = "BOLDMOVES_FACEBOOK_DATA";

		static int sPostCount;

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn { get { return AccessToken.CurrentAccessToken != null; } }
		public static string AppId { get { return FacebookSettings.AppIds[FacebookSettings.SelectedAppIndex]; } }

		/// The folder of the users' data files.
		public static string DataFolder
		{
			get
			{
				string folder = Environment.GetEnvironmentVariable(kDataSetting);
				return Path.GetFullPath(string.IsNullOrEmpty(folder) ? "facebook" : folder);
			}
		}

		/// The device's stored log-in.
		static string SessionFile { get { return Path.Combine(UnityEngine.Application.persistentDataPath, "FacebookSession.json"); } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			IsInitialized = true;
			if (File.Exists(SessionFile))
			{
				var token = JsonConvert.DeserializeObject<AccessToken>(File.ReadAllText(SessionFile));
				if (token.ExpirationTime > DateTime.UtcNow)
				{
					AccessToken.CurrentAccessToken = token;
					Print("restored the log-in of " + token.UserId);
				}
			}
			// onHideUnity and authResponse are ignored, and onInitComplete runs before Init
			// returns; the SDK calls onHideUnity whenever one of its dialogs covers the game.
			if (onInitComplete != null) { onInitComplete(); }
		}

		public static void ActivateApp()
		{
			// Only prints a line; the SDK sends an app-activation event to Facebook.
			Print("app activated (app id " + AppId + ")");
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			string userId = Environment.GetEnvironmentVariable(kUserSetting);
			Result result;
			if (string.IsNullOrEmpty(userId))
			{
				Print("login cancelled: no user is set in " + kUserSetting);
				result = new Result(null, new Dictionary<string, object> { { "cancelled", true } }, true);
			}
			else if (LoadUser(userId) == null)
			{
				Print("login failed: no data file for user " + userId + " in " + DataFolder);
				result = new Result("Unknown user " + userId, null, false);
			}
			else
			{
				var declined = LoadUser(userId)["declined"] as JArray;
				// The token's expiry is fixed at 60 days from now; the SDK takes the expiry that
				// Facebook grants.
				var token = new AccessToken(Guid.NewGuid().ToString("N") + Guid.NewGuid().ToString("N"), userId,
					DateTime.UtcNow.AddDays(60), (permissions ?? new string[0]).Except(declined == null ? new string[0] : declined.Select(p => (string)p)));
				AccessToken.CurrentAccessToken = token;
				File.WriteAllText(SessionFile, JsonConvert.SerializeObject(token));
				Print("logged in as " + userId + " with " + string.Join(",", token.Permissions));
				result = new Result(null, new Dictionary<string, object>
				{
					{ "user_id", userId },
					{ "access_token", token.TokenString },
					{ "permissions", string.Join(",", token.Permissions) },
					{ "expiration_timestamp", new DateTimeOffset(token.ExpirationTime).ToUnixTimeSeconds() },
				}, false);
				result.AccessToken = token;
			}
			if (callback != null) { callback(result); }
		}

		public static void LogOut()
		{
			if (AccessToken.CurrentAccessToken != null) { Print("logged out " + AccessToken.CurrentAccessToken.UserId); }
			AccessToken.CurrentAccessToken = null;
			File.Delete(SessionFile);
		}

		/// Answers a Graph request: /{id|me}, /{id}/picture, /{id}/friends, with fields=... selections
		/// (friends.limit(n).fields(...), picture.type(large)).
		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Result result;
			try
			{
				// Only GET requests are answered, from the users' data files; the Graph API also
				// takes POST and DELETE.
				result = new Result(null, Graph.Answer(query, method), false);
			}
			catch (GraphException e)
			{
				result = new Result(e.Message, new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "message", e.Message } } } }, false);
			}
			if (callback != null) { callback(result); }
		}

		/// Sends an app request to the friends who play (or to those named), less the excluded ones.
		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
			IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
			FacebookDelegate<IAppRequestResult> callback = null)
		{
			Result result;
			if (!IsLoggedIn)
			{
				result = new Result("An active access token must be used", null, false);
			}
			else
			{
				// No request dialog opens: the request goes straight to the recipients, and
				// filters, data and title are ignored; the SDK lets the player pick and confirm
				// the recipients in its dialog.
				List<string> recipients = (to ?? Graph.FriendIds(LoadUser(AccessToken.CurrentAccessToken.UserId))).ToList();
				if (excludeIds != null) { recipients = recipients.Except(excludeIds).ToList(); }
				if (maxRecipients.HasValue) { recipients = recipients.Take(maxRecipients.Value).ToList(); }
				string request = (++sPostCount).ToString();
				Print("app request " + request + " from " + AccessToken.CurrentAccessToken.UserId + " to [" + string.Join(",", recipients) + "]: " + message);
				result = new Result(null, new Dictionary<string, object> { { "request", request }, { "to", recipients.Cast<object>().ToList() } }, false);
			}
			if (callback != null) { callback(result); }
		}

		/// Posts a link or picture to the user's feed.
		public static void FeedShare(string toId = "", Uri link = null, string linkName = "", string linkCaption = "",
			string linkDescription = "", Uri picture = null, string mediaSource = "", FacebookDelegate<IShareResult> callback = null)
		{
			Result result;
			if (!IsLoggedIn)
			{
				result = new Result("An active access token must be used", null, false);
			}
			else
			{
				string user = AccessToken.CurrentAccessToken.UserId;
				string postId = user + "_" + (++sPostCount);
				// No share dialog opens, and linkName, linkDescription and mediaSource are
				// ignored; the SDK shows the post in its dialog before sharing.
				Print("feed post " + postId + " on " + (string.IsNullOrEmpty(toId) ? user : toId) + ": \"" + linkCaption + "\" " + (picture != null ? picture.ToString() : "") + (link != null ? " " + link : ""));
				result = new Result(null, new Dictionary<string, object> { { "postId", postId } }, false);
			}
			if (callback != null) { callback(result); }
		}

		internal static JObject LoadUser(string id)
		{
			if (string.IsNullOrEmpty(id) || id.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) { return null; }
			string path = Path.Combine(DataFolder, id + ".json");
			return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : null;
		}

		internal static void Print(string line)
		{
			Console.WriteLine("[Facebook] " + line);
		}
	}

	/// A reply as the SDK gives it: the raw JSON and the same parsed into dictionaries and lists.
	class Result : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
	{
		public string Error { get; }
		public string RawResult { get; }
		public bool Cancelled { get; }
		public IDictionary<string, object> ResultDictionary { get; }
		public AccessToken AccessToken { get; set; }

		public Result(string error, Dictionary<string, object> values, bool cancelled)
		{
			Error = error;
			Cancelled = cancelled;
			RawResult = values == null ? string.Empty : JsonConvert.SerializeObject(values);
			ResultDictionary = values == null ? null : (IDictionary<string, object>)Plain(JToken.Parse(RawResult));
		}

		/// JSON as the SDK's parser reads it: Dictionary<string, object>, List<object>, long, double, string, bool.
		static object Plain(JToken token)
		{
			switch (token.Type)
			{
				case JTokenType.Object: return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
				case JTokenType.Array: return token.Select(Plain).ToList();
				case JTokenType.Integer: return (long)token;
				case JTokenType.Float: return (double)token;
				case JTokenType.Null: return null;
				default: return ((JValue)token).Value;
			}
		}
	}

	class GraphException : Exception
	{
		public GraphException(string message) : base(message) { }
	}

	/// The Graph API over the users' data files.
	static class Graph
	{
		class Field
		{
			public string Name;
			public Dictionary<string, string> Args = new Dictionary<string, string>();
			public List<Field> Fields;
		}

		public static Dictionary<string, object> Answer(string query, HttpMethod method)
		{
			if (!FB.IsLoggedIn) { throw new GraphException("An active access token must be used to query information about the current user."); }
			if (method != HttpMethod.GET) { throw new GraphException("Only GET requests are answered here."); }

			string path = query;
			var args = new Dictionary<string, string>();
			int mark = query.IndexOf('?');
			if (mark >= 0)
			{
				path = query.Substring(0, mark);
				foreach (string pair in query.Substring(mark + 1).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					int eq = pair.IndexOf('=');
					args[eq < 0 ? pair : pair.Substring(0, eq)] = eq < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(eq + 1));
				}
			}

			string[] parts = path.Trim('/').Split('/');
			string id = parts[0] == "me" ? AccessToken.CurrentAccessToken.UserId : parts[0];
			JObject user = FB.LoadUser(id);
			if (user == null) { throw new GraphException("Unsupported get request. Object with ID '" + id + "' does not exist."); }

			string edge = parts.Length > 1 ? parts[1] : null;
			if (edge == "picture")
			{
				return Picture(user, args.TryGetValue("type", out string type) ? type : "normal");
			}
			if (edge == "friends")
			{
				var friends = new Field { Name = "friends", Fields = ParseFields(args.TryGetValue("fields", out string ff) ? ff : "id,name") };
				if (args.TryGetValue("limit", out string limit)) { friends.Args["limit"] = limit; }
				return Friends(user, friends);
			}
			if (edge != null) { throw new GraphException("Unknown path components: /" + edge); }

			return Node(user, ParseFields(args.TryGetValue("fields", out string fields) ? fields : "id,name"));
		}

		public static IEnumerable<string> FriendIds(JObject user)
		{
			var ids = user["friends"] as JArray;
			if (ids == null) { yield break; }
			foreach (JToken id in ids)
			{
				if (FB.LoadUser((string)id) != null) { yield return (string)id; }
			}
		}

		static Dictionary<string, object> Node(JObject user, List<Field> fields)
		{
			var node = new Dictionary<string, object>();
			foreach (Field field in fields)
			{
				if (field.Name == "picture")
				{
					node["picture"] = Picture(user, field.Args.TryGetValue("type", out string type) ? type : "normal");
				}
				else if (field.Name == "friends" && AccessToken.CurrentAccessToken.Permissions.Contains("user_friends"))
				{
					node["friends"] = Friends(user, field);
				}
				else if (user[field.Name] != null && user[field.Name].Type != JTokenType.Array && user[field.Name].Type != JTokenType.Object)
				{
					node[field.Name] = ((JValue)user[field.Name]).Value;
				}
			}
			node["id"] = (string)user["id"];
			return node;
		}

		static Dictionary<string, object> Friends(JObject user, Field field)
		{
			List<string> ids = FriendIds(user).ToList();
			int limit = field.Args.TryGetValue("limit", out string text) && int.TryParse(text, out int n) ? n : 25;
			List<Field> fields = field.Fields ?? ParseFields("id,name");
			return new Dictionary<string, object>
			{
				{ "data", ids.Take(limit).Select(id => (object)Node(FB.LoadUser(id), fields)).ToList() },
				{ "summary", new Dictionary<string, object> { { "total_count", ids.Count } } },
			};
		}

		/// The user's picture: its file in the data folder (a file:// URL) or its URL; none: a silhouette.
		static Dictionary<string, object> Picture(JObject user, string type)
		{
			// "album" is refused here, although the Graph API accepts it and the error text lists
			// it.
			if (type != "small" && type != "normal" && type != "large" && type != "square")
			{
				throw new GraphException("(#100) type must be one of the following values: small, normal, album, large, square");
			}
			string picture = (string)user["picture"];
			string url = string.Empty;
			if (!string.IsNullOrEmpty(picture))
			{
				url = picture.Contains("://") ? picture : new Uri(Path.Combine(FB.DataFolder, picture)).AbsoluteUri;
			}
			return new Dictionary<string, object>
			{
				{ "data", new Dictionary<string, object> { { "is_silhouette", url.Length == 0 }, { "url", url } } },
			};
		}

		/// Reads "a,b.limit(5).fields(c,d.type(large))".
		static List<Field> ParseFields(string text)
		{
			var fields = new List<Field>();
			foreach (string item in SplitTop(text, ','))
			{
				List<string> parts = SplitTop(item, '.');
				var field = new Field { Name = parts[0].Trim() };
				for (int i = 1; i < parts.Count; i++)
				{
					string part = parts[i];
					int open = part.IndexOf('(');
					if (open < 0 || !part.EndsWith(")")) { throw new GraphException("Syntax error in fields: " + text); }
					string name = part.Substring(0, open);
					string inner = part.Substring(open + 1, part.Length - open - 2);
					if (name == "fields") { field.Fields = ParseFields(inner); }
					else { field.Args[name] = inner; }
				}
				if (field.Name.Length > 0) { fields.Add(field); }
			}
			return fields;
		}

		static List<string> SplitTop(string text, char separator)
		{
			var parts = new List<string>();
			int depth = 0, start = 0;
			for (int i = 0; i < text.Length; i++)
			{
				if (text[i] == '(') { depth++; }
				else if (text[i] == ')') { depth--; }
				else if (text[i] == separator && depth == 0)
				{
					parts.Add(text.Substring(start, i - start));
					start = i + 1;
				}
			}
			parts.Add(text.Substring(start));
			return parts;
		}
	}
}
