/// <summary>
/// What sits in a board square and falls: the six colours, the letter and seed drops, the special
/// (boost) pieces and the obstacles that fall like tiles. None = an empty square or no tile.
/// </summary>
public enum GameTileType
{
	None,
	Red,
	Yellow,
	Green,
	Blue,
	Purple,
	Pink,
	Item,
	ItemStrong,
	ColorPurge,
	Box,
	LineClear,
	ColorLetter,
	Wild,
	SeedDrop,
	Stackable1,
	Water,
	Snowball,
	Cactus,
	Blossom
}
