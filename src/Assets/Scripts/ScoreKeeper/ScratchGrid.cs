using System;
using System.Text;
using UnityEngine;

// contains a grid with info placed into the grid
// this is used as a temp working space for the cascade operation
public class ScratchGrid
{
  // the grid
  ScratchTile[] mTiles;

  // count of tiles placed so far
  int mNextId;

  public ScratchGrid()
  {
    // Without a current level mTiles stays null, and every other member throws.
    if ( Game.Instance.CurrentLevel == null ) return;
    mNextId = 0;
    mTiles = new ScratchTile[Globals.Grid.Size];
    // Each slot gets its own id in index order, 0 to Size − 1, and GetNextId continues past them.
    // E.g. 81 slots give ids 0–80, and the next id is 81.
    for ( int i = 0; i < mTiles.Length; ++i )
    {
      // set to empty when tile is not on the board

      if ( !Globals.Grid.IsOnBoard( i ) )
      {
        // Off-board slots are Empty and hold no tile.
        mTiles[i] = new ScratchTile( GameTileType.None, BoardTileType.Empty, mNextId );
        mNextId++;
      }
      // set to normal if we poll the board and there is no game tile, but is on the board
      else if ( Globals.Grid.GetGameTileAt( i ) == null )
      {
        if ( Globals.Grid.GetObstacleTileAt( i ) == null )
        {
          mTiles[i] = new ScratchTile( GameTileType.None, BoardTileType.Normal, mNextId );
          mNextId++;
        }
        else
        {
          mTiles[i] = new ScratchTile( GameTileType.None, Globals.Grid.GetObstacleTileAt( i ).Type, mNextId );
          mNextId++;
        }
      }
      // set to something if we poll the board and there is something, already placed
      else
      {
        if ( Globals.Grid.GetObstacleTileAt( i ) == null )
        {
          mTiles[i] = new ScratchTile( Globals.Grid.GetGameTileAt( i ).Type, BoardTileType.Normal, mNextId );
          // Only slots holding a game tile take the board's lock; the others keep the default.
          mTiles[i].Locked = Globals.Grid.IsLockedOrBlocked( i );
          mNextId++;
        }
        else
        {
          mTiles[i] = new ScratchTile( Globals.Grid.GetGameTileAt( i ).Type, Globals.Grid.GetObstacleTileAt( i ).Type, mNextId );
          mTiles[i].Locked = Globals.Grid.IsLockedOrBlocked( i );
          mNextId++;
        }
      }
    }
  }

  public int GetNextId()
  {
    int id = mNextId;
    mNextId++;
    return id;
  }

  // get  a tile at an index
  public ScratchTile GetTileAt( int index )
  {
    return mTiles[index];
  }

  // put a game tile in the slot specified
  public void PlaceTile( GameTileType t, int i, int id )
  {
    // Only Normal slots take a tile. Off-board, obstacle and Slick slots are left as they are.
    if ( mTiles[i].Board != BoardTileType.Normal ) return;
    mTiles[i] = new ScratchTile( t, BoardTileType.Normal, id );
  }

  public void PlaceTile( ScratchTile st, int i )
  {
    if ( mTiles[i].Board != BoardTileType.Normal ) return;
    mTiles[i] = st;

  }

  // move a tile around the grid
  public void MoveTile( ScratchTile st, int source, int target )
  {
    // Nothing moves unless both slots are Normal. The source then gets a default ScratchTile.
    if ( mTiles[target].Board != BoardTileType.Normal || mTiles[source].Board != BoardTileType.Normal ) return;
    mTiles[source] = new ScratchTile();
    mTiles[target] = st;
  }

  // move a tile around the grid
  public void MoveTile( int source, int target )
  {
    if ( mTiles[target].Board != BoardTileType.Normal || mTiles[source].Board != BoardTileType.Normal ) return;
    var temp = mTiles[source];
    mTiles[source] = new ScratchTile();
    mTiles[target] = temp;
  }

