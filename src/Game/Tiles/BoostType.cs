/// <summary>
/// The boost a tile carries, earned by a match of more than three (see GameUtils.MatchToBoost).
/// Normal = no boost; Letter = a colour tile carrying a letter; Bonus scores double.
/// </summary>
public enum BoostType
{
	Normal,
	Horz,
	Vert,
	Cross,
	Bomb,
	ColorPurge,
	Letter,
	Bonus
}
