/*
 * A quote card that shows one quote at the large image size and tells the parent
 * QuoteBrowserController when its card is ready. That notice takes one of two routes: straight
 * from LoadCard when the card is already loaded, or from FinishedCardLoad once a load completes.
 */
using UnityEngine;

public class QB_DetailController : QB_QuoteCardController
{
    [HideInInspector]
    public float    Position;
    
    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        // The large image size is chosen ahead of base.Initialize, so it is already set while the
        // base initializes.
        pImageSize = Globals.LargeImageName;
        base.Initialize(name);
        return true;
    }

    // ------------------------------------------------------------
    // Terminate
    // ------------------------------------------------------------
    public override void Terminate()
    {
        base.Terminate();
    }

    // ------------------------------------------------------------
    // Enter
    // ------------------------------------------------------------
    public override void Enter()
    {
        base.Enter();
        Entered();
    }

    // ------------------------------------------------------------
    // Exit
    // ------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        base.Exit(terminate);
        Exited();
    }
    public override void SetData(long quoteID) {
        base.SetData(quoteID);
    }

    public override void LoadCard()
    {
        // An already loaded card skips a reload and notifies the browser at once; otherwise the
        // base load runs and the notice is left to FinishedCardLoad.
        if (Loaded) {
            QuoteBrowserController ctrlr = ModuleParent as QuoteBrowserController;
            if (ctrlr != null) {
                ctrlr.FirstCardLoaded(QuoteID);
            }
        }
        else {
            base.LoadCard();
        }
    }

    public override void FinishedCardLoad(long quoteID) {
        // The browser is told before base.FinishedCardLoad runs; with no QuoteBrowserController
        // parent the notice is dropped.
        QuoteBrowserController ctrlr = ModuleParent as QuoteBrowserController;
        if (ctrlr != null)
        {
            ctrlr.FirstCardLoaded(QuoteID);
        }
        base.FinishedCardLoad(quoteID);
    }
}