  // add this because it was unclear how empty tiles should move. 
  public void MoveGameTileOnly( int source, int target )
  {
    // Unlike MoveTile, this ignores board types. Each slot keeps its board type and Locked flag,
    // and only the tile and id move; the source id becomes −1.
    var type = mTiles[source].Tile;
    var id = mTiles[source].Id;
    mTiles[source].Tile = GameTileType.None;
    mTiles[source].Id = -1;
    mTiles[target].Tile = type;
    mTiles[target].Id = id;
  }

  // clean out the grid at a certain position
  public void ClearAt( int i )
  {
    // Every cleared slot becomes Normal, so after ClearAll IsOnBoard is true for every index.
    mTiles[i] = new ScratchTile( GameTileType.None, BoardTileType.Normal, -1 );
  }
  // clean the whole grid
  public void ClearAll()
  {
    for ( int i = 0; i < mTiles.Length; ++i )
    {
      ClearAt( i );
    }
  }

  // is this an onboard tile
  public bool IsOnBoard( int index )
  {
    // Out of range counts as off board.
    if ( index < 0 || index >= mTiles.Length ) return false;
    return ( mTiles[index].Board != BoardTileType.Empty );
  }

  // return the tile one row below, an empty tile if none
  public ScratchTile GetBelow( int index )
  {
    // The last row has nothing below: with width 9 and 81 slots, indices 72–80. The tile returned
    // is Empty with id −1.
    if ( index >= mTiles.Length - Globals.Grid.Width )
    {
      return new ScratchTile( GameTileType.None, BoardTileType.Empty, -1 );
    }
    return mTiles[index + Globals.Grid.Width];
  }

  public ScratchTile GetRightBelow( int index )
  {
    var col = Globals.Grid.GetColOfIndex( index );
    // The right column and the last row have no right-below neighbour. With width 9 and 81 slots,
    // index 70 gives 80 and index 71 gives none.
    if ( col == Globals.Grid.Width -1 || index >= mTiles.Length -(Globals.Grid.Width + 1) )
    {
      return new ScratchTile( GameTileType.None, BoardTileType.Empty, -1 );
    }
    return mTiles[index + Globals.Grid.Width + 1];
  }

  public ScratchTile GetLeftBelow( int index )
  {
    var col = Globals.Grid.GetColOfIndex( index );
    // The same holds for the left column. With width 9, index 73 and up give none.
    if ( col == 0 || index >= mTiles.Length - ( Globals.Grid.Width - 1 ) )
    {
      return new ScratchTile( GameTileType.None, BoardTileType.Empty, -1 );
    }
    return mTiles[index + Globals.Grid.Width - 1];
  }

  // clear the checked flag for each tile
  public void UnCheckAll()
  {
    for ( int i = 0; i < mTiles.Length; ++i )
    {
      // Runs over every slot, off-board ones too.
      mTiles[i].UnCheck();
    }
  }

  // out put a string with the info
  public void PrintGrid( string s )
  {
    StringBuilder sb = new StringBuilder();
    sb.Append( "-------- CASCADE GRID ---------\n" + s + "\n" );
    for ( int i = 0; i < mTiles.Length; ++i )
    {
      // Legend: space is off board, '.' empty, 'O' a tile, 'S' empty Slick, 'T' a tile on Slick,
      // 'X' any other obstacle.
      if ( mTiles[i].Board == BoardTileType.Empty )
      {
        sb.Append( " " );
      }
      else if ( mTiles[i].Board == BoardTileType.Normal )
      {
        if ( mTiles[i].Tile == GameTileType.None )
        {
          sb.Append( "." );
        }
        else
        {
          sb.Append( "O" );
        }
      }
      else if ( mTiles[i].Board == BoardTileType.Slick )
      {
        if ( mTiles[i].Tile == GameTileType.None )
        {
          sb.Append( "S" );
        }
        else
        {
          sb.Append( "T" );
        }
      }
      else
      {
        sb.Append( "X" );
      }
      // A line break follows each row of Width slots.
      if ( ( i + 1 ) % Globals.Grid.Width == 0 )
      {
        sb.Append( "\n" );
      }
    }
    Logger.Log( sb.ToString(), LogLevel.Cascade );
  }
}
