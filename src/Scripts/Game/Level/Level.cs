/// <summary>
/// A level being played: its data, where it came from, its board and quote, the goals left and
/// the player's score and continues so far. (Level play fills in the rest; this is what the
/// systems outside the board read.)
/// </summary>
public partial class Level
{
	public LevelData Data;
	public LevelSource Source;
	public Layout Board;
	public Phrase Quote;
	public LevelGoals Goals = new LevelGoals();

	public int CurrentScore;
	// Continues bought: more moves (or time) for the board, and more tries at the solve.
	public int ContinueCount;
	public int SolveContinueCount;

	/// True while the board takes no input (a dialog is over it).
	public bool Locked { get; private set; }

	public Level(LevelData data, LevelSource source)
	{
		Data = data;
		Source = source;
	}

	/// Stops the board taking input while a dialog covers it.
	public void Lock()
	{
		Locked = true;
	}
}

/// <summary>
/// What is left of a level's limits: moves, or seconds in a speed level.
/// </summary>
public partial class LevelGoals
{
	public int MovesRemaining;
	public int SecondsLeft;
}
