using System;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

namespace REST
{
	/// <summary>
	/// The server's leaderboards for a range of levels: level -> its leaders, best first.
	/// </summary>
	public class LeaderBoardResponse
	{
		public int StartLevel;
		public int EndLevel;
		public Dictionary<string, List<Leader>> LeaderBoards = new Dictionary<string, List<Leader>>();

		/// Levels start to end; an end below start asks for level start alone.
		public LeaderBoardResponse(int start, int end)
		{
			StartLevel = start;
			EndLevel = end < start ? start : end;
		}

		/// Reads the reply, keeping the levels of the range asked for.
		public void ConvertFromString(string details)
		{
			var reply = JsonReader.Deserialize<LeaderBoardsReply>(details);
			if (reply == null || reply.leaderboards == null)
			{
				throw new FormatException("The reply holds no leaderboards: " + details);
			}

			LeaderBoards.Clear();
			foreach (KeyValuePair<string, List<Leader>> board in reply.leaderboards)
			{
				int level;
				if (int.TryParse(board.Key, out level) && level >= StartLevel && level <= EndLevel)
				{
					board.Value.Sort((a, b) => b.Score.CompareTo(a.Score));
					LeaderBoards[board.Key] = board.Value;
				}
			}
		}

		private class LeaderBoardsReply
		{
			public Dictionary<string, List<Leader>> leaderboards;
		}
	}

	/// <summary>
	/// One player's score on a level's leaderboard.
	/// </summary>
	[Serializable]
	public class Leader
	{
		public string AccountId;
		public string FBID;
		public int Score;
	}
}
