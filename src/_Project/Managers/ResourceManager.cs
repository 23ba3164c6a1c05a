/*
 * Caches Unity prefabs, sprites and materials loaded from Resources folders under "Game/", keyed
 * by the names in a ResourcesData table from DataManager, and hands out GameObject instances,
 * reusing pooled copies where a pool exists. Initialize (or Parse) fills the table and the
 * defaults, then LoadArea swaps cached assets so that only entries whose FromArea..ToArea range
 * holds the current area stay loaded. Create and Destroy share the pool dictionary by name: Create
 * names each new instance after its key so Destroy can find the matching pool from go.name.
 * Create, GetMaterial and PrintLoadedResources read _instance directly, so Instance must have been
 * touched first.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using JsonFx.Json;

public class ResourceManager 
{
    #region Static Members

    /// <summary>
    /// Created on first read of Instance; the static Create, GetMaterial and PrintLoadedResources
    /// overloads rely on it already existing.
    /// </summary>
    private static ResourceManager _instance;

    #endregion

    #region Data Members

    /// <summary>
    /// Fallbacks returned or instantiated when a named asset cannot be found; set by LoadDefaults.
    /// </summary>
    GameObject mDefaultObject;
    Sprite mDefaultSprite;
    Material mDefaultMaterial;

    /// <summary>
    /// Keyed by ResourceData.Name, not FileName; Destroy and the pools use the same key.
    /// </summary>
    Dictionary<string, GameObject> mPrefabs = new Dictionary<string, GameObject>();
    Dictionary<string, Sprite> mSprites = new Dictionary<string, Sprite>();
    Dictionary<string, Material> mMaterials = new Dictionary<string, Material>();
    /// <summary>
    /// Holds at most one pool per prefab name; an entry only exists while the prefab of that name
    /// is cached.
    /// </summary>
    Dictionary<string, Pool> mPools = new Dictionary<string, Pool>();

    /// <summary>
    /// Null until Initialize or Parse succeeds; the per-area loaders then do nothing.
    /// </summary>
    ResourcesData mData;

    public GameObject ResourcePool;
    public bool initialized;
    #endregion

    #region Properties
    public static ResourceManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourceManager();
            }

            return _instance;
        }
    }
    #endregion

    #region Init
    /// <summary>
    /// Returns false if fetching the data or loading area 0 throws; initialized then stays false,
    /// though ResourcePool has already been created.
    /// </summary>
    public bool Initialize()
    {
        Logger.Log("Resource Manager Init.", 1, LogTag.Default);
        ResourcePool = new GameObject("ResourcePool");
        SceneManager.Instance.MoveToScene(ResourcePool, "Game");

        try
        {
            mData = DataManager.Instance.GetData<ResourcesData>(DataType.GameResources, AccessLevel.StartAtResources);
            LoadDefaults();
            LoadArea(0);
        }
        catch
        {
            Logger.Log("ResourceManager Failed to Load Resources Data.", 3, LogTag.Init);
            return false;
        }

        initialized = true;
        return true;
    }

    /// <summary>
    /// Same data load as Initialize but without creating ResourcePool or catching exceptions.
    /// </summary>
    public void Parse()
    {
        mData = DataManager.Instance.GetData<ResourcesData>(DataType.GameResources, AccessLevel.StartAtResources);
        LoadDefaults();

        LoadArea(0);

    }

    public List<GameObject> GetAllPooledObjects(string name)
    {
        // The indexer throws KeyNotFoundException when no pool exists for the name.
        return mPools[name].PooledObjects;
    }

    #endregion

    #region Load Resources

    /// <summary>
    /// Prefabs and sprites outside the area's range are dropped before missing ones are loaded;
    /// materials are only ever added. Always returns true.
    /// </summary>
    public bool LoadArea(int area)
    {
        Logger.Log("Loading Resources for Area " + area, 0, LogTag.Default);
        LoadObjectsInArea(area);
        LoadSpritesInArea(area);
        LoadMaterialsInArea(area);
        return true;
    }

    bool LoadMaterialsInArea(int area)
    {
        // Without data there is nothing to load, so this reports success.
        if (mData == null)
            return true;

        foreach (ResourceData r in mData.mMaterials.Values)
        {
            // Range is inclusive: an entry with FromArea 2 and ToArea 4 loads for areas 2, 3 and
            // 4.
            if (area >= r.FromArea && area <= r.ToArea && !mMaterials.ContainsKey(r.Name))
            {
                LoadResource(ResourceType.MaterialResource, r);
            }
        }

        return true;
    }

    bool LoadSpritesInArea(int area)
    {
        if (mData == null)
            return true;

        // Names are collected first because the dictionary cannot be changed while enumerating the
        // data.
        List<string> unloadSprites = new List<string>();

        foreach (ResourceData r in mData.mSprites.Values)
        {
            if (!mSprites.ContainsKey(r.Name))
                continue;

            // E.g. an entry with FromArea 2, ToArea 4 that is cached gets removed when moving to
            // area 5.
            if(area < r.FromArea || area > r.ToArea)
            {
                unloadSprites.Add(r.Name);
            }
        }

        for(int i = 0; i < unloadSprites.Count; i++)
        {
            mSprites.Remove(unloadSprites[i]);
        }

        foreach (ResourceData r in mData.mSprites.Values)
        {
            if (area >= r.FromArea && area <= r.ToArea && !mSprites.ContainsKey(r.Name))
            {
                LoadResource(ResourceType.SpriteResource, r);
            }
        }

        return true;
    }

    bool LoadObjectsInArea(int area)
    {
        if (mData == null)
            return true;

        List<string> unloadPrefabs = new List<string>();

        foreach (ResourceData r in mData.mObjects.Values)
        {
            if (!mPrefabs.ContainsKey(r.Name))
                continue;

            if (area < r.FromArea || area > r.ToArea)
            {
                unloadPrefabs.Add(r.Name);
            }
        }

        for (int i = 0; i < unloadPrefabs.Count; i++)
        {
            mPrefabs.Remove(unloadPrefabs[i]);
            // The pool's objects are cleared before its entry is dropped, so instances do not
            // outlive their prefab's cache entry.
            if(mPools.ContainsKey(unloadPrefabs[i]))
                mPools[unloadPrefabs[i]].ClearPool();
            mPools.Remove(unloadPrefabs[i]);
        }

        foreach (ResourceData r in mData.mObjects.Values)
        {
            if (area >= r.FromArea && area <= r.ToArea  && !mPrefabs.ContainsKey(r.Name))
            {
                LoadResource(ResourceType.PrefabResource, r);
            }
        }

        return true;
    }

    /// <summary>
    /// Loads every entry regardless of area; unlike the area loaders it does not check mData for
    /// null.
    /// </summary>
    public bool LoadAll()
    {
        //Prefabs
        foreach (ResourceData r in mData.mObjects.Values)
        {
            if (!mPrefabs.ContainsKey(r.Name))
            {
                LoadResource(ResourceType.PrefabResource, r);
            }
        }

        //Sprites
        foreach (ResourceData r in mData.mSprites.Values)
        {
            if (!mSprites.ContainsKey(r.Name))
            {
                LoadResource(ResourceType.SpriteResource, r);
            }
        }

        //Materials
        foreach (ResourceData r in mData.mMaterials.Values)
        {
            if (!mMaterials.ContainsKey(r.Name))
            {
                LoadResource(ResourceType.MaterialResource, r);
            }
        }


        return true;
    }

    /// <summary>
    /// Dictionary.Add throws on a duplicate name, so every caller checks ContainsKey first. A
    /// missing file still adds a null entry.
    /// </summary>
    void LoadResource(ResourceType type, ResourceData resource)
    {
        if(type == ResourceType.PrefabResource)
        {
            mPrefabs.Add(resource.Name, Resources.Load("Game/Objects/" + resource.FileName) as GameObject);
            // Pooling must follow the Add, since PoolResource skips names that are not yet in
            // mPrefabs.
            if (resource.Pool)
                PoolResource(resource.Name, resource.PoolCount);
        }
        else if (type == ResourceType.SpriteResource)
        {
            mSprites.Add(resource.Name, Resources.Load<Sprite>("Game/Sprites/" + resource.FileName));
        }
        else if (type == ResourceType.MaterialResource)
        {
            mMaterials.Add(resource.Name, Resources.Load<Material>("Game/Materials/" + resource.FileName));
        }
    }

    void LoadDefaults()
    {
        mDefaultObject = Resources.Load("Game/Objects/Default") as GameObject;
        mDefaultSprite = Resources.Load<Sprite>("Game/Sprites/Default");
        mDefaultMaterial = Resources.Load("Game/Materials/Default") as Material;
    }

    #endregion

    #region Unload Resources

    public void UnloadAll()
    {
        mPrefabs.Clear();
        mMaterials.Clear();
        mSprites.Clear();

        foreach(Pool p in mPools.Values)
        {
            p.ClearPool();
        }

        mPools.Clear();
    }

    #endregion

    #region Get Resource
    public static Sprite GetSprite(string name)
    {
        return Instance.GetSpriteInternal(name);
    }

    Sprite GetSpriteInternal(string name)
    {
        // A sprite not in the cache is loaded by its name as path each call and is not added to
        // mSprites.
        if (!mSprites.ContainsKey(name))
        {
            Sprite spr = Resources.Load<Sprite>("Game/Sprites/" + name);

            if (spr == null)
            {
                return mDefaultSprite;
            }
            return spr;
        }

        return mSprites[name];
    }

    public static Material GetMaterial(string name)
    {
        return _instance.GetMaterialInternal(name);
    }

    Material GetMaterialInternal(string name)
    {
        // No Resources lookup here, unlike sprites and prefabs: uncached names go straight to the
        // default.
        if (!mMaterials.ContainsKey(name))
        {
            return mDefaultMaterial;
        }

        return mMaterials[name];
    }

    public GameObject GetPrefab(string name)
    {
        if (mPrefabs.ContainsKey(name))
        {
            return mPrefabs[name];
        }

        // An uncached prefab is loaded each call and not cached; the result may be null.
        GameObject go = Resources.Load("Game/Objects/" + name) as GameObject;
        if (go == null)
        {
            Logger.Log("Warning: Prefab returned null: " + name, 2, LogTag.Default);
        }

        return go;
    }
    #endregion

    #region Pooling
    public static GameObject Create(string name, Vector3 pos)
    {
        return _instance.CreateInternal(name, pos);
    }

    public static GameObject Create(string name)
    {
        return _instance.CreateInternal(name, Vector3.zero);
    }

    /// <summary>
    /// Lookup order is pool, then cached prefab, then a direct Resources load, then the default
    /// object.
    /// </summary>
    GameObject CreateInternal(string name, Vector3 pos)
    {
        // Instance is in the pool so grab it from there.
        if (mPools.ContainsKey(name))
        {
            GameObject pooled = mPools[name].GetItem();
            // GetItem may return null, in which case null is passed back to the caller.
            if (pooled != null)
                pooled.transform.position = pos;
            return pooled;
        }

        // If we dont have it in the pool, but we have it loaded.
        // This will cause us to generate infinite objects and should be used sparingly.
        if (mPrefabs.ContainsKey(name))
        {
            GameObject go = GameObject.Instantiate(mPrefabs[name], pos, Quaternion.identity);
            // Renaming to the key lets Destroy(go) find a pool by go.name later.
            go.name = name;
            Game.Instance.AddRemoveableObject(go);
            return go;
        } // We have to generate it. This should never happen.
        else
        {
            GameObject newGO = Resources.Load("Game/Objects/" + name) as GameObject;
            if (newGO != null)
            {
                GameObject go = GameObject.Instantiate(newGO, pos, Quaternion.identity);
                go.name = name;
                Game.Instance.AddRemoveableObject(go);
                return go;
            }
        }

        // If for some reason the object is missing, return a default object and log an error.
        Logger.Log("Error - The game object: " + name + " could not be found.", 3, LogTag.Default);
        // The default copy keeps Unity's clone name, so Destroy(go) will not match it to a pool.
        GameObject def = GameObject.Instantiate(mDefaultObject, pos, Quaternion.identity);
        Game.Instance.AddRemoveableObject(def);
        return def;
    }

    /// <summary>
    /// Uses go.name as the pool key, which works for objects named by CreateInternal.
    /// </summary>
    public static void Destroy(GameObject go)
    {
        if(go == null)
            return;

        Instance.DestroyInternal(go, go.name);
    }

    /// <summary>
    /// For objects whose name no longer matches their pool key; no null check here.
    /// </summary>
    public static void Destroy(GameObject go, string name)
    {
        Instance.DestroyInternal(go, name);
    }

    void DestroyInternal(GameObject go, string name)
    {
        // If the object is here, we can add it back to the pool.
        if (mPools.ContainsKey(name))
        {
            mPools[name].FreeItem(go);
        } // Any other object, just destroy normally.
        else
        {
            GameObject.Destroy(go);
        }
    }

    /// <summary>
    /// Does nothing if the prefab is not cached or a pool already exists, so repeated calls are
    /// harmless.
    /// </summary>
    public void PoolResource(string Name, int PoolCount)
    {
        // If we have not loaded a resource with this name, there is nothing to pool.
        if (!mPrefabs.ContainsKey(Name))
            return;

        // We already pooled this resource.
        if (mPools.ContainsKey(Name))
            return;

        GameObject prefab = mPrefabs[Name];

        Pool p = new Pool(prefab, Name, PoolCount);
        mPools.Add(Name, p);
    }

    public void ClearPooledResource(string Name)
    {
        if (mPools.ContainsKey(Name))
        {
            // Destroys the pooled objects directly rather than through Pool.ClearPool, then
            // forgets the pool.
            for (int i = 0; i < mPools[Name].PooledObjects.Count; i++)
            {
                GameObject.Destroy(mPools[Name].PooledObjects[i]);
            }
            mPools.Remove(Name);
        }
    }
    #endregion

    #region Runtime Loading

    /// <summary>
    /// folder is joined to name without a separator, e.g. "Game/Objects/" + "Tree" gives
    /// "Game/Objects/Tree", so folder must end with "/".
    /// </summary>
    public void Load(string folder, string name)
    {
        // If this resource is already loaded, just return.
        if (mPrefabs.ContainsKey(name))
        {
            Logger.Log("The Resource " + name + " is already loaded.", 2, LogTag.Default);
            return;
        }

        GameObject go = Resources.Load(folder + name) as GameObject;
        if (go == null)
        {
            Logger.Log("Could not find the requested Resource: " + folder + name, 3, LogTag.Default);
            return;
        }
        mPrefabs.Add(name, go);
    }

    /// <summary>
    /// Caches the prefab if needed and always instantiates a new copy at the origin; it bypasses
    /// pools and is not registered with Game.AddRemoveableObject.
    /// </summary>
    public GameObject LoadCreate(string folder, string name)
    {
        if (mPrefabs.ContainsKey(name))
        {
            GameObject ret = GameObject.Instantiate(mPrefabs[name]);
            ret.name = name;
            return ret;
        }

        GameObject go = Resources.Load(folder + name) as GameObject;
        if(go == null)
        {
            Logger.Log("Could not find the requested Resource: " + folder + name, 3, LogTag.Default);
            return null;
        }
        mPrefabs.Add(name, go);
        GameObject returnGo = GameObject.Instantiate(mPrefabs[name]);
        returnGo.name = name;
        return returnGo;
    }
    #endregion

    #region Debug
    /// <summary>
    /// Builds one string of every cached asset and each pool slot's availability and logs it at
    /// level 0.
    /// </summary>
    public static void PrintLoadedResources()
    {
        string output = " --------------- Loaded Prefabs ------------------- \n";
        foreach(GameObject go in _instance.mPrefabs.Values)
        {
            output += "     " + go.name + "\n";
        }

        output += " --------------- Loaded Sprites ------------------- \n";
        foreach (Sprite sprite in _instance.mSprites.Values)
        {
            output += "     " + sprite.name + "\n";
        }

        output += " --------------- Loaded Materials ------------------- \n";
        foreach (Material material in _instance.mMaterials.Values)
        {
            output += "     " + material.name + "\n";
        }

        output += "\n\n ----------------- Pools -------------------------\n";
        foreach(Pool p in _instance.mPools.Values)
        {
            output += "     Pool Name: " + p.Name + "\n";
            for(int i = 0; i < p.PoolSize; i++)
            {
                output += "          " + ((p.IsAvailable(i)) ? "Available" : "Unavailable") + "\n";
            }
        }

        Logger.Log(output, 0, LogTag.Default);
    }
#endregion
}
