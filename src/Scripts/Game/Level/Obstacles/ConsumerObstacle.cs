/// <summary>
/// A flower bed that matches next to it water: after FlowerCount waterings a flower grows (one of
/// the grow-flowers objective) and it starts again.
/// </summary>
public class ConsumerObstacle : ObstacleTile
{
	int mWatered;

	/// Waterings a flower takes.
	public int FlowerCount;

	public override void Setup(BoardTileType type, int index, GameTileData data)
	{
		base.Setup(type, index, data);
		FlowerCount = data.ObstacleSettings > 0 ? data.ObstacleSettings : 1;
		mWatered = 0;
	}

	/// Watered; a grown flower counts for the objective and the bed stays.
	public override bool Hit()
	{
		mWatered++;
		if (mWatered < FlowerCount)
			return false;
		mWatered = 0;
		Game.Instance.CurrentLevel.Goals.ObjectiveCollected(Objective);
		return false;
	}
}
