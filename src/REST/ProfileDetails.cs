using System;
using System.Collections.Generic;

namespace REST
{
	/// <summary>
	/// A player's profile on the server: the save blob, the best score of each level, the quote packs
	/// and the gems. The client sends the changed part of it (gems are the server's to count).
	/// </summary>
	[Serializable]
	public class ProfileDetails
	{
		public string blob;
		public int gems;
		public Dictionary<string, int> level_scores = new Dictionary<string, int>();
		public Dictionary<string, int> packs = new Dictionary<string, int>();

		public void Initialize()
		{
			blob = null;
			gems = 0;
			level_scores = new Dictionary<string, int>();
			packs = new Dictionary<string, int>();
		}

		public void Clear()
		{
			blob = null;
			level_scores.Clear();
			packs.Clear();
		}
	}
}
