/// <summary>
/// What a dispenser obstacle puts out: a colour tile (plain, or with a horizontal or vertical boost)
/// or a special piece (GameUtils maps each to its GameTileType and editor icon).
/// </summary>
public enum DispenseType
{
	None,
	RedNormal,
	RedHorizontal,
	RedVertical,
	BlueNormal,
	BlueHorizontal,
	BlueVertical,
	GreenNormal,
	GreenHorizontal,
	GreenVertical,
	PinkNormal,
	PinkHorizontal,
	PinkVertical,
	PurpleNormal,
	PurpleHorizontal,
	PurpleVertical,
	YellowNormal,
	YellowHorizontal,
	YellowVertical,
	Butterfly,
	Lilly,
	Sunflower,
	Acorn,
	SeaShell,
	Cactus,
	SnowBall,
	SnowMan,
	Water,
	Blossom,
	Wild
}
