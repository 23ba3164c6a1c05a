using UnityEngine;

/// <summary>
/// The tutorials' side the debug menu and the editors use: the tutorial canvas (the editors'
/// pop-ups sit on it, above every dialog) and switching the tutorials off.
/// </summary>
public partial class TutorialManager
{
	/// The tutorials are switched off (debug menu).
	public bool Disabled { get; private set; }

	/// The canvas above the main one, where tutorials show.
	public Transform CanvasContainer
	{
		get { return DialogManager.Instance.TutorialParent; }
	}

	public void Toggle()
	{
		Disabled = !Disabled;
		Logger.Log("Tutorials " + (Disabled ? "off" : "on"), LogLevel.Info, LogTag.Default);
	}
}
