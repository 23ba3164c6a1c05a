public class Move {

    // Public variables
    public GameTileType SelectedTile; // Tile type requirement of current tile
    public GameTileType TargetTile; // Tile type swapping with
    public int SelectedIndex; // Index of currently selected tile
    public int TargetIndex; // Index of tile swap target
    public bool ValidMove; // Make move or return to square one

    // Constructor
    public Move (GameTileType s, GameTileType t, int si, int ti, bool validMove = true) {
        SelectedTile = s;
        TargetTile = t;
        SelectedIndex = si;
        TargetIndex = ti;
        ValidMove = validMove;
    }
	
}
