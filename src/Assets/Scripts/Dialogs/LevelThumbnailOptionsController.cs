/*
 * Popup menu of actions for one level thumbnail in the chapter editor. SetButtons builds an
 * ordered list of labelled actions based on whether a level is already selected and whether this
 * is that level, then refreshes the ShowButton bindings. Bound buttons read ButtonNText and
 * ShowButtonN and call ChooseOption with their slot index. Every action closes this dialog and
 * passes the level to the chapter editor, the level editor or the game, so SetButtons must run
 * first to set mLevel and mChapterEditor.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelThumbnailOptionsController : DialogController
{
    public GameObject Darken;
    public GameObject Panel;
	private long Id;
	private ChapterEditorController mChapterEditor;
	private LevelThumbnailController mLevel;

	private List<LevelOption> buttons = new List<LevelOption>();

	private long mSelectedId
	{
		get
		{
			// Zero stands for no selection.
			return mChapterEditor.CurrentSelectedLevel == null ? 0 : mChapterEditor.CurrentSelectedLevel.Data.ID;
		}
	}

	
	/// <summary>
	/// Slot texts for the bound buttons; a slot with no entry in the list reads empty.
	/// </summary>
	public string Button1Text { get { return buttons.Count > 0 ? buttons[0].Name : string.Empty; } }
	public string Button2Text { get { return buttons.Count > 1 ? buttons[1].Name : string.Empty; } }
    public string Button3Text { get { return buttons.Count > 2 ? buttons[2].Name : string.Empty; } }
    public string Button4Text { get { return buttons.Count > 3 ? buttons[3].Name : string.Empty; } }
    public string Button5Text { get { return buttons.Count > 4 ? buttons[4].Name : string.Empty; } }
    public string Button6Text { get { return buttons.Count > 5 ? buttons[5].Name : string.Empty; } }
    public string Button7Text { get { return buttons.Count > 6 ? buttons[6].Name : string.Empty; } }
    public string Button8Text { get { return buttons.Count > 7 ? buttons[7].Name : string.Empty; } }

    /// <summary>
    /// A slot is shown only when the list has an entry at that position.
    /// </summary>
    public bool ShowButton1   { get { return buttons.Count > 0; } }
	public bool ShowButton2   { get { return buttons.Count > 1; } }
	public bool ShowButton3   { get { return buttons.Count > 2; } }
    public bool ShowButton4   { get { return buttons.Count > 3; } }
    public bool ShowButton5   { get { return buttons.Count > 4; } }
	public bool ShowButton6   { get { return buttons.Count > 5; } }
    public bool ShowButton7   { get { return buttons.Count > 6; } }
    public bool ShowButton8   { get { return buttons.Count > 7; } }


    public override bool Initialize(string name)
	{
		base.Initialize(name);

		// The container is switched on before the dialog is parented into it, keeping the parent's
		// local layout.
		Game.Instance.Tutorials.CanvasContainer.gameObject.SetActive(true);

		gameObject.transform.SetParent(Game.Instance.Tutorials.CanvasContainer, false);
		
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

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

	/// <summary>
	/// List order decides which slot each action lands in. If a different level is already
	/// selected, the list stays empty and no buttons show.
	/// </summary>
	public void SetButtons(LevelThumbnailController level)
	{
		mLevel = level;
		Id = level.Data.ID;
		mChapterEditor = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
		// Restore is offered only when the backup pack holds a level with this ID.
		LevelsPackData backupDataPack = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, Globals.BackupTag, 0, AccessLevel.PDPOnly);
        buttons.Clear();
		if (mChapterEditor.LevelSelected)
		{
			if(Id == mSelectedId)
			{
				buttons.Add(new LevelOption("Play", PlayLevel));
                buttons.Add(new LevelOption("Edit", EditLevel));
                buttons.Add(new LevelOption("Deselect", DeselectLevel));
                buttons.Add(new LevelOption("Copy", CopyLevel));
                if (backupDataPack != null && backupDataPack.GetIndexByID(Id) >= 0)
                {
                    buttons.Add(new LevelOption("Restore", RestoreLevel));
                }
                // Levels in a chapter can be unassigned; unassigned levels can only be destroyed.
                if (!mChapterEditor.IsUnassigned(mLevel.Data.ID))
                {
                    buttons.Add(new LevelOption("Unassign", RemoveLevel));
                }
                else
                {
                    buttons.Add(new LevelOption("Destroy", DestroyLevel));
                }
            }
		}
		else
		{
			buttons.Add(new LevelOption("Play", PlayLevel));
			buttons.Add(new LevelOption("Edit", EditLevel));
			buttons.Add(new LevelOption("Select/Move", SelectLevel));
			buttons.Add(new LevelOption("Duplicate", DuplicateLevel));
			buttons.Add(new LevelOption("Copy", CopyLevel));
			if(mChapterEditor.HasLevelToCopy)
			{
				buttons.Add(new LevelOption("Paste", PasteLevel));
			}
            if(backupDataPack != null && backupDataPack.GetIndexByID(Id) >= 0)
            {
                buttons.Add(new LevelOption("Restore", RestoreLevel));
            }
			// With no selection and nothing to paste, no backup and an assigned level, the slots
			// read Play, Edit, Select/Move, Duplicate, Copy, Unassign, Last Level.
			if(!mChapterEditor.IsUnassigned(mLevel.Data.ID))
			{
				buttons.Add(new LevelOption("Unassign", RemoveLevel));
				buttons.Add(new LevelOption("Last Level", MarkLastLevel));
			}
            else
            {
                buttons.Add(new LevelOption("Destroy", DestroyLevel));
            }
        }

        // Makes the bound buttons re-read their show flags after the list changes.
        UIBindings.Instance.Refresh("ShowButton1");
		UIBindings.Instance.Refresh("ShowButton2");
		UIBindings.Instance.Refresh("ShowButton3");
        UIBindings.Instance.Refresh("ShowButton4");
        UIBindings.Instance.Refresh("ShowButton5");
        UIBindings.Instance.Refresh("ShowButton6");
        UIBindings.Instance.Refresh("ShowButton7");
        UIBindings.Instance.Refresh("ShowButton8");
    }

    /// <summary>
    /// An index past the end of the list does nothing.
    /// </summary>
    public void ChooseOption(int i)
    {
		if (buttons.Count > i)
		{
			buttons[i].Function();
		}
    }

	/// <summary>
	/// Turns the screen point into this dialog's local space through the UI camera and anchors the
	/// panel there.
	/// </summary>
	public void SetPanelPosition(Vector2 pos)
	{
		if (Panel == null)
		{
			return;
		}

		Vector2 localPos;

		RectTransform rect = gameObject.GetComponent<RectTransform>();
		RectTransformUtility.ScreenPointToLocalPointInRectangle(rect, pos, CameraManager.Instance.GetCamera("UI"), out localPos);

		RectTransform transform = Panel.GetComponent<RectTransform>();
		transform.anchoredPosition = localPos;
	}


	public void CloseWindow()
	{
        DialogManager.Instance.Remove("LevelThumbnailOptionsDialog",null);
	}


	public void PlayLevel()
	{
		Logger.Log("Play Level " + Id, 1, LogTag.Default);
		CloseWindow();
		// The chapter editor dialog is removed after the level transition starts.
		Game.Instance.TransitionToEditorLevel(mLevel.Data);
		DialogManager.Instance.Remove("ChapterEditorDialog", null);
	}

	public void EditLevel()
	{
		Logger.Log("Edit Level " + Id, 1, LogTag.Default);
        LevelData level = mLevel.Data;
        // The level is copied into a local before the dialogs are removed, and StartUp is queued
        // on ExitCompleteActions instead of being called now.
        ExitCompleteActions.Add(() => LevelEditor.Instance.StartUp(level, mLevel.PackName));
        CloseWindow();
		DialogManager.Instance.Remove("ChapterEditorDialog", null);
	}

	public void SelectLevel()
	{
		Logger.Log("Select Level " + Id, 1, LogTag.Default);
        CloseWindow();
		mChapterEditor.HandleLevelThumbnailSelect(mLevel);
    }

	public void RemoveLevel()
	{
		Logger.Log("Remove Level " + Id, 1, LogTag.Default);
		CloseWindow();
		mChapterEditor.UnassignLevel(mLevel);
	}

	public void MarkLastLevel()
	{
		Logger.Log("Marking level " + Id + " as last", 1, LogTag.Default);
		CloseWindow();
		// Acts only when the level's overall order index differs from the current last level
		// index.
		int LevelIndex = Game.Instance.GetUltimateLevelOrder(mLevel.Id);
		if (LevelIndex != Game.Instance.LastLevelIndex)
		{
			LevelEditor.Instance.MarkLastLevel(LevelIndex);
			mChapterEditor.MarkLastLevel(mLevel);
		}
	}

    public void DestroyLevel()
    {
        Logger.Log("Destroy Level " + Id, 1, LogTag.Default);
        CloseWindow();
        mChapterEditor.DestroyLevel(mLevel);
    }

    public void SwapSelected()
	{
		Logger.Log("Swap Level " + mSelectedId + " with " + Id, 1, LogTag.Default);
        CloseWindow();
		mChapterEditor.SwapWithSelected(mLevel);
	}

	public void DeselectLevel()
	{
		Logger.Log("Deselect Level " + Id, 1, LogTag.Default);
        CloseWindow();
		mChapterEditor.HandleLevelThumbnailDeselect();
	}

	public void DuplicateLevel()
	{
		Logger.Log("Create Level Copy of " + Id, 1, LogTag.Default);
		CloseWindow();
		mChapterEditor.DuplicateLevelToUnassigned(mLevel.Data);
	}

    /// <summary>
    /// Restore, Copy and Paste act before closing; the other actions close first.
    /// </summary>
    public void RestoreLevel()
    {
        mChapterEditor.RestoreFromBackup(mLevel);
        CloseWindow();
    }

    public void CopyLevel()
    {
        mChapterEditor.CopyLevelToClipboard(mLevel.Data);
        CloseWindow();
    }

    public void PasteLevel()
    {
        mChapterEditor.PasteClipboardToLevel(mLevel);
        CloseWindow();
    }
}

/// <summary>
/// Pairs a button label with the action ChooseOption calls.
/// </summary>
public class LevelOption
{
	public string Name;
	public System.Action Function;
	public LevelOption(string name, System.Action func)
	{
		Name = name;
		Function = func;
	}
}
