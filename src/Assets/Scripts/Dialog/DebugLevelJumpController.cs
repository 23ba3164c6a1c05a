/*
 * Debug dialog for unlocking levels. The player picks a level or a chapter number with scroll
 * pickers, and the chosen method passes a level count to GameUtils.UnlockAllLevels, then closes
 * this dialog and the debug main menu. The map HUD is removed while the dialog is open and shown
 * again on exit only if the game is on the map.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugLevelJumpController : DialogController
{
    public Image ContentBackground;
    public Image Darken;

    public NumberScrollUI LevelRange;

    public NumberScrollUI ChapterRange;

    public int Level { get; set; }
    public int Chapter { get; set; }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        ContentBackground.material = ColorUtils.GenericMaterial();
        Darken.color = new Color(0, 0, 0, 0);

        // The picker limits are the total level count and the chapter count.
        LevelRange.MaxAmount = Game.Instance.LevelSequence.Count;
        ChapterRange.MaxAmount = Game.Instance.Progress.Chapters.Count;
        Level = 0;        

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Fade(Darken.gameObject, 0f, .75f, .3f);
        DialogManager.Instance.Remove("MapHUD");   

        Entered();
    }


    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Fade(Darken.gameObject, .75f, 0, .3f);
        EpisodeManager.Instance.ParseCurrentAndUpcoming();
        if (Game.Instance.CurrentState == GameState.Map)
        {
            DialogManager.Instance.Show("MapHUD");
        }
        Exited();
    }

    public void CloseWindow()
    {
        DialogManager.Instance.Remove("DebugLevelJumpDialog");
    }

    public void SetLevels(bool max)
    {
        if (max)
        {
            // Passes -1 when the max option is used; otherwise it passes the picked level.
            GameUtils.UnlockAllLevels(-1);
        }
        else
        {
            GameUtils.UnlockAllLevels(Level);
        }
        DialogManager.Instance.Remove("DebugMainMenu");
        CloseWindow();
    }

    public void SetByChapter()
    {
        int lvl = 0;
        // Chapter is clamped to the number of chapters so the loop below stays in range.
        if (Chapter > Game.Instance.Progress.Chapters.Count)
        {
            Chapter = Game.Instance.Progress.Chapters.Count;
        }

        // Sums the level counts of the first Chapter chapters; with chapters of 10 and 15 levels
        // and Chapter 2, this unlocks 25 levels. A zero or negative Chapter gives 0.
        for (int i = 0; i < Chapter; i++)
        {
            lvl += Game.Instance.Progress.Chapters[i].LevelCount;
        }
        GameUtils.UnlockAllLevels(lvl);

        DialogManager.Instance.Remove("DebugMainMenu");
        CloseWindow();
    }

}
