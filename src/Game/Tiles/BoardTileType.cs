/// <summary>
/// What a board square itself is: Normal = a plain square, Empty = a hole (not on the board), the
/// rest an obstacle in or on the square; None = none given. The level data keeps one per square.
/// </summary>
public enum BoardTileType
{
	None,
	Normal,
	Empty,
	Block,
	Virus,
	Net,
	Frozen,
	Slick,
	Generator,
	Consumer,
	Dispenser,
	FireFly,
	LetterLock
}
