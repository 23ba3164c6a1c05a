/*
 * Runs a level-editor panel made of a palette of tile buttons, per-column spawner toggles and the
 * dispensers on the board. Initialize builds the palette from TileEditorData, reads spawner and
 * dispenser state from LevelEditor.Instance.mThisLevel, and drops dispenser data that no longer
 * matches the board. Enter slides the panel up, moves the Game camera, lines up the grid guides
 * and subscribes to TileSelect, so each board index that signal delivers is painted with the
 * selected palette tile. Exit writes spawners, dispensers and the grid back to the level, slides
 * down and unsubscribes. Exited then restores the real sprites of random-spawn tiles.
 */
using Common;
using Common.Tiles;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TileEditorController : DialogController {

    public UnityEngine.GameObject TilesContainer;
    public UnityEngine.GameObject TilesDrawer;

    public List<Image> Spawners;
    public List<RectTransform> Columns;
    public List<RectTransform> Rows;

    /// <summary>
    /// Maps palette index to tile data. Its keys match those of tileButtons and the values held by
    /// mSelected.
    /// </summary>
    private Dictionary<int, TileEditData> tilesData = new Dictionary<int, TileEditData>();
    private Dictionary<int, GameObject> tileButtons = new Dictionary<int, GameObject>();
    /// <summary>
    /// Holds one flag per board column, true when that column spawns tiles. SaveData writes these
    /// to the level.
    /// </summary>
    private List<bool> spawners = new List<bool>();
    /// <summary>
    /// Maps board index to dispenser settings. SaveData copies these into the level's dispenser
    /// list.
    /// </summary>
    private Dictionary<int, SpawnData> mDispensers = new Dictionary<int, SpawnData>();

    /// <summary>
    /// Starts at 0, but no selection marker is shown until SelectEditTile runs.
    /// </summary>
    private int mSelected = 0;
    private float screenRatio;

    /// <summary>
    /// Gaps and button sizes are fractions of TilesContainer and are used as anchors for a palette
    /// grid of 12 columns by 5 rows.
    /// </summary>
    private float vertGap = 0.005f;
    private float horzGap = 0.01f;
    private int columns = 12;
    private int rows = 5;
    private float buttonHeight;
    private float buttonWidth;

    private TileEditorData mEditTiles;

    public TileEditorController() {

    }

    #region Public Properties

    /// <summary>
    /// Gives the highlight colour while spawner column 0 is on, and grey when it is off or the
    /// level has fewer columns. Color2 to Color9 do the same for columns 1 to 8.
    /// </summary>
    public Color Color1
    {
        get { return (spawners.Count > 0 && spawners[0]) ? Utils.PSDColor(120, 255, 182, 255) : Color.gray; }
    }

    public Color Color2
    {
        get { return (spawners.Count > 1 && spawners[1]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color3
    {
        get { return (spawners.Count > 2 && spawners[2]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color4
    {
        get { return (spawners.Count > 3 && spawners[3]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color5
    {
        get { return (spawners.Count > 4 && spawners[4]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color6
    {
        get { return (spawners.Count > 5 && spawners[5]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color7
    {
        get { return (spawners.Count > 6 && spawners[6]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color8
    {
        get { return (spawners.Count > 7 && spawners[7]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public Color Color9
    {
        get { return (spawners.Count > 8 && spawners[8]) ? Utils.PSDColor(120, 255, 182, 255) : Color.grey; }
    }

    public bool ShowSpawners { get; set; }

    #endregion


    #region Dialog Callbacks

    public override bool Initialize(string name) {
        base.Initialize(name);

        mEditTiles = new TileEditorData();
        ShowSpawners = false;

        screenRatio = Utils.ScreenRatio();

        AdjustDrawerSize();

        // Starts 500 units lower, so the SlideUp by 500 in Enter brings the panel into place.
        MoveBy(gameObject, new Vector3(0, -500, 0));

        CanvasScaler cs = SceneManager.Instance.UIParent.GetComponent<CanvasScaler>();

        // Must run before CreateEditorButtons, which anchors the buttons with these sizes. Width
        // is (1 - 0.01 * 11) / 12 ≈ 0.0742, and height is (1 - 0.005 * 4) / 5 = 0.196.
        buttonWidth = (1f - (horzGap * (columns - 1))) / (float)columns;
        buttonHeight = (1f - (vertGap * (rows - 1))) / (float)rows;

        CreateEditorButtons();
        CreateSpawnerButtons();
        CreateInitialDispensers();

        return true;
    }

    public override void Terminate() {
        // Removing the listener here as well leaves no handler registered when the dialog ends
        // without going through Exit.
        Signal.RemoveListener(SigType.TileSelect, SetTileHandler);
        base.Terminate();
    }

    public override void Enter() {
        base.Enter();

        DialogManager.Instance.Remove("MinInfoDialog");

        SlideUp(gameObject, 500, 0.25f, Entered, 0f, EaseType.EaseOutQuart);

        GameObject camera = CameraManager.Instance.GetCameraObject("Game");
        Vector3 positionGame = camera.transform.position;

        float halfHeightGame = Utils.WorldTopRight("Game").y;
        float vertSizeGame = CameraManager.Instance.OrthographicViewSize;

        // Sets the Game camera's y to minus the orthographic view size plus one cell width, or
        // plus 0.85 of a cell width when screenRatio is 0.65 or less.
        float camOffset = -vertSizeGame + (Game.Instance.GridDimensions.x * ((screenRatio > .65f) ? 1f : .85f));
        Vector3 newCameraPos = new Vector3(positionGame.x, camOffset, positionGame.z);
        camera.transform.position = newCameraPos;

        SetGridLines();

        Signal.AddListener<int>(SigType.TileSelect, SetTileHandler, true);

        SetRandomTiles();
    }

    public override void Entered() {
        base.Entered();
        // Becomes true only after the slide-up finishes. Initialize and Exit set it back to false.
        ShowSpawners = true;
    }

    public override void Exit(bool terminate) {
        base.Exit(terminate);

        DialogManager.Instance.Show("MinInfoDialog");

        SaveData();

        ShowSpawners = false;

        SlideDown(gameObject, 500, 0.25f, Exited);

        Signal.RemoveListener(SigType.TileSelect, SetTileHandler);
    }

    public override void Exited() {
        base.Exited();

        // Random-spawn placeholders are restored only while a level is loaded.
        if(Game.Instance.CurrentLevel != null) {
            RevertRandomTiles();
        }
    }

    #endregion

    #region Private

    private void AdjustDrawerSize() {
        if(TilesDrawer == null) {
            return;
        }

        RectTransform rt = TilesDrawer.GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(0, 400);
        rt.anchoredPosition = new Vector2(0, 200);
    }

    private void CreateEditorButtons() {
        // Palette order decides the layout: tile i goes to column i % 12 and row i / 12.
        for(int i = 0; i < mEditTiles.Tiles.Count; i++) {
            AddNewButtonTile(i, mEditTiles.Tiles[i].Image);
            tilesData.Add(i, mEditTiles.Tiles[i]);
        }
    }

    private void CreateSpawnerButtons() {
        // Spawners needs at least Width entries. Each marker is placed over the top cell of its
        // column, converted from the Game camera to the UI camera, and then has its anchored y
        // forced to 5.
        for(int i = 0; i < LevelEditor.Instance.mThisLevel.Width; i++) {
            Vector3 position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(new Direction( i, 0));
            Vector3 newPos = CameraManager.Instance.FromCameraToCamera(position, "Game", "UI");

            spawners.Add(true);

            Spawners[i].GetComponent<RectTransform>().position = newPos;
            Vector3 spawnerPosition = Spawners[i].GetComponent<RectTransform>().anchoredPosition;
            Spawners[i].GetComponent<RectTransform>().anchoredPosition = new Vector3(spawnerPosition.x, 5, 0);

        }

        // The flags were added as true above and are overwritten here with the level's stored
        // spawner state.
        for(int i = 0; i < spawners.Count; i++) {
            spawners[i] = LevelEditor.Instance.mThisLevel.IsSpawnerAt(i);
        }
    }

    private void CreateInitialDispensers() {
        // Walks backwards so that RemoveAt does not shift entries not yet visited. Spawn data
        // pointing at a cell without a Dispenser obstacle is cleared from the board and dropped.
        // Two entries with the same DispenserIndex would make Add throw.
        for(int i = LevelEditor.Instance.mThisLevel.SpawnTiles.Count - 1; i >= 0; i--) {
            if(LevelEditor.Instance.mThisLevel.SpawnTiles[i].IsDispenser) {
                int index = LevelEditor.Instance.mThisLevel.SpawnTiles[i].DispenserIndex;
                ObstacleTile obstacle = Globals.Grid.GetObstacleTileAt(index);
                if(obstacle == null || obstacle.Type != BoardTileType.Dispenser) {
                    TileEditUtil.ClearTile(index);
                    LevelEditor.Instance.mThisLevel.SpawnTiles.RemoveAt(i);
                    continue;
                }

                mDispensers.Add(index, LevelEditor.Instance.mThisLevel.SpawnTiles[i]);
            }
        }

        // Any grid cell marked Dispenser that has no matching spawn data is cleared, so the board
        // and mDispensers agree.
        for(int i = 0; i < LevelEditor.Instance.mThisLevel.Grid.Count; i++) {
            if(LevelEditor.Instance.mThisLevel.Grid[i].Board == BoardTileType.Dispenser && !mDispensers.ContainsKey(i)) {
                TileEditUtil.ClearTile(i);
            }
        }
    }

    private void SetGridLines() {
        for(int i = 0; i < Columns.Count; i++) {
            // Uses the diagonal cell (i, i), so column line i takes its x and row line i takes its
            // y from the same cell. Rows needs at least as many entries as Columns.
            Vector3 position = Game.Instance.CurrentLevel.Board.Grid.GetPositionOf(new Direction( i, i));

            //bottom left. Remove this to get bottom middle
            position -= new Vector3(Game.Instance.GridDimensions.x * 0.5f, -Game.Instance.GridDimensions.x * 0.5f, 0);

            Vector3 newPos = CameraManager.Instance.FromCameraToCamera(position, "Game", "UI");
            Vector3 newPos2 = CameraManager.Instance.FromCameraToCamera(position, CameraManager.Instance.GetCamera("Game"), CameraManager.Instance.GetCamera("UI"));

            // The UI point becomes a viewport fraction and is scaled by UISize. For example,
            // viewport (0.25, 0.6) with UISize (1080, 1920) puts the column line at x 270 and the
            // row line at y 1152.
            Vector3 positionWorldToView = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint(newPos2);

            Vector2 screenSize = DialogManager.Instance.UISize;

            float newY = positionWorldToView.y * screenSize.y;
            float newX = positionWorldToView.x * screenSize.x;

            Columns[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(newX, 0);
            Rows[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(0, newY);
        }
    }

    private void AddNewButtonTile(int index, Sprite sprite) {
        DialogController tileEditor = DialogManager.Instance.AddModuleOld("TileEditButton", this, TilesContainer);
        GameObject tile = tileEditor.gameObject;
        tileButtons.Add(index, tile);

        RectTransform rt = tile.GetComponent<RectTransform>();
        rt.anchoredPosition = Vector2.zero;
        // With zero size delta and position, the anchors set below fully define the button's rect.
        rt.sizeDelta = new Vector2(0, 0);
        rt.localScale = new Vector3(1f, 1f, 1f);

        rt.anchorMin = GetAnchoredMin(index);
        rt.anchorMax = GetAnchoredMax(index);

        Button btn = tile.GetComponent<Button>();
        // Child 1 shows the tile sprite, and ChangeSpriteAt toggles child 2 as the selection
        // marker.
        Image image = tile.transform.GetChild(1).gameObject.GetComponent<Image>();
        image.sprite = sprite;

        btn.onClick.AddListener(() => {
            SelectEditTile(index);
        });
    }

    /// <summary>
    /// Ignored while a modal dialog is open. Hides the marker on the previous selection before
    /// showing it on the new one.
    /// </summary>
    public void SelectEditTile(int index) {
        if(DialogManager.Instance.ModalActive) {
            return;
        }

        if(tilesData.ContainsKey(mSelected)) {
            ChangeSpriteAt(mSelected, true);
        }

        mSelected = index;
        ChangeSpriteAt(mSelected, false);
    }

    /// <summary>
    /// Called through the TileSelect signal with a board index. Negative indices, and any call
    /// during a modal dialog, are ignored.
    /// </summary>
    public void SetTileHandler(int i) {
        if(DialogManager.Instance.ModalActive) {
            return;
        }

        if(i < 0)
            return;

        if(!tilesData.ContainsKey(mSelected)) {
            Logger.Log("Tiles Data does not contain: " + mSelected, 3, LogTag.Default);
            return;
        }

        TileEditData data = tilesData[mSelected];
        TileEditUtil.SetTile(i, data);
    }

    private void ChangeSpriteAt(int id, bool rest) {
        GameObject go = tileButtons[id];
        go.transform.GetChild(2).gameObject.GetComponent<Image>().enabled = !rest;
    }

    public void ToggleSpawner(GameObject go) {
        // Reads the GameObject's name as a 1-based column number, so a toggle named 3 flips
        // spawners[2].
        int cell = Utils.StringToInt(go.name, 0);
        if(spawners.Count > cell - 1) {
            spawners[cell - 1] = !spawners[cell - 1];
        }
    }

    private void SetSpawner(int col, bool active) {
        spawners[col] = active;
    }

    /// <summary>
    /// Adds default settings for a new dispenser at a board index and leaves an existing entry as
    /// it is. The obstacle there must be a DispenserObstacle or null, because the cast throws for
    /// other types. A dispenser in the top row switches off that column's spawner.
    /// </summary>
    public void CreateDispenser(int index) {
        if(mDispensers.ContainsKey(index)) {
            return;
        }

        SpawnData spawnData = new SpawnData(index, DispenseType.Lilly, 3, 1);
        mDispensers.Add(index, spawnData);

        DispenserObstacle obstacle = (DispenserObstacle)Globals.Grid.GetObstacleTileAt(index);
        if(obstacle != null) {
            obstacle.SetEditorSpawnSettings(spawnData);
            obstacle.SetSprite();
        }

        if(Globals.Grid.IsAtTop(index)) {
            SetSpawner(Globals.Grid.GetColOfIndex(index), false);
        }
    }

    /// <summary>
    /// Reverses CreateDispenser: it drops the settings and turns the spawner of a top-row column
    /// back on.
    /// </summary>
    public void DestroyDispenser(int index) {
        if(!mDispensers.ContainsKey(index)) {
            return;
        }

        mDispensers.Remove(index);

        if(Globals.Grid.IsAtTop(index)) {
            SetSpawner(Globals.Grid.GetColOfIndex(index), true);
        }
    }

    private Vector2 GetAnchoredMin(int i) {
        // Fills row by row from the top-left. For index 13 (column 1, row 1), min x = 1 * (0.0742
        // + 0.01) ≈ 0.0842 and min y = (1 - 0.196) - 1 * (0.196 + 0.005) = 0.603. GetAnchoredMax
        // adds one button size, giving about (0.158, 0.799).
        float hor = ((i % columns) * (buttonWidth + horzGap));
        float vert = (1f - buttonHeight) - ((i / columns) * (buttonHeight + vertGap));

        return new Vector2(hor, vert);
    }

    private Vector2 GetAnchoredMax(int i) {
        Vector2 position = GetAnchoredMin(i);

        position.x += buttonWidth;
        position.y += buttonHeight;

        return position;
    }

    /// <summary>
    /// While editing, random-spawn cells show the RandomTile sprite. RevertRandomTiles puts their
    /// own sprites back with SetSprite.
    /// </summary>
    private void SetRandomTiles() {
        for(int i = 0; i < Game.Instance.CurrentLevel.Board.Grid.Size; i++) {
            ObstacleTile obstacle = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(i);
            if(obstacle != null && obstacle.RandomSpawn) {
                GameTile gameTile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(i);
                if(gameTile != null) {
                    gameTile.SetSpriteTo("RandomTile");
                }
            }
        }
    }

    private void RevertRandomTiles() {
        for(int i = 0; i < Game.Instance.CurrentLevel.Board.Grid.Size; i++) {
            ObstacleTile obstacle = Game.Instance.CurrentLevel.Board.Grid.GetObstacleTileAt(i);
            if(obstacle != null && obstacle.RandomSpawn) {
                GameTile gameTile = Game.Instance.CurrentLevel.Board.Grid.GetGameTileAt(i);
                if(gameTile != null) {
                    Logger.Log("Restoring Random Sprite at " + i, 0, LogTag.Default);
                    gameTile.SetSprite();
                }
            }
        }
    }

    public SpawnData GetDispenserAt(int index) {
        if(!mDispensers.ContainsKey(index)) {
            return null;
        }

        return mDispensers[index];
    }

    /// <summary>
    /// Writes the spawner flags column by column, replaces the level's dispensers with those in
    /// mDispensers, and copies the current board grid into the level.
    /// </summary>
    private void SaveData() {
        List<SpawnerData> spawnerDataList = new List<SpawnerData>();
        for(int i = 0; i < spawners.Count; i++) {
            LevelEditor.Instance.mThisLevel.SetSpawnerData(i, spawners[i]);
        }

        LevelEditor.Instance.mThisLevel.ClearDispensers();
        foreach(SpawnData spawnData in mDispensers.Values) {
            LevelEditor.Instance.mThisLevel.AddDispenser(spawnData);
        }

        LevelEditor.Instance.mThisLevel.Grid = Game.Instance.CurrentLevel.Board.Grid.GetGridData();
    }

    #endregion
}
