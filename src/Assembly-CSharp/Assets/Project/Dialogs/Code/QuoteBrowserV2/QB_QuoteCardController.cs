/*
 * Shows one quote's card image behind a loading overlay, then fades the overlay out once the image
 * arrives. SetData resets the load state, makes the overlay fully opaque and picks its icon.
 * LoadCard then asks AssetBundleManager to preload a jpg whose name is built from pImageSize and
 * the quote ID, and FinishedCardLoad assigns that sprite and tweens the overlay away. The load
 * callbacks carry the requested ID, so a load that finishes after SetData has switched to another
 * quote is ignored. Initialize must run before SetData, because DissolvePolaroid uses the graphics
 * that Initialize caches.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_QuoteCardController : DialogController
{

    public Image CardImg;
    public GameObject Card;
    public GameObject LoadingImage;
    public GameObject LoadingIcon;

    Graphic[] LoadingIcons;

    [HideInInspector]
    public int LikeNumber;

    [HideInInspector]
    public long QuoteID { get; private set; }       // the quote being displayed

    protected string pImageSize;

    [HideInInspector]
    public bool Loaded = false;
    bool mBegunLoading = false;

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);
        // Caches every Graphic under the overlay so that DissolvePolaroid can fade the whole
        // overlay.
        LoadingIcons = LoadingImage.GetComponentsInChildren<Graphic>();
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

    public virtual void SetData(long quoteID)
    {
        mBegunLoading = false;
        Loaded = false;
        QuoteID = quoteID;

        LoadingImage.SetActive(true);
        DissolvePolaroid(0.0f);

        // A QuoteID of 0 stands for the all-quotes entry, which has no theme icon of its own.
        if (QuoteID != 0)
        {
            LoadingIcon.GetComponent<Image>().sprite = ResourceManager.GetSprite("Icon_" + QuoteManager.Instance.GetQuoteById(QuoteID).NaturalTheme);
        }
        else //if all, show all
        {
            LoadingIcon.GetComponent<Image>().sprite = ResourceManager.GetSprite("Icon_AllQuotes");
        }
        LikeNumber = QuoteManager.Instance.GetQuoteById(QuoteID).Likes;
    }

    public virtual void LoadCard() 
    {
        // LoadCard starts at most one load for each SetData call, and only SetData clears these
        // flags.
        if (mBegunLoading || Loaded) {return;}
        mBegunLoading = true;

		// For ID 0 no card is fetched, and mBegunLoading stays true, so later calls also return
		// here.
		if (QuoteID == 0)
			return;

        // The callbacks capture this copy, so they report the ID that was requested rather than
        // whatever QuoteID holds when the load completes.
        long q = QuoteID;
        string filename = "QuoteCard_" + pImageSize + "_" + QuoteID + ".jpg";
        AssetBundleManager.Instance.PreLoadAsset(filename,
            () => { FinishedCardLoad(q); },
            () => { FailLoad(q); } );
    }

    public virtual void FinishedCardLoad(long quoteID) 
    {
        if (Loaded) {return;}
        // A stale completion for an earlier quote fails the ID check and changes nothing.
        if (LoadingImage == null || quoteID != QuoteID) {return;}

        Loaded = true;

        string filename = "QuoteCard_" + pImageSize + "_" + QuoteID.ToString() + ".jpg";

        TweenSequence seq = Tween.CreateSequence("PolaroidFade", gameObject);
        // The tween drives DissolvePolaroid, which sets the overlay alpha to 1 - f.
        seq.AddClip(Tween.OnUpdate(DissolvePolaroid, 0.3f, EaseType.EaseInOutQuad, 0.0f));
        seq.Play();
        CardImg.sprite = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>(filename);
    }

    void FailLoad(long q) {
        Logger.Log("Error! Failed loading quote with ID: " + q, 3, LogTag.Default);
    }

	void DissolvePolaroid(float f) {
		// Only alpha changes and each graphic keeps its RGB: f = 0 leaves the overlay opaque, f =
		// 0.3 gives alpha 0.7, and f = 1 makes it invisible.
		for (int i = 0; i < LoadingIcons.Length; i++) {
			Color col = LoadingIcons [i].color;
			LoadingIcons [i].color = new Color (col.r, col.g, col.b, 1.0f - f);
		}
	}
}
