using System;

/// <summary>
/// The player's account ids on the game's server.
/// </summary>
public static class ServerManager
{
	/// The ids AccountManager saves on the device: the device account, the Facebook id it logs in
	/// with, and the install's tracking id.
	[Serializable]
	public class UserSaveData
	{
		public string DeviceID;
		public string FBID;
		public string TrackerID;
	}
}
