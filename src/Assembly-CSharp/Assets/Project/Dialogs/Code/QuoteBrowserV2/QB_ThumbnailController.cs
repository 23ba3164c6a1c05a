/*
 * A small quote card in the quote browser grid that shows the quote's theme caption, its like
 * count and a heart toggle for the favorite flag. SetData(long) reads the flag from QuoteManager
 * to set the heart and the count. ToggleFavorite writes the new flag back at once and animates the
 * hearts over 0.3 seconds, and two flags block further toggles until that animation ends. Finished
 * loads and card touches are passed on to the parent QuoteBrowserController.
 */
using UnityEngine;
using UnityEngine.UI;

public class QB_ThumbnailController : QB_QuoteCardController {

	public Text InfoLevelNumber;
	public Text LikeCountText;

	public GameObject EmptyHeart;
	public GameObject FilledHeart;

    /// <summary>
    /// mFavorite is the state on screen; mFavToOff and mFavToOn are true only while the matching
    /// heart tween runs.
    /// </summary>
    bool mFavorite = false;
    bool mFavToOff = false;
    bool mFavToOn = false;
    Image mFilledHeart;
    Image mEmptyHeart;

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        pImageSize = Globals.SmallImageName;
        base.Initialize(name);
         
        mFilledHeart = FilledHeart.GetComponent<Image>();
        mEmptyHeart = EmptyHeart.GetComponent<Image>();
         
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

    public void SetData(int level) {
        Card.SetActive(false);
    }

    public override void SetData(long quoteID)
    {
        base.SetData(quoteID);

        // A favorite quote shows the full-size filled heart and adds one to LikeNumber before
        // display; otherwise the filled heart is scaled to zero and the empty heart is shown.
        if (QuoteManager.Instance.GetQuoteById(QuoteID).Favorite) {
            FilledHeart.transform.localScale = Vector3.one;
            LikeNumber++;
            mFavorite = true;
            EmptyHeart.SetActive(false);
        }
        else {
            mFavorite = false;
            FilledHeart.transform.localScale = Vector3.zero;
            EmptyHeart.SetActive(true);
        }

        // N0 formats a whole number with group separators, so 1234 becomes "1,234" in a culture
        // that groups with commas.
        LikeCountText.text = LikeNumber.ToString("N0");

        InfoLevelNumber.text = Translator.Instance.GetCopy("mood_" + QuoteManager.Instance.GetQuoteById(QuoteID).NaturalTheme.ToLower()).ToUpper();

       
    }

    public override void FinishedCardLoad(long quoteID)
    {
		QuoteBrowserController ctrlr = ModuleParent as QuoteBrowserController;
		if (ctrlr != null)
        {
            ctrlr.VisibleCardLoaded(QuoteID);
        }
        base.FinishedCardLoad(quoteID);
    }

    public void ToggleFavorite() {
        if (mFavorite) {
            FavoriteOff();
        } else {
            FavoriteOn();
        }
    }

    void FavoriteOff()
    {
        // A toggle is ignored while either tween is still running, so a new tween never starts
        // over one in progress.
        if (mFavToOn || mFavToOff) { return; }

        mFavToOff = true; 
        mFavorite = false;

        QuoteManager.Instance.GetQuoteById(QuoteID).Favorite = false;
        // The empty heart is shown fully transparent so the cross-fade can bring it in from zero.
        EmptyHeart.SetActive(true);
        Color col = mEmptyHeart.color;
        mEmptyHeart.color = new Color(col.r, col.g, col.b, 0.0f);

        TweenSequence seq = Tween.CreateSequence("FavoriteOn", FilledHeart, delegate() {
            mFavToOff = false;
            FilledHeart.transform.localScale = Vector3.zero;
        } );
        // CrossFadeHeart gets progress f from 0 to 1 over 0.3 seconds; the filled heart is scaled
        // to zero only after the fade ends.
        seq.AddClip(Tween.OnUpdate(CrossFadeHeart, 0.3f, EaseType.Linear, 0.0f));
        seq.Play();

        SetLikeCount(false);
    }

    void FavoriteOn()
    {
        if (mFavToOn || mFavToOff) {return;}

        mFavToOn = true;
        QuoteManager.Instance.GetQuoteById(QuoteID).Favorite = true;
        mFavorite = true;

        // Alpha goes back to 1 because a cross-fade ends with the filled heart at alpha 0; the
        // heart then grows from scale zero to one with a slight overshoot.
        Color col = mFilledHeart.color;
        mFilledHeart.color = new Color(col.r, col.g, col.b, 1.0f);

        TweenSequence seq = Tween.CreateSequence("FavoriteOn", FilledHeart, delegate() {
            mFavToOn = false;
            EmptyHeart.SetActive(false);
        } );
        seq.AddClip(Tween.ScaleTo(Vector3.one, 0.3f, EaseType.EaseOutBack, 0.0f));
        seq.Play();

        SetLikeCount( true );
    }

    void CrossFadeHeart(float f) {
        // Only alpha changes: at f = 0.25 the filled heart sits at 0.75 and the empty heart at
        // 0.25.
        Color filledColor = mFilledHeart.color;
        Color emptyColor = mEmptyHeart.color;

        mFilledHeart.color = new Color(filledColor.r, filledColor.g, filledColor.b, 1.0f - f);
        mEmptyHeart.color = new Color(emptyColor.r, emptyColor.g, emptyColor.b, f);
    }

    public void SetLikeCount(bool increment)
    {
        // Removing a like lowers the count only while it is above zero.
        if (!increment && LikeNumber > 0)
        {
            LikeNumber--;
        }
        else
        {
            LikeNumber++;
        }

        LikeCountText.text = LikeNumber.ToString("N0");
    }

    public void HandleTouchCard() {
		QuoteBrowserController ctrlr = ModuleParent as QuoteBrowserController;
		if (ctrlr != null)
        {
			// The thumbnails are removed before the detail view is filled with this card's quote.
			ctrlr.RemoveAllThumbnails();
			ctrlr.FillDetailView(QuoteID);
		}    
    }

}
