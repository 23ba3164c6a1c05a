/// <summary>
/// What a reward, cost or requirement is (RCR), and what the inventory counts. The numbers are kept
/// in saves and data: they are stored in 5 bits of a login event (RetentionData), and an inventory
/// item's save slot is the level id Globals.INVENTORY_OFFSET + id, so every id stays below 32.
/// Never renumber one.
/// </summary>
public enum RCRID
{
	None = 0,
	Life = 1,
	Gem = 2,
	Star = 3,
	PowerUpGuess = 4,
	PowerUpSwap = 5,
	PowerUpBreak = 6,
	PowerUpDrag = 7,
	PowerUpStar = 8,
	SolvePowerUpHint = 9,
	InfiniteLifeHours = 10,
	PGBomb = 11,
	PGLineClear = 12,
	PGPurge = 13,
	PGStar = 14,
	// Minutes of infinite lives.
	NewId19 = 19,
}
