using System;
using System.Collections.Generic;

/// <summary>
/// The GameResources data file: the prefabs (Resources/Game/Objects), sprites (Game/Sprites) and
/// materials (Game/Materials) that ResourceManager loads up front, each kept under its name.
/// </summary>
[Serializable]
public class ResourcesData : DataFile
{
    public Dictionary<string, ResourceData> mObjects = new Dictionary<string, ResourceData>();
    public Dictionary<string, ResourceData> mSprites = new Dictionary<string, ResourceData>();
    public Dictionary<string, ResourceData> mMaterials = new Dictionary<string, ResourceData>();
}

/// <summary>
/// One resource: the name the game asks for, the file it is loaded from, the areas (chapters)
/// from FromArea to ToArea in which it stays loaded, and for a prefab whether to pool PoolCount copies.
/// </summary>
[Serializable]
public class ResourceData
{
    public string Name;
    public string FileName;
    public int FromArea;
    public int ToArea;
    public bool Pool;
    public int PoolCount;
}
