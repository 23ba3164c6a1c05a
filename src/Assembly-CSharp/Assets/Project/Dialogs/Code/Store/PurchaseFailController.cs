/*
 * A store dialog shown when a purchase fails: it names the item, and when closed it removes
 * itself, resumes a running level and then calls the caller's fail callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseFailController : DialogController {

    public Text		    DisplayedItemName;
    public GameObject   Content;

    private StoreButtonDelegate mFailDelegate;



    public override bool Initialize(string name)
	{
        Content.GetComponent<Image>().material = ColorUtils.GenericMaterial();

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

    // ------------------------------------------------------------
    // SetData
    // ------------------------------------------------------------
    public void SetData(StoreItem item, StoreButtonDelegate failDelegate) {	
        DisplayedItemName.text = item.GetLocalizedName();
        // The callback is kept until CloseReviewPanel runs.
        mFailDelegate = failDelegate;
    }

    // ------------------------------------------------------------
    // CloseReviewPanel
    // ------------------------------------------------------------
    public void CloseReviewPanel() {
        // The dialog is removed first, then a level in progress is resumed, and the fail callback
        // runs last; a null callback is skipped.
        DialogManager.Instance.Remove("PurchaseFailDialog");

        if (Game.Instance.CurrentState == GameState.Level) {
            Game.Instance.CurrentLevel.Resume(true, false);
        }

        if (mFailDelegate != null)
        {
            mFailDelegate();
        }
    }
}
