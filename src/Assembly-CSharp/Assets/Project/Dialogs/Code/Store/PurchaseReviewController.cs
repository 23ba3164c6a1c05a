/*
 * A store dialog that confirms a purchase: its panel slides up over a darkening backdrop, the OK
 * button stays disabled until the slide ends, and closing runs the caller's success callback
 * before the dialog is removed. While it is open the map is locked and the back button acts like
 * OK. Exit plays the animation in reverse, and Exited then restores the map or, inside a level,
 * the game HUDs.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchaseReviewController : DialogController {

    public Text     DisplayedItemName;
    public GameObject   Contents;
    public GameObject   Darken;
    public Button       ButtonOK;

    private StoreButtonDelegate mSuccessDelegate;

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        Contents.GetComponent<Image>().material = ColorUtils.GenericMaterial();
        // The panel starts 1000 units below its place and the backdrop starts fully transparent,
        // matching the 1000-unit slide and the fade that Enter plays.
        MoveBy(Contents, new Vector3(0.0f, -1000.0f ));

        Darken.GetComponent<Image>().color = new Color( 0.0f, 0.0f, 0.0f, 0.0f );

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
        // OK stays disabled until Entered, which runs as the SlideUp callback, so it cannot be
        // pressed while the panel is still moving.
        ButtonOK.interactable = false;

        SlideUp( Contents, 1000.0f, 0.75f, Entered, 0.2f, EaseType.EaseInOutQuint );
        Fade( Darken, 0.0f, 0.75f, 0.3f, null, 0.0f, EaseType.EaseOutSine );

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }

        // The back button is routed to CloseReviewPanel while the dialog is open; Exit removes
        // this listener again.
        Signal.AddListener(SigType.BackButton, new Callback(HandleBackButtonPress));

        base.Enter();
    }

    // ------------------------------------------------------------
    // Entered
    // ------------------------------------------------------------
    public override void Entered()
    {
        base.Entered();

        ButtonOK.interactable = true;
    }

    // ------------------------------------------------------------
    // Exit
    // ------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        SlideDown( Contents, 1000.0f, 0.5f, null, 0.0f, EaseType.EaseInQuart );
        // Exited runs as the fade's callback, so its map and HUD handling waits until the backdrop
        // has faded out.
        Fade( Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart );

        Signal.RemoveListener(SigType.BackButton, new Callback(HandleBackButtonPress));

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Resume();
        }

        base.Exit(terminate);
    }

    // ------------------------------------------------------------
    // Exited
    // ------------------------------------------------------------
    public override void Exited()
    {
        base.Exited();

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Resume();
        }
        else if (Game.Instance.CurrentLevel != null
                && !DialogManager.Instance.IsActiveUI("SolveHUD")
                && !DialogManager.Instance.IsActiveUI("LevelContinueDialog"))
        {
            // Reached only with no map manager, a current level, and neither SolveHUD nor
            // LevelContinueDialog active.
            DialogManager.Instance.Show("GameInfoHUD");
            DialogManager.Instance.Show("GameHUD");
        }
    }

    // ------------------------------------------------------------
    // SetData
    // ------------------------------------------------------------
    public void SetData(StoreItem item, StoreButtonDelegate successDelegate)
    {
        DisplayedItemName.text = item.GetLocalizedName().ToUpper();
        mSuccessDelegate = successDelegate;
    }

    // ------------------------------------------------------------
    // CloseReviewPanel
    // ------------------------------------------------------------
    public void CloseReviewPanel()
    {
        // The success callback runs before the dialog is removed; a null callback is skipped.
        if (mSuccessDelegate != null)
        {
            mSuccessDelegate();
        }

        DialogManager.Instance.Remove("PurchaseReviewDialog");
    }

    void HandleBackButtonPress()
    {
        CloseReviewPanel();
    }
}
