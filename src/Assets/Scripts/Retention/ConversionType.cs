/// <summary>
/// A one-time move of old saves to a newer form; SaveUtils remembers which ones are done.
/// </summary>
public enum ConversionType
{
	// The day streak, moved from the player's save to the login history.
	RetentionStreak,
}
