using System;
using UnityEngine;

namespace AppsFlyerContol
{
	/// <summary>
	/// The game's side of AppsFlyer install attribution. There is no AppsFlyer service here: StartUp only
	/// logs; the install's AppsFlyer id is made once and kept, and the game posts it to its own server.
	/// </summary>
	public static class AppsFlyerController
	{
		private const string kIdKey = "AppsFlyerId";

		public static string AppsFlyerId
		{
			get
			{
				if (!PlayerPrefs.HasKey(kIdKey))
				{
					PlayerPrefs.SetString(kIdKey, DateTime.UtcNow.Ticks.ToString("x") + "-" + Guid.NewGuid().ToString("N").Substring(0, 16));
				}
				return PlayerPrefs.GetString(kIdKey);
			}
		}

		public static bool StartUp()
		{
			Logger.Log("AppsFlyer: no attribution service here; install id " + AppsFlyerId, Logger.Level.INFO, LogTag.Default);
			return true;
		}
	}
}
