using System.Collections.Generic;
using REST;

namespace Leaderboard
{
	/// <summary>
	/// Keeps the leaderboards the server sent, by level.
	/// </summary>
	public static class LeaderboardManager
	{
		private static Dictionary<string, List<Leader>> sLeaderboards = new Dictionary<string, List<Leader>>();

		public static bool Initialize()
		{
			sLeaderboards = new Dictionary<string, List<Leader>>();
			return true;
		}

		/// A level's leaders, best first (none before the server sent them).
		public static List<Leader> GetLeaderboard(string level)
		{
			List<Leader> leaders;
			return sLeaderboards.TryGetValue(level, out leaders) ? leaders : new List<Leader>();
		}

		/// Puts a level's leaders (best first) in place of what was known of that level.
		public static void AddToLeaderboard(string level, List<Leader> leaders)
		{
			sLeaderboards[level] = leaders;
			Logger.Log("Leaderboard of level " + level + ": " + leaders.Count + " players", Logger.Level.INFO, LogTag.Server);
		}
	}
}
