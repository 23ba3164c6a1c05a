/*
 * Runs the quote journal dialog, switching between a thumbnail grid and a row of detail cards
 * built from the same list of quote ids. FillThumbnails fetches that list from QuoteManager for
 * the current filter and favourites setting, and FillDetailView lays out one card per id in it, so
 * the detail view pages through the quotes the thumbnails showed. Picture loading is chained
 * through callbacks: up to four thumbnails load at once and each loaded thumbnail starts the next,
 * while in the detail view the front card loads first and then its two neighbours. Thumbnails and
 * detail cards are created through DialogManager and removed through it before their view is
 * refilled. Entering locks the map manager, if there is one, and exiting resumes it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The quote journal ("QuoteBrowserDialog"): the quotes the player has collected, as thumbnails
/// (QB_Thumbnail) under a row of theme filters (QB_Filter, "All" first) and a favourites switch.
/// Touching a thumbnail opens the detail view: the filtered quotes' large cards (QB_Detail) side by
/// side, the touched one in front, with the share buttons (QB_Share) for the quote in front.
/// Card pictures come from the quote-card asset pack a few at a time.
/// </summary>
public class QuoteBrowserController : DialogController
{
    public GameObject Darken;
    public GameObject Content;

    public GameObject FilterContainer;
    public GameObject FavoritesOn;

    public GameObject ThumbnailView;
    public GameObject ThumbnailContainer;
    public GameObject EmptyMessage;

    public GameObject DetailView;
    public GameObject DetailContainer;
    public GameObject ShareContainer;
    public Text QuoteText;
    public Text SourceText;

    const float kFilterWidth = 150.0f;
    const float kThumbnailWidth = 300.0f;
    const float kThumbnailHeight = 400.0f;
    const int kThumbnailColumns = 2;
    const float kDetailSpacing = 800.0f;
    const float kShareWidth = 150.0f;
    const int kLoadingAtOnce = 4;       // thumbnails fetching their picture at the same time
    const float kSlideTime = 0.25f;

    /// <summary>
    /// Disabled stands for the "All" filter; FillThumbnails turns it into None when asking
    /// QuoteManager for ids.
    /// </summary>
    LifeFocusType mFilter = LifeFocusType.Disabled;
    bool mFavoritesOnly = false;
    bool mSlidingFilters = false;
    /// <summary>
    /// The ids shown for the current filter and favourites setting; SetData only opens quotes found
    /// here, and the detail cards follow this order.
    /// </summary>
    List<long> mQuoteIds = new List<long>();

    List<LifeFocusType> mFilterTypes = new List<LifeFocusType>();
    List<QB_FilterController> mFilters = new List<QB_FilterController>();
    List<QB_ThumbnailController> mThumbnails = new List<QB_ThumbnailController>();
    List<QB_DetailController> mDetails = new List<QB_DetailController>();
    /// <summary>
    /// Index into mThumbnails of the next thumbnail whose picture has not yet been requested.
    /// </summary>
    int mNextThumbnail = 0;

    /// <summary>
    /// The quote in front of the detail view; 0 while the thumbnails show.
    /// </summary>
    public long CurrentQuote { get; private set; }

    /// <summary>
    /// True while the filter row slides to the selected filter.
    /// </summary>
    public bool SlidingFilters { get { return mSlidingFilters; } }

    // ------------------------------------------------------------
    // Initialize
    // ------------------------------------------------------------
    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // Starts fully transparent so that Enter's fade can take it from 0 to 0.75 alpha.
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        FavoritesOn.SetActive(false);

        // Share buttons are built once here and never rebuilt, while thumbnails are rebuilt on
        // every filter or favourites change.
        FillFilters();
        FillShareButtons();
        FillThumbnails();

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
        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }

        Fade(Darken, 0.0f, 0.75f, 0.3f, Entered, 0.0f, EaseType.EaseOutSine);
        // The listener stays until Exited, which runs only after the exit fade ends.
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

        base.Enter();
    }

    // ------------------------------------------------------------
    // Exit
    // ------------------------------------------------------------
    public override void Exit(bool terminate)
    {
        // Exited is called when this fade ends, and that is where the back button listener is
        // removed.
        Fade(Darken, 0.75f, 0.0f, 0.25f, Exited, 0.0f, EaseType.EaseInQuart);

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Resume();
        }

        base.Exit(terminate);
    }

    public override void Exited()
    {
        base.Exited();
        Signal.RemoveListener(SigType.BackButton, HandleBackButton);
    }

    // ------------------------------------------------------------
    // Opens the journal on one quote (the map's quote panel): its detail, if it is collected.
    // ------------------------------------------------------------
    public void SetData(long quoteID)
    {
        // Only quotes in the current filtered list can be opened, since the detail view has cards
        // for those ids only; otherwise the journal stays on its thumbnails.
        if (!mQuoteIds.Contains(quoteID))
        {
            Logger.Log("The journal has no collected quote " + quoteID + " to open", LogLevel.Normal, LogTag.Dialogs);
            return;
        }

        // The thumbnails are removed rather than hidden, so going back rebuilds them through
        // ShowThumbnails.
        RemoveAllThumbnails();
        FillDetailView(quoteID);
    }

    #region Filters
    void FillFilters()
    {
        // Index 0 of both mFilterTypes and mFilters is the "All" filter, which is why the naming
        // below tests i == 0.
        mFilterTypes.Add(LifeFocusType.Disabled);          // all quotes
        foreach (LifeFocusType type in Enum.GetValues(typeof(LifeFocusType)))
        {
            // A theme gets a filter only if QuoteManager has quotes of it, so the filters sit side
            // by side with no gaps, 150 units apart.
            if (type != LifeFocusType.None && type != LifeFocusType.Disabled && QuoteManager.Instance.GetQuoteIds(type).Count > 0)
            {
                mFilterTypes.Add(type);
            }
        }

        for (int i = 0; i < mFilterTypes.Count; i++)
        {
            QB_FilterController filter = (QB_FilterController)DialogManager.Instance.AddModuleOld("QB_Filter", this, FilterContainer);
            filter.gameObject.name = "QB_Filter_" + (i == 0 ? "All" : mFilterTypes[i].ToString());
            filter.SetPosition(new Vector2(i * kFilterWidth, 0.0f));
            filter.SetData(mFilterTypes[i]);
            mFilters.Add(filter);
        }

        mFilters[0].Select();
    }

    /// <summary>
    /// Shows the collected quotes of one theme (Disabled: all of them) as thumbnails.
    /// </summary>
    public void SelectFilter(LifeFocusType type)
    {
        // A type not in the list gives -1: every filter is unselected and the row slides back to
        // the start, yet mFilter still takes the type.
        int index = mFilterTypes.IndexOf(type);
        for (int i = 0; i < mFilters.Count; i++)
        {
            if (i == index)
            {
                mFilters[i].Select();
            }
            else
            {
                mFilters[i].Unselect();
            }
        }

        mFilter = type;
        SlideFiltersTo(Mathf.Max(0, index));
        ShowThumbnails();
    }

    // the filter row slides so that the selected filter comes first in view
    void SlideFiltersTo(int index)
    {
        RectTransform row = FilterContainer.GetComponent<RectTransform>();
        float from = row.anchoredPosition.x;
        // The row stops one filter short of the selected one, keeping its left neighbour in view;
        // e.g. index 3 gives -300, putting filter 2 at 0 and the selected one at 150, while
        // indexes 0 and 1 both give 0.
        float to = -Mathf.Max(0, index - 1) * kFilterWidth;
        // Cleared by the sequence's completion callback, after the 0.25 s slide.
        mSlidingFilters = true;
        Tween.CreateSequence("SlideFilters", FilterContainer, () => { mSlidingFilters = false; })
            .AddClip(Tween.OnUpdate((f) => { row.anchoredPosition = new Vector2(Mathf.Lerp(from, to, f), row.anchoredPosition.y); }, kSlideTime, EaseType.EaseOutQuad))
            .Play();
    }

    /// <summary>
    /// The favourites switch: only the favourite quotes, or all.
    /// </summary>
    public void HandleFavorites()
    {
        mFavoritesOnly = !mFavoritesOnly;
        FavoritesOn.SetActive(mFavoritesOnly);
        ShowThumbnails();
    }
    #endregion

    #region Thumbnails
    void ShowThumbnails()
    {
        RemoveAllDetails();
        RemoveAllThumbnails();
        FillThumbnails();
    }

    void FillThumbnails()
    {
        // Zero marks the thumbnail view; HandleBack reads it to choose between returning here and
        // closing.
        CurrentQuote = 0;
        ThumbnailView.SetActive(true);
        DetailView.SetActive(false);

        // Existing thumbnails are not removed here, only appended to; ShowThumbnails clears them
        // first, and at Initialize the list is still empty.
        mQuoteIds = QuoteManager.Instance.GetQuoteIds(mFilter == LifeFocusType.Disabled ? LifeFocusType.None : mFilter, LifeFocusType.None,
            mFavoritesOnly ? FavoriteFilter.OnlyFavorites : FavoriteFilter.None);
        EmptyMessage.SetActive(mQuoteIds.Count == 0);

        for (int i = 0; i < mQuoteIds.Count; i++)
        {
            QB_ThumbnailController thumbnail = (QB_ThumbnailController)DialogManager.Instance.AddModuleOld("QB_Thumbnail", this, ThumbnailContainer);
            thumbnail.gameObject.name = "QB_Thumbnail_" + mQuoteIds[i];
            // Two columns filled left to right, rows going downwards; e.g. i = 5 lands in column
            // 1, row 2, at (300, -800).
            thumbnail.SetPosition(new Vector2((i % kThumbnailColumns) * kThumbnailWidth, -(i / kThumbnailColumns) * kThumbnailHeight));
            thumbnail.SetData(mQuoteIds[i]);
            mThumbnails.Add(thumbnail);
        }

        RectTransform rect = ThumbnailContainer.GetComponent<RectTransform>();
        // The height is the row count rounded up times 400, so 5 quotes make 3 rows and 1200
        // units, and none make 0.
        rect.sizeDelta = new Vector2(rect.sizeDelta.x, ((mQuoteIds.Count + kThumbnailColumns - 1) / kThumbnailColumns) * kThumbnailHeight);

        mNextThumbnail = 0;
        // Starts at most four loads; LoadNextThumbnail does nothing past the end of the list, and
        // every later load waits for VisibleCardLoaded.
        for (int i = 0; i < kLoadingAtOnce; i++)
        {
            LoadNextThumbnail();
        }
    }

    void LoadNextThumbnail()
    {
        if (mNextThumbnail < mThumbnails.Count)
        {
            mThumbnails[mNextThumbnail++].LoadCard();
        }
    }

    /// <summary>
    /// A thumbnail's picture came: the next one starts loading.
    /// </summary>
    public void VisibleCardLoaded(long quoteID)
    {
        // Only a quote among the current thumbnails advances the queue, so a picture arriving for
        // a quote no longer shown starts no load.
        if (mThumbnails.Exists(t => t != null && t.QuoteID == quoteID))
        {
            LoadNextThumbnail();
        }
    }

    public void RemoveAllThumbnails()
    {
        for (int i = 0; i < mThumbnails.Count; i++)
        {
            DialogManager.Instance.RemoveModuleOld(mThumbnails[i], this);
        }
        mThumbnails.Clear();
        mNextThumbnail = 0;
    }
    #endregion

    #region Detail
    /// <summary>
    /// Opens the detail view on a quote, among the quotes of the filter.
    /// </summary>
    public void FillDetailView(long quoteID)
    {
        RemoveAllDetails();
        ThumbnailView.SetActive(false);
        DetailView.SetActive(true);

        // One card per id of the filtered list, so Next and Previous move through the same quotes,
        // in the same order, that the thumbnails showed.
        for (int i = 0; i < mQuoteIds.Count; i++)
        {
            QB_DetailController detail = (QB_DetailController)DialogManager.Instance.AddModuleOld("QB_Detail", this, DetailContainer);
            detail.gameObject.name = "QB_Detail_" + mQuoteIds[i];
            // The position is kept on the card so that ShowDetail can slide the container to it;
            // e.g. the third card sits at 1600.
            detail.Position = i * kDetailSpacing;
            detail.SetPosition(new Vector2(detail.Position, 0.0f));
            detail.SetData(mQuoteIds[i]);
            mDetails.Add(detail);
        }

        ShowDetail(quoteID);
    }

    // brings a quote's card in front, and loads its picture
    void ShowDetail(long quoteID)
    {
        QB_DetailController detail = mDetails.Find(d => d.QuoteID == quoteID);
        // If the quote has no card, nothing changes, CurrentQuote included.
        if (detail == null)
        {
            return;
        }

        CurrentQuote = quoteID;
        // Shifting the container by minus the card's position brings that card to the origin; the
        // card at 1600 needs -1600.
        DetailContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2(-detail.Position, 0.0f);

        PhraseData phrase = QuoteManager.Instance.GetQuoteById(quoteID).Data;
        // In the quote data '^' separates the quote's lines and the parts of its source, shown as
        // line breaks and as commas.
        QuoteText.text = phrase.Full.Replace('^', '\n');
        SourceText.text = "- " + phrase.Source.Replace("^", ", ");

        // Only the front card loads here; once its picture arrives, FirstCardLoaded loads the
        // cards beside it.
        detail.LoadCard();
    }

    /// <summary>
    /// The card in front has its picture: the cards beside it load theirs.
    /// </summary>
    public void FirstCardLoaded(long quoteID)
    {
        // A callback for a card no longer in front is ignored, so paging quickly does not load the
        // neighbours of cards passed over.
        if (quoteID != CurrentQuote)
        {
            return;
        }

        int index = mDetails.FindIndex(d => d.QuoteID == quoteID);
        if (index > 0)
        {
            mDetails[index - 1].LoadCard();
        }
        // The bounds checks keep the first and last cards from reaching past the ends of the list;
        // an index of -1 loads nothing.
        if (index >= 0 && index < mDetails.Count - 1)
        {
            mDetails[index + 1].LoadCard();
        }
    }

    public void HandleNext()
    {
        int index = mDetails.FindIndex(d => d.QuoteID == CurrentQuote);
        // There is no wrap-around: at the last card Next does nothing, as Previous does at the
        // first.
        if (index >= 0 && index < mDetails.Count - 1)
        {
            ShowDetail(mDetails[index + 1].QuoteID);
        }
    }

    public void HandlePrevious()
    {
        int index = mDetails.FindIndex(d => d.QuoteID == CurrentQuote);
        if (index > 0)
        {
            ShowDetail(mDetails[index - 1].QuoteID);
        }
    }

    void RemoveAllDetails()
    {
        for (int i = 0; i < mDetails.Count; i++)
        {
            DialogManager.Instance.RemoveModuleOld(mDetails[i], this);
        }
        mDetails.Clear();
    }

    void FillShareButtons()
    {
        int count = 0;
        foreach (ShareButtonType type in Enum.GetValues(typeof(ShareButtonType)))
        {
            if (!GameUtils.IsShareTypeEnabled(type))
            {
                continue;
            }

            QB_ShareController share = (QB_ShareController)DialogManager.Instance.AddModuleOld("QB_Share", this, ShareContainer);
            share.gameObject.name = "QB_Share_" + type;
            // count advances only for enabled types, so the buttons stay contiguous; e.g. with
            // Twitter disabled, Instagram sits at 150.
            share.SetPosition(new Vector2(count++ * kShareWidth, 0.0f));
            share.SetData(type);
        }
    }
    #endregion

    // ------------------------------------------------------------
    // Back: from the detail view to the thumbnails, else the journal closes.
    // ------------------------------------------------------------
    public void HandleBack()
    {
        // In the detail view, back rebuilds the thumbnails for the current filter and favourites
        // setting instead of closing.
        if (CurrentQuote != 0)
        {
            ShowThumbnails();
        }
        else
        {
            HandleClose();
        }
    }

    public void HandleClose()
    {
        // Close requests are ignored until the dialog has entered.
        if (!IsEntered)
        {
            return;
        }

        // RateAppManager is told of the close before the dialog is removed by its name.
        RateAppManager.Instance.ClosedQuoteBrowser();
        DialogManager.Instance.Remove("QuoteBrowserDialog");
    }

    void HandleBackButton()
    {
        HandleBack();
    }
}
