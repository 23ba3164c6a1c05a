// this is a single cell in a scratch grid we use for cascade calculations
// we call it a tile, but its not a tile
public class ScratchTile
{
  // this tile is used to keep track of the game tile colors and obstacles as matches and moves are done
  // this protects us from accidentally changing the actual state of the game while
  // still letting us run algorithms to discover what to do

  // color this refers to
  public GameTileType Tile;
  // obstacle this refers to
  public BoardTileType Board;
  // is this tile locked
  public bool Locked;
  // has this tile been checked
  public bool Checked;
  // its id
  public int Id;
  // default empty tile
  public ScratchTile()
  {
    Tile = GameTileType.None;
    Board = BoardTileType.Normal;
    Locked = false;
    Checked = false;
    // -1 is the id of a tile built empty; the other constructor always takes its id from the
    // caller.
    Id = -1;
  }

  // give it values you want
  public ScratchTile( GameTileType t, BoardTileType b, int id )
  {
    Tile = t;
    Board = b;
    Id = id;

    // A new tile starts unlocked and unchecked, so at first IsFree depends only on its color and
    // obstacle.
    Locked = false;
    Checked = false;
  }

  // is this tile empty
  public bool IsEmpty { get { return Tile == GameTileType.None && Board == BoardTileType.Normal; } }

  // is this tile free to move
  public bool IsFree { get { return Tile != GameTileType.None && Board == BoardTileType.Normal && !Locked && !Checked; } }

  // flag as a checked tile
  public void Check()
  {
    Checked = true;
  }

  /// <summary>
  /// Clearing Checked lets a colored, normal, unlocked tile count as free again for a later pass.
  /// </summary>
  public void UnCheck()
  {
    Checked = false;
  }

}
