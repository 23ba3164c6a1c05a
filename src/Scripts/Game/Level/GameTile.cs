using UnityEngine;

/// <summary>
/// A tile on the board. Trapped tiles cannot be moved by power-ups; locked ones cannot be matched.
/// </summary>
public partial class GameTile : MonoBehaviour
{
	public bool Trapped;
	public bool Locked;
}
