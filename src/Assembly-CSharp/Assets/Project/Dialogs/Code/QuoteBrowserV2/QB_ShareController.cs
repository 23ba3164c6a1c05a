/*
 * A share button in the quote browser that shares the browser's current quote through the target
 * named by its ShareButtonType. SetData chooses the button's look for that type. HandleClick reads
 * the current quote from the parent QuoteBrowserController and hands it to SocialShare with the
 * "QuoteBrowser" source.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_ShareController : DialogController
{
    public Image			Icon;
    public GameObject       AndroidObject; //For android, we have multiple icons triggered by clicking and can't know until the image is saved

    /// <summary>
    /// Share target set by SetData and read on each click.
    /// </summary>
    private ShareButtonType mType;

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

    public void SetData(ShareButtonType type) {
        mType = type;

        string nextIcon = "ShareIcon_";
        // The Other type reuses the Android icon sprite, while the Android type widens the button
        // to 250 units and swaps the single icon for the AndroidObject group.
        if (mType == ShareButtonType.Other) {
            nextIcon += "Android";
        }
        else if (mType == ShareButtonType.Android) {
            gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(250, 0f);
            AndroidObject.SetActive(true);
            Icon.gameObject.SetActive(false);
        }
        else {
            // Remaining types take the enum name as the suffix, so a Twitter button loads
            // "ShareIcon_Twitter".
            nextIcon += type.ToString();
        }

        Icon.sprite = ResourceManager.GetSprite(nextIcon);
    }

    public void HandleClick() {
        QuoteBrowserController ctrl = ModuleParent as QuoteBrowserController;

        // Without a QuoteBrowserController parent there is no current quote, so the click does
        // nothing.
        if (ctrl == null) { 
            return;
        }

        long quoteID = ctrl.CurrentQuote;

        // subscribe user to the quote shared topic
        NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.QuoteShared);

        // Named targets go to ShareQuoteDirect with the enum name as the target; Android goes to
        // the general ShareQuote; any other value is only logged. The topic subscription above
        // happens first on every click, even in the default case.
        switch (mType)
        {
            case ShareButtonType.Facebook:
            case ShareButtonType.Twitter:
                SocialShare.ShareQuoteDirect(quoteID, mType.ToString(), "QuoteBrowser");
                break;
            case ShareButtonType.Instagram:
            case ShareButtonType.Pinterest:
            case ShareButtonType.Other:
                SocialShare.ShareQuoteDirect(quoteID, mType.ToString(), "QuoteBrowser");
                break;
            case ShareButtonType.Android:
                SocialShare.ShareQuote(quoteID, "QuoteBrowser");
                break;
            default:
                Logger.Log("ShareButton not set up to handle " + mType.ToString() + " events!", 2, LogTag.Dialogs);
                break;
        }
    }
}
