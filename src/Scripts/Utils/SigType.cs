/// <summary>
/// The signals the game sends (see Signal).
/// </summary>
public enum SigType
{
	AssetBundleTimeout,
	BackButton,
	Boost,
	Click,
	EpisodeRefresh,
	InitailizationComplete,
	LevelComplete,
	LevelEndSequenceComplete,
	Match3ObjectivesMet,
	NoMoves,
	PreGameDialogEntered,
	RefreshMapScene,
	SetInputField,
	SharedQuote,
	SolvePhraseSelected,
	StarReached,
	StartLevel,
	Swipe,
	TileSelect,
	TouchDown,
	UniqueLetterToggle,
	WinConditionMet,
}
