using UnityEngine;

/// <summary>
/// Which canvas a dialog is shown on.
/// </summary>
public enum CanvasTarget
{
    Main,
    Tutorial
}

/// <summary>
/// The kind of canvas a CanvasBeacon marks.
/// </summary>
public enum DialogType
{
    Main,
    Tutorial
}

/// <summary>
/// Marks a canvas in the scene as the parent of the dialogs of its type (see DialogManager).
/// </summary>
public class CanvasBeacon : MonoBehaviour
{
    public DialogType Type = DialogType.Main;
}
