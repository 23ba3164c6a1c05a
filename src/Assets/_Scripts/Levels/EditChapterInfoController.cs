using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "EditChapterInfoDialog" of the chapter editor. As a chapter window it edits a chapter's (area's)
/// name, map, environment and ring colour: PopulateFields fills the fields from its AreaData, Save
/// writes them back (a new chapter joins the game's areas at the end). As the autoplay window its
/// one field is the play count every level of the autoplay batch gets; as the event-pack window it
/// is the tag of a new event level pack, which the chapter editor then opens.
/// </summary>
public class EditChapterInfoController : DialogController
{
	public Text Title;
	public InputField NameInput;
	public InputField MapInput;
	public InputField EnvironmentInput;
	public InputField ColorInput;

	private AreaData mArea;
	private bool mNewArea;
	private ChapterEditorWindowTypes mType = ChapterEditorWindowTypes.ChapterInfo;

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

	/// Shows the fields of a kind of window.
	public void SetWindowType(ChapterEditorWindowTypes type)
	{
		mType = type;
		bool chapter = type == ChapterEditorWindowTypes.ChapterInfo;
		MapInput.gameObject.SetActive(chapter);
		EnvironmentInput.gameObject.SetActive(chapter);
		ColorInput.gameObject.SetActive(chapter);
		if (type == ChapterEditorWindowTypes.AutoPlayCounts)
		{
			Title.text = "Autoplay count per level";
			NameInput.text = AutoPlayerManager.Instance.DefaultPlayCount.ToString();
		}
		else if (type == ChapterEditorWindowTypes.EpisodePack)
		{
			Title.text = "New event pack tag";
			NameInput.text = string.Empty;
		}
	}

	/// A new chapter, to go at the given index (the end of the list).
	public void PopulateFields(int index)
	{
		AreaData area = new AreaData();
		area.Name = "Chapter " + (index + 1);
		PopulateFields(index, area);
		mNewArea = true;
	}

	public void PopulateFields(int index, AreaData area)
	{
		mArea = area;
		mNewArea = false;

		Title.text = "Chapter " + (index + 1);
		NameInput.text = area.Name;
		MapInput.text = area.Map;
		EnvironmentInput.text = area.Environment;
		ColorInput.text = area.HexRingColor;
	}

	public void Save()
	{
		switch (mType)
		{
			case ChapterEditorWindowTypes.AutoPlayCounts:
				SavePlayCounts();
				break;
			case ChapterEditorWindowTypes.EpisodePack:
				SaveEpisodePack();
				break;
			default:
				SaveChapter();
				break;
		}
	}

	public void Close()
	{
		DialogManager.Instance.Remove(Name);
	}

	private void SaveChapter()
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
		if (mNewArea)
			Game.Instance.Areas.Add(mArea);

		ChapterEditorController editor = Editor();
		if (editor != null)
		{
			editor.SaveStatus = ColorStatus.Error;
			editor.RefreshChapterInfo();
		}
		Close();
	}

	private void SavePlayCounts()
	{
		int count = Utils.StringToInt(NameInput.text, 0);
		if (count <= 0)
		{
			Logger.Log("EditChapterInfo: the play count must be a number above 0.", LogLevel.Warning, LogTag.Dialogs);
			return;
		}

		AutoPlayerManager.Instance.DefaultPlayCount = count;
		ChapterEditorController editor = Editor();
		if (editor != null)
		{
			foreach (ChapterAreaModuleController area in editor.GetComponentsInChildren<ChapterAreaModuleController>())
				foreach (LevelThumbnailController thumb in area.MarkerThumbnails)
					AutoPlayerManager.Instance.SetCountOnLevel(thumb.Id, count);
			editor.UpdateAllPlayCounts();
		}
		Close();
	}

	private void SaveEpisodePack()
	{
		string tag = NameInput.text.Trim();
		if (tag.Length == 0 || Utils.IsThisAnInt(tag) || Game.Instance.FullLevelsData.PackInfo.ContainsKey(tag))
		{
			Logger.Log("EditChapterInfo: a new pack needs a tag that is not a number and not taken: " + tag, LogLevel.Warning, LogTag.Dialogs);
			return;
		}

		Game.Instance.FullLevelsData.PackInfo.Add(tag, new LevelPackInfo(0, 0));
		LevelEditor.Instance.MarkPackForDirty(tag);
		ChapterEditorController editor = Editor();
		if (editor != null)
		{
			editor.CurrentPack = tag;
			editor.SaveStatus = ColorStatus.Error;
			editor.RefreshPackInfo(true);
		}
		Close();
	}

	private static ChapterEditorController Editor()
	{
		return DialogManager.Instance.GetActiveDialog<ChapterEditorController>("ChapterEditorDialog");
	}
}
