/*
 * Holds cached Facebook data as a serializable DataFile: the profile name, the gem flag, friends
 * keyed by string, and avatar JPEG bytes and URLs keyed by PictureSize.ToString(). The avatar add
 * methods upsert, replacing any earlier entry for the same size key. The read methods only walk
 * the Friends dictionary, and ClearData empties the collections and name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FacebookData : DataFile
{
	public string ProfileName;
	public bool  HasCollectedGems;
	public Dictionary<string, FacebookFriend> Friends;
	public Dictionary<string, byte[]> AvatarImagesBytes;
	public Dictionary<string, string> AvatarImagesURLs;

	/// <summary>
	/// Only ever set to 0 here and in ClearData, and only shown by ToString.
	/// </summary>
	int mLastUpdated;

	public FacebookData()
	{
		ProfileName = "Profile";
		HasCollectedGems = false;
		Friends = new Dictionary<string, FacebookFriend> ();
		AvatarImagesBytes = new Dictionary<string, byte[]> ();
		AvatarImagesURLs = new Dictionary<string, string>();
		mLastUpdated = 0;
	}

	/// <summary>
	/// HasCollectedGems is left as it is, so clearing the profile data keeps the gem flag.
	/// </summary>
	public void ClearData()
	{
		ProfileName = "Profile";
		Friends.Clear ();
		AvatarImagesBytes.Clear ();
		AvatarImagesURLs.Clear ();
		mLastUpdated = 0;
	}

	public FacebookFriend[] GetFriends()
	{
		// Returns a fresh array in dictionary enumeration order; changing it leaves Friends
		// unchanged.
		return new List<FacebookFriend> (Friends.Values).ToArray ();
	}

	public string FriendsCSVList()
	{
		string result = string.Empty;
		int i = 0;
        // The counter keeps the comma off the last item: three friends give "a,b,c", and an empty
        // dictionary gives an empty string.
        foreach (KeyValuePair<string,FacebookFriend> kvp in Friends)
        {
			result += kvp.Value.AccountID;
			if ( i < Friends.Count-1)
			{
				result += ",";
			}
			i++;
        }
		return result;
	}

	public FacebookFriend[] GetFriendsWithMaxLevel(int i_level)
	{
		List<FacebookFriend> result = new List<FacebookFriend> ();
		foreach (KeyValuePair<string, FacebookFriend> kvp in Friends) {
			// Matches HighLevel exactly, so for i_level 5 only friends whose HighLevel is 5 are
			// returned.
			if (kvp.Value.HighLevel == i_level)
			{
				result.Add(kvp.Value);
			}
		}
		return result.ToArray ();
	}

	public void AddTexture(PictureSize i_size, Texture2D i_texture)
	{
		Logger.Log ("Adding facebook Avatar texture: " + i_size.ToString (), 1, LogTag.Default);
		if (AvatarImagesBytes.ContainsKey (i_size.ToString()))
		{
			// Stores the texture as JPEG bytes under the same size key that AddAvatarImage uses,
			// so the two overwrite each other.
			AvatarImagesBytes [i_size.ToString ()] = i_texture.EncodeToJPG ();
		} else
		{
			AvatarImagesBytes.Add (i_size.ToString (), i_texture.EncodeToJPG ());
		}
	}

	public override string ToString ()
	{
		return "FacebookData: Name: " + ProfileName + " Image Count: " + AvatarImagesBytes.Count.ToString () + " Friends Count: " + Friends.Count + " UpdateDate: " + mLastUpdated;
	}

	public void PrintFriendsList(string heading)
	{
		// The whole list is built first and logged as a single entry.
		System.Text.StringBuilder sb = new System.Text.StringBuilder (heading+"\n");
		sb.AppendLine ("Facebook Data Friends List for Profile: " + ProfileName);
		foreach (FacebookFriend friend in Friends.Values) {
			sb.AppendLine ("   Name: " + friend.Name + ", ID: " + friend.AccountID + ", Level: " + friend.HighLevel + ", LargeURL: " + friend.GetUrl(PictureSize.large));
		}
		Logger.Log (sb.ToString (), 1, LogTag.Default);
	}

	public void AddAvatarImage(PictureSize size, byte[] data)
	{
		string keySize = size.ToString ();
		if (AvatarImagesBytes.ContainsKey (keySize)) {
			// The bytes are stored as given, without encoding.
			AvatarImagesBytes [keySize] = data;
		} else {
			AvatarImagesBytes.Add (keySize, data);
		}
	}

	public void AddAvatarURL(PictureSize size, string url)
	{
		string keySize = size.ToString ();
		if (AvatarImagesURLs.ContainsKey (keySize)) {
			AvatarImagesURLs [keySize] = url;
		} else {
			AvatarImagesURLs.Add (keySize, url);
		}
	}
}
