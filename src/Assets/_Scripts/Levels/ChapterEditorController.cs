/*
 * Lets a level designer arrange levels inside either a numbered chapter or a named pack, followed
 * by a second area that holds the shared "u" pack. Initialize loads two things into
 * LevelEditor.Instance.PacksInMemory: the packs left dirty by an earlier local save, and the "u"
 * pack. Entered then builds mAreas from Globals.LastChapterEditorChapter, with mAreas[0] the
 * chapter or pack and mAreas[1] the "u" pack. Each edit changes both the area thumbnails and the
 * backing lists in Game.Instance or PacksInMemory, marks the touched packs dirty, and re-lays out
 * the scroll content through RefreshAreas. SaveChanges writes locally, while SaveToServer needs
 * the levels file checked out before it uploads.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Pathfinding.Serialization.JsonFx;

public class ChapterEditorController : DialogController
{
	public GameObject ContentArea;
	public RectTransform ScrollView;
	public Image ScrollViewBackground;
	public GameObject AutoPlayButtons;
	public GameObject EditButtons;
	public GameObject EpisodeButtons;
	public RectTransform AutoPlayView;
	public RectTransform EditView;
	public RectTransform EpisodeView;
	/// <summary>
	/// Backing value for the read-only LevelHeight property; nothing in this class changes it after
	/// construction.
	/// </summary>
	float mLevelHeight = 125;
	public float LevelHeight
	{
		get
		{
			return mLevelHeight;
		}
	}
	public float RowPadding = 12f;
	public Image StatusIndicator;

	public bool HasLevelToCopy = false;
	public List<UnityEngine.UI.Button> LockedProtected;
	public GameObject CheckedOut;
	public GameObject CheckedIn;

	/// <summary>
	/// Alias for Game.Instance.ChapterList. BuildChapter, DeleteChapter and ForceDeleteChapter
	/// index it with CurrentAreaIndex.
	/// </summary>
	List<Chapter> mData
	{
		get
		{
			return Game.Instance.ChapterList;
		}
	}

	public int LevelsPerRow;
	/// <summary>
	/// Private deep copy filled by CopyLevelToClipboard. It is never shared with a thumbnail,
	/// because each paste copies it again.
	/// </summary>
	private LevelData mLevelClipboard;
	/// <summary>
	/// Rebuilt by BuildChapter and BuildPack. After either build, index 0 is the chapter or pack
	/// being edited and index 1 is the "u" pack; AddLevel, UnassignLevel and
	/// DuplicateLevelToUnassigned rely on that order.
	/// </summary>
	private List<ChapterAreaModuleController> mAreas = new List<ChapterAreaModuleController>();
	/// <summary>
	/// Kept in step with LevelSelected by HandleLevelThumbnailSelect and
	/// HandleLevelThumbnailDeselect, so at most one thumbnail is highlighted.
	/// </summary>
	public LevelThumbnailController CurrentSelectedLevel;
	public bool LevelSelected = false;
	/// <summary>
	/// Set when Initialize had to hide the InventoryPillDialog, so that Exit shows it again.
	/// </summary>
	bool ShowPillOnClose = false;
	public bool ShowingChapterJump = false;

	public int CurrentAreaIndex;
	public string CurrentPack;

	/// <summary>
	/// The same instance that is stored under "u" in PacksInMemory, so edits through this field and
	/// through the dictionary stay in step.
	/// </summary>
	LevelsPackData mUnassignedPack;

	/// <summary>
	/// Three states are used. Transparent means nothing is unsaved, Warning means changes are saved
	/// locally but not uploaded, and Error means there are in-memory edits. SaveToServer only skips
	/// its work when the value is Transparent.
	/// </summary>
	public ColorStatus SaveStatus
	{
		get
		{
			return mSaveStatus;
		}
		set
		{
			mSaveStatus = value;
			// The setter recolours StatusIndicator on every assignment, so the indicator must be
			// assigned before the first set in Initialize.
			StatusIndicator.color = ColorUtils.GetColorForStatus(mSaveStatus);
		}
	}
	ColorStatus mSaveStatus;

	/// <summary>
	/// Tracks which button panel is showing. The mode methods update it only when their tween
	/// finishes, and the AutoPlayer actions check it before doing anything.
	/// </summary>
	enum EditType
	{
		Levels,
		AutoPlay,
		Episode
	}

	EditType mEditType;

	public override bool Initialize(string name)
	{
		base.Initialize(name);

		// Both branches give 5, so every screen ratio lays out five thumbnails per row.
		LevelsPerRow = Utils.ScreenRatio() < 0.6f ? 5 : 5;

		// The factor of 64 cancels in the ratio below. The width is the 1136 height scaled by the
		// UI world aspect, minus 60; for an aspect of 0.5625 the width is 1136 * 0.5625 - 60 =
		// 579.
		float tempWidth = Utils.WorldWidth("UI") * 64f; 
		float tempHeight = Utils.WorldHeight("UI") * 64f;
		float newX = 1136f / tempHeight * tempWidth - 60;
		ScrollView.sizeDelta = new Vector2(newX, 1136);

		// The pill dialog is hidden while the editor is open, and ShowPillOnClose remembers to
		// restore it in Exit.
		if (DialogManager.Instance.IsActiveUI("InventoryPillDialog"))
		{
			DialogManager.Instance.Hide("InventoryPillDialog");
			ShowPillOnClose = true;
		}

		if(Game.Instance.FullLevelsData.PackInfo == null)
		{
			Game.Instance.FullLevelsData.PackInfo = new Dictionary<string, LevelPackInfo>();
		}
		//Create the unassigned section if it doesn't exist!
		if(!Game.Instance.FullLevelsData.PackInfo.ContainsKey("u"))
		{
			Game.Instance.FullLevelsData.PackInfo.Add("u", new LevelPackInfo(0,0));
		}

		// The upload record lists packs that SaveChanges saved locally but that were never
		// uploaded. If no record is stored, an empty one leaves the loop below with nothing to do.
		AmazonUploadData aud = DataManager.Instance.GetData<AmazonUploadData>(DataType.AmazonUpload, AccessLevel.PDPOnly);
		if(aud == null)
		{
			aud = new AmazonUploadData();
		}

		SaveStatus = ColorStatus.Transparent;

		// Each listed pack is reloaded, kept in memory unless a copy is already there, and marked
		// dirty again, so SaveToServer will upload it. Any such pack turns the indicator to
		// Warning.
		for(int i = 0; i < aud.DirtyLevelPacks.Count; i++)
		{
			LevelsPackData dirtyUnsavedData = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, aud.DirtyLevelPacks[i], 0, AccessLevel.PDPOnly);
			if(!LevelEditor.Instance.PacksInMemory.ContainsKey(aud.DirtyLevelPacks[i]))
			{
				LevelEditor.Instance.PacksInMemory.Add(aud.DirtyLevelPacks[i], dirtyUnsavedData);
			}
			LevelEditor.Instance.MarkPackForDirty(aud.DirtyLevelPacks[i]);
			SaveStatus = ColorStatus.Warning;
		}

		// A status left by the previous Exit overrides the one derived from the upload record.
		if(Globals.UnsavedLevelEdits != ColorStatus.Transparent)
		{	//If unsaved levels exist...
			SaveStatus = Globals.UnsavedLevelEdits;
		}
		
		int uVersion = Game.Instance.FullLevelsData.PackInfo["u"].Version;
		// An in-memory "u" pack from an earlier opening is reused, so edits made then and not yet
		// saved are kept. Otherwise the pack is fetched at the version recorded in PackInfo.
		if(!LevelEditor.Instance.PacksInMemory.ContainsKey("u"))
		{
			mUnassignedPack = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack,"u",uVersion, AccessLevel.StartAtServer);
			LevelEditor.Instance.PacksInMemory.Add("u", mUnassignedPack);
		}
		else
		{
			mUnassignedPack = LevelEditor.Instance.PacksInMemory["u"];
		}
		FindUnassigned();

		RefreshButtons();
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Entered runs 0.15 seconds later through Wait.For. The mode is reset to Levels so the later
	/// mode switches start from the edit panel.
	/// </summary>
	public override void Enter()
	{
		base.Enter();
		DialogManager.Instance.Remove("MinInfoDialog");
		mEditType = EditType.Levels;
		Wait.For(0.15f, Entered, true);
	}

	/// <summary>
	/// LastChapterEditorChapter holds either a chapter index written as digits, such as "3", or a
	/// pack tag; BuildChapter and BuildPack write it back. A pack tag also snaps the panels
	/// straight into episode mode.
	/// </summary>
	public override void Entered()
	{
		base.Entered();

		if(Utils.IsThisAnInt(Globals.LastChapterEditorChapter))
		{
			BuildChapter(Utils.StringToInt(Globals.LastChapterEditorChapter, 0));
		}
		else
		{
			BuildPack(Globals.LastChapterEditorChapter, false);
			EpisodeModeInstant();
		}
	}

	/// <summary>
	/// SaveAreaData writes the current chapter's thumbnail order back to LevelSequence before
	/// closing. The status is stored in Globals so that the next Initialize restores the indicator.
	/// </summary>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		DialogManager.Instance.Show("MinInfoDialog");
		SaveAreaData();

		Globals.UnsavedLevelEdits = SaveStatus;

		Exited();

		if(ShowPillOnClose)
		{
			DialogManager.Instance.Show("InventoryPillDialog");
		}
	}

	public void FindUnassigned()
	{
	}

	public void HandleLevelThumbnailSelect(LevelThumbnailController level)
	{
		// Clearing any earlier selection first keeps the single-selection rule.
		HandleLevelThumbnailDeselect();
		level.Background.color = Utils.PSDColor(255, 236, 140);
		CurrentSelectedLevel = level;
		LevelSelected = true;
	}

	public void HandleLevelThumbnailDeselect()
	{
		// Safe to call with nothing selected; every edit method ends with this call.
		if(CurrentSelectedLevel == null)
		{
			return;
		}
		CurrentSelectedLevel.Background.color = Utils.PSDColor(175, 175, 175);
		CurrentSelectedLevel = null;
		LevelSelected = false;
	}

	/// <summary>
	/// Moves the selected Level thumbnail into slot levelIndex of the main area. A level already in
	/// the main area leaves a placeholder at its old slot. A level coming from another area also
	/// has its data moved from the "u" pack into FullLevelsData.LevelsList.
	/// </summary>
	public void SetPlaceHolder(int levelIndex)
	{
		if(CurrentSelectedLevel == null)
		{
			Logger.Log("Cannot Perform Swap. No level currently selected.", LogLevel.Notice);
			return;
		}
		if(CurrentSelectedLevel.MarkerType != MarkerType.Level)
		{
			Logger.Log("Place Holders can only be set to Level Types.", LogLevel.Warning);
			return;
		}
		ChapterAreaModuleController current = null;
		ChapterAreaModuleController mainArea = mAreas[0];
		int thumbnailIndex = 0;

		// The scan does not stop at a match, so if an ID appears twice the last area and index
		// found are used.
		for(int i = 0; i < mAreas.Count; i++)
		{
			for(int j = 0; j < mAreas[i].MarkerThumbnails.Count; j++)
			{
				if(mAreas[i].MarkerThumbnails[j].Id == CurrentSelectedLevel.Data.ID)
				{
					current = mAreas[i];
					thumbnailIndex = j;
				}
			}
		}

		if(current == mainArea)
		{
			current.CreatePlaceHolderAt(thumbnailIndex);
			mainArea.SetLevel(CurrentSelectedLevel, levelIndex);
			
		}
		else
		{
			LevelEditor.Instance.MarkPackForDirty("u");

			mUnassignedPack.RemoveLevelByID(CurrentSelectedLevel.Data.ID);
			Game.Instance.FullLevelsData.LevelsList.Add(CurrentSelectedLevel.Data);
			current.RemoveLevelAt(thumbnailIndex);
			mainArea.SetLevel(CurrentSelectedLevel, levelIndex);
		}

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	/// <summary>
	/// Moves a level from the main area into the "u" pack and returns early if it is already there.
	/// A placeholder is left at the old slot, so the chapter keeps its slot count.
	/// </summary>
	public void UnassignLevel(LevelThumbnailController level)
	{
		if(IsUnassigned(level.Data.ID))
		{
			return;
		}

		ChapterAreaModuleController current = null;
		int index = 0;
		for(int i = 0; i < mAreas.Count; i++)
		{
			for(int j = 0; j < mAreas[i].MarkerThumbnails.Count; j++)
			{
				if(mAreas[i].MarkerThumbnails[j].Id == level.Data.ID)
				{
					current = mAreas[i];
					index = j;
				}
			}
		}

		// A numeric PackName marks a chapter level, whose data sits in FullLevelsData.LevelsList.
		// Any other name is a pack in memory, which must be marked dirty so that it is saved.
		if(Utils.IsThisAnInt(level.PackName))
		{
			Game.Instance.FullLevelsData.LevelsList.RemoveAt(Game.Instance.GetLevelIndexFromUnorderedList(level.Data.ID));
		}
		else
		{
			LevelEditor.Instance.PacksInMemory[level.PackName].RemoveLevelByID(level.Data.ID);
			LevelEditor.Instance.MarkPackForDirty(level.PackName);
		}
		mUnassignedPack.LevelsList.Add(level.Data);
		LevelEditor.Instance.MarkPackForDirty("u");

		mAreas[1].AddLevel(level);

		current.CreatePlaceHolderAt(index);

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	/// <summary>
	/// Removes the thumbnail and then the level data itself. A chapter level's LevelSequence entry
	/// is set to 0 rather than removed, so later sequence positions do not shift. A pack level is
	/// deleted from its pack, which is marked dirty.
	/// </summary>
	public void DestroyLevel(LevelThumbnailController level)
	{
		ChapterAreaModuleController current = null;
		int thumbnailIndex = 0;
		for(int i = 0; i < mAreas.Count; i++)
		{
			for(int j = 0; j < mAreas[i].MarkerThumbnails.Count; j++)
			{
				if(mAreas[i].MarkerThumbnails[j].Id == level.Data.ID)
				{
					current = mAreas[i];
					thumbnailIndex = j;
				}
			}
		}

		// The thumbnail's Id is read before the thumbnail is removed and handed to
		// RemoveModuleOld.
		long id = level.Id;
		current.RemoveLevelAt(thumbnailIndex);

		DialogManager.Instance.RemoveModuleOld(level, current);

		if(Utils.IsThisAnInt(level.PackName))
		{
			for(int i = 0; i < Game.Instance.LevelSequence.Count; i++)
			{
				if(Game.Instance.LevelSequence[i] == id)
				{
					Game.Instance.LevelSequence[i] = 0;
					break;
				}
			}
			for(int i = 0; i < Game.Instance.LevelsList.Count; i++)
			{
				if(Game.Instance.LevelsList[i].ID == id)
				{
					Game.Instance.LevelsList.RemoveAt(i);
					break;
				}
			}
		}
		else
		{
			// Every entry with the matching ID is removed from the pack, and the pack is marked
			// dirty once per removal.
			for(int i = 0; i < LevelEditor.Instance.PacksInMemory[level.PackName].LevelsList.Count; i++)
			{
				if(LevelEditor.Instance.PacksInMemory[level.PackName].LevelsList[i].ID == level.Data.ID)
				{
					LevelEditor.Instance.PacksInMemory[level.PackName].LevelsList.RemoveAt(i);
					LevelEditor.Instance.MarkPackForDirty(level.PackName);
				}
			}
		}

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	/// <summary>
	/// Exchanges the positions of level and the selected level, both in the thumbnails and in the
	/// backing lists. RemoveLevelAt returns a list index, and InsertLevelAt uses it to put the
	/// other level into the position just vacated.
	/// </summary>
	public void SwapWithSelected(LevelThumbnailController level)
	{
		if(CurrentSelectedLevel == null)
		{
			Logger.Log("Cannot Perform Swap. No level currently selected.", LogLevel.Warning);
			return;
		}
		ChapterAreaModuleController current = null;
		ChapterAreaModuleController other = null;
		int thumbnailIndex = 0;
		int otherIndex = 0;
		for(int i = 0; i < mAreas.Count; i++)
		{
			for(int j = 0; j < mAreas[i].MarkerThumbnails.Count; j++)
			{
				// Swapping a level with itself leaves other null, because the first branch claims
				// the match; the method then logs and returns.
				if(mAreas[i].MarkerThumbnails[j].Id == level.Data.ID)
				{
					current = mAreas[i];
					thumbnailIndex = j;
				}
				else if(mAreas[i].MarkerThumbnails[j].Id == CurrentSelectedLevel.Data.ID)
				{
					other = mAreas[i];
					otherIndex = j;
				}
			}
		}

		if(current == null || other == null)
		{
			Logger.Log("Cannot find levels to swap.", LogLevel.Warning);
			return;
		}
		
		// Within one area the higher index is always removed first and the lower index filled
		// first, so no shift spoils an index still to be used. For example, with level at 2 and
		// the selection at 5: remove 5, remove 2, insert the selection at 2, then insert level at
		// 5.
		if(current == other && thumbnailIndex < otherIndex)
		{
			int selectedListIndex = other.RemoveLevelAt(otherIndex, CurrentSelectedLevel.Data.ID);
			int levelListIndex = current.RemoveLevelAt(thumbnailIndex, level.Data.ID);
			current.InsertLevelAt(CurrentSelectedLevel, thumbnailIndex, levelListIndex);
			other.InsertLevelAt(level, otherIndex, selectedListIndex);
		}
		else
		{
			int levelListIndex = current.RemoveLevelAt(thumbnailIndex, level.Data.ID);
			int selectedListIndex = other.RemoveLevelAt(otherIndex, CurrentSelectedLevel.Data.ID);
			other.InsertLevelAt(level,otherIndex, selectedListIndex);
			current.InsertLevelAt(CurrentSelectedLevel,thumbnailIndex, levelListIndex);
		}

		// Both packs are marked, even when both areas belong to the same pack.
		LevelEditor.Instance.MarkPackForDirty(current.PackTag);
		LevelEditor.Instance.MarkPackForDirty(other.PackTag);

		RefreshAreas();
		HandleLevelThumbnailDeselect();
	}

	public bool IsUnassigned(long id)
	{
		return mUnassignedPack.GetIndexByID(id) >= 0;
	}

	/// <summary>
	/// For the area showing CurrentAreaIndex, replaces the chapter's slice of LevelSequence with
	/// the IDs of its Level-type thumbnails in display order. For example, a chapter starting at 20
	/// with 15 levels that now shows 14 shrinks the sequence by one, and every later chapter shifts
	/// down.
	/// </summary>
	private void SaveAreaData()
	{
		for(int i = 0; i < mAreas.Count; i++)
		{
			if(mAreas[i].ChapterIndex != CurrentAreaIndex)
			{
				continue;
			}
			Chapter c = Game.Instance.Progress.Chapters[CurrentAreaIndex];
			int start = c.StartLevelIndex;
			int count = c.LevelCount;
			List<long> newMarkers = new List<long>();
			for(int j = 0; j < mAreas[i].MarkerThumbnails.Count; j++)
			{
				if(mAreas[i].MarkerThumbnails[j].MarkerType == MarkerType.Level)
				{
					newMarkers.Add(mAreas[i].MarkerThumbnails[j].Id);
				}
			}
			Game.Instance.LevelSequence.RemoveRange(start, count);
			Game.Instance.LevelSequence.InsertRange(start, newMarkers);
		}

		// Progress is reloaded so that chapter start indices and counts match the rewritten
		// sequence.
		Game.Instance.Progress.ReloadLevels();
	}

	private void TearDownExistingAreas()
	{
		//This is where destroy animations go and removal from the scroll.
		for(int i = 0; i < mAreas.Count; i++)
		{
			// The areas are removed and the list is cleared, so the next build starts again from
			// index 0.
			DialogManager.Instance.RemoveModuleOld(mAreas[i], this);
		}
		mAreas.Clear();
	}

	private void RefreshAreas()
	{
		//Loop over the areas using their data block to create the physical 
		//objects / levels and lay them out in the scroll relative to the area
		//they are in, adding title items to mark the beginning of an area.
		//This method does not actually create the new stuff. 
		//It actually uses any existing objects to move them around.
		float runningTotal = 0f;
		for(int i = 0; i < mAreas.Count; i++)
		{
			mAreas[i].RefreshArea();
			// Areas are stacked with a gap of 100 after each. For example, heights of 600 and 300
			// place the second area at 700 and make the content 1100 + 200 = 1300 tall. A total of
			// 1 or less leaves the previous content size unchanged.
			float sizeChange = mAreas[i].SetSizeAndPosition(mAreas[i].MarkerThumbnails.Count, runningTotal);
			runningTotal += sizeChange + 100;
		}

		RectTransform rect = ContentArea.GetComponent<RectTransform>();
		if(runningTotal > 1f)
		{
			rect.sizeDelta = new Vector2(0f, runningTotal + 200f);
		}
	}

	/// <summary>
	/// The jump dialog is closed together with the editor, and the map scene is told to refresh.
	/// </summary>
	public void Close()
	{
		if(ShowingChapterJump)
		{
			DialogManager.Instance.Remove("ChapterJumpDialog");
		}
		DialogManager.Instance.Remove("ChapterEditorDialog");
		Signal.Send(SigType.RefreshMapScene);
	}

	public void FilterView()
	{
		Logger.Log("Filter View Is Curerntly Not Functional", LogLevel.Notice);
	}

	//Data Helpers ================================

	public LevelData GetDefaultLevel()
	{
		LevelData newLevel = new LevelData();
		//The Amazon CI data is the only thing that is not included here.

		newLevel.InitializeLists();
		newLevel.ID = 0;	//<-- Important NOT to add new ID here since this is protected and will cause a NEW level on save/server manual review
		newLevel.Name = "New";
		// The 9 by 9 size matches the 81 tiles that AddLevel and AddEpisodeLevel put into the
		// grid.
		newLevel.Height = 9;
		newLevel.Width = 9;
		newLevel.SpawnTiles = new List<SpawnData>();
		
		// Every tile colour gets weight 10 and is active except Pink.
		for(int i = 0; i < Game.Instance.Tiles.GetColors.Count; i++)
		{
			SpawnData tile = new SpawnData();
			tile.Type = (Game.Instance.Tiles.GetColors[i].Type);
			tile.Weight = 10;
			tile.Active = tile.Type == GameTileType.Pink ? false : true;
			newLevel.SpawnTiles.Add(tile);
		}
		newLevel.GamePlay = new GamePlayData();
		newLevel.GamePlay.Moves = 25;
		newLevel.GamePlay.Mode = GamePlayMode.Moves;
		
		// Four entries are added, with the first set to 0.
		newLevel.StarGoals = new List<int>();
		{
			newLevel.StarGoals.Add(0);
			newLevel.StarGoals.Add(10000);
			newLevel.StarGoals.Add(20000);
			newLevel.StarGoals.Add(30000);
		}


		newLevel.GamePlay.ColorLetterUseableChance = 75;
		newLevel.GamePlay.ColorLetterMaxAtOnce = 3;
		newLevel.GamePlay.ColorLetterGrossMovesInterval = 2;
		newLevel.GamePlay.ColorLetterNetMovesInterval = 1;
		newLevel.GamePlay.ColorLetterNetTileInterval = 2;
		newLevel.GamePlay.ColorLetterGrossTileInterval = 4;
		newLevel.GamePlay.ColorLetterLifeSpan = 3;
		return newLevel;
	}

	/// <summary>
	/// The JSON round trip gives a deep copy that shares no lists with the source. The copy then
	/// gets a fresh ID so it cannot collide with the original, and is added to the "u" pack and to
	/// area 1.
	/// </summary>
	public void DuplicateLevelToUnassigned(LevelData level)
	{
		Logger.Log("Copy Level", LogLevel.Status);
		string json = JsonWriter.Serialize(level);
		LevelData newLevel = JsonReader.Deserialize<LevelData>(json);
		newLevel.ID = Game.Instance.AssignNewLevelID();
		newLevel.Name = "COPY:" + level.Name;
		mUnassignedPack.LevelsList.Add(newLevel);
		LevelEditor.Instance.MarkPackForDirty("u");
		mAreas[1].AddLevel(newLevel.ID);
		RefreshAreas();
	}

	public void CopyLevelToClipboard(LevelData level)
	{
		mLevelClipboard = Utils.CopySerializableObject<LevelData>(level);
		HasLevelToCopy = true;
	}

	/// <summary>
	/// Overwrites a level with the clipboard, but keeps its ID. The current data is first stored in
	/// the backup pack under Globals.BackupTag, replacing an older backup of the same ID or adding
	/// a new one.
	/// </summary>
	public void PasteClipboardToLevel(LevelThumbnailController thumb)
	{
		//Save to Backup before pasting
		long id = thumb.Data.ID;
		LevelsPackData levels = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack,Globals.BackupTag,0, AccessLevel.PDPOnly);

		if(levels == null)
		{
			levels = new LevelsPackData();
		}
		if(levels.GetIndexByID(id) >= 0)
		{
			levels.LevelsList[levels.GetIndexByID(id)] = Utils.CopySerializableObject<LevelData>(thumb.Data);
		}
		else
		{
			levels.LevelsList.Add(Utils.CopySerializableObject<LevelData>(thumb.Data));
		}

		DataManager.Instance.SaveUnversionedInstanceData(DataType.LevelsPack, Globals.BackupTag, levels);

		
		// A fresh copy is made for each paste, so the clipboard stays independent and can be
		// pasted again.
		thumb.Data = Utils.CopySerializableObject<LevelData>(mLevelClipboard);
		thumb.Data.ID = id;
		thumb.Redraw();

		// The new data is copied into the backing store. For a chapter level this is
		// FullLevelsData.LevelsList, and the indicator is set to Error. For a pack level it is the
		// pack in memory, which is marked dirty.
		if(Utils.IsThisAnInt(thumb.PackName))
		{
			for(int i = 0; i < Game.Instance.FullLevelsData.LevelsList.Count; i++)
			{
				if(Game.Instance.FullLevelsData.LevelsList[i].ID == thumb.Data.ID)
				{
					Game.Instance.FullLevelsData.LevelsList[i] = Utils.CopySerializableObject<LevelData>(thumb.Data);
					break;
				}
			}

			SaveStatus = ColorStatus.Error;
		}
		else
		{
			int index = LevelEditor.Instance.PacksInMemory[thumb.PackName].GetIndexByID(thumb.Data.ID);
			LevelEditor.Instance.PacksInMemory[thumb.PackName].LevelsList[index] = Utils.CopySerializableObject<LevelData>(thumb.Data);
			LevelEditor.Instance.MarkPackForDirty(thumb.PackName);

		}
	}
	/// <summary>
	/// Exchanges the thumbnail's data with its backup entry, so the backup now holds the replaced
	/// version and a second restore returns to it. It returns early when there is no backup pack or
	/// no entry with this ID.
	/// </summary>
	public void RestoreFromBackup(LevelThumbnailController thumb)
	{
		LevelsPackData levels = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack,Globals.BackupTag,0, AccessLevel.PDPOnly);

		if(levels == null)
		{
			Logger.Log("No backup data available!", LogLevel.Warning);
			return;
		}

		if(levels.GetIndexByID(thumb.Data.ID) < 0)
		{
			Logger.Log("Level " + thumb.Data.ID + " is not in the backup pack!", LogLevel.Warning);
			return;
		}
		LevelData oldData = Utils.CopySerializableObject<LevelData>(thumb.Data);
		thumb.Data = Utils.CopySerializableObject<LevelData>(levels.LevelsList[levels.GetIndexByID(thumb.Data.ID)]);
		// oldData.ID equals the restored ID, so this writes into the same backup slot that was
		// just read.
		levels.LevelsList[levels.GetIndexByID(oldData.ID)] = oldData;

		//Redraw the level
		thumb.Redraw();
		DataManager.Instance.SaveUnversionedInstanceData(DataType.LevelsPack, Globals.BackupTag, levels);

		if(Utils.IsThisAnInt(thumb.PackName))
		{
			for(int i = 0; i < Game.Instance.FullLevelsData.LevelsList.Count; i++)
			{
				if(Game.Instance.FullLevelsData.LevelsList[i].ID == thumb.Data.ID)
				{
					Game.Instance.FullLevelsData.LevelsList[i] = Utils.CopySerializableObject<LevelData>(thumb.Data);
					break;
				}
			}
		}
		else
		{
			int index = LevelEditor.Instance.PacksInMemory[thumb.PackName].GetIndexByID(thumb.Data.ID);
			LevelEditor.Instance.PacksInMemory[thumb.PackName].LevelsList[index] = Utils.CopySerializableObject<LevelData>(thumb.Data);
			LevelEditor.Instance.MarkPackForDirty(thumb.PackName);
		}
		SaveStatus = ColorStatus.Error;
	}

	/// <summary>
	/// Asks every area to refresh the auto-play counts on its thumbnails.
	/// </summary>
	public void UpdateAllPlayCounts()
	{
		for(int i = 0; i < mAreas.Count; i++)
		{
			mAreas[i].UpdateAutoPlayCounts();
		}
	}

	//Events ================================
	
	public void JumpToChapter(int index)
	{
		ShowingChapterJump = false;
		Logger.Log("Jump to Chapter " + index);
		SaveAreaData();
		BuildChapter(index);
	}

	/// <summary>
	/// Casts the active ChapterJumpDialog, so that dialog must be open when this is called.
	/// </summary>
	public void SetLastChapter(int last)
	{
		SaveStatus = ColorStatus.Error;
		Game.Instance.LastChapter = last;
		ChapterJumpController dialog = (ChapterJumpController)DialogManager.Instance.GetActiveDialog("ChapterJumpDialog");
		dialog.SetLastChapter(last);
	}

	/// <summary>
	/// Flags the thumbnail whose Id matches in any area and clears the flag on all others, so
	/// exactly the matching thumbnails carry it.
	/// </summary>
	public void MarkLastLevel(LevelThumbnailController level)
	{
		for(int i = 0; i < mAreas.Count; i++)
		{
			for(int j = 0; j < mAreas[i].MarkerThumbnails.Count; j++)
			{
				if(mAreas[i].MarkerThumbnails == null)
				{
					continue;
				}
				if(mAreas[i].MarkerThumbnails[j].Id == level.Id)
				{
					mAreas[i].MarkerThumbnails[j].SetLastLevel(true);
				}
				else
				{
					mAreas[i].MarkerThumbnails[j].SetLastLevel(false);
				}
			}
		}
		SaveStatus = ColorStatus.Error;
	}

	/// <summary>
	/// Progress is reloaded before the rebuild, so the chapter is drawn from fresh start indices.
	/// </summary>
	public void RefreshChapterInfo()
	{
		FindUnassigned();
		Game.Instance.Progress.ReloadLevels();
		BuildChapter(CurrentAreaIndex);
	}
	public void RefreshPackInfo(bool createCurrent)
	{
		FindUnassigned();
		Game.Instance.Progress.ReloadLevels();
		BuildPack(CurrentPack, createCurrent);
	}

	/// <summary>
	/// Removing the same index from ChapterList and Areas keeps the two lists parallel; chapter 0
	/// is then shown.
	/// </summary>
	public void ForceDeleteChapter()
	{
		mData.RemoveAt(CurrentAreaIndex);
		Game.Instance.Areas.RemoveAt(CurrentAreaIndex);
		BuildChapter(0);
	}

	/// <summary>
	/// Returns without changing anything if PackInfo has no entry for the tag. Otherwise the pack
	/// data is taken from memory first. Failing that, it is fetched at the recorded version unless
	/// createNew is set, and it falls back to an empty pack.
	/// </summary>
	private void BuildPack(string tag, bool createNew)
	{
		if(!Game.Instance.FullLevelsData.PackInfo.ContainsKey(tag))
		{	//It doesn't exist!
			return;
		}

		TearDownExistingAreas();
		CurrentPack = tag;
		float runningTotal = 0;
		LevelsPackData data;
		if(LevelEditor.Instance.PacksInMemory.ContainsKey(tag))
		{
			data = LevelEditor.Instance.PacksInMemory[tag];
		}
		else if(!createNew)
		{
			int version = Game.Instance.FullLevelsData.PackInfo[tag].Version;
			data = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, tag, version, AccessLevel.StartAtServer);
		
			if(data == null)
			{
				data = new LevelsPackData();
			}
			// Storing the loaded pack in memory makes later edits and saves use this same
			// instance.
			LevelEditor.Instance.PacksInMemory.Add(tag, data);
		}
		else
		{
			data = new LevelsPackData();
			LevelEditor.Instance.PacksInMemory.Add(tag, data);
		}

		ChapterAreaModuleController mainArea = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, ContentArea);
		mAreas.Add(mainArea);

		//The non-sequence so that we can drag things and set place holders here!
		runningTotal += mainArea.BuildNonSequenceSection(tag, data, LevelsPerRow, runningTotal);

		ChapterAreaModuleController secondArea = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, ContentArea);
		mAreas.Add(secondArea);
		// The "u" area starts 100 below the pack area, and 200 more is added to the total for the
		// content height.
		runningTotal += secondArea.BuildNonSequenceSection("u", mUnassignedPack, LevelsPerRow, runningTotal+100);

		runningTotal += 200;

		RectTransform rect = ContentArea.GetComponent<RectTransform>();
		if(runningTotal > 1f)
		{
			rect.sizeDelta = new Vector2(0f, runningTotal);
		}
		// Stores the tag so that Entered can rebuild this pack the next time the editor opens.
		Globals.LastChapterEditorChapter = tag;
		mainArea.UpdateAutoPlayerLabels();
	}

	/// <summary>
	/// An index at or beyond the chapter count returns before teardown, leaving the current view
	/// intact.
	/// </summary>
	private void BuildChapter(int index)
	{
		if(mData.Count <= index)
		{	//If the index does not exist.
			return;
		}

		TearDownExistingAreas();
		CurrentAreaIndex = index;
		float runningTotal = 0;
		ChapterAreaModuleController mainArea = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, ContentArea);
		mAreas.Add(mainArea);
		runningTotal += mainArea.BuildSection(index, mData[index], LevelsPerRow, runningTotal);

		ChapterAreaModuleController secondArea = (ChapterAreaModuleController)DialogManager.Instance.AddModuleOld("ChapterAreaModule", this, ContentArea);
		mAreas.Add(secondArea);
		runningTotal += secondArea.BuildNonSequenceSection("u", mUnassignedPack, LevelsPerRow, runningTotal+100);

		runningTotal += 200;

		
		RectTransform rect = ContentArea.GetComponent<RectTransform>();
		if(runningTotal > 1f)
		{
			rect.sizeDelta = new Vector2(0f, runningTotal);
		}
		// Stores the index as digits, which Entered recognises as a chapter rather than a pack
		// tag.
		Globals.LastChapterEditorChapter = "" + index;
		mainArea.UpdateAutoPlayerLabels();
	}

	/// <summary>
	/// Each call toggles the jump dialog and keeps ShowingChapterJump in step for Close.
	/// </summary>
	public void GoToChapter()
	{
		Logger.Log("Go To Chapter", LogLevel.Normal);

		if(!ShowingChapterJump)
		{
			DialogManager.Instance.Show("ChapterJumpDialog");
			ShowingChapterJump = true;
		}
		else
		{
			DialogManager.Instance.Remove("ChapterJumpDialog");
			ShowingChapterJump = false;
		}
	}

	/// <summary>
	/// Saves locally. Each valid dirty pack is listed in the upload record, so the next Initialize
	/// reloads it. Invalid packs are logged and skipped here, whereas SaveToServer aborts on them.
	/// </summary>
	public void SaveChanges()
	{
		Logger.Log("Saved to branch", LogLevel.Status, LogTag.Data);
		SaveAreaData();

		AmazonUploadData dirtyData = DataManager.Instance.GetData<AmazonUploadData>(DataType.AmazonUpload, AccessLevel.PDPOnly);
		if(dirtyData == null)
		{
			dirtyData = new AmazonUploadData();
		}
		for(int i = 0; i < LevelEditor.Instance.DirtyPacks.Count; i++)
		{
			string pack = LevelEditor.Instance.DirtyPacks[i];
			if(!Game.Instance.FullLevelsData.PackInfo.ContainsKey(pack))
			{	//ERROR!
				Logger.Log("The " + pack + " pack was marked as dirty but it does not exist in LevelsData.PackVersions!", LogLevel.Warning, LogTag.Dialogs);
			}
			else if(!LevelEditor.Instance.PacksInMemory.ContainsKey(pack))
			{
				Logger.Log("The " + pack + " pack was marked as dirty but does not exist in memory!", LogLevel.Warning, LogTag.Dialogs);
			}
			else
			{
				if(!dirtyData.DirtyLevelPacks.Contains(pack))
				{
					dirtyData.DirtyLevelPacks.Add(pack);
				}
				LevelsPackData data = LevelEditor.Instance.PacksInMemory[pack];
				data.LevelsVersion = Globals.LevelsVersion;
				int packVersion = ++Game.Instance.FullLevelsData.PackInfo[pack].Version;
				Game.Instance.FullLevelsData.PackInfo[pack].LevelCount = LevelEditor.Instance.PacksInMemory[pack].LevelsList.Count;
				DataManager.Instance.SerializeAndSaveInstance(DataType.LevelsPack, data, pack, packVersion, false);
				DataManager.Instance.SaveUnversionedInstanceData(DataType.LevelsPack, pack, data);
				Game.Instance.FullLevelsData.PackInfo[pack].Version--;
			}
		}
		

		DataManager.Instance.SerializeAndSave<LevelsData>(DataType.Levels, Game.Instance.FullLevelsData, "1");

		DataManager.Instance.SaveUnversionedData(DataType.AmazonUpload, dirtyData);

		//just in case we were unchecked out.
		RefreshButtons();

		// DirtyPacks is not cleared here, so a later SaveToServer still uploads these packs.
		SaveStatus = ColorStatus.Warning;
	}

	public void SaveToServer()
	{
		//Make sure we have a checked out file.

		if(!DataManager.Instance.FileCheckedOut(DataType.Levels))
		{
			NotCheckedOutError();
			return;
		}

		//Check for dirty flag!
		if(SaveStatus == ColorStatus.Transparent)
		{
			Logger.Log("No Save performed. No changes detected!", LogLevel.Warning, LogTag.Data);
			return;
		}

		//Make updates to the data structure before saveing it
		SaveAreaData();

		LevelsPackData tmpPack = new LevelsPackData();
		tmpPack.Version = Game.Instance.FullLevelsData.Version;
		//We remove from TOP OF LIST since we are removing from the list as we go and adjusting the values/indices
		for(int i = Game.Instance.LevelsList.Count - 1; i >= 0 ; i--)
		{
			if(!Game.Instance.LevelSequence.Contains(Game.Instance.LevelsList[i].ID))
			{
				tmpPack.LevelsList.Add(Game.Instance.LevelsList[i]);
				Game.Instance.LevelsList.RemoveAt(i);
			}
		}

		//Update all applicable dirty packs before attempting to save them to the server.
		for(int i = 0; i < LevelEditor.Instance.DirtyPacks.Count; i++)
		{
			//For each dirty pack...

			string pack = LevelEditor.Instance.DirtyPacks[i];
			if(!Game.Instance.FullLevelsData.PackInfo.ContainsKey(pack))
			{	//ERROR!
				Logger.Log("The " + pack + " pack was marked as dirty but it does not exist in LevelsData.PackVersions!", LogLevel.Warning, LogTag.Dialogs);
				return;
			}

			if(!LevelEditor.Instance.PacksInMemory.ContainsKey(pack))
			{
				Logger.Log("The " + pack + " pack was marked as dirty but does not exist in memory!", LogLevel.Warning, LogTag.Dialogs);
				return;
			}
		}
		for(int i = 0; i < LevelEditor.Instance.DirtyPacks.Count; i++)
		{
			//For each dirty pack...
			string pack = LevelEditor.Instance.DirtyPacks[i];
			Game.Instance.FullLevelsData.PackInfo[pack].Version++;
			Game.Instance.FullLevelsData.PackInfo[pack].LevelCount = LevelEditor.Instance.PacksInMemory[pack].LevelsList.Count;
			DataManager.Instance.SaveUnversionedInstanceData(DataType.LevelsPack, pack, LevelEditor.Instance.PacksInMemory[pack]);
		}


		// Packs are uploaded only after the levels data is saved. A failure returns early, so
		// DirtyPacks, the upload record and SaveStatus keep their values.
		if(DataManager.Instance.SerializeAndSave<LevelsData>(DataType.Levels, Game.Instance.FullLevelsData, "1", true))
		{
			for(int i = 0; i < LevelEditor.Instance.DirtyPacks.Count; i++)
			{
				//For each dirty pack...
				string pack = LevelEditor.Instance.DirtyPacks[i];
				int version = Game.Instance.FullLevelsData.PackInfo[pack].Version;
				if(!DataManager.Instance.SerializeAndSaveInstance(DataType.LevelsPack, LevelEditor.Instance.PacksInMemory[pack], pack, version, true))
				{
					return;
				}
			}
		}
		else
		{
			return;
		}

		//Clear the dirty flag
		LevelEditor.Instance.DirtyPacks.Clear();
		AmazonUploadData aud = DataManager.Instance.GetData<AmazonUploadData>(DataType.AmazonUpload, AccessLevel.PDPOnly);
		if(aud != null)
		{
			aud.DirtyLevelPacks.Clear();
			DataManager.Instance.SaveUnversionedData(DataType.AmazonUpload, aud);
		}


		DataManager.Instance.SaveUnversionedData(DataType.Levels, Game.Instance.FullLevelsData, false);

		SaveStatus = ColorStatus.Transparent;
	}
	
	/// <summary>
	/// Every edit action checks CanEdit first and shows NotCheckedOutError when it fails.
	/// </summary>
	public void AddChapter()
	{
		//Add a new chapter!
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
		Logger.Log("Filter Chapter View", LogLevel.Normal);

		EditChapterInfoController dialog = (EditChapterInfoController)DialogManager.Instance.Show("EditChapterInfoDialog");
		// The new chapter's index is the current number of areas.
		dialog.PopulateFields(Game.Instance.Areas.Count);
	}

	public void AddLevel()
	{
		//Add a new level!
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
		Logger.Log("Add Level", LogLevel.Status);

		//Add a New Level to Unassigned area, sequence list and view.
		LevelData newLevel = GetDefaultLevel();
		newLevel.ID = Game.Instance.AssignNewLevelID();

		//TMP INIT BLANK GRID
		newLevel.Grid.Clear();
		// Fills the 9 by 9 grid with 81 normal tiles.
		for(int i = 0; i < 9*9; i++)
		{
			newLevel.Grid.Add(new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true, string.Empty, false));
		}

		//End Tmp
		mUnassignedPack.LevelsList.Add(newLevel);

		LevelEditor.Instance.MarkPackForDirty("u");

		//Make this an addLevel so we don't need to redraw all areas...
		mAreas[1].AddLevelData(newLevel);

		RefreshAreas();
	}

	/// <summary>
	/// Refuses to delete the only chapter, or any chapter that still holds a Level marker with a
	/// nonzero Id. Markers with Id 0 are empty slots, which DestroyLevel also produces.
	/// </summary>
	public void DeleteChapter()
	{
		//Remove the currently selected chapter if it is empty!
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
		if(mData.Count == 1)
		{
			Logger.Log("Could not Delete Chapter. You cannot remove the only existing Chapter!", LogLevel.Warning);
			return;
		}

		int levelCount = 0;
		for(int i = 0; i < mData[CurrentAreaIndex].Markers.Count; i++)
		{
			if(mData[CurrentAreaIndex].Markers[i].Type == MarkerType.Level && mData[CurrentAreaIndex].Markers[i].Id != 0)
			{
				levelCount++;
			}
		}

		if(levelCount > 0)
		{
			Logger.Log("Could not Delete Chapter. Remove All Levels First!", LogLevel.Warning);
			return;
		}

		ForceDeleteChapter();
		SaveStatus = ColorStatus.Error;
	}

	public void EditChapterInfo()
	{
		//Edit the current Chapter
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
		Logger.Log("Filter Chapter View", LogLevel.Normal);

		// ChapterEditSetUp runs with the shown dialog to fill in the current chapter's details.
		DialogManager.Instance.Show<EditChapterInfoController>("EditChapterInfoDialog", ChapterEditSetUp);
	}

	#region AUTO PLAYER STUFF
	//Auto Player Stuff
	//This one = Clear Que
	public void AutoPlayerClearQueue()
	{
		AutoPlayerManager.Instance.ClearPlayQueue();
		for(int i = 0; i < mAreas.Count; i++)
		{
			mAreas[i].UpdateAutoPlayerLabels();
		}
	}
	
	//This one = Play Batch
	public void AutoPlayerPlayBatch()
	{
		// mEditType becomes AutoPlay only when the AutoPlayerMode tween finishes, so this button
		// does nothing during the transition.
		if(mEditType != EditType.AutoPlay)
		{
			return;
		}
		Logger.Log("Play Batch", LogLevel.Status, LogTag.Dialogs);
		// The editor closes before the batch starts.
		DialogManager.Instance.Remove("ChapterEditorDialog");
		AutoPlayerManager.Instance.PlayBatch();
	}
	//This one = Import Batch
	public void AutoPlayerImportBatch()
	{
		if(mEditType != EditType.AutoPlay)
		{
			return;
		}
		Logger.Log("Import Batch", LogLevel.Status, LogTag.Dialogs);
	}

	//This one = View Summary
	public void AutoPlayerViewSumary()
	{
		if(mEditType != EditType.AutoPlay)
		{
			return;
		}
		Logger.Log("View Summary", LogLevel.Status, LogTag.Dialogs);
		
	}
	//This one = Prefill Set Play It Count
	public void AutoPlayerSetPlayCounts()
	{
		if(mEditType != EditType.AutoPlay)
		{
			return;
		}
		Logger.Log("Set Play Counts", LogLevel.Status, LogTag.Dialogs);
		DialogManager.Instance.Show<EditChapterInfoController>("EditChapterInfoDialog", PlayCountSetUp);
	}

	#endregion

	#region EPISODE BUTTONS
	public void AddEpisode()
	{
		//Edit the current Chapter
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
		Logger.Log("Filter Chapter View", LogLevel.Normal);

		DialogManager.Instance.Show<EditChapterInfoController>("EditChapterInfoDialog", EpisodeEditSetUp);
	}

	public void ChooseEpisode()
	{
		DialogManager.Instance.Show("SelectEventEditorDialog");
	}

	/// <summary>
	/// Adds a new blank level to CurrentPack and to area 0. CurrentPack must already be in
	/// PacksInMemory, which BuildPack guarantees.
	/// </summary>
	public void AddEpisodeLevel()
	{
		
		//Add a new level!
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
		Logger.Log("Add Level to pack", LogLevel.Status);
		
		//Add a New Level to Unassigned area, sequence list and view.
		LevelData newLevel = GetDefaultLevel();
		newLevel.ID = Game.Instance.AssignNewLevelID();
		
		//TMP INIT BLANK GRID
		newLevel.Grid.Clear();
		for(int i = 0; i < 9*9; i++)
		{
			newLevel.Grid.Add(new GameTileData(BoardTileType.Normal, GameTileType.None, BoardTileType.Normal, BoostType.Normal, true, string.Empty, false));
		}
		
		//End Tmp
		LevelEditor.Instance.PacksInMemory[CurrentPack].LevelsList.Add(newLevel);
		
		LevelEditor.Instance.MarkPackForDirty(CurrentPack);
		
		//Make this an addLevel so we don't need to redraw all areas...
		mAreas[0].AddLevelData(newLevel);
		
		RefreshAreas();
		
	}

	public void EpisodeSettings()
	{
		//Edit the current Chapter
		if(!CanEdit())
		{
			NotCheckedOutError();
			return;
		}
	}

	#endregion


	//"Protected" or non destructive methods ==========================
	private void SetButtons(EditType Type)
	{
		EditButtons.SetActive(false);
		AutoPlayButtons.SetActive(false);
		EpisodeButtons.SetActive(false);
		switch(Type)
		{
		case EditType.AutoPlay:
			AutoPlayButtons.SetActive(true);
			break;
		case EditType.Levels:
			EditButtons.SetActive(true);
			break;
		case EditType.Episode:
			EpisodeButtons.SetActive(true);
			break;
		}
	}

	/// <summary>
	/// Builds a tween sequence that first hides the current panel. From Levels this takes 0.3
	/// seconds; from Episode it takes 0.2 seconds and also moves the auto-play panel down. The
	/// buttons swap when the hide clip ends, and then the auto-play panel grows.
	/// </summary>
	public void AutoPlayerMode()
	{
		Logger.Log("Enter Auto Player Mode", LogLevel.Status, LogTag.Dialogs);
		// Enabled Auto Player Mode. 
		// Clicking "Add this level to the que"
		if(mEditType == EditType.AutoPlay)
		{
			return;
		}
		//Using the edit controls so this is where we can take care of AnimUp and AnimDown along with Playerlist Buttons
		TweenSequence add = Tween.CreateSequence("ShowAutoPlayMode", gameObject);

		if(mEditType == EditType.Levels)
		{
			add.AddClip(Tween.OnUpdate(HideEditControls, 0.3f, EaseType.EaseInOutQuad, 0f).SetOnComplete(()=> { 
				SetButtons(EditType.AutoPlay);
				}));
		}
		else
		{
			add.AddClip(Tween.OnUpdate(HideEpisodeControls, 0.2f, EaseType.EaseInOutQuad, 0f).SetOnComplete(()=> { 
				SetButtons(EditType.AutoPlay);
			}));
			add.AddClip(Tween.OnUpdate(MoveAutoPlayDown, 0.2f, EaseType.EaseInOutQuad, 0f));
		}

		add.AddClip(Tween.OnUpdate(ShowAutoPlayControls, 0.3f, EaseType.EaseInOutQuad, 0f));

		// The mode and the auto player's add mode switch only when the whole sequence ends.
		add.SetOnComplete(()=> { 
			mEditType = EditType.AutoPlay;
			AutoPlayerManager.Instance.SetEditorAddMode(true);
			for(int i = 0; i < mAreas.Count; i++)
			{
				mAreas[i].UpdateAutoPlayerLabels();
			}
			//must be after the transition!!!!!!!
			//All the interactive components of the thumbnails will be set to reflect the current status of the auto player. 
			//NOTE we can hookup any number of display controls to the current states of the auto-player-mode structures.

		});
		add.Play();
	}

	/// <summary>
	/// Turns the auto player's add mode off at once, then runs the same hide, swap and show
	/// sequence towards the edit panel. The mode is recorded only when the sequence completes.
	/// </summary>
	public void EditMode()
	{
		Logger.Log("Enter Edit Mode", LogLevel.Status, LogTag.Dialogs);
		//clear the queue and reset the classes to normal edit mode.
		if(mEditType == EditType.Levels)
		{
			return;
		}
		AutoPlayerManager.Instance.SetEditorAddMode(false);
		TweenSequence add = Tween.CreateSequence("ShowEditMode", gameObject);
		if(mEditType == EditType.AutoPlay)
		{
			add.AddClip(Tween.OnUpdate(HideAutoPlayControls, 0.3f, EaseType.EaseInOutQuad, 0f).SetOnComplete(()=> { 
				SetButtons(EditType.Levels);
			}));
		}
		else
		{
			add.AddClip(Tween.OnUpdate(HideEpisodeControls, 0.2f, EaseType.EaseInOutQuad, 0f).SetOnComplete(()=> { 
				SetButtons(EditType.Levels);
			}));
			add.AddClip(Tween.OnUpdate(MoveAutoPlayDown, 0.2f, EaseType.EaseInOutQuad, 0f));
		}
		
		add.AddClip(Tween.OnUpdate(ShowEditControls, 0.3f, EaseType.EaseInOutQuad, 0f));
		
		add.SetOnComplete(()=> { 
			mEditType = EditType.Levels;
			for(int i = 0; i < mAreas.Count; i++)
			{
				mAreas[i].UpdateAutoPlayerLabels();
			}
		});
		add.Play();
	}

	/// <summary>
	/// Applies the end state of EpisodeMode at once, passing 1 to each step without a tween;
	/// Entered uses it for pack tags.
	/// </summary>
	private void EpisodeModeInstant()
	{
		HideEditControls(1f);
		
		SetButtons(EditType.Episode);
		MoveAutoPlayUp(1f);
		
		ShowEpisodeControls(1f);
	
		mEditType = EditType.Episode;
		
	}

	/// <summary>
	/// From Levels or AutoPlay, hides that panel, moves the auto-play panel up and grows the
	/// episode panel. Add mode is turned off at the start.
	/// </summary>
	public void EpisodeMode()
	{
		Logger.Log("Enter Edit Mode", LogLevel.Status, LogTag.Dialogs);
		//clear the queue and reset the classes to normal edit mode.
		if(mEditType == EditType.Episode)
		{
			return;
		}
		AutoPlayerManager.Instance.SetEditorAddMode(false);
		TweenSequence add = Tween.CreateSequence("ShowEpisodeMode", gameObject);
		if(mEditType == EditType.Levels)
		{
			add.AddClip(Tween.OnUpdate(HideEditControls, 0.3f, EaseType.EaseInOutQuad, 0f).SetOnComplete(()=> { 
				SetButtons(EditType.Episode);
			}));
		}
		else
		{
			add.AddClip(Tween.OnUpdate(HideAutoPlayControls, 0.3f, EaseType.EaseInOutQuad, 0f).SetOnComplete(()=> { 
				SetButtons(EditType.Episode);
			}));
		}

		add.AddClip(Tween.OnUpdate(MoveAutoPlayUp, 0.2f, EaseType.EaseInOutQuad, 0f));
		add.AddClip(Tween.OnUpdate(ShowEpisodeControls, 0.2f, EaseType.EaseInOutQuad, 0f));
		
		add.SetOnComplete(()=> { 
			mEditType = EditType.Episode;
			for(int i = 0; i < mAreas.Count; i++)
			{
				mAreas[i].UpdateAutoPlayerLabels();
			}
		});
		add.Play();
	}

	/// <summary>
	/// The tween value val runs from 0 to 1 and sets the height to 80 + 320 * val: 80 when
	/// collapsed and 400 when open. Each Hide method uses 1 - val.
	/// </summary>
	private void ShowEditControls(float val)
	{
		EditView.sizeDelta = new Vector2(50f, 80f + 320f *  val);
	}

	private void HideEditControls(float val)
	{
		EditView.sizeDelta = new Vector2(50f, 80f + 320f *  (1f - val));
	}

	private void ShowAutoPlayControls(float val)
	{
		AutoPlayView.sizeDelta = new Vector2(50f, 80f + 320f *  val);
	}
	
	private void HideAutoPlayControls(float val)
	{
		AutoPlayView.sizeDelta = new Vector2(50f, 80f + 320f *  (1f - val));
	}
	
	private void ShowEpisodeControls(float val)
	{
		EpisodeView.sizeDelta = new Vector2(50f, 80f + 320f *  val);
	}
	
	private void HideEpisodeControls(float val)
	{
		EpisodeView.sizeDelta = new Vector2(50f, 80f + 320f *  (1f - val));
	}

	/// <summary>
	/// Places the auto-play panel at y = -985 + 320 * val, so the panel is at -665 when up and at
	/// -985 when down.
	/// </summary>
	private void MoveAutoPlayUp(float val)
	{
		AutoPlayView.anchoredPosition = new Vector2(5f, -985f + 320f *  val);
	}

	private void MoveAutoPlayDown(float val)
	{
		AutoPlayView.anchoredPosition = new Vector2(5f, -985f + 320f *  (1f - val));
	}

	

	//Callbacks

	private void PlayCountSetUp(EditChapterInfoController ctrl)
	{
		ctrl.SetWindowType(ChapterEditorWindowTypes.AutoPlayCounts);
	}

	private void ChapterEditSetUp(EditChapterInfoController ctrl)
	{
		ctrl.SetWindowType(ChapterEditorWindowTypes.ChapterInfo);
		// Areas is indexed with CurrentAreaIndex, so it must line up with the chapter list.
		ctrl.PopulateFields(CurrentAreaIndex, Game.Instance.Areas[CurrentAreaIndex]);
	}

	private void EpisodeEditSetUp(EditChapterInfoController ctrl)
	{
		ctrl.SetWindowType(ChapterEditorWindowTypes.EpisodePack);
	}

	/// <summary>
	/// Editing is allowed when the levels file is checked out or a working branch is active.
	/// </summary>
	private bool CanEdit()
	{
		if(!DataManager.Instance.FileCheckedOut(DataType.Levels) && !DataManager.Instance.GetWorkingBranch(DataType.Levels))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// The one button checks the levels file in when it is checked out and checks it out otherwise.
	/// </summary>
	public void HandleCheckout()
	{
		if(DataManager.Instance.FileCheckedOut(DataType.Levels))
		{
			CheckIn();
		}
		else
		{
			CheckOut();
		}
	}

	public void CheckOut()
	{
		string user = string.Empty;
		// On failure, user names the holder. The "ERROR" value suppresses the dialog, so it only
		// appears when another user holds the file.
		if(!DataManager.Instance.CheckOutFile(DataType.Levels, out user))
		{
			if(user != "ERROR")
			{
				DialogManager.Instance.Show<GenericDialogController>("GenericDialog", (gdc) => gdc.SetData("Levels Data is already checked out by:\n\n" + user + "\n\nYou can start a branch or ask them to check it in."));
			}
			return;
		}
		RefreshButtons();
	}

	public void CheckIn()
	{
		string user = string.Empty;
		if(DataManager.Instance.CheckInFile(DataType.Levels, out user))
		{
			RefreshButtons();
		}
		else
		{
			Logger.Log("Could not check in levels data!", LogLevel.Warning, LogTag.Data);
		}
	}

	/// <summary>
	/// Shows the CheckedOut object while the file is not checked out and the CheckedIn object while
	/// it is. It then swaps normal and disabled colours on the LockedProtected buttons to show
	/// whether they are locked.
	/// </summary>
	private void RefreshButtons()
	{
		bool checkedOut = DataManager.Instance.FileCheckedOut(DataType.Levels);
		CheckedOut.SetActive(!checkedOut);
		CheckedIn.SetActive(checkedOut);
		if(LockedProtected == null || LockedProtected.Count == 0)
		{
			return;
		}
		Color disabled = Utils.PSDColor(100,100,100);
		// Button 1 decides for the whole list, so a non-empty list is expected to hold at least
		// two buttons. If its normal colour is grey while editing is allowed, or its disabled
		// colour is grey while it is not, every button's two colours are exchanged.
		if((LockedProtected[1].colors.normalColor == disabled && CanEdit()) || (LockedProtected[1].colors.disabledColor == disabled && !CanEdit()))
		{
			//Set to Can Edit
			for(int i = 0; i < LockedProtected.Count; i++)
			{
				ColorBlock tmp = LockedProtected[i].colors;
				Color newColor = tmp.disabledColor;
				tmp.disabledColor = tmp.normalColor;
				tmp.normalColor = newColor;
				LockedProtected[i].colors = tmp;
			}
		}

		// Button 0 is checked again against checkout alone. When editing is allowed only through a
		// branch, the first pass ungreys it, and this pass greys it again because the file is not
		// checked out.
		int id = 0; //Locked Unassigned Level Pack
		if((LockedProtected[id].colors.normalColor == disabled && checkedOut) || (LockedProtected[id].colors.disabledColor == disabled && !checkedOut))
		{
			//Set to Checked In/Out
			ColorBlock tmp = LockedProtected[id].colors;
			Color newColor = tmp.disabledColor;
			tmp.disabledColor = tmp.normalColor;
			tmp.normalColor = newColor;
			LockedProtected[id].colors = tmp;
		}
	}

	private void NotCheckedOutError()
	{
		DialogManager.Instance.Show<GenericDialogController>("GenericDialog", (gdc) => gdc.SetData("You have not checked out Levels Data. Press the check out button or start a branch to begin editing."));
	}
}
