/*
 * A store dialog shown while a purchase is waiting, with no behavior of its own beyond the base
 * dialog. Enter and Exit call Entered and Exited right after the base calls, so the dialog counts
 * as entered or exited at once, with no animation.
 */
using UnityEngine;

public class PurchaseWaitController : DialogController {

    public GameObject Darken;

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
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

}
