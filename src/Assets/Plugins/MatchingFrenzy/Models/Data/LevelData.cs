using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// One level as the levels data keeps it: its size and grid (row by row, Width squares a row), its
/// mode and play settings, goals, star scores, the tiles that drop in and the pre-game boosters it
/// excludes. The lists are null until InitializeLists or the data file fills them.
/// </summary>
[Serializable]
public class LevelData
{
	public long ID;

	public string Name;

	public int Version;

	public LevelModeType Mode;

	public int Width;

	public int Height;

	public List<GameTileData> Grid;

	public List<ObjectiveData> Objectives;

	// The score for each star, lowest first.
	public List<int> StarGoals;

	public List<SpawnData> SpawnTiles;

	// The editor's spawner setting of a column; a column with none spawns tiles from above.
	public List<SpawnerData> Spawners;

	public GamePlayData GamePlay;

	// Pre-game boosters the level does not allow, one bit each: 1 bomb, 2 purge, 4 line clear, 8 star.
	public int ExcludeBoosters;

	public LevelData() {}

	/// <summary>
	/// A copy of the level that shares nothing with it.
	/// </summary>
	public LevelData(LevelData source)
	{
		JsonSerializerSettings settings = new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace };
		JsonConvert.PopulateObject(JsonConvert.SerializeObject(source), this, settings);
	}

	public LevelData(long id, string name, LevelModeType mode, int width, int height, List<GameTileData> grid, List<ObjectiveData> objectives, List<int> starGoals)
	{
		InitializeLists();
		ID = id;
		Name = name;
		Mode = mode;
		Width = width;
		Height = height;
		Grid = grid;
		Objectives = objectives;
		StarGoals = starGoals;
		GamePlay = new GamePlayData();
	}

	public void InitializeLists()
	{
		Grid = new List<GameTileData>();
		Objectives = new List<ObjectiveData>();
		StarGoals = new List<int>();
		SpawnTiles = new List<SpawnData>();
		Spawners = new List<SpawnerData>();
	}

	#region Editor
	public bool IsSpawnerAt(int column)
	{
		SpawnerData spawner = FindSpawner(column);
		return spawner == null || spawner.Active;
	}

	public void SetSpawnerData(int column, bool active)
	{
		if (Spawners == null)
		{
			Spawners = new List<SpawnerData>();
		}
		SpawnerData spawner = FindSpawner(column);
		if (spawner == null)
		{
			Spawners.Add(new SpawnerData(column, active));
		}
		else
		{
			spawner.Active = active;
		}
	}

	public void ClearDispensers()
	{
		if (SpawnTiles != null)
		{
			SpawnTiles.RemoveAll(s => s.IsDispenser);
		}
	}

	public void AddDispenser(SpawnData dispenser)
	{
		if (SpawnTiles == null)
		{
			SpawnTiles = new List<SpawnData>();
		}
		SpawnTiles.Add(dispenser);
	}

	private SpawnerData FindSpawner(int column)
	{
		return Spawners == null ? null : Spawners.Find(s => s.Column == column);
	}
	#endregion
}
