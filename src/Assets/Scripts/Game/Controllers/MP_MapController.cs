using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu panel's map page: the player's Facebook friends on it, and the chapter portals.
/// </summary>
public class MP_MapController : DialogController
{
	public GameObject FriendsContainer;

	private readonly List<GameObject> mPortals = new List<GameObject>();

	/// Lists the friends who play, by name.
	public void DrawFriends()
	{
		if (FriendsContainer == null)
			return;
		foreach (Transform child in FriendsContainer.transform)
			Destroy(child.gameObject);
		foreach (FacebookFriend friend in FacebookManager.Instance.FriendsArray)
		{
			GameObject entry = new GameObject(friend.AccountID);
			entry.transform.SetParent(FriendsContainer.transform, false);
			entry.AddComponent<Text>().text = friend.Name;
		}
	}

	public void DestroyPortals()
	{
		foreach (GameObject portal in mPortals)
			Destroy(portal);
		mPortals.Clear();
	}
}
