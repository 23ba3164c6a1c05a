/// <summary>
/// How the player logs in to the game's server: with a saved device or Facebook account, or by
/// creating one (NEW: a device account; NEW_FB: a Facebook account taking over the device's progress).
/// </summary>
public enum LoginType
{
	NONE,
	DEVICE,
	FB,
	NEW,
	NEW_FB,
	GUEST,
}
