using System.IO;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Plain file and JSON helpers shared by the data classes: the persistent-data folder (PDP) and
/// JSON text to objects.
/// </summary>
public class Data
{
	private static Data mInstance;

	public static Data Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new Data();
			return mInstance;
		}
	}

	/// The device's persistent-data folder, ending in a separator.
	public static string PDP_PATH
	{
		get { return Application.persistentDataPath + "/"; }
	}

	public static T DeserializeJsonString<T>(string json)
	{
		return JsonReader.Deserialize<T>(json);
	}

	/// Writes text to a file in the folder, making the folder if needed.
	public void WriteText(string text, string path, string fileName)
	{
		Directory.CreateDirectory(path);
		File.WriteAllText(Path.Combine(path, fileName), text);
	}
}
