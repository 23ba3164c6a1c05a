/*
 * Holds a serializable list of GUID values that callers can append to or empty.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class GUIDData
{
	public List <GUID> AllGUIDs = new List <GUID>();
	
	public GUIDData()
	{
	}
	
	public void Clear()
	{
		AllGUIDs.Clear();
	}
	
	public void Add(GUID guid)
	{
		AllGUIDs.Add(guid);
	}
}
