/// <summary>
/// Which daily-reward system the retention data describes. There is one: rewards in tiers that the
/// login streak climbs (RetentionData.TieredRewards, DayToUpgradeTier).
/// </summary>
public enum RetentionSystemType
{
	Tiered,
}
