/*
 * Serializable level catalogues: LevelsData holds levels, areas, play order and per-pack version
 * info, while LevelsPackData holds one pack's levels with lookup and removal by ID. LevelsData can
 * be built from NewLevelsData, converting each level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelsData : DataFile
{
	public List<LevelData> LevelsList;

	public List<AreaData> AreasList;

	public List<long> LevelSequence;

	public int LastAreaIndex;

	public int LastLevelIndex;

    public Dictionary<string, LevelPackInfo> PackInfo;

	public LevelsData() {}

	/// <summary>
	/// AreasList and LevelSequence are the same list objects as the source's, so they are shared
	/// rather than copied. LastLevelIndex and PackInfo keep their defaults.
	/// </summary>
	public LevelsData(NewLevelsData data)
	{
		this.AreasList = data.AreasList;
		this.LevelSequence = data.LevelSequence;
		this.LastAreaIndex = data.LastAreaIndex;
		this.LevelsList = new List<LevelData>();
        for (int i = 0; i < data.LevelsList.Count; i++)
        {
            LevelsList.Add(new LevelData(data.LevelsList[i]));
        }

	}

	/// <summary>
	/// Leaves LevelsList null, unlike the converting constructor.
	/// </summary>
	public void Initialize()
	{
		AreasList = new List<AreaData>();
		LevelSequence = new List<long>();
        PackInfo = new Dictionary<string, LevelPackInfo>();
	}

	/// <summary>
	/// Logs every level name on its own line as a single message.
	/// </summary>
	public void Print()
	{
		string res = "----------------LEVELS DATA-----------------\n";
		for (int i = 0; i < LevelsList.Count; i++)
		{
			res += LevelsList[i].Name + "\n";
		}
		Logger.Log(res);
	}
}

[Serializable]
public class LevelPackInfo
{
    public int Version;

    public int LevelCount;

    public LevelPackInfo() { }

    public LevelPackInfo(int version, int levelCount)
    {
        Version = version;
        LevelCount = levelCount;
    }
}

[Serializable]
public class LevelsPackData : DataFile
{
    public List<LevelData> LevelsList;

    public int LevelsVersion;
    
    public LevelsPackData()
    {
        LevelsList = new List<LevelData>();
    }

    /// <summary>
    /// Returns the first level with the ID, or null.
    /// </summary>
    public LevelData GetDataByID(long id)
    {
        for (int i = 0; i < LevelsList.Count; i ++ )
        {
            if(LevelsList[i].ID == id)
            {
                return LevelsList[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Scans from the end, so with duplicate IDs the last one is removed. Returns its former index,
    /// or logs and returns -1 if the ID is absent.
    /// </summary>
    public int RemoveLevelByID(long id)
    {
        for (int i =  LevelsList.Count - 1; i >= 0; i--)
        {
            if (LevelsList[i].ID == id)
            {
                LevelsList.RemoveAt(i);
                return i;
            }
        }
        Logger.Log("The ID " + id.ToString() + " does not exist in this levelsPack!", 3, LogTag.Data);
        return -1;
    }

    /// <summary>
    /// Returns the first index, which can differ from the one RemoveLevelByID removes when IDs
    /// repeat.
    /// </summary>
    public int GetIndexByID(long id)
    {
        for (int i = 0; i < LevelsList.Count; i ++ )
        {
            if (LevelsList[i].ID == id)
            {
                return i;
            }
        }
        return -1;
    }
}

[Serializable]
public class AreaData
{
	public string Map;

	public string Environment;

	public string Name;

	public long Id;

	public int LevelCount;

	public string HexRingColor;

    public AreaData() {}
}
