// RetentionManager names the record type without its class.
global using SaveLoadRecord = SaveLoadManager.SaveLoadRecord;

using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The game's two saves, files in the persistent-data folder: the player's save (the progress of the
/// account played on this device) and the static save (what belongs to the device and outlives a
/// cleared save). A save holds named records of named fields. RequestSave writes them to disk.
/// </summary>
public class SaveLoadManager
{
	public const string kSaveFile = "SaveData.json";
	public const string kStaticSaveFile = "StaticSaveData.json";

	private static SaveLoadManager sInstance;

	private SaveLoadFile mSave;
	private SaveLoadFile mStaticSave;

	public static SaveLoadManager Instance
	{
		get
		{
			if (sInstance == null)
			{
				sInstance = new SaveLoadManager();
			}
			return sInstance;
		}
	}

	private SaveLoadManager() { }

	/// <summary>
	/// Reads both saves from disk.
	/// </summary>
	public bool Initialize()
	{
		mSave = Load(kSaveFile);
		mStaticSave = Load(kStaticSaveFile);
		return true;
	}

	public SaveLoadFile GetSaveLoadFile()
	{
		// mSave is null only before the first Initialize, since clearing replaces it with an empty
		// save.
		if (mSave == null) { Initialize(); }
		return mSave;
	}

	public SaveLoadFile GetStaticSaveLoadFile()
	{
		if (mStaticSave == null) { Initialize(); }
		return mStaticSave;
	}

	/// <summary>
	/// Writes both saves now (there is no later moment the game is sure to reach).
	/// </summary>
	public void RequestSave()
	{
		// Load only what is not loaded yet: a save cleared before loading keeps the other one.
		if (mSave == null) { mSave = Load(kSaveFile); }
		if (mStaticSave == null) { mStaticSave = Load(kStaticSaveFile); }
		Write(kSaveFile, mSave);
		Write(kStaticSaveFile, mStaticSave);
	}

	/// <summary>
	/// Empties the player's save; the static save stays.
	/// </summary>
	public void ClearSave()
	{
		Logger.Log("Clearing the save", LogLevel.Info, LogTag.Data);
		mSave = new SaveLoadFile();
		// Deleting a file that does not exist does not throw. The empty save reaches disk at the
		// next RequestSave.
		File.Delete(PathOf(kSaveFile));
	}

	public void ClearStaticSave()
	{
		Logger.Log("Clearing the static save", LogLevel.Info, LogTag.Data);
		mStaticSave = new SaveLoadFile();
		File.Delete(PathOf(kStaticSaveFile));
	}

	private static string PathOf(string file)
	{
		return Path.Combine(Application.persistentDataPath, file);
	}

	private static SaveLoadFile Load(string file)
	{
		string path = PathOf(file);
		if (!File.Exists(path))
		{
			return new SaveLoadFile();
		}
		try
		{
			// A file holding JSON null also loads as an empty save.
			return JsonConvert.DeserializeObject<SaveLoadFile>(File.ReadAllText(path)) ?? new SaveLoadFile();
		}
		catch (Exception e)
		{
			// Keep the unreadable file aside rather than write over it.
			Logger.Log("Save " + file + " is unreadable, starting it empty: " + e.Message, LogLevel.Error, LogTag.Data);
			// Overwrites any earlier .bad copy. The unreadable file itself is replaced at the next
			// Write.
			File.Copy(path, path + ".bad", true);
			return new SaveLoadFile();
		}
	}

	private static void Write(string file, SaveLoadFile save)
	{
		string path = PathOf(file);
		string temp = path + ".tmp";
		// The save is written to a temporary file and moved over the old one, so a failed write
		// leaves the previous save intact.
		File.WriteAllText(temp, JsonConvert.SerializeObject(save, Formatting.Indented));
		File.Move(temp, path, true);
	}

	/// <summary>
	/// One save: records by name.
	/// </summary>
	public class SaveLoadFile
	{
		/// <summary>
		/// Newtonsoft writes this private field only because of the attribute; "Records" is the
		/// name on disk.
		/// </summary>
		[JsonProperty("Records")]
		private Dictionary<string, SaveLoadRecord> mRecords = new Dictionary<string, SaveLoadRecord>();

		/// <summary>
		/// The record of that name; a missing one is added when create is set, else null.
		/// </summary>
		public SaveLoadRecord GetSaveLoadRecord(string name, bool create = true)
		{
			SaveLoadRecord record;
			// When create is false, a missing record gives null.
			if (!mRecords.TryGetValue(name, out record) && create)
			{
				record = new SaveLoadRecord();
				mRecords.Add(name, record);
			}
			return record;
		}
	}

	/// <summary>
	/// A record: fields by name.
	/// </summary>
	public class SaveLoadRecord
	{
		[JsonProperty("Fields")]
		private Dictionary<string, SaveLoadField> mFields = new Dictionary<string, SaveLoadField>();

		/// <summary>
		/// This is a live view: removing a field while iterating it throws.
		/// </summary>
		[JsonIgnore]
		public IEnumerable<string> FieldNames { get { return mFields.Keys; } }

		/// <summary>
		/// The field of that name; a missing one is added when create is set, else null.
		/// </summary>
		public SaveLoadField GetSaveLoadField(string name, bool create = true)
		{
			SaveLoadField field;
			if (!mFields.TryGetValue(name, out field) && create)
			{
				field = new SaveLoadField();
				mFields.Add(name, field);
			}
			return field;
		}

		public void RemoveSaveLoadField(string name)
		{
			mFields.Remove(name);
		}
	}

	/// <summary>
	/// A field: a number or a text.
	/// </summary>
	public class SaveLoadField
	{
		public int Integer;
		/// <summary>
		/// A null String is left out of the file. Integer is always written.
		/// </summary>
		[JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
		public string String;
	}
}
