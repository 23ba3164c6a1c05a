/*
 * Builds and edits one section of the chapter editor: a titled grid of level thumbnails for either
 * a chapter's markers or a loose levels pack. BuildSection or BuildNonSequenceSection fills
 * MarkerThumbnails through AddMarker/AddLevelData, then sizes and places the section. The later
 * edit methods keep MarkerThumbnails in step with the in-memory pack named by PackTag. Layout
 * metrics come from the active ChapterEditorController, and the column count comes from the width
 * passed at build time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChapterAreaModuleController : DialogController
{
    public Text AreaTitle;
    public string PackTag;
    public GameObject LevelsContainer;
    public int ChapterIndex;
    public Chapter ChapterData;
    public GameObject ChapterArea;
    private ChapterEditorController mChapterEditor;
    private int mWidth;
    /// <summary>
    /// Kept in row-major grid order: entry i sits at row i / mWidth, column i % mWidth, and most
    /// methods derive positions from that index.
    /// </summary>
    public List<LevelThumbnailController> MarkerThumbnails = new List<LevelThumbnailController>();
    /// <summary>
    /// Non-null only while a Build method's loop runs, so AddLevelData calls made at any other time
    /// see no drop points.
    /// </summary>
    private LevelsPackData mBackup;

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // CalculateHeight and BuildLevelSeqNumbers read layout values from this editor, so the
        // editor dialog must already be active when this module initializes.
        mChapterEditor = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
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
    /// Sets the section to 590 wide and 80 taller than the grid, placed vertPos down from its
    /// anchor, and returns only the grid height so the caller can stack the next section.
    /// </summary>
    public float SetSizeAndPosition(int count, float vertPos)
    {
        var rect = gameObject.GetComponent<RectTransform>();
        var height = CalculateHeight(count);
        rect.sizeDelta = new Vector3(590, height + 80, 0);
        rect.anchoredPosition = new Vector3(0, -vertPos, 0);
        return height;
    }

    private float CalculateHeight(int count)
    {
        // Ceiling division by the editor's LevelsPerRow rather than mWidth: with 3 per row, 7
        // items give 6 / 3 + 1 = 3 rows, 6 items give 2, and 0 items give 0.
        int rows = count == 0 ? 0 : (count - 1) / mChapterEditor.LevelsPerRow + 1;
        float height = rows * (mChapterEditor.LevelHeight + mChapterEditor.RowPadding);
        return height;
    }

    public float BuildSection(int index, Chapter chapter, int width, float containerPos)
    {
        ChapterIndex = index;
        mWidth = width;

        // The chapter index as a string becomes the key into LevelEditor.Instance.PacksInMemory
        // used by the edit methods.
        PackTag = index.ToString();
        // The title's name comes from Game.Instance.ChapterList, while the thumbnails come from
        // the chapter argument.
        AreaTitle.text = "Chapter " + ChapterIndex + ": " + Game.Instance.ChapterList[ChapterIndex].Data.Name;

        MarkerThumbnails.Clear();

        // Cache a backup of the data from the DataManager.  We only need this for
        // the dropPoints -- only the PDP version has those.
        mBackup = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, Globals.BackupTag, 0, AccessLevel.PDPOnly);
        for (int i = 0; i < chapter.Markers.Count; ++i)
        {
            AddMarker(chapter.Markers[i]);
        }
        mBackup = null;

        BuildLevelSeqNumbers();

        UpdateAutoPlayerLabels();

        return SetSizeAndPosition(chapter.Markers.Count, containerPos);
    }
    
    public float BuildNonSequenceSection(string tag, LevelsPackData pack, int width, float containerPos)
    {
        mWidth = width;
        PackTag = tag;
        AreaTitle.text = "LevelsPack: " + tag;

        // "u" is the unassigned levels pack.
        if (tag == "u")
        {
            AreaTitle.text = "Unassigned Levels";
        }

        MarkerThumbnails.Clear();

        // -1 marks a section that is not tied to a chapter.
        ChapterIndex = -1;

        // Cache a backup of the data from the DataManager.  We only need this for
        // the dropPoints -- only the PDP version has those.
        mBackup = DataManager.Instance.GetInstanceData<LevelsPackData>(DataType.LevelsPack, Globals.BackupTag, 0, AccessLevel.PDPOnly);
        for (int i = 0; i < pack.LevelsList.Count; ++i)
        {
            AddLevelData(pack.LevelsList[i]);
        }
        mBackup = null;

        UpdateAutoPlayerLabels();

        return SetSizeAndPosition(pack.LevelsList.Count, containerPos);
    }

    private void BuildLevelSeqNumbers()
    {
        // Row labels are made for full rows only; with 11 thumbnails and width 4, two labels are
        // created.
        int numRows = MarkerThumbnails.Count / mWidth;
        int extraLevels = MarkerThumbnails.Count % mWidth;
        var font = Resources.Load<Font>("Fonts/HelveticaNeue");

        for (int i = 0; i < numRows; i++)
        {
            var labelObject = new GameObject("Line", typeof(RectTransform));
            labelObject.transform.SetParent(LevelsContainer.transform, false);
            var levelNumber = labelObject.AddComponent<Text>();
            var levelTransform = labelObject.GetComponent<RectTransform>();

            levelTransform.sizeDelta = new Vector2(60, 50);
            levelTransform.anchorMin = new Vector2(1, 1);
            levelTransform.anchorMax = new Vector2(1, 1);
            levelTransform.pivot = new Vector2(1, 1);

            // Labels are pinned to the container's top-right corner and stepped down one row
            // height each, starting 50 below the top.
            levelTransform.anchoredPosition = new Vector2(0, -i * (mChapterEditor.LevelHeight + mChapterEditor.RowPadding) - 50);
            levelNumber.fontSize = 30;
            levelNumber.color = Color.white;
            levelNumber.font = font;
            levelNumber.alignment = TextAnchor.MiddleRight;

            // The label shows the overall order of the first Level marker in the row; a row with
            // no Level markers keeps an empty label.
            for (int j = i * mWidth; j < ( i + 1 ) * mWidth; ++j)
            {
                if (MarkerThumbnails[j].MarkerType == MapMarkerType.Level)
                {
                    levelNumber.text = Game.Instance.GetUltimateLevelOrder(MarkerThumbnails[j].Id).ToString();
                    break;
                }
            }
        }
    }

    public void AddMarker(ProgressPoint marker)
    {
        if (marker.Type == MapMarkerType.Level)
        {
            AddLevel(marker);
        }
        else
        {
            // The new thumbnail's cell comes from the current count: with width 5 and 7 existing
            // thumbnails it lands at row 1, column 2.
            var row = MarkerThumbnails.Count / mWidth;
            var col = MarkerThumbnails.Count % mWidth;

            var levelModule = (LevelThumbnailController) DialogManager.Instance.AddModuleOld("LevelThumbnailModule", this,
                LevelsContainer);
            levelModule.BuildOtherMarker(col, row, MarkerThumbnails.Count, marker);
            MarkerThumbnails.Add(levelModule);
        }
    }

    public void AddLevelData(LevelData level)
    {
        var hasDropPoint = false;
        if (mBackup != null)
        {
            // A drop point is flagged when the backup pack holds a level with the same ID.
            if (mBackup.GetIndexByID(level.ID) >= 0)
            {
                hasDropPoint = true;
            }
        }

        var overallIndex = Game.Instance.GetUltimateLevelOrder(level.ID);

        var row = MarkerThumbnails.Count / mWidth;
        var col = MarkerThumbnails.Count % mWidth;

        var levelModule = (LevelThumbnailController)DialogManager.Instance.AddModuleOld("LevelThumbnailModule", this,
            LevelsContainer);
        // The last flag is true only when this level's overall order equals
        // Game.Instance.LastLevelIndex.
        levelModule.BuildLevel(level, col, row, MarkerThumbnails.Count, PackTag, hasDropPoint, overallIndex == Game.Instance.LastLevelIndex);
        MarkerThumbnails.Add(levelModule);
    }

    public void AddLevel(long id)
    {
        var marker = new ProgressPoint(id, MapMarkerType.Level);
        AddLevel(marker);
    }

    private void AddLevel(ProgressPoint marker)
    {
        var level = Game.Instance.GetLevelDataByID(marker.Id);
        // An unknown ID still gets a placeholder thumbnail, so the grid keeps one cell per marker.
        if (level == null)
        {
            level = new LevelData(-1, "Place Holder", 0, 9, 9, new List<GameTileData>(), new List<ObjectiveData>(), new List<int>());
        }

        AddLevelData(level);
    }

    /// <summary>
    /// Always removes the thumbnail entry; the pack data is changed only for a positive levelID,
    /// and the pack's result is returned in that case.
    /// </summary>
    public int RemoveLevelAt(int thumbnailIndex, long levelID = 0)
    {
        MarkerThumbnails.RemoveAt(thumbnailIndex);
        if (levelID > 0)
        {
            return LevelEditor.Instance.PacksInMemory[PackTag].RemoveLevelByID(levelID);
        }

        return 0;
    }

    public void CopyDataToLevel(long id, LevelData level)
    {
        var index = LevelEditor.Instance.PacksInMemory[PackTag].GetIndexByID(id);
    }

    public void AddLevel(LevelThumbnailController level)
    {
        MarkerThumbnails.Add(level);
        level.gameObject.transform.SetParent(LevelsContainer.transform, false);
    }

    /// <summary>
    /// The thumbnail position and the pack list position are given separately; an out-of-range
    /// thumbIndex appends the thumbnail, but destLevelIndex is used as given.
    /// </summary>
    public void InsertLevelAt(LevelThumbnailController level, int thumbIndex, int destLevelIndex)
    {
        if (MarkerThumbnails.Count > thumbIndex)
        {
            MarkerThumbnails.Insert(thumbIndex, level);
            level.gameObject.transform.SetParent(LevelsContainer.transform, false);
        }
        else
        {
            AddLevel(level);
        }

        LevelEditor.Instance.PacksInMemory[PackTag].LevelsList.Insert(destLevelIndex, level.Data);
    }

    public void UpdateAutoPlayerLabels()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            MarkerThumbnails[i].UpdateShowLabel();
        }
    }

    public void UpdateAutoPlayCounts()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            if (AutoPlayerManager.Instance.BatchContains(MarkerThumbnails[i].Id))
            {
                MarkerThumbnails[i].UpdatePlayCount();
            }
        }
    }

    /// <summary>
    /// Replaces the thumbnail at index after removing the old module; the new thumbnail's row and
    /// column are not changed here, which RefreshArea can do.
    /// </summary>
    public void SetLevel(LevelThumbnailController level, int index)
    {
        if (MarkerThumbnails.Count <= index)
        {
            Logger.Log("There was an error setting the placeholder to a level.", 3, LogTag.Default);
            return;
        }
        DialogManager.Instance.RemoveModuleOld(MarkerThumbnails[index], this);
        MarkerThumbnails[index] = level;
        level.gameObject.transform.SetParent(LevelsContainer.transform, false);
    }

    public void CreatePlaceHolderAt(int index)
    {
        if (MarkerThumbnails.Count <= index)
        {
            Logger.Log("There was an error setting this index to a placeholder.", 3, LogTag.Default);
            return;
        }

        var setCol = MarkerThumbnails[index].Col;
        var setRow = MarkerThumbnails[index].Row;
        MarkerThumbnails.RemoveAt(index);
        var levelModule = (LevelThumbnailController) DialogManager.Instance.AddModuleOld("LevelThumbnailModule", this,
            LevelsContainer);
        MarkerThumbnails.Insert(index, levelModule);
        var level = new LevelData(-1, "Place Holder", 0, 9, 9, new List<GameTileData>(), new List<ObjectiveData>(), new List<int>());
        levelModule.BuildLevel(level, setCol, setRow, index, PackTag, false, false);
    }

    /// <summary>
    /// Repositions every thumbnail from its list index, for example with width 4 entry 9 moves to
    /// row 2, column 1, so the grid matches the list after inserts or removals.
    /// </summary>
    public void RefreshArea()
    {
        for (int i = 0; i < MarkerThumbnails.Count; ++i)
        {
            var row = i / mWidth;
            var col = i % mWidth;

            MarkerThumbnails[i].MoveLevel(col, row);
        }
    }
}
