/// <summary>
/// How a level is played, as the map, pre-game dialog and editor show it: Normal (no badge), a moves
/// limit, against the clock (Speed), a hard level, or filling in the phrase.
/// </summary>
public enum LevelModeType
{
	Normal,
	Moves,
	Speed,
	Difficult,
	FillPhrase
}
