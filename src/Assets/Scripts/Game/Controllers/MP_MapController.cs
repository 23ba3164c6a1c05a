using System.Collections.Generic;
using UnityEngine;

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
		foreach (string friend in FacebookManager.Instance.FriendCSVList.Split(','))
			if (friend.Length > 0)
				new GameObject(friend).transform.SetParent(FriendsContainer.transform, false);
	}

	public void DestroyPortals()
	{
		foreach (GameObject portal in mPortals)
			Destroy(portal);
		mPortals.Clear();
	}
}
