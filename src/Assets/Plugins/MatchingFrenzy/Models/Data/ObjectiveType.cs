/// <summary>
/// A level's goals: collect tiles of a colour, drop letters or seeds, clear or grow obstacles, earn
/// stars, complete the phrase. The tuning's "ScorePer" + name gives the score for collecting one.
/// </summary>
public enum ObjectiveType
{
	None,
	Moves,
	CompletePhrase,
	EarnStars,
	CollectRed,
	CollectYellow,
	CollectGreen,
	CollectBlue,
	CollectPurple,
	CollectPink,
	DropLetter,
	StrongDropLetter,
	DropSeeds,
	GrowFlowers,
	OpenEggs,
	ClearRocks,
	ClearThorns,
	BreakVines,
	Frozen,
	Snowball,
	Cactus,
	Clay,
	FireFly,
	Blossom,
	SpreadJam,
	DeadTile
}
