using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A pool of copies of one prefab, for ResourceManager. The copies are made up front, inactive,
/// under the "ResourcePool" object the manager makes; GetItem hands out a free one (making one more
/// when all are out) and FreeItem takes it back. Every copy is named after the pool, so
/// ResourceManager.Destroy(go) finds the pool again by the object's name.
/// </summary>
public class Pool
{
    #region Data Members

    GameObject mPrefab;
    List<GameObject> mObjects = new List<GameObject>();
    /// <summary>
    /// mAvailable[i] is true when mObjects[i] is free. The two lists are always added to and
    /// cleared together, so they keep the same length.
    /// </summary>
    List<bool> mAvailable = new List<bool>();

    #endregion

    #region Properties

    public string Name { get; private set; }

    /// Every copy the pool made, free or handed out.
    public List<GameObject> PooledObjects
    {
        get { return mObjects; }
    }

    public int PoolSize
    {
        get { return mObjects.Count; }
    }

    #endregion

    public Pool(GameObject prefab, string name, int size)
    {
        mPrefab = prefab;
        Name = name;

        // With no prefab the pool stays empty and GetItem returns null.
        if (mPrefab == null)
        {
            Logger.Log("Pool " + name + " has no prefab to copy.", 3, LogTag.Default);
            return;
        }

        for (int i = 0; i < size; i++)
        {
            AddItem();
        }
    }

    /// <summary>
    /// A free copy, made active; the pool grows by one when every copy is in use. Null when the
    /// pool has no prefab.
    /// </summary>
    public GameObject GetItem()
    {
        // The first free copy in list order is handed out.
        int index = mAvailable.IndexOf(true);
        if (index < 0)
        {
            if (mPrefab == null)
                return null;

            Logger.Log("Pool " + Name + " is empty; growing it to " + (PoolSize + 1) + ".", 1, LogTag.Default);
            index = AddItem();
        }

        mAvailable[index] = false;
        GameObject go = mObjects[index];
        go.SetActive(true);
        return go;
    }

    /// <summary>
    /// Takes a copy back: inactive, under the pool's holder again. An object the pool did not make
    /// is destroyed.
    /// </summary>
    public void FreeItem(GameObject go)
    {
        int index = mObjects.IndexOf(go);
        if (index < 0)
        {
            Logger.Log("Pool " + Name + " was handed an object it did not make; destroying it.", 2, LogTag.Default);
            if (go != null)
                GameObject.Destroy(go);
            return;
        }

        // Freeing an already-free copy does nothing.
        if (mAvailable[index])
            return;

        Park(go);
        mAvailable[index] = true;
    }

    public bool IsAvailable(int index)
    {
        return index >= 0 && index < mAvailable.Count && mAvailable[index];
    }

    /// <summary>
    /// Destroys every copy, free or handed out.
    /// </summary>
    public void ClearPool()
    {
        for (int i = 0; i < mObjects.Count; i++)
        {
            if (mObjects[i] != null)
                GameObject.Destroy(mObjects[i]);
        }

        // Copies still handed out are destroyed too. Destroy takes effect at the end of the frame,
        // but the lists are emptied at once.
        mObjects.Clear();
        mAvailable.Clear();
    }

    int AddItem()
    {
        GameObject go = GameObject.Instantiate(mPrefab);
        // Renaming a copy would lose its pool, because ResourceManager looks the pool up by this
        // name.
        go.name = Name;
        Park(go);

        mObjects.Add(go);
        mAvailable.Add(true);
        return mObjects.Count - 1;
    }

    void Park(GameObject go)
    {
        go.SetActive(false);

        // The holder is searched for by name on every park. Without a ResourcePool object, the
        // copy keeps its current parent.
        GameObject holder = GameObject.Find("ResourcePool");
        if (holder != null)
            go.transform.SetParent(holder.transform, false);
    }
}
