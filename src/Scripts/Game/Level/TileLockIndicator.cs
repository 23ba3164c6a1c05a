using UnityEngine;

/// <summary>
/// Debug aid (Globals.DebugTiles): added to the pooled tiles so that a locked or trapped tile is
/// marked on the board. It draws over its tile; it holds no state of its own.
/// </summary>
public class TileLockIndicator : MonoBehaviour
{
}
