using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using JsonFx.Json;
using SolneVo;
using UnityEngine;

/// <summary>
/// The game's data files (levels, quotes, store, tuning …). Each type's file is named by the
/// manifest, downloaded from the CDN by a DownloadUtil and kept in the persistent-data folder (PDP)
/// under Data/; the game's Resources hold a copy of each to fall back on. Files the game writes
/// itself (records, editor saves, branches) live in the PDP under Saved/. Editors check files out
/// and in through a lock file on the CDN and upload new versions there.
/// </summary>
public class DataManager
{
	/// <summary>
	/// Downloaded files and the index live under Data/ in the PDP, and published files go under the
	/// same Data/ path on the CDN.
	/// </summary>
	private const string kDownloadFolder = "Data/";
	private const string kSavedFolder = "Saved/";
	private const string kIndexFile = "Index.json";
	private const string kLocksPath = "Data/Locks.json";

	private static DataManager mInstance;
	/// <summary>
	/// HttpGet and HttpPut block the calling thread until the CDN answers or this 5 s timeout ends.
	/// </summary>
	private static readonly HttpClient sHttp = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

	/// <summary>
	/// Guards mData, mClasses, mCheckedOut and mIndex. CDN requests always run outside it.
	/// </summary>
	private readonly object mLock = new object();
	private readonly Dictionary<DataType, DataFile> mData = new Dictionary<DataType, DataFile>();
	/// <summary>
	/// The class each type was last asked for as. SpecificDownload parses with it, so a type cannot
	/// be refreshed until it has been loaded or downloaded once.
	/// </summary>
	private readonly Dictionary<DataType, Type> mClasses = new Dictionary<DataType, Type>();
	private readonly HashSet<DataType> mCheckedOut = new HashSet<DataType>();
	private DataIndex mIndex = new DataIndex();
	private DownloadUtil mDownloader;

	/// What the PDP holds: the downloaded file of each type and the editor's unpublished saves.
	private class DataIndex
	{
		public Dictionary<string, string> Files = new Dictionary<string, string>();
		public Dictionary<string, string> Branches = new Dictionary<string, string>();
	}

