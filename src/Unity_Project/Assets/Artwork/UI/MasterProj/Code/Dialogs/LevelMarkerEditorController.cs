using UnityEngine;

/// <summary>
/// The map HUD's editor of level markers (a tool of the map's builders); the HUD holds a place for
/// it and the game itself uses none of it.
/// </summary>
public class LevelMarkerEditorController : MonoBehaviour
{
}
