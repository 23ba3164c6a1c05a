using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "EditChapterInfoDialog" of the chapter editor: the fields of one chapter (area) — name, map,
/// environment and ring colour. PopulateFields fills them from the chapter's AreaData; Save writes
/// them back into it, the object the game's list of areas holds, as the chapter-jump buttons edit
/// the ring colour in place. For a chapter being added, PopulateFields(index) makes a new AreaData;
/// putting it into the game's list of areas needs Game and is not done here yet.
/// </summary>
public class EditChapterInfoController : DialogController
{
	public Text Title;
	public InputField NameInput;
	public InputField MapInput;
	public InputField EnvironmentInput;
	public InputField ColorInput;

	private AreaData mArea;

	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	/// A new chapter, to go at the given index (the end of the list).
	public void PopulateFields(int index)
	{
		AreaData area = new AreaData();
		area.Name = "Chapter " + (index + 1);
		PopulateFields(index, area);
	}

	public void PopulateFields(int index, AreaData area)
	{
		mArea = area;

		Title.text = "Chapter " + (index + 1);
		NameInput.text = area.Name;
		MapInput.text = area.Map;
		EnvironmentInput.text = area.Environment;
		ColorInput.text = area.HexRingColor;
	}

	public void Save()
	{
		if (mArea == null)
		{
			Logger.Log("EditChapterInfo: no chapter to save.", LogLevel.Warning, LogTag.Dialogs);
			return;
		}

		mArea.Name = NameInput.text;
		mArea.Map = MapInput.text;
		mArea.Environment = EnvironmentInput.text;
		mArea.HexRingColor = ColorInput.text.Trim();
		Close();
	}

	public void Close()
	{
		DialogManager.Instance.Remove(Name);
	}
}