	public static DataManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new DataManager();
			return mInstance;
		}
	}

	public string PDP_PATH
	{
		get { return Data.PDP_PATH; }
	}

	/// The data types with an unpublished local save (a working branch) to choose from.
	public IEnumerable<DataType> Branches
	{
		get
		{
			lock (mLock)
			{
				var types = new List<DataType>();
				// The keys were written with DataType.ToString(), so they parse back to the same
				// values.
				foreach (string key in mIndex.Branches.Keys)
					types.Add(Utils.ParseEnum<DataType>(key, false));
				// Returns a copy, so callers iterate outside the lock.
				return types;
			}
		}
	}

	public bool Initialize()
	{
		// The downloader object is made only once. Later calls keep it and only reset the state
		// below. DontDestroyOnLoad keeps it across scene loads.
		if (mDownloader == null)
		{
			var go = new GameObject("DataManager");
			UnityEngine.Object.DontDestroyOnLoad(go);
			mDownloader = go.AddComponent<DownloadUtil>();
		}
		lock (mLock)
		{
			mData.Clear();
			// This only forgets which locks this client holds; the lock file on the CDN is not
			// touched.
			mCheckedOut.Clear();
			// A missing or unreadable index counts as empty: no downloaded file is known, and
			// FromPDP falls back to the Saved/ file.
			mIndex = ReadFile<DataIndex>(PDP_PATH + kDownloadFolder + kIndexFile) ?? new DataIndex();
		}
		return true;
	}

	#region Downloads

	/// Downloads the type's file named by the manifest from the CDN, saves it to the PDP and puts it
	/// in use. The callback runs on the main thread unless the download could not start.
	public void DownloadData<T>(DataType type, DownloadRequestCallback callback) where T : DataFile
	{
		// Recorded before the manifest check, so a later SpecificDownload can parse this type even
		// if this download fails.
		Remember<T>(type);
		string path = ManifestPath(ManifestManager.Instance.Manifest, type);
		if (path == null)
		{
			Logger.Log("The manifest has no file for " + type, LogLevel.Warning, LogTag.Data);
			callback(false, type);
			return;
		}

		// DownloadUtil is a component: it is driven from the main thread.
		JobQueue.Instance.AddMainThreadJob(new DelegateJob(() => mDownloader.Download<T>(type, path, callback)), true);
	}

	/// Cancels the downloads under way; their callbacks report failure.
	public void KillDataDownloads()
	{
		if (mDownloader != null)
			mDownloader.CancelAllDownloads();
	}

	/// Downloads the type's file named by the newest (hottest) manifest without putting it in use;
	/// a live refresh saves it later with SaveDownloadedFileToPDP.
	public void SpecificDownload(DataType type, Action<DataType, string, DataFile, bool> callback)
	{
		// Falls back to the manifest in use when no newer one is known.
		ManifestData manifest = ManifestManager.Instance.Hottest ?? ManifestManager.Instance.Manifest;
		string path = ManifestPath(manifest, type);
		Type fileClass;
		lock (mLock)
			mClasses.TryGetValue(type, out fileClass);
		if (path == null || fileClass == null)
		{
			Logger.Log("Cannot refresh " + type + ": no file in the manifest or no data loaded for it.", LogLevel.Warning, LogTag.Data);
			callback(type, path, null, false);
			return;
		}

		// The result is neither saved nor stored here, and mData keeps the current data until
		// SaveDownloadedFileToPDP.
		Downloader.Instance.Download(Globals.URL, path, (success, bytes) =>
		{
			DataFile data = null;
			if (success)
				data = Parse(fileClass, path, Encoding.UTF8.GetString(bytes));
			if (data != null)
				data.Source = DataSource.Hottest;
			callback(type, path, data, data != null);
		});
	}

	public bool Deserialize<T>(string fileName, Stream stream, out T data) where T : DataFile
	{
		// The reader disposes the stream. A parse failure gives null and false.
		using (var reader = new StreamReader(stream))
			data = (T)Parse(typeof(T), fileName, reader.ReadToEnd());
		return data != null;
	}

	/// Keeps a downloaded file in the PDP (under its own name, replacing the type's previous file)
	/// and puts it in use.
	public void SaveDownloadedFileToPDP<T>(DataType type, T data, string fileName) where T : DataFile
	{
		// Only the file name is kept: "Data/X_a_3.json" from the manifest is saved as PDP +
		// "Data/X_a_3.json".
		string name = Path.GetFileName(fileName);
		string folder = PDP_PATH + kDownloadFolder;
		// The new file is written before the old one is deleted and before the index names it. A
		// failure partway leaves the index naming a file that still exists.
		WriteFile(folder + name, data);
		string previous = DownloadedFile(type);
		if (previous != null && previous != name)
			File.Delete(folder + previous);
		lock (mLock)
		{
			mIndex.Files[type.ToString()] = name;
			SaveIndex();
		}
		Store(type, data);
	}

	#endregion

	#region Reading

	public bool HasData(DataType type)
	{
		lock (mLock)
			return mData.ContainsKey(type);
	}

	public int GetDataVersion(DataType type)
	{
		lock (mLock)
			return mData.ContainsKey(type) ? mData[type].Version : 0;
	}

	public DataSource GetDataSource(DataType type)
	{
		lock (mLock)
			return mData.ContainsKey(type) ? mData[type].Source : DataSource.None;
	}

	/// Puts in use the type's local copy: the one downloaded before, else the game's own.
	public bool LoadLocalData<T>(DataType type) where T : DataFile
	{
		Remember<T>(type);
		T data = FromPDP<T>(type) ?? FromResources<T>("Data/" + type);
		if (data == null)
			return false;
		Store(type, data);
		return true;
	}

	/// The type's data in use; when none is, the local copy the access level names.
	public T GetData<T>(DataType type, AccessLevel access) where T : DataFile
	{
		Remember<T>(type);
		lock (mLock)
		{
			// Data already in use wins whatever the access level. `as T` gives null if it was
			// stored as another class.
			if (mData.ContainsKey(type))
				return mData[type] as T;
		}
		T data;
		switch (access)
		{
			case AccessLevel.PDPOnly:
				data = FromPDP<T>(type);
				break;
			case AccessLevel.StartAtResources:
				data = FromResources<T>("Data/" + type) ?? FromPDP<T>(type);
				break;
			default:
				data = FromPDP<T>(type) ?? FromResources<T>("Data/" + type);
				break;
		}
		if (data != null)
			Store(type, data);
		return data;
	}

	/// One of several files of a type (a level pack by its tag); version 0 is the unversioned save.
	public T GetInstanceData<T>(DataType type, string tag, int version, AccessLevel access) where T : DataFile
	{
		string name = InstanceName(type, tag, version);
		string saved = PDP_PATH + kSavedFolder + name;
		// Resources.Load takes a path without the extension.
		string resource = "Data/" + Path.GetFileNameWithoutExtension(name);
		switch (access)
		{
			case AccessLevel.PDPOnly:
				return ReadFile<T>(saved);
			case AccessLevel.StartAtResources:
				return FromResources<T>(resource) ?? ReadFile<T>(saved);
			default:
				T data = ReadFile<T>(saved);
				if (data == null)
				{
					// Fetched synchronously from the CDN and kept under Saved/, so the next read
					// is local. Instance files are never put in mData.
					byte[] bytes = HttpGet(kDownloadFolder + name);
					if (bytes != null)
					{
						data = (T)Parse(typeof(T), name, Encoding.UTF8.GetString(bytes));
						if (data != null)
							WriteFile(saved, data);
					}
				}
				return data ?? FromResources<T>(resource);
		}
	}

	#endregion

	#region Saving

	/// Saves the game's own file of a type (a record, settings) to the PDP and puts it in use.
	public void SaveUnversionedData<T>(DataType type, T data, bool logContents = true) where T : DataFile
	{
		// This is the Saved/ file FromPDP reads when the type has no downloaded file.
		string json = WriteFile(PDP_PATH + kSavedFolder + type + ".json", data);
		Store(type, data);
		if (logContents)
			Logger.Log("Saved " + type + ": " + json, LogLevel.Verbose, LogTag.Data);
	}

	public void SaveUnversionedInstanceData<T>(DataType type, string tag, T data) where T : DataFile
	{
		WriteFile(PDP_PATH + kSavedFolder + InstanceName(type, tag, 0), data);
	}

	/// Saves an edited file. Kept locally it becomes the type's working branch; uploaded it is
	/// published as the next version: the CDN gets the file and the manifest names it.
	public bool SerializeAndSave<T>(DataType type, T data, string special, bool upload = false) where T : DataFile
	{
		data.Special = special;
		if (!upload)
		{
			string branch = InstanceName(type, special, 0);
			WriteFile(PDP_PATH + kSavedFolder + branch, data);
			lock (mLock)
			{
				mIndex.Branches[type.ToString()] = branch;
				SaveIndex();
			}
			return true;
		}

		// Starts from the CDN's current manifest rather than the local one, so entries for other
		// types published since it was downloaded are kept.
		byte[] manifestBytes = HttpGet(ManifestManager.kManifestPath);
		ManifestData manifest = manifestBytes == null ? null : JsonReader.Deserialize<ManifestData>(Encoding.UTF8.GetString(manifestBytes));
		if (manifest == null)
		{
			Logger.Log("Cannot publish " + type + ": the CDN's manifest could not be read.", LogLevel.Error, LogTag.Data);
			return false;
		}
		// The version before is 4, so the file is X_tag_5.json and the manifest entry is
		// "Data/X_tag_5.json". The increment is undone if either upload fails.
		data.Version++;
		data.Branch = 0;
		string name = InstanceName(type, special, data.Version);
		manifest.DataPaths[type.ToString()] = kDownloadFolder + name;
		// The short-circuit uploads the manifest only after the data file. The manifest therefore
		// never names a file that is missing on the CDN.
		if (!HttpPut(kDownloadFolder + name, JsonWriter.Serialize(data)) || !HttpPut(ManifestManager.kManifestPath, JsonWriter.Serialize(manifest)))
		{
			data.Version--;
			Logger.Log("Cannot publish " + type + ": the upload failed.", LogLevel.Error, LogTag.Data);
			return false;
		}
		lock (mLock)
			mIndex.Branches.Remove(type.ToString());
		SaveDownloadedFileToPDP(type, data, name);
		return true;
	}

	/// Saves one of several files of a type under its tag and version, uploading it when asked.
	public bool SerializeAndSaveInstance<T>(DataType type, T data, string tag, int version, bool upload) where T : DataFile
	{
		data.Special = tag;
		data.Version = version;
		string name = InstanceName(type, tag, version);
		string json = WriteFile(PDP_PATH + kSavedFolder + name, data);
		// The local file is always written. With no upload the result is true.
		return !upload || HttpPut(kDownloadFolder + name, json);
	}

	#endregion

	#region Check out / check in

	/// True when this editor holds the type's lock.
	public bool FileCheckedOut(DataType type)
	{
		lock (mLock)
			return mCheckedOut.Contains(type);
	}

	/// True when this editor has an unpublished save of the type.
	public bool GetWorkingBranch(DataType type)
	{
		lock (mLock)
			return mIndex.Branches.ContainsKey(type.ToString());
	}

	/// Takes the type's lock on the CDN; user is who holds it (or "ERROR").
	public bool CheckOutFile(DataType type, out string user)
	{
		return ChangeLock(type, true, out user);
	}

	/// Gives the type's lock back; user is who holds it (or "ERROR").
	public bool CheckInFile(DataType type, out string user)
	{
		return ChangeLock(type, false, out user);
	}

	private bool ChangeLock(DataType type, bool take, out string user)
	{
		// The holder is identified by user and machine: the same user on another machine counts as
		// someone else.
		string me = Environment.UserName + "@" + Environment.MachineName;
		// A missing lock file reads as empty, so no type is locked.
		byte[] bytes = HttpGet(kLocksPath, true);
		if (bytes == null)
		{
			user = "ERROR";
			return false;
		}
		FileLockData locks = bytes.Length == 0 ? new FileLockData() : JsonReader.Deserialize<FileLockData>(Encoding.UTF8.GetString(bytes));
		if (locks.Locks == null)
			locks.Locks = new Dictionary<string, string>();
		string key = type.ToString();
		// A lock held by someone else fails, and user names the holder. Taking a lock this client
		// already holds, or giving back one nobody holds, succeeds.
		if (locks.Locks.TryGetValue(key, out user) && user != me)
			return false;
		if (take)
			locks.Locks[key] = me;
		else
			locks.Locks.Remove(key);
		if (!HttpPut(kLocksPath, JsonWriter.Serialize(locks)))
		{
			user = "ERROR";
			return false;
		}
		user = me;
		lock (mLock)
		{
			if (take)
				mCheckedOut.Add(type);
			else
				mCheckedOut.Remove(type);
		}
		return true;
	}

	#endregion

	#region Helpers

	private void Remember<T>(DataType type)
	{
		lock (mLock)
			mClasses[type] = typeof(T);
	}

	private void Store(DataType type, DataFile data)
	{
		lock (mLock)
			mData[type] = data;
	}

	private void SaveIndex()
	{
		WriteFile(PDP_PATH + kDownloadFolder + kIndexFile, mIndex);
	}

	private string DownloadedFile(DataType type)
	{
		string name;
		lock (mLock)
			return mIndex.Files.TryGetValue(type.ToString(), out name) ? name : null;
	}

	private static string ManifestPath(ManifestData manifest, DataType type)
	{
		string path;
		if (manifest == null || manifest.DataPaths == null || !manifest.DataPaths.TryGetValue(type.ToString(), out path))
			return null;
		return path;
	}

	private static string InstanceName(DataType type, string tag, int version)
	{
		// Type X, tag "a": version 3 gives "X_a_3.json" and version 0 gives "X_a.json".
		return type + "_" + tag + (version > 0 ? "_" + version : "") + ".json";
	}

	/// The type's file in the PDP: the downloaded one, else the game's own save.
	private T FromPDP<T>(DataType type) where T : DataFile
	{
		string downloaded = DownloadedFile(type);
		// If the index names a file that is missing or unreadable, the game's own save under
		// Saved/ is used instead.
		T data = downloaded == null ? null : ReadFile<T>(PDP_PATH + kDownloadFolder + downloaded);
		return data ?? ReadFile<T>(PDP_PATH + kSavedFolder + type + ".json");
	}

	private static T FromResources<T>(string path) where T : DataFile
	{
		TextAsset asset = Resources.Load<TextAsset>(path);
		if (asset == null)
			return null;
		var data = (T)Parse(typeof(T), path, asset.text);
		if (data != null)
			data.Source = DataSource.Resources;
		return data;
	}

	private static T ReadFile<T>(string path) where T : class
	{
		if (!File.Exists(path))
			return null;
		try
		{
			return JsonReader.Deserialize<T>(File.ReadAllText(path));
		}
		catch (Exception e)
		{
			Logger.Log("Unreadable data file " + path + ": " + e.Message, LogLevel.Error, LogTag.Data);
			return null;
		}
	}

	private static string WriteFile(string path, object data)
	{
		string json = JsonWriter.Serialize(data);
		// Creates the folder first, so the first write into a fresh PDP does not fail.
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, json);
		return json;
	}

	private static DataFile Parse(Type type, string name, string json)
	{
		try
		{
			// `as` gives null when the parsed class is not a DataFile.
			return JsonReader.Deserialize(json, type) as DataFile;
		}
		catch (Exception e)
		{
			Logger.Log("Unreadable data file " + name + ": " + e.Message, LogLevel.Error, LogTag.Data);
			return null;
		}
	}

	/// A file on the CDN, or null when it is missing or the CDN cannot be reached; when missingEmpty
	/// is set, a missing file is an empty one.
	private static byte[] HttpGet(string path, bool missingEmpty = false)
	{
		try
		{
			using (HttpResponseMessage response = sHttp.GetAsync(Globals.URL + path).GetAwaiter().GetResult())
			{
				// Null means unreachable or failed. An empty array means missing, and only when
				// missingEmpty is set.
				if (missingEmpty && response.StatusCode == System.Net.HttpStatusCode.NotFound)
					return new byte[0];
				return response.IsSuccessStatusCode ? response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult() : null;
			}
		}
		catch (Exception e)
		{
			Logger.Log("Could not fetch " + path + ": " + e.Message, LogLevel.Warning, LogTag.Data);
			return null;
		}
	}

	private static bool HttpPut(string path, string json)
	{
		try
		{
			using (var content = new StringContent(json, Encoding.UTF8, "application/json"))
			using (HttpResponseMessage response = sHttp.PutAsync(Globals.URL + path, content).GetAwaiter().GetResult())
				return response.IsSuccessStatusCode;
		}
		catch (Exception e)
		{
			Logger.Log("Could not upload " + path + ": " + e.Message, LogLevel.Warning, LogTag.Data);
			return false;
		}
	}

	#endregion
}
