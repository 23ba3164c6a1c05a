using System;
using System.Collections.Generic;
using System.Text;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// The manifest: which file holds each type of data (DataPaths, keyed by DataType name).
/// </summary>
[Serializable]
public class ManifestData
{
	public int Version;
	/// The A/B test group this manifest was published for, if any.
	public string ABTag;
	public Dictionary<string, string> DataPaths = new Dictionary<string, string>();
}

/// <summary>
/// Fetches the manifest from the CDN. Until a download succeeds the game's own copy (Resources) is
/// in use. A live refresh fetches the newest ("hottest") manifest beside the one in use and switches
/// to it once its files are downloaded.
/// </summary>
public class ManifestManager
{
	public const string kManifestPath = "Data/Manifest.json";

	private static ManifestManager mInstance;

	public static ManifestManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new ManifestManager();
			return mInstance;
		}
	}

	public ManifestData Manifest { get; private set; }

	public DataSource ManifestSource { get; private set; }

	public DateTime ManifestDownloadTime { get; private set; }

	public DateTime RedirectDownloadTime { get; private set; }

	/// The newest manifest fetched by GetHottestAsync, not yet in use.
	internal ManifestData Hottest { get; private set; }

	public BuildType CurrentBuildType
	{
		get { return Utils.ParseEnum<BuildType>(Globals.BuildType, true); }
	}

	public bool HasABTag
	{
		get { return Manifest != null && !string.IsNullOrEmpty(Manifest.ABTag); }
	}

	public bool Initialize()
	{
		TextAsset shipped = Resources.Load<TextAsset>(kManifestPath.Replace(".json", ""));
		Manifest = shipped == null ? null : Parse(shipped.bytes);
		ManifestSource = DataSource.Resources;
		Hottest = null;
		return Manifest != null;
	}

	/// Fetches the manifest for this build and puts it in use; on failure the one in use stays.
	public void DownloadManifest(Action<bool> callback)
	{
		Downloader.Instance.Download(Globals.URL, kManifestPath, (success, bytes) =>
		{
			ManifestData manifest = success ? Parse(bytes) : null;
			if (manifest != null)
			{
				Manifest = manifest;
				ManifestSource = DataSource.Internet;
				UpdateDownloadTimes();
			}
			callback(manifest != null);
		});
	}

	/// Fetches the newest manifest of a build straight from the origin, past any cache.
	public void GetHottestAsync(BuildType buildType, Action<bool, ManifestData> callback)
	{
		Logger.Log("Fetching the hottest " + buildType + " manifest.", LogLevel.Info, LogTag.Data);
		Downloader.Instance.Download(Globals.URL, kManifestPath + "?t=" + DateTime.UtcNow.Ticks, (success, bytes) =>
		{
			ManifestData manifest = success ? Parse(bytes) : null;
			if (manifest != null)
				Hottest = manifest;
			callback(manifest != null, manifest);
		});
	}

	/// True when the type's file is updated in place, with no reload (an image, overwritten for
	/// display). A data file is not: it is downloaded again, the same path or a new one, and its
	/// Version tells whether it is newer than the data in use (RefreshManager).
	public bool TargetedUpdate(DataType type, string path)
	{
		return false;
	}

	public void UpdateDownloadTimes()
	{
		ManifestDownloadTime = TimeKeeper.SafeUtcTime;
		RedirectDownloadTime = ManifestDownloadTime;
	}

	/// Puts the hottest manifest in use once a refresh has its files.
	public void UpdateManifestSource()
	{
		if (Hottest == null)
			return;
		Manifest = Hottest;
		Hottest = null;
		ManifestSource = DataSource.Hottest;
	}

	public void PrintManifestData()
	{
		var builder = new StringBuilder("Manifest (" + ManifestSource + ", downloaded " + ManifestDownloadTime.ToString("u") + "):\n");
		if (Manifest != null)
			foreach (KeyValuePair<string, string> pair in Manifest.DataPaths)
				builder.AppendLine("    " + pair.Key + " = " + pair.Value);
		Logger.Log(builder.ToString(), LogLevel.Info, LogTag.Data);
	}

	private static ManifestData Parse(byte[] bytes)
	{
		try
		{
			ManifestData manifest = JsonReader.Deserialize<ManifestData>(Encoding.UTF8.GetString(bytes));
			return manifest != null && manifest.DataPaths != null ? manifest : null;
		}
		catch (Exception e)
		{
			Logger.Log("Unreadable manifest: " + e.Message, LogLevel.Error, LogTag.Data);
			return null;
		}
	}
}
