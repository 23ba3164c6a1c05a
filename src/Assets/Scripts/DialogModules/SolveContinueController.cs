/*
 * Runs a continue offer that is shown when a solve stops on a letter. Initialize caches the
 * "ContinueSolveStandard" store item, writes its gem cost into CostText and parks Content 900
 * units below its layout position. Enter locks the current level, slides Content up and fades in
 * the dark overlay, and Exit reverses both. The continue button checks the connection, then
 * requests a purchase of the cached item. On the accepted result it closes the dialog, records
 * telemetry, notifies the solve HUD and resumes the level, while quitting closes the dialog and
 * gives up the level.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class SolveContinueController : DialogController
{
    public Text TitleText;
    public GameObject Darken;
    public GameObject Content;
    public Text CostText;

    /// <summary>
    /// Set by FillStoreContent, which Initialize runs, and read by SolveContinueCost and the
    /// purchase request.
    /// </summary>
    private StoreItem mItem;

    public string SolveContinueCost
    {
        get
        {
            // Falls back to the global cost when no item was cached; otherwise it uses the first
            // cost entry, whatever currency it is.
            if (mItem == null)
            {
                Logger.Log("Error! Could not find ContinueSolve Pack for SolveContinue Dialog!", 3, LogTag.Default);
                return Globals.SolveContinueCost.ToString();
            }

            return mItem.Costs[0].Quantity.ToString();
        }
    }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        FillStoreContent();

        // The 900-unit offset matches the 900-unit SlideUp in Enter and SlideDown in Exit.
        MoveBy(Content, new Vector3(0.0f, -900.0f, 0.0f));
        return true;
    }

    public void SetData(LetterType letter)
    {
        // For letter A this gives the translated prompt in capitals followed by " 'A'".
        TitleText.text = Translator.Instance.GetCopy("no_letter").ToUpper() + " '" + letter.ToString().ToUpper() + "'";
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        // The level stays locked until the purchase path resumes it or quitting gives it up.
        Game.Instance.CurrentLevel.Lock();

        SlideUp(Content, 900.0f, 1.0f, Entered, 0.0f, EaseType.EaseOutQuart);
        Fade(Darken, 0.0f, 0.75f, 1.0f, null, 0.0f, EaseType.EaseOutQuad);
    }

    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        SlideDown(Content, 900.0f, 1.0f, Exited, 0.0f, EaseType.EaseOutQuad);
        Fade(Darken, 0.75f, 0.0f, 1.0f, null, 0.0f, EaseType.EaseOutQuad);
    }

    public void FillStoreContent()
    {
        mItem = StoreManager.Instance.GetStoreItemByUniqueName("ContinueSolveStandard");

        int costValue = -1;

        // Keeps the last Gem entry; with no Gem entry costValue stays -1 and the fallback below
        // applies.
        for (int i = 0; i < mItem.Costs.Count; ++i)
        {
            if (mItem.Costs[i].ID == RCRID.Gem)
            {
                costValue = mItem.Costs[i].Quantity;
            }
        }

        if (costValue < 0)
        {
            Logger.Log("Error! No cost associated with the ContinueSolvePack!", 3, LogTag.Default);
            CostText.text = Globals.SolveContinueCost.ToString();
        }
        else
        {
            CostText.text = costValue.ToString();
        }
    }

    #region Button Callbacks

    public void HandleContinueSolve()
    {
        // A false result shows the no-connection dialog and stops before any purchase.
        if (!NetworkTest.ConnectionTest(null, delegate ()
        {
            Game.Instance.CurrentLevel.LevelGiveUp(false);
        }))
        {
            GenericDialogController gdc = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main);
            gdc.SetData(Translator.Instance.GetCopy("no_connection_server"), null, false);
            return;
        }

        PurchaseManager.Instance.RequestPurchase(mItem, SpendPath.BuyAnotherSolve, delegate (StoreItem requestItem, PurchaseRequestResult result)
        {
            // Only this result continues the solve; any other result leaves the dialog open and
            // the level locked.
            if (result == PurchaseRequestResult.UnableToFindProduct)
            {
                DialogManager.Instance.Remove("SolveContinueDialog");

                TelemetryManager.ProcessSpendGemEvent(mItem, SpendPath.BuyAnotherSolve);

                SolveHudController solveHudController = (SolveHudController)DialogManager.Instance.Show("SolveHUD");
                solveHudController.PurchasedContinue();

                Game.Instance.CurrentLevel.Resume();
            }
        });
    }

    public void HandleQuitGame()
    {
        DialogManager.Instance.Remove("SolveContinueDialog");
        Game.Instance.CurrentLevel.LevelGiveUp(false);
    }

    #endregion
}
