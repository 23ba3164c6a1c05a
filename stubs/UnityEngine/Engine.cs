// Stand-in of the Unity engine: Debug, Application, PlayerPrefs, Screen, Caching and the attributes
// the game's scripts use. The persistent-data folder is the one the setting BOLDMOVES_PERSISTENT_DATA
// names (a folder under the user's local data by default); PlayerPrefs are a JSON file in it.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
		public static void LogException(Exception e) { Console.Error.WriteLine("Exception: " + e); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }

	public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, ChineseSimplified, ChineseTraditional, Unknown }

	public static class Application
	{
		/// Settings that point the stand-in at this machine.
		public const string kPersistentDataSetting = "BOLDMOVES_PERSISTENT_DATA";

		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		/// <summary>
		/// In this stub version, platform and systemLanguage are fixed, unlike Unity, which reports
		/// the build's version, the running platform and the device's language.
		/// </summary>
		public static string version { get { return "1.0.0"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static int targetFrameRate { get; set; } = -1;

		/// Reachable unless the device has no network interface up (loopback aside).
		public static NetworkReachability internetReachability
		{
			get
			{
				foreach (var nic in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces())
					if (nic.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up)
						return NetworkReachability.ReachableViaLocalAreaNetwork;
				return NetworkReachability.NotReachable;
			}
		}

		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable(kPersistentDataSetting);
				if (string.IsNullOrEmpty(path))
					path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BoldMoves");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		/// The URLs the game asked the device to open, in order.
		public static readonly List<string> OpenedURLs = new List<string>();

		/// <summary>
		/// OpenURL only records and prints the URL, unlike Unity, which opens it on the device.
		/// </summary>
		public static void OpenURL(string url)
		{
			OpenedURLs.Add(url);
			Console.WriteLine("[OpenURL] " + url);
		}

		/// A scene can be loaded when Resources holds a prefab of that name under Scenes/.
		public static bool CanStreamedLevelBeLoaded(string scene)
		{
			// This stub checks Resources for a prefab, unlike Unity, which answers from the scenes
			// in the build settings.
			return Resources.Exists("Scenes/" + scene);
		}

		public static void Quit() { Console.WriteLine("[Application.Quit]"); }
	}

	public static class Screen
	{
		public static int width = 1080;
		public static int height = 1920;
		public static float dpi = 326f;
	}

	/// The cache of asset packs: a file per URL and version in the folder "Cache" of the device's
	/// persistent-data folder.
	public static class Caching
	{
		public static bool ready { get { return true; } }

		internal static string PathOf(string url, int version)
		{
			byte[] hash = System.Security.Cryptography.SHA1.HashData(System.Text.Encoding.UTF8.GetBytes(url));
			return Path.Combine(Application.persistentDataPath, "Cache", Convert.ToHexString(hash) + "_" + version);
		}
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> sValues;
		static string sPath;

		static Dictionary<string, object> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (sValues == null || sPath != path)
				{
					sPath = path;
					sValues = File.Exists(path) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) : new Dictionary<string, object>();
				}
				return sValues;
			}
		}

		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string def) { return Values.TryGetValue(key, out object v) ? Convert.ToString(v) : def; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def) { return Values.TryGetValue(key, out object v) ? Convert.ToInt32(v) : def; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float def) { return Values.TryGetValue(key, out object v) ? Convert.ToSingle(v) : def; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }

		public static void DeleteKey(string key)
		{
			Values.Remove(key);
			Save();
		}

		public static void DeleteAll()
		{
			Values.Clear();
			Save();
		}

		static void Set(string key, object value)
		{
			Values[key] = value;
			// Each setter writes the whole file at once, unlike Unity, which keeps changes in
			// memory until Save or quit.
			Save();
		}

		public static void Save()
		{
			File.WriteAllText(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), JsonConvert.SerializeObject(Values));
		}
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute { }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public readonly Type[] Types;

		public RequireComponent(Type type) { Types = new[] { type }; }
		public RequireComponent(Type type, Type type2) { Types = new[] { type, type2 }; }
	}
}
