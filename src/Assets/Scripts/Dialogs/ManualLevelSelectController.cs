/*
 * Maps five level buttons to zero-based level indices, returning to the main screen and queuing
 * the chosen level's start before closing this dialog; two more handlers show or hide the notes
 * panel.
 */
using UnityEngine;

public class ManualLevelSelectController : DialogController
{
	public GameObject NotesPanel;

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

	public void Level1Select()
	{
		HandleLevelSelect(0);
	}

	public void Level2Select()
	{
		HandleLevelSelect(1);
	}

	public void Level3Select()
	{
		HandleLevelSelect(2);
	}

	public void Level4Select()
	{
		HandleLevelSelect(3);
	}

	public void Level5Select()
	{
		HandleLevelSelect(4);
	}

	public void HandleLevelSelect(int index)
	{
        Logger.Log("Handleing Level Selected", 0, LogTag.Default);

        Game.Instance.ExitToMain();
		// Level3Select passes 2 here; the lambda captures that index and is added before
		// Exit(true), so it is already queued when the dialog exits.
		ExitCompleteActions.Add(() => Game.Instance.StartNormalLevel(index));
		Exit(true);
	}

	public void HideNotes()
	{
		NotesPanel.SetActive(false);
	}

	public void ShowNotes()
	{
		NotesPanel.SetActive(true);
	}
}
