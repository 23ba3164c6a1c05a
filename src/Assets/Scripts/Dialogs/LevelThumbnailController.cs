/*
 * Builds and draws one cell of the chapter editor grid. A cell is either a level thumbnail showing
 * mode, moves, objectives, autoplay stats and a mesh preview of the board, or a progress or portal
 * marker. BuildLevel or BuildOtherMarker stores the cell's column, row and data and positions it.
 * For levels with a non-negative ID, Draw fills the labels and builds one mesh of 8-unit quads,
 * one per non-empty grid tile, each textured from a cell of an 8x8 atlas picked by tile type.
 * Select routes a click either into the autoplayer batch queue or to the active
 * ChapterEditorDialog, which swaps, deselects or opens the options dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Callback shape that receives the thumbnail plus a value of any type.
/// </summary>
public delegate void ThumbnailCallback(LevelThumbnailController thumbnail, object inValue);

public class LevelThumbnailController : DialogController
{
	public GameObject Grid;
	public GameObject NormalButton;
	public GameObject PlaceHolderButton;
	public GameObject ProgressMarker;
	public Text NameText;
	public Image Background;
	public Image OtherIcon;
	public GameObject AutoPlaySelected;
	public Text OtherText;
	public MapMarkerType MarkerType;
	public long Id;
	public GameObject BoardThumbPrefab;
	public NumberScrollUI AutoPlayCountScroll;
	public Image ModeImage;
	public Image DifficultyImage;
	public Image Objective1Image;
	public Image Objective2Image;
	public Image Objective3Image;
	public Text MovesRemainingAverage;
	public Text Moves;
	public Text Objective1Amount;
	public Text Objective2Amount;
	public Text Objective3Amount;
	public GameObject CanRestore;
	/// <summary>
	/// Colour tile types of the level's active spawn tiles, rebuilt by SetColors and sampled by
	/// GetColor for tiles marked random.
	/// </summary>
	private List<GameTileType> colors = new List<GameTileType>();


    /// <summary>
    /// Cell size and padding in anchored UI units; every position formula in this class uses these
    /// four values.
    /// </summary>
    private float mLevelWidth = 106;
    private float mLevelHeight = 125;
    private float mHorzPad = 10;
    private float mVertPad = 12;

	/// <summary>
	/// Board size copied from the level in BuildLevel; width is the divisor that turns a grid index
	/// into row and column, so it must be set before Draw builds the mesh.
	/// </summary>
	private int width, height;
	public LevelData Data;
	public ProgressPoint MarkerData;

	private int mAutoPlayCount;
	public string PackName;
	/// <summary>
	/// Autoplay history record for this level, kept only when its version matches the level's
	/// version.
	/// </summary>
	private AutoPlayLevelData mDifficultyData;

	/// <summary>
	/// Area this cell belongs to, handed to the chapter editor when a placeholder is clicked.
	/// </summary>
	private int mAreaIndex;

	private int mCol;
	public int Col { get { return mCol; } }

	private int mRow;
	public int Row { get { return mRow; } }

	/// <summary>
	/// Shows the restore marker when set; Redraw always sets it.
	/// </summary>
	private bool mHasBackup;

	/// <summary>
	/// The setter also writes the count to AutoPlayerManager under Data.ID, so Data must already be
	/// set before assigning it.
	/// </summary>
	public int AutoPlayCount
	{
		get
		{
			return mAutoPlayCount;
		}
		set
		{
			mAutoPlayCount = value;
			AutoPlayerManager.Instance.SetCountOnLevel(Data.ID, mAutoPlayCount);
		}
	}

	/// <summary>
	/// The autoplay selection marker starts hidden; UpdateShowLabel and Select turn it on later.
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		AutoPlaySelected.SetActive(false);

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
	/// Stores every value Draw and SetPosition read before calling them, then colours the
	/// background to mark the last level.
	/// </summary>
	public void BuildLevel(LevelData level, int col, int row, int areaIndex, string packName, bool hasBackup, bool IsLastLevel)
	{
		MarkerData = new ProgressPoint(level.ID, MapMarkerType.Level);
		mAreaIndex = areaIndex;
		MarkerType = MapMarkerType.Level;
		width = level.Width;
		height = level.Height;
		Data = level;
		Id = level.ID;
		mCol = col;
		mRow = row;
		PackName = packName;
		mHasBackup = hasBackup;
		Draw();
		SetLastLevel(IsLastLevel);
	}

	/// <summary>
	/// Removes the previous mesh object before Draw creates a new one, so the Grid never holds two
	/// previews.
	/// </summary>
	public void Redraw()
	{
		mHasBackup = true;
		PurgeBaseObject();
		Draw();
	}

	/// <summary>
	/// A negative level ID is drawn as a placeholder button with no stats or mesh; any other ID
	/// gets mode, moves, objectives, difficulty and the board preview.
	/// </summary>
	private void Draw()
	{
		SetPosition();
		LevelData level = Data;
		NameText.text = Data.Name;

		// Draw only ever turns CanRestore on; nothing here turns it off again.
		if(mHasBackup)
		{
			CanRestore.SetActive(true);
		}

		ProgressMarker.SetActive(false);
		if (level.ID < 0)
		{
			PlaceHolderButton.SetActive(true);
			NormalButton.SetActive(false);
		}
		else
		{
			SetColors();
			PlaceHolderButton.SetActive(false);
			FindDifficultyData();

			Moves.text = GetMoves(level).ToString();

			// Modes not listed keep whatever sprite ModeImage already had.
			if (level.Mode == LevelModeType.Moves)
			{
				ModeImage.sprite = ResourceManager.GetSprite("Mode_Moves");
			}
			else if (level.Mode == LevelModeType.Difficult)
			{
				ModeImage.sprite = ResourceManager.GetSprite("Mode_Hard");
			}
			else if (level.Mode == LevelModeType.Speed)
			{
				ModeImage.sprite = ResourceManager.GetSprite("Mode_Timed");
			}
			else if(level.Mode == LevelModeType.FillPhrase)
			{
				ModeImage.sprite = ResourceManager.GetSprite("Mode_Phrase");
			}

            SetObjectives(level.Objectives);

			CreateBaseMesh();
		}
	}

	/// <summary>
	/// Marker cells do not set Data; they show the marker panel and hide both level buttons.
	/// </summary>
	public void BuildOtherMarker(int col, int row, int areaIndex, ProgressPoint marker)
	{
		MarkerData = marker;
		mAreaIndex = areaIndex;
		MarkerType = marker.Type;
		mCol = col;
		mRow = row;
		SetPosition();

		ProgressMarker.SetActive(true);
		PlaceHolderButton.SetActive(false);
		NormalButton.SetActive(false);
		// Progress and Intro markers share one look; other marker types keep their previous texts
		// and icon.
		if (marker.Type == MapMarkerType.Progress || marker.Type == MapMarkerType.Intro)
		{
			NameText.text = "ProgressMarker";
			OtherIcon.sprite = ResourceManager.GetSprite("ProgressMarkerFull");
			OtherText.text = "Progress Marker";
		}
		else if (marker.Type == MapMarkerType.Portal)
		{
			NameText.text = "ChapterPortal";
			OtherIcon.sprite = ResourceManager.GetSprite("Icon_Portal");
			OtherText.text = "Chapter Portal";
		}
	}

	/// <summary>
	/// Puts the cell centre on a grid that grows right and down; for example col 2 and row 1 give x
	/// = 2*116 + 53 + 10 = 295 and y = -(1*137 + 62.5 + 12) = -211.5.
	/// </summary>
	private void SetPosition()
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		float x = mCol * (mLevelWidth + mHorzPad) + (mLevelWidth * .5f) + mHorzPad;
		float y = -(mRow * (mLevelHeight + mVertPad) + (mLevelHeight * .5f) + mVertPad);
		rt.anchoredPosition = new Vector2(x, y);
	}

	/// <summary>
	/// Same placement formula, but it does not store col and row, so Col and Row keep their earlier
	/// values.
	/// </summary>
	public void BuildLite(int col, int row)
	{
		MarkerType = MapMarkerType.Intro;

		RectTransform rt = gameObject.GetComponent<RectTransform>();
		float x = col * (mLevelWidth + mHorzPad) + (mLevelWidth * .5f) + mHorzPad;
		float y = -(row * (mLevelHeight + mVertPad) + (mLevelHeight * .5f) + mVertPad);
		rt.anchoredPosition = new Vector2(x, y);
	}

	/// <summary>
	/// Moves the cell on screen only; mCol and mRow are not updated.
	/// </summary>
	public void MoveLevel(int col, int row)
	{
		RectTransform rt = gameObject.GetComponent<RectTransform>();
		float x = col * (mLevelWidth + mHorzPad) + (mLevelWidth * .5f) + mHorzPad;
		float y = -(row * (mLevelHeight + mVertPad) + (mLevelHeight * .5f) + mVertPad);
		rt.anchoredPosition = new Vector2(x, y);
	}

	private void SetColors()
	{
		// Cleared first so that redrawing does not add the same colours twice.
		colors.Clear();
		for (int i = 0; i < Data.SpawnTiles.Count; i++)
		{
			if (Data.SpawnTiles[i].Active && Game.Instance.Tiles.IsColor(Data.SpawnTiles[i].Type))
			{
				colors.Add(Data.SpawnTiles[i].Type);
			}
		}
	}

	// The level's autoplay history (of its version): the average moves left on a win, and the
	// win rate as the difficulty bar's fill.
	private void FindDifficultyData()
	{
		AutoPlayLevelData record;
		// History is keyed by the ID as a string; on a miss TryGetValue leaves record null.
		AutoPlayerManager.Instance.History.Data.TryGetValue(Data.ID.ToString(), out record);
		// A record made for another version of the level is ignored, so its stats are not shown
		// against changed content.
		mDifficultyData = record != null && record.Ver == Data.Version ? record : null;
		DifficultyImage.gameObject.SetActive(mDifficultyData != null);
		MovesRemainingAverage.gameObject.SetActive(mDifficultyData != null);
		if (mDifficultyData == null)
			return;
		// Percent is divided by 100 for the fill, so a win rate of 75 fills three quarters of the
		// bar.
		DifficultyImage.fillAmount = mDifficultyData.Percent / 100f;
		// Shows at most one decimal, so 4.0 reads "4" and 3.46 reads "3.5".
		MovesRemainingAverage.text = mDifficultyData.Moves.ToString("0.#");
	}

	/// <summary>
	/// Picks a random spawn colour (the upper bound of Random.Range is exclusive), or None when the
	/// level has no active colour spawns.
	/// </summary>
	private GameTileType GetColor()
	{
		if (colors.Count == 0)
			return GameTileType.None;
		return colors[UnityEngine.Random.Range(0, colors.Count)];
	}

	/// <summary>
	/// Red marks the level set as last; any other cell gets a mid grey.
	/// </summary>
	public void SetLastLevel(bool last)
	{
		if (last)
			Background.color = Color.red;
		else
			Background.color = Utils.PSDColor(165, 165, 165, 255);
	}

	/// <summary>
	/// In autoplay add mode a click toggles this level in the batch queue; otherwise it acts
	/// through the active chapter editor dialog.
	/// </summary>
	public void Select()
	{
		Logger.Log("Select level: " + Data.Name, 1, LogTag.Default);

		if (AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode)
		{
			if (AutoPlayerManager.Instance.BatchContains(Id))
			{
				AutoPlayerManager.Instance.RemoveLevelFromQueue(Id);
				AutoPlaySelected.SetActive(false);
				// Setting the count to zero also writes zero for this level to the manager.
				AutoPlayCount = 0;
			}
			else
			{
				// The default count is stored through the setter, the level is queued with that
				// same count, and the scroll shows it.
				AutoPlayCount = AutoPlayerManager.Instance.DefaultPlayCount;
				AutoPlayerManager.Instance.AddLevelToQueue(Id, AutoPlayCount);
				AutoPlaySelected.SetActive(true);
				AutoPlayCountScroll.UpdateAmountToValue(AutoPlayCount);
			}
		}
		else
		{
			ChapterEditorController controller = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
			if (controller.LevelSelected)
			{
				// Clicking a different level while one is selected swaps the two; clicking the
				// selected level clears the selection.
				if (controller.CurrentSelectedLevel.Id != Data.ID)
				{
					controller.SwapWithSelected(this);
				}
				else
				{
					controller.HandleLevelThumbnailDeselect();
				}
			}
			else
			{
				// With nothing selected, the options menu opens at the pointer and is filled for
				// this cell.
				LevelThumbnailOptionsController dialog = (LevelThumbnailOptionsController)DialogManager.Instance.Show("LevelThumbnailOptionsDialog");
				dialog.SetButtons(this);
				dialog.SetPanelPosition(InputManager.Instance.InputPosition);
			}
		}
	}

	public void UpdateShowLabel()
	{
		// The marker is shown only when the add mode is on and the batch already holds this level.
		if (AutoPlayerManager.Initialized && AutoPlayerManager.Instance.EditorAddMode && AutoPlayerManager.Instance.BatchContains(Data.ID))
		{
			AutoPlaySelected.SetActive(true);
			UpdatePlayCount();
		}
		else
		{
			AutoPlaySelected.SetActive(false);
		}
	}

	public void UpdatePlayCount()
	{
		// Reads the count back from the manager; the setter then writes that same value back.
		AutoPlayCount = AutoPlayerManager.Instance.GetPlayCountForLevel(Data.ID);
		AutoPlayCountScroll.UpdateAmountToValue(AutoPlayCount);
		Logger.Log("New Count for Level : " + Data.ID + " is " + AutoPlayCount, 2, LogTag.AutoPlayer);
	}

	public void SelectPlaceHolder()
	{
		Logger.Log("Selected Placeholder", 1, LogTag.Default);
		ChapterEditorController controller = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
		controller.SetPlaceHolder(mAreaIndex);
	}

	public void SelectProgressMarker()
	{
		Logger.Log("Selected ProgressMarker", 1, LogTag.Default);
		ChapterEditorController controller = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
		controller.HandleLevelThumbnailDeselect();
	}

	private int GetMoves(LevelData level)
	{
		return level.GamePlay.Moves;
	}

    private void HideObjectives()
    {
        Objective1Image.gameObject.SetActive(false);
        Objective2Image.gameObject.SetActive(false);
        Objective3Image.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills up to three objective slots in order and stops at the first missing, None or
    /// CompletePhrase entry, so [A, None, B] shows only A. Slots after the stop keep their earlier
    /// state.
    /// </summary>
    private void SetObjectives(List<ObjectiveData> objectives)
    {
        if (objectives.Count == 0 || objectives[0].Type == ObjectiveType.None || objectives[0].Type == ObjectiveType.CompletePhrase ) return;
        string spriteName = GameUtils.GetSpriteNameForObjectiveType(objectives[0].Type);
        Objective1Image.gameObject.SetActive(true);
        Objective1Image.sprite = ResourceManager.GetSprite(spriteName);
        Objective1Amount.text = objectives[0].Amount.ToString();


        if (objectives.Count < 2 || objectives[1].Type == ObjectiveType.None ||  objectives[1].Type == ObjectiveType.CompletePhrase) return;
        spriteName = GameUtils.GetSpriteNameForObjectiveType(objectives[1].Type);
        Objective2Image.gameObject.SetActive(true);
        Objective2Image.sprite = ResourceManager.GetSprite(spriteName);
        Objective2Amount.text = objectives[1].Amount.ToString();

        if (objectives.Count < 3 || objectives[2].Type == ObjectiveType.None ||  objectives[2].Type == ObjectiveType.CompletePhrase) return;
        spriteName = GameUtils.GetSpriteNameForObjectiveType(objectives[2].Type);
        Objective3Image.gameObject.SetActive(true);
        Objective3Image.sprite = ResourceManager.GetSprite(spriteName);
        Objective3Amount.text = objectives[2].Amount.ToString();
    }

    /// <summary>
    /// Maps a tile to a cell of the 8x8 atlas read by GetUVs; board tiles take precedence over
    /// pieces, and types not listed fall to cell 0.
    /// </summary>
    private int GetTypeIndex(GameTileData tile)
	{
		if (tile.Board == BoardTileType.None)
		{
			GameTileType type = GameTileType.None;
			if (tile.Rand)
			{
				// Random tiles pick a spawn colour on each draw, so the preview can change from
				// one redraw to the next.
				type = GetColor();
			}
			else
			{
				type = tile.Tile;
			}

			switch (type)
			{
                case GameTileType.Red:                  return 2;
                case GameTileType.Yellow:               return 3;
                case GameTileType.Green:                return 4;
                case GameTileType.Blue:                 return 5;
                case GameTileType.Purple:               return 6;
                case GameTileType.Pink:                 return 7;
                case GameTileType.ColorPurge:           return 16;
                case GameTileType.Box:                  return 17;
                case GameTileType.LineClear:            return 18;
                case GameTileType.Item:                 return 12;
                case GameTileType.ItemStrong:           return 13;
			}
		}
		else
		{
			switch (tile.Board)
			{
                case BoardTileType.Block:               return 8;
                case BoardTileType.Virus:               return 9;
                case BoardTileType.Net:                 return 10;
                case BoardTileType.Frozen:              return 11;
			}
		}

		return 0;
	}

	/// <summary>
	/// Collects the quads of all non-empty tiles into one mesh on the new object; if the prefab has
	/// no MeshFilter, the object stays but gets no geometry.
	/// </summary>
	private void CreateBaseMesh()
	{
		GameObject quad = CreateBaseObject();

		List<Vector3> verts = new List<Vector3>();
		List<Vector2> uvs = new List<Vector2>();
		List<int> indices = new List<int>();

		for (int i = 0; i < Data.Grid.Count; i++)
		{
			if (Data.Grid[i].Board == BoardTileType.Empty)
				continue;
			CreateTileQuads(i, Data.Grid[i], verts, uvs, indices);
		}

		MeshFilter meshFilter = quad.GetComponent<MeshFilter>();
		if (meshFilter == null)
			return;

		meshFilter.mesh.SetVertices(verts);
		meshFilter.mesh.SetUVs(0, uvs);
		// SetIndices takes an array here, so the list is copied first.
		int[] indArray = new int[indices.Count];
		for (int i = 0; i < indices.Count; i++)
		{
			indArray[i] = indices[i];
		}
		meshFilter.mesh.SetIndices(indArray, MeshTopology.Triangles, 0);
	}

	/// <summary>
	/// Object.Destroy takes effect at the end of the frame, so the old object can still be found by
	/// name during the current frame.
	/// </summary>
	private void PurgeBaseObject()
	{
		Transform quad = Grid.transform.Find("Quad");
		if (quad != null)
			Destroy(quad.gameObject);
	}

    private Vector3 mMinPosition;

    /// <summary>
    /// Layer 5 is Unity's built-in UI layer; parenting with worldPositionStays false keeps the set
    /// position as the local offset inside Grid.
    /// </summary>
    private GameObject CreateBaseObject()
	{
        mMinPosition = GetGroupPosition();

        GameObject quad = ResourceManager.Create("Quad");
		quad.layer = 5;
		quad.transform.position = mMinPosition;
		quad.transform.SetParent(Grid.transform, false);
		MeshRenderer mesh = quad.GetComponent<MeshRenderer>();
		mesh.sortingOrder = 1;

        string name = "LevelThumbnailMaterial";
		mesh.material = Resources.Load("Materials/" + name) as Material;

		return quad;
	}

    /// <summary>
    /// Returns the origin, so subtracting mMinPosition in CreateTileQuads leaves tile positions
    /// unchanged.
    /// </summary>
    private Vector3 GetGroupPosition()
	{
		return Vector3.zero;
    }

    /// <summary>
    /// Grid indexes are row-major; with width 9, index 20 gives row 2 and col 2, an origin of (16,
    /// -16). Rows go down the negative y axis.
    /// </summary>
    private void CreateTileQuads(int index, GameTileData tile, List<Vector3> verts, List<Vector2> uvs, List<int> indices)
	{
		int row = index / width;
		int col = index % width;
		// An out-of-range row is only logged; the quad is still built.
		if (row > height) Logger.Log("Something went wrong building the level.", 2, LogTag.Default);
        Vector3 origin = new Vector3(col * 8, -row * 8, 0f);
        Vector3 actualOrigin = origin - mMinPosition;

        int uvIndex = GetTypeIndex(tile);

        CreateQuad(actualOrigin, uvIndex, verts, uvs, indices);
    }

    /// <summary>
    /// Adds four corners (top-left, bottom-right, top-right, bottom-left) and two triangles,
    /// (0,1,3) and (1,0,2), offset by the index of the first new vertex.
    /// </summary>
    private void CreateQuad(Vector3 origin, int uvIndex, List<Vector3> verts, List<Vector2> uvs, List<int> indices)
    {
        float TILE_SIZE = 8f;
        verts.Add(origin + new Vector3(0f, 0f, 0f));
        verts.Add(origin + new Vector3(TILE_SIZE, -TILE_SIZE, 0f));
        verts.Add(origin + new Vector3(TILE_SIZE, 0.0f, 0f));
        verts.Add(origin + new Vector3(0.0f, -TILE_SIZE, 0f));
        uvs.AddRange(GetUVs(uvIndex));

        int count = verts.Count - 4;
        indices.Add(count);
        indices.Add(count + 1);
        indices.Add(count + 3);
        indices.Add(count + 1);
        indices.Add(count);
        indices.Add(count + 2);
    }

    /// <summary>
    /// Splits the index into row and column of an 8x8 atlas whose cells are 1/8 wide; index 18
    /// gives row 2, col 2 and UVs from 0.25 to 0.375 on both axes. Each corner lines up with the
    /// vertex at the same place in CreateQuad's list.
    /// </summary>
    private List<Vector2> GetUVs(int uvIndex)
	{
		List<Vector2> uvs = new List<Vector2>();
		int row = uvIndex / 8;
		int col = uvIndex % 8;
		float scale = (1f / 8);

		uvs.Add(new Vector2(col * scale, row * scale));
		uvs.Add(new Vector2(col * scale + scale, row * scale + scale));
		uvs.Add(new Vector2(col * scale + scale, row * scale));
		uvs.Add(new Vector2(col * scale, row * scale + scale));

		return uvs;
	}

}
