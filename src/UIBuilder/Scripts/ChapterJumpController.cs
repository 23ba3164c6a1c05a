/*
 * Chapter jump dialog. On initialization it activates the tutorials canvas, reparents itself into
 * it, and builds one button row for each chapter in Game.Instance.ChapterList. Chapters keeps the
 * rows in chapter order, so SetLastChapter can move the last-chapter marker by index.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChapterJumpController : DialogController
{
	public GameObject Content;
	public List<ChapterJumpButtonController> Chapters = new List<ChapterJumpButtonController>();

	#region Overrides
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Game.Instance.Tutorials.CanvasContainer.gameObject.SetActive(true);
		gameObject.transform.SetParent(Game.Instance.Tutorials.CanvasContainer, false);

		FillChapters();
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
	private void FillChapters()
	{
		// The list is cleared so it holds only the rows built by this fill. Rows stack downward 50
		// units apart (chapter 3 sits at y -150), and the row matching Game.Instance.LastChapter
		// gets the marker.
		Chapters.Clear();
		int chaptersCount = Game.Instance.ChapterList.Count;
		for (int i = 0; i < chaptersCount; i++)
		{
			ChapterJumpButtonController button = (ChapterJumpButtonController)DialogManager.Instance.AddModuleOld("ChapterJumpButtonModule", this, Content);
			button.SetAnchoredPosition(new Vector2(0, -i * 50));
			button.SetData(i, Game.Instance.ChapterList[i].Data.Name, Game.Instance.LastChapter == i);
			Chapters.Add(button);
		}
	}
	///<summary>
	///Sets the Last Chapter Played
	/// </summary>
	public void SetLastChapter(int last)
	{
		int chaptersCount = Chapters.Count;
		for (int i = 0; i < chaptersCount; i++)
		{
			// Every row is updated, so one row is marked when last is a valid index and none is
			// marked otherwise.
			Chapters[i].SetLast(i == last);
		}
	}
	#endregion
}
