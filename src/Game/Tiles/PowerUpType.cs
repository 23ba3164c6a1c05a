/// <summary>
/// The boosters: those used during a level, the solve hint, and the pre-game ones (names starting
/// "PG", see GameUtils.GetPreGamePowerUpList), in the order of a level's ExcludeBoosters bits.
/// </summary>
public enum PowerUpType
{
	None,
	PowerBreak,
	PowerDrag,
	PowerStar,
	PowerSwap,
	SolvePowerHint,
	PGBomb,
	PGPurge,
	PGLineClear,
	PGStar
}
