/// <summary>
/// The present shown for a day of the login streak; its name (plus a number) names the present's image.
/// Tiny is the present of a day the data does not name.
/// </summary>
public enum RetentionGiftSize
{
	Tiny,
	Gigantic,
}
