using System;

/// <summary>
/// Whether new tiles fall into a column of the grid from above. A column with no entry does.
/// </summary>
[Serializable]
public class SpawnerData
{
	public int Column;

	public bool Active;

	public SpawnerData() {}

	public SpawnerData(int column, bool active)
	{
		Column = column;
		Active = active;
	}
}
