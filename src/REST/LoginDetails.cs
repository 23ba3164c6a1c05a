using System;
using System.Collections.Generic;
using System.Text;
using Pathfinding.Serialization.JsonFx;

namespace REST
{
	/// <summary>
	/// What the server answers to a log in: the account, its session tokens, its profile, the change
	/// times of the data files, and which Facebook friends reached which level.
	/// </summary>
	[Serializable]
	public class LoginDetails
	{
		public string AccountId;
		public string CSRFToken;
		public string SessionId;
		public string Tag;
		public DateTime TimeStamp;
		public DateTime ManifestChangeTime;
		public DateTime RedirectChangeTime;
		public ProfileDetails profile = new ProfileDetails();
		public FriendsDetails friends = new FriendsDetails();

		// The session tokens under the server's cookie names.
		public string csrftoken { get { return CSRFToken; } }
		public string sessionid { get { return SessionId; } }

		/// Reads the friends' levels from the raw reply: each level maps to a list of Facebook ids, or to
		/// one id, or the whole field is an empty list when no friend plays.
		public void SetFriendsProgress(string details)
		{
			friends = new FriendsDetails();
			var reply = JsonReader.Deserialize<Dictionary<string, object>>(details);
			object friendsValue;
			if (reply == null || !reply.TryGetValue("friends", out friendsValue)) { return; }

			var friendsFields = friendsValue as Dictionary<string, object>;
			object levelsValue;
			if (friendsFields == null || !friendsFields.TryGetValue("friends_max_levels", out levelsValue)) { return; }

			var levels = levelsValue as Dictionary<string, object>;
			if (levels == null) { return; }
			foreach (KeyValuePair<string, object> level in levels)
			{
				var ids = new List<string>();
				if (level.Value is object[] list)
				{
					foreach (object id in list) { if (id != null) { ids.Add(id.ToString()); } }
				}
				else if (level.Value != null)
				{
					ids.Add(level.Value.ToString());
				}
				friends.friends_max_levels[level.Key] = ids;
			}
		}

		public void Clear()
		{
			AccountId = null;
			CSRFToken = null;
			SessionId = null;
			Tag = null;
			TimeStamp = default(DateTime);
			profile = new ProfileDetails();
			friends = new FriendsDetails();
		}

		public override string ToString()
		{
			var sb = new StringBuilder("LoginDetails: Account: " + AccountId + " Tag: " + Tag + " Time: " + TimeStamp.ToString("u"));
			if (profile != null)
			{
				sb.Append(" Gems: " + profile.gems + " Levels: " + profile.level_scores.Count + " Packs: " + profile.packs.Count);
			}
			sb.Append(" Friend levels: " + friends.friends_max_levels.Count);
			return sb.ToString();
		}
	}

	/// <summary>
	/// The highest level each of the player's Facebook friends has reached: level -> friends' Facebook ids.
	/// </summary>
	[Serializable]
	public class FriendsDetails
	{
		public Dictionary<string, List<string>> friends_max_levels = new Dictionary<string, List<string>>();
	}
}
