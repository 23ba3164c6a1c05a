/*
 * Serializable record whose GetUniqueID packs Type above bit 10 plus Count; for example, type 3
 * and count 5 give 3077.
 */
using System;
using UnityEngine;

[Serializable]
public class GUID
{
	public GUIDType Type;
	public int Count;
	public string Tag;
	public RCRID ID;
	
	public GUID()
	{
	}
	
	public GUID(GUIDType type, int cnt, string tag)
	{
		Type = type;
		Count = cnt;
		Tag = tag;
		ID = RCRID.None;
	}
	
	public int GetUniqueID()
	{
		int bitmask = (int) Type;
		int shifted = bitmask << 10;
		return shifted + Count;
	}
}
