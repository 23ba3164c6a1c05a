using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "SelectEventEditorDialog", from the chapter editor's events mode: a button for each event level
/// pack of the levels data's pack info (not the unassigned levels, "u"); the pack picked opens in
/// the editor.
/// </summary>
public class SelectEventEditorController : DialogController
{
	public GameObject Content;
	public Button PackButton;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Game.Instance.Tutorials.CanvasContainer.gameObject.SetActive(true);
		gameObject.transform.SetParent(Game.Instance.Tutorials.CanvasContainer, false);

		foreach (string tag in Game.Instance.FullLevelsData.PackInfo.Keys)
		{
			if (tag == "u")
				continue;
			string pack = tag;
			Button button = Instantiate(PackButton, Content.transform);
			button.name = pack;
			button.GetComponentInChildren<Text>().text = pack;
			button.onClick.AddListener(() => Select(pack));
		}
		PackButton.gameObject.SetActive(false);
		return true;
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

	/// The editor shows the pack's levels.
	public void Select(string pack)
	{
		ChapterEditorController editor = DialogManager.Instance.GetActiveDialog<ChapterEditorController>("ChapterEditorDialog");
		if (editor != null)
		{
			editor.CurrentPack = pack;
			editor.RefreshPackInfo(false);
		}
		Close();
	}

	public void Close()
	{
		DialogManager.Instance.Remove(Name);
	}
}
