using System.Collections.Generic;

/// <summary>
/// A boosted tile going off: the squares it clears (a row, a column, both, the squares around
/// it, or every tile of its colour). Sent with SigType.Boost once it has gone off.
/// </summary>
public class Boost
{
	public BoostType Type;
	public int SourceIndex;
	public List<int> Indices = new List<int>();

	/// Tiles the boost cleared.
	public int StarDustCount;

	public Boost(BoostType type, int sourceIndex)
	{
		Type = type;
		SourceIndex = sourceIndex;
	}
}
