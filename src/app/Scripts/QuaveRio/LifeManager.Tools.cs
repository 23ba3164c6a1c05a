using System;

/// <summary>
/// The debug menu's lives: full, or none at all (no infinite lives either).
/// </summary>
public partial class LifeManager
{
	public void FillLives()
	{
		Inventory.Fill(RCRID.Life);
		Inventory.Instance.Save();
	}

	public void EmptyLives()
	{
		Inventory.RemoveAll(RCRID.Life);
		mInfiniteEnd = DateTime.MinValue;
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord).RemoveSaveLoadField(kInfiniteEndField);
		SaveLoadManager.Instance.RequestSave();
	}
}
