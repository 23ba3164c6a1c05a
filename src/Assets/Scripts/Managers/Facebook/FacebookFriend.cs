/*
 * Keeps one friend's data: id, name, per-size image bytes and URLs keyed by
 * PictureSize.ToString(), per-level scores keyed by the level number as a string, and HighLevel.
 * Lookups return null or -1 when a key is absent. CompareValues merges a newer copy of the same
 * friend into this one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FacebookFriend {
	public string AccountID;
	public string Name;
	public Dictionary<string, byte[]> ProfileImagesBytes;
	public Dictionary<string, string> ImageURLs;
	public Dictionary<string, int> LevelScores;
	public int HighLevel;

	public FacebookFriend(string i_id, string i_name)
	{
		ProfileImagesBytes = new Dictionary<string, byte[]> ();
		LevelScores = new Dictionary<string, int> ();
		ImageURLs = new Dictionary<string, string> ();
		HighLevel = 0;
		AccountID = i_id;
		Name = i_name;
	}

	public void AddTexture(PictureSize i_size, Texture2D i_texture)
	{
		if (ProfileImagesBytes.ContainsKey (i_size.ToString())) {
			ProfileImagesBytes [i_size.ToString ()] = i_texture.EncodeToJPG ();
		} else {
			ProfileImagesBytes.Add (i_size.ToString (), i_texture.EncodeToJPG ());
		}
	}

	public string GetUrl(PictureSize i_size)
	{
		if (!ImageURLs.ContainsKey (i_size.ToString ()))
			return null;

		return  ImageURLs [i_size.ToString ()];
	}

	public void AddUrl(PictureSize i_size, string i_url)
	{
		if (ImageURLs.ContainsKey (i_size.ToString ())) {
			ImageURLs [i_size.ToString ()] = i_url;
		} else {
			ImageURLs.Add (i_size.ToString (), i_url);
		}
	}

	public Texture2D GetTexture(PictureSize i_size)
	{
		if (!ProfileImagesBytes.ContainsKey (i_size.ToString ()))
			return null;

		// The 200x200 size is only a starting size; LoadImage resizes the texture to the decoded
		// image. A texture that fails to load is destroyed, not returned.
		Texture2D tex = new Texture2D (200, 200);
		if (!tex.LoadImage (ProfileImagesBytes [i_size.ToString ()], false)) {
			UnityEngine.Object.Destroy (tex);
			return null;
		}
		return tex;
	}

	public void AddLevelScore(int i_level, int i_score)
	{
		if (LevelScores.ContainsKey (i_level.ToString ()))
		{
			LevelScores [i_level.ToString ()] = i_score;
		} else
		{
			// Level 3 is stored under the key "3".
			LevelScores.Add(i_level.ToString(), i_score);
		}
	}

	public int GetLevelScore(int i_level)
	{
		// -1 means no score is recorded for that level.
		if (!LevelScores.ContainsKey (i_level.ToString ()))
			return -1;

		return LevelScores [i_level.ToString ()];
	}

	public void CompareValues(FacebookFriend i_other)
	{
		if (Name != i_other.Name)
		{
			Name = i_other.Name;
		}

		if (ImageURLs.Count == 0)
		{
			// With no URLs of its own, this friend takes the other friend's dictionary object, so
			// both share it from then on.
			ImageURLs = i_other.ImageURLs;
		} else
		{
			List<string> keys = new List<string> (i_other.ImageURLs.Keys);
			for(int i = 0; i < keys.Count; i++)
			{
				if(ImageURLs.ContainsKey(keys[i]))
				{
					if(ImageURLs[keys[i]] != i_other.ImageURLs[keys[i]])
					{
						ImageURLs[keys[i]] = i_other.ImageURLs[keys[i]];
						// A changed URL clears the stored bytes for that size, so the old picture
						// is not kept for the new URL. Keys that only this friend has are left as
						// they are.
						ProfileImagesBytes[keys[i]] = null;
					}
				} else
				{
					ImageURLs.Add(keys[i], i_other.ImageURLs[keys[i]]);
				}
			}
		}
	}
}
