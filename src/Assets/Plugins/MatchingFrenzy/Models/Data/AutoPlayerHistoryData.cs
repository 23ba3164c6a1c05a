/*
 * Serializable data file holding auto-play level data keyed by string.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AutoPlayerHistoryData : DataFile
{
	public Dictionary<string, AutoPlayLevelData> Data = new Dictionary<string, AutoPlayLevelData>();

	public AutoPlayerHistoryData() {}
} 
