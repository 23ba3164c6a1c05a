using System;
using System.Collections.Generic;

/// <summary>
/// The store's items (Data/Store.json): what each costs, needs and gives.
/// </summary>
[Serializable]
public class StoreData : DataFile
{
	public List<StoreItem> Items = new List<StoreItem>();
}
