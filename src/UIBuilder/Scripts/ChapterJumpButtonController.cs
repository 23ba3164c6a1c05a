/*
 * One row in the chapter jump list, showing a chapter's index and name, a colour swatch driven by
 * a hex string field, and a marker for the last chapter. Its actions look up the active
 * "ChapterEditorDialog" to jump to this chapter, mark it as last, or set the save status to Error
 * after a colour edit. SetData has to run first, because it sets the Index that every other method
 * uses.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChapterJumpButtonController : DialogController
{
	public Text ChapterName;
	public InputField ColorString;
	public Image ChapterColor;
	public Image LastIndicator;
	private int Index;

	#region Overrides
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		return true;
	}

	public override void Terminate()
	{
		base.Terminate();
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
	#endregion


	#region Methods 
	///<summary>
	///Sets the Buttons Position
	///</summary>
	public void SetAnchoredPosition(Vector2 pos)
	{
		RectTransform rect = this.gameObject.GetComponent<RectTransform>();
		rect.anchoredPosition = pos;
	}
	///<summary>
	///Sets the Text and Index of the Button
	///</summary>
	public void SetData(int index, string name, bool last)
	{
		ChapterName.text = index + ": " + name;
		Index = index;
		SetColor();
		SetLast(last);
	}
	///<summary>
	///Jumps the Game to the Starting Index
	///</summary>
	public void Select()
	{
		ChapterEditorController controller = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
		controller.JumpToChapter(Index);
		DialogManager.Instance.Remove("ChapterJumpDialog");
	}
	public void SelectLast()
	{
		ChapterEditorController controller = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
		controller.SetLastChapter(Index);
	}
	public void SetLast(bool isLast)
	{
		LastIndicator.gameObject.SetActive(isLast);
	}
	public void UpdateChapterColor()
	{
		SetColor();
		ChapterEditorController controller = (ChapterEditorController)DialogManager.Instance.GetActiveDialog("ChapterEditorDialog");
		controller.SaveStatus = ColorStatus.Error;
	}
	public void SetColor()
	{
		// An empty field is filled from the level data's hex ring colour at this index, or left
		// empty if that colour is null. The resulting string then drives the swatch and is written
		// to Game.Instance.Areas at the same index.
		string colorString = ColorString.text;
		if (string.IsNullOrEmpty(colorString))
		{
			colorString = Game.Instance.FullLevelsData.AreasList[Index].HexRingColor;
			if (colorString == null)
				colorString = string.Empty;
			ColorString.text = colorString;
		}

		ChapterColor.color = Utils.HexToColor(colorString);
		Game.Instance.Areas[Index].HexRingColor = colorString;
	}
	#endregion
}
