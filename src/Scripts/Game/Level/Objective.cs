/// <summary>
/// One of a level's match-three objectives as it is played: what to collect and how many are
/// still to go (Target). A clear-all objective (no amount in the level data) counts every piece
/// of its kind on the board at the start.
/// </summary>
public class Objective
{
	public ObjectiveType Type;
	public int Amount;
	public int Target;
	public bool ClearAll;

	public Objective(ObjectiveType type, int amount)
	{
		Type = type;
		ClearAll = amount <= 0;
		Amount = amount;
		Target = amount;
	}

	public bool Complete
	{
		get { return Target <= 0; }
	}
}
