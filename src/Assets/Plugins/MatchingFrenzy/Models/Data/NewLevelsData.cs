using System;
using System.Collections.Generic;

/// <summary>
/// The levels file in its newer form: levels, areas and the order levels are played in.
/// </summary>
[Serializable]
public class NewLevelsData
{
	public List<LevelData> LevelsList;
	public List<AreaData> AreasList;
	public List<long> LevelSequence;
	public int LastAreaIndex;

	public NewLevelsData() { }
}
