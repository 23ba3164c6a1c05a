using System.Collections.Generic;

/// <summary>
/// Tiles of one colour matched together: three or more in a row, or crossing rows and columns.
/// A group of more than three awards a boosted tile (its shape decides the boost, see
/// GameUtils.MatchToBoost).
/// </summary>
public class MatchGroup
{
	/// A boosted tile the match leaves behind.
	public class Award
	{
		public int Index;
		public BoostType Boost;

		public Award(int index, BoostType boost)
		{
			Index = index;
			Boost = boost;
		}
	}

	public GameTileType Type;
	public List<int> Indices = new List<int>();
	public List<Award> Awards = new List<Award>();

	public MatchGroup(GameTileType type)
	{
		Type = type;
	}
}
