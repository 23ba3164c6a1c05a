using UnityEngine;

/// <summary>
/// What the map shows of the player's progress as it happens: a reward present earned waits on the
/// map (Present) until it is collected (CollectRewardDialog bursts it into the HUD and clears it).
/// </summary>
public class MapProgressSequence
{
	public MapPresent Present;
}

/// <summary>
/// A reward present on the map: its object.
/// </summary>
public class MapPresent
{
	public GameObject GameObj;
}
