/*
 * Maps each string key to an integer, as a serializable DataFile.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class LikesData : DataFile {
	public Dictionary<string, int> Likes;
}
