/*
 * Tracks FireFly tiles by grid index and how many are active, meaning setting or health 2.
 * Initialize sets the objective to the inactive ones; Evaluate recounts, and when all are active
 * ObjectiveMet disarms them and hands them to the board.
 */
using UnityEngine;
using System.Collections.Generic;

public class FireFlyManager 
{
	public List<int> FireFlies = new List<int>();
	bool mActive = true;

	public int ActiveCount{ get; set; }

	public int TotalCount
	{
		get { return FireFlies.Count; }
	}

	public void Initialize(LevelData level)
	{
		FireFlies.Clear();
		int activeFlies = 0;
		for (int i = 0; i < level.Grid.Count; ++i)
		{
			if (level.Grid[i].Board == BoardTileType.FireFly)
			{
				FireFlies.Add(i);
				if(level.Grid[i].ObstacleSettings == 2)
				{
					++activeFlies;
				}
			}		
		}
	
		ActiveCount = activeFlies;


		// With 5 flies, 2 starting active, 3 remain to collect.
		Game.Instance.CurrentLevel.Goals.ForceSetObjectiveAmount(ObjectiveType.FireFly, TotalCount-ActiveCount);


		mActive = true;
	}

	public bool Evaluate()
	{
		// Once ObjectiveMet has run, report met without rechecking tiles until Initialize resets
		// the flag.
		if (!mActive)
		{
			return true;
		}

		int activeFlies = 0;
		for(int i = 0; i < FireFlies.Count; i++)
		{
			ObstacleTile tile = Globals.Grid.GetObstacleTileAt(FireFlies[i]);
			if(tile.Health == 2)
			{
				activeFlies++;
			}
		}

		ActiveCount = activeFlies;

		if (ActiveCount == TotalCount)
		{
			ObjectiveMet();
			return true;
		}
		return false;
	}

	public void ObjectiveMet()
	{
		mActive = false;
		for (int i = 0; i < FireFlies.Count; i++)
		{
			FireFlyObstacle tile = (FireFlyObstacle)Globals.Grid.GetObstacleTileAt(FireFlies[i]);
			tile.Disarm();
		}

		Game.Instance.CurrentLevel.Board.CollectFireFlies(FireFlies);
	}
}
