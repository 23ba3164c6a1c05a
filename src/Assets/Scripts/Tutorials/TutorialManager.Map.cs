using System.Collections.Generic;

/// <summary>
/// The tutorials the player has seen, kept in the player's save ("UsedTutorials"): a reset forgets
/// them, so that they show again.
/// </summary>
public partial class TutorialManager
{
	private const string kUsedRecord = "UsedTutorials";

	private readonly HashSet<string> mUsed = new HashSet<string>();

	/// Writes the tutorials seen to the save; reset forgets them first.
	public void SaveUsedTutorials(bool reset)
	{
		if (reset)
			mUsed.Clear();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kUsedRecord);
		foreach (string name in new List<string>(record.FieldNames))
			if (!mUsed.Contains(name))
				record.RemoveSaveLoadField(name);
		foreach (string name in mUsed)
			record.GetSaveLoadField(name).Integer = 1;
		SaveLoadManager.Instance.RequestSave();
	}

	/// Reads the tutorials seen from the save again.
	public void RefreshTutorials()
	{
		mUsed.Clear();
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kUsedRecord, false);
		if (record != null)
			mUsed.UnionWith(record.FieldNames);
	}
}
