using System;
using System.Collections.Generic;

/// <summary>
/// One row of the shop (from the shop data): the store item it sells, the module prefab that shows
/// it, and the images (asset-bundle assets) it needs loaded first; "none" is no image.
/// </summary>
[Serializable]
public class StoreDisplay
{
    public int ItemID;
    public string PrefabName;
    public List<string> Images = new List<string>();
}
