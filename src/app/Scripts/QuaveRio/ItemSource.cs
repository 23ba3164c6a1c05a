/// <summary>
/// Where an item the player gained came from (told to telemetry with it).
/// </summary>
public enum ItemSource
{
	Purchased,
	Retention,
	Episode,
}
