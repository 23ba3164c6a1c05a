/*
 * Serializable content tree: pack groups hold packs keyed by string, and event packs pair level
 * progress points with one pack. Constructors leave collections null, so each Initialize must run
 * on a newly created object before its lists are used.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class ContentData : DataFile
{
	public List<PackGroupData> PackGroups;

	public List<EventPackData> EventPacks;

	public int NextEventPackID;

	public int NextPackGroupID;
	
    public ContentData() {}

	public void Initialize()
	{
		PackGroups = new List<PackGroupData>();
		EventPacks = new List<EventPackData>();
	}

	/// <summary>
	/// Linear scan that returns the first group with the ID, or null; it throws if PackGroups was
	/// never initialized or deserialized.
	/// </summary>
	public PackGroupData GetPackGroupFromID(int ID)
	{
		for (int i = 0; i < PackGroups.Count; i ++)
		{
			if (PackGroups[i].PackGroupID == ID)
			{
				return PackGroups[i];
			}
		}
		return null;
	}
	
}

[System.Serializable]
public class PackGroupData
{

    public int PackGroupID;

    public Dictionary<string, PackData> Packs;

    public int PackLength;

    public string DevName;

    public PackGroupData() { }

    public void Initialize()
    {
        Packs = new Dictionary<string, PackData>();
    }
}

[System.Serializable]
public class PackData
{
    public int PackID;

    public LifeFocusType Theme;

    public string SubTheme;

    public string Title;

    public string Message;

    public List<long> PhraseIDs;

	public PackData() {}
	
	public void Initialize()
	{
		PhraseIDs = new List<long>();
	}
}

[System.Serializable]
public class EventPackData
{
	public List<ProgressPoint> Levels;
	
	public PackData Content;
	
	public int PackLength;

	public EventPackData() {}

	/// <summary>
	/// Also initializes the nested pack, so its PhraseIDs list exists as well.
	/// </summary>
	public void Initialize()
	{
		Content = new PackData();
		Content.Initialize();
		Levels  = new List<ProgressPoint>();
	}
}
