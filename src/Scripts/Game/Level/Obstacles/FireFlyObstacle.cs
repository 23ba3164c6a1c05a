using UnityEngine;

/// <summary>
/// A fire fly in a board square: dormant (health 1) until a match next to it lights it (health
/// 2). Once every fire fly of the level is lit they are disarmed and collected (FireFlyManager).
/// </summary>
public class FireFlyObstacle : ObstacleTile
{
	bool mArmed = true;

	public override ObjectiveType Objective
	{
		get { return ObjectiveType.FireFly; }
	}

	public override void Setup(BoardTileType type, int index, GameTileData data)
	{
		base.Setup(type, index, data);
		Health = data.ObstacleSettings == 2 ? 2 : 1;
		mArmed = true;
		SetSprite();
	}

	/// Lights it; a fire fly never leaves the board by hits.
	public override bool Hit()
	{
		if (mArmed && Health < 2)
		{
			Health = 2;
			SetSprite();
		}
		return false;
	}

	/// It takes no more hits: it is about to be collected.
	public void Disarm()
	{
		mArmed = false;
	}
}
