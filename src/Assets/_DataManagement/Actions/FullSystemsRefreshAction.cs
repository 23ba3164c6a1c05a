/*
 * Runs a full systems refresh only when the game is in its transition state, then ends at once.
 */
using UnityEngine;

public class FullSystemsRefreshAction : BaseAction
{
    public FullSystemsRefreshAction() { }

    public override bool CanStart()
    {
        return true;
    }

    public override bool Start()
    {
        base.Start();
        Logger.Log("Starting Full Systems Refresh...", Logger.Level.INFO, LogTag.Default);
        if(Game.Instance.CurrentState == GameState.Transition)
            RefreshManager.Instance.FullSystemsRefresh();
        // The action ends and Start returns true even when the state check skipped the refresh.
        End();
        return true;
    }


    private void RefreshEnd(bool success)
    {
        End();
    }
}
