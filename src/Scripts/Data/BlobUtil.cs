using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// The account's data blob: a small JSON object the game server keeps in the player's profile
/// ({"Subscriptions": bits of SubscriptionTopic}). The login hands over the server's copy; a copy is
/// kept in the player's save for when the server cannot be reached.
/// </summary>
public static class BlobUtil
{
	private const string kRecord = "Blob";
	private const string kField = "Data";
	private const string kSubscriptions = "Subscriptions";

	private static JObject mBlob;

	/// <summary>
	/// Takes up the blob kept in the save, unless the login already brought the server's.
	/// </summary>
	public static bool Initialize()
	{
		if (mBlob == null)
		{
			mBlob = Parse(SavedField().String) ?? new JObject();
		}
		return true;
	}

	/// <summary>
	/// The profile's blob from the login. An empty one (a new account, or nothing sent up yet) leaves
	/// the kept blob as it is.
	/// </summary>
	public static void SetDataBlobFromServer(string blob)
	{
		if (string.IsNullOrEmpty(blob))
		{
			Initialize();
			return;
		}
		JObject fromServer = Parse(blob);
		if (fromServer == null)
		{
			Initialize();
			return;
		}
		mBlob = fromServer;
		Keep();
	}

	/// <summary>
	/// The subscribed topics as SubscriptionTopic bits.
	/// </summary>
	public static int GetSubscriptions()
	{
		Initialize();
		JToken bits = mBlob[kSubscriptions];
		return bits != null && bits.Type == JTokenType.Integer ? (int)bits : 0;
	}

	public static void SetSubscriptions(int bits)
	{
		Initialize();
		mBlob[kSubscriptions] = bits;
		Keep();
	}

	private static SaveLoadManager.SaveLoadField SavedField()
	{
		return SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kRecord).GetSaveLoadField(kField);
	}

	private static void Keep()
	{
		SavedField().String = mBlob.ToString(Formatting.None);
		SaveLoadManager.Instance.RequestSave();
	}

	private static JObject Parse(string blob)
	{
		if (string.IsNullOrEmpty(blob))
		{
			return null;
		}
		try
		{
			return JObject.Parse(blob);
		}
		catch (Exception e)
		{
			Logger.Log("Unreadable data blob, not taken: " + e.Message, LogLevel.Error, LogTag.Data);
			return null;
		}
	}
}
