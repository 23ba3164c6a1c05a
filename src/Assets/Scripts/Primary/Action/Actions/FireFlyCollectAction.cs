/*
 * Collects one fire fly by spawning an effect at its position and destroying the obstacle. If the
 * effect can't be created, it records the objective and ends immediately.
 */
using UnityEngine;

public class FireFlyCollectAction : BaseAction
{
	FireFlyObstacle Fly;
	DamageType Type;

	public FireFlyCollectAction(FireFlyObstacle fly)
	{
		Fly = fly;
	}

	public override bool CanStart()
	{
		return true;
	}

	public override bool Start()
	{
		base.Start();
		GameObject FX = ResourceManager.Create("FX_FireFlyCollectObjective", Fly.gameObject.transform.position);
		if (FX == null)
		{
			Globals.Board.DestroyObstacle(Fly);
			Game.Instance.CurrentLevel.Goals.ObjectiveCollected(ObjectiveType.FireFly);
			End();
			return true;
		}
		
		ObjectiveCollectionHandler handler = FX.GetComponent<ObjectiveCollectionHandler>();
		// The handler gets End as callback; the action finishes when it calls back.
		handler.Activate(ObjectiveType.FireFly, End);

		Globals.Board.DestroyObstacle(Fly);

		return true;
	}
}
