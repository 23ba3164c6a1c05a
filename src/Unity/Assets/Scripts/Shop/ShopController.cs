/*
 * Runs the gem shop dialog. Initialize hides and offsets its panels, Enter locks the level and map
 * and animates them in, and Exit fades them back out. SetData stores the wanted item, callbacks
 * and spend path. It then preloads the asset packs for every display's images behind a loading
 * dialog with a five-second timeout. The mPreloadEnded flag makes later pack callbacks and the
 * timeout do nothing once preload has ended. Success builds a short module list, the expand button
 * swaps in the full list, and purchase results lead to a callback or a review dialog plus browse
 * telemetry.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Json = JsonFx.Json;
using TintUtils;
using Unity.Tasks;

public class ShopController : DialogController
{
    public GameObject Darken;
    public GameObject Title;
    public GameObject TopPanel;
    public GameObject CancelButtonArea;
    public GameObject Content;
    public GameObject BorderLines;
    public GameObject ScrollContent;
    public GameObject ConnectionError;
    public GameObject OtherError;
    public StoreButtonDelegate SuccessfulPurchaseDelegate;
    public StoreButtonDelegate FailedPurchaseDelegate;
    public SpendPath Path;

    private ShopData mData;
    private StoreItem mItem;
    private ScrollRect mScrollRect;
    /// <summary>
    /// Height used by the special module at the top of the scroll content; FillContent stacks the
    /// other modules below it, and LoadShortContent resets it to 0 so a list with no special starts
    /// at the top.
    /// </summary>
    private float mAfterSpecialHeight = 0.0f;
    private SHOP_ModuleController mSpecial;

    //for browse logging
    private float mStartTime;

    private BundleStatus mBundleCode;
    private DateTime mDealExpires;
    private string mEventName;
    /// <summary>
    /// Set once preload succeeds or fails; RegisterPackLoad and HandleTimeout return early when it
    /// is true.
    /// </summary>
    private bool mPreloadEnded;
    /// <summary>
    /// Counts down from the number of packs requested; success fires when it reaches zero.
    /// </summary>
    private int mPacksToLoad;
    /// <summary>
    /// Modules made for the short list only; the special is not added, so expanding removes these
    /// but keeps the special in place.
    /// </summary>
    private List<SHOP_ModuleController> mShortModulesList = new List<SHOP_ModuleController>();

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        mStartTime = Time.time;

        mScrollRect = gameObject.GetComponentInChildren<ScrollRect>();

        //content
        MoveBy(TopPanel, new Vector3(0.0f, 100.0f, 0.0f));

        // Starting state for Enter's animations: the darken overlay is transparent, the content
        // alpha is 0, and the border lines are collapsed to zero width.
        Darken.GetComponent<Image>().color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        Content.GetComponent<CanvasGroup>().alpha = 0.0f;
        BorderLines.transform.localScale = new Vector3(0.0f, 1.0f, 1.0f);

        mData = StoreManager.Instance.Shop;

        return true;
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        // The level and map are locked while the shop is open; Exit resumes only the map manager.
        if (Game.Instance.CurrentLevel != null)
        {
            Game.Instance.CurrentLevel.Lock();
        }

        if (Game.Instance.CurrentMapManager != null)
        {
            Game.Instance.CurrentMapManager.Lock();
        }

        // Entered is passed as the completion callback of the top panel slide.
        SlideDown(TopPanel, 100.0f, 0.5f, Entered, 0.7f, EaseType.EaseOutQuint);
        Fade(Darken, 0.0f, 0.75f, 0.3f, null, 0.2f, EaseType.EaseOutSine);

        AnimationExtensions.AnimateAlphaTo(Content, 1.0f, 0.5f, EaseMode.Out, EaseFunctionType.Quintic, null, 0.4f, null);
        AnimationExtensions.AnimateScaleTo(BorderLines, new Vector3(1.0f, 1.0f, 1.0f), 0.5f, EaseMode.Out, EaseFunctionType.Quintic, null, 0.5f, null);

        // The back button is routed to HandleExit until Exited removes the listener.
        Signal.AddListener(SigType.BackButton, HandleBackButton, true);

        base.Enter();
    }

    public override void Exit(bool terminate)
    {
        // Hidden first so the cancel area cannot be pressed again while the dialog fades out.
        CancelButtonArea.SetActive(false);

        FadeContents(TopPanel, 1.0f, 0.0f, 0.25f, null, 0.0f, EaseType.EaseOutQuart);
        FadeContents(Content, 1.0f, 0.0f, 0.25f, null, 0.0f, EaseType.EaseOutQuart);

        // Exited is the completion callback of the darken fade, so the back button listener stays
        // until the fade ends.
        Fade(Darken, 0.75f, 0.0f, 0.5f, Exited, 0.0f, EaseType.EaseInQuart);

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

    public void HandleExit()
    {
        // Exit requests that arrive before the dialog has entered are ignored.
        if (!IsEntered)
        {
            return;
        }

        //save browse/spend info
        LogBrowseEvent();

        DialogManager.Instance.Remove("ShopDialog");
        // Also removed in case the pack preload is still running when the player leaves.
        DialogManager.Instance.Remove("LoadingLightDialog");

        // Leaving without buying is reported to the caller as a failed purchase.
        if (FailedPurchaseDelegate != null)
        {
            FailedPurchaseDelegate();
        }
    }

    /// <summary>
    /// With no item, FilterList leaves the display lists unfiltered; loading starts at once.
    /// </summary>
    public void SetData(StoreItem item = null, StoreButtonDelegate onSuccess = null, StoreButtonDelegate onFail = null, SpendPath path = SpendPath.PlainGemStore)
    {
        mItem = item;
        SuccessfulPurchaseDelegate = onSuccess;
        FailedPurchaseDelegate = onFail;
        Path = path;

        LoadShortContent();
    }

    public void HandleExpandButton()
    {
        // Short modules are removed before the full list is built, so the two lists never overlap;
        // the special stays and the full list is laid out below it.
        for (int i = 0; i < mShortModulesList.Count; ++i)
        {
            DialogManager.Instance.RemoveModuleOld(mShortModulesList[i], this);
        }

        FillContent(false);
    }

    private void FillContent(bool shortList)
    {
        Signal.RemoveListener(SigType.AssetBundleTimeout, HandleTimeout);
        if (IsExiting)
        {
            Logger.Log("Store Dialog is Exiting. Do not Fill Content.", 1, LogTag.Store);
            return;
        }

        DialogManager.Instance.Remove("LoadingLightDialog");

        float delay = 0.5f;

        float height = 0.0f;
        bool isSpaced = false;

        Logger.Log("Fill Store Content", 1, LogTag.Store);

        List<StoreDisplay> displays = new List<StoreDisplay>();

        if (shortList)
        {
            // The short list shows 3 entries with a special, or 5 (2 + 3) without one to fill its
            // space.
            int shortCount = 0;
            StoreDisplay special = StoreManager.Instance.GetLargeDisplayItem(out mDealExpires, mItem);
            string spName = "none";

            //special content
            if (special != null)
            {
                SHOP_ModuleController content = (SHOP_ModuleController)DialogManager.Instance.AddModuleOld(special.PrefabName, this, ScrollContent);

                if (content == null)
                {
                    Logger.Log("ERROR! Bad name while making a storemodule: " + special.PrefabName, 3, LogTag.Data);
                }
                else
                {
                    mSpecial = content;
                    content.LoadData(special, mDealExpires, spName);
                    content.SetPosition(new Vector2(0.0f, -content.Height));
                    // Each module is moved down 1100 units and slid back up 1100, so it ends at
                    // its set position; later modules start 0.1 seconds later.
                    content.MoveBy(content.gameObject, new Vector3(0.0f, -1100.0f, 0.0f));
                    content.SlideUp(content.gameObject, 1100.0f, 0.75f, null, delay, EaseType.EaseOutQuint);
                    delay += 0.1f;
                    mAfterSpecialHeight = content.Height;
                }
            }
            else
            {
                shortCount += 2;
            }

            shortCount += 3;

            List<StoreDisplay> list = FilterList(mData.ShortDisplayList);

            // Stops early if the filtered list has fewer entries than shortCount.
            for (int i = 0; i < shortCount; ++i)
            {
                if (i == list.Count)
                {
                    break;
                }

                displays.Add(list[i]);
            }

            // An expand button is always appended as the last short-list entry.
            StoreDisplay expand = new StoreDisplay();
            expand.PrefabName = "SHOP_Expand";
            displays.Add(expand);

            mScrollRect.movementType = ScrollRect.MovementType.Clamped;
        }
        else
        {
            //fancy content
            displays.AddRange(FilterList(mData.FullDisplayList));

            mScrollRect.movementType = ScrollRect.MovementType.Elastic;
        }

        height = mAfterSpecialHeight;

        mShortModulesList.Clear();

        for (int i = 0; i < displays.Count; ++i)
        {
            SHOP_ModuleController content = (SHOP_ModuleController)DialogManager.Instance.AddModuleOld(displays[i].PrefabName, this, ScrollContent);
            if (shortList)
            {
                mShortModulesList.Add(content);
            }

            content.LoadData(displays[i]);

            // Wide modules fill a row. Narrow modules pair up: the first goes left and advances
            // height, the second goes right on the same row. Example: special 300, narrow 200
            // placed at (-c, -500), height 500; next narrow at (c, -500); then wide 150 at (0,
            // -650), height 650.
            if (content.Wide)
            {
                content.SetPosition(new Vector2(0.0f, -content.Height - height));
                height += content.Height;
                isSpaced = false;
            }
            else if (!isSpaced)
            {
                content.SetPosition(new Vector2(-content.CenterOffset, -content.Height - height));
                height += content.Height;
                isSpaced = true;
            }
            else
            {
                content.SetPosition(new Vector2(content.CenterOffset, -height));
                isSpaced = false;
            }

            content.MoveBy(content.gameObject, new Vector3(0.0f, -1100.0f, 0.0f));
            content.SlideUp(content.gameObject, 1100.0f, 0.75f, null, delay + 0.1f * i, EaseType.EaseOutQuint);
        }

        if (shortList)
        {
            // The short list uses a fixed content height; the full list uses the stacked height
            // plus 30 units of padding.
            ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, 945.0f);
        }
        else
        {
            ScrollContent.GetComponent<RectTransform>().sizeDelta = new Vector2(0.0f, height + 30.0f);
        }

        if (mSpecial != null)
        {
            // Later siblings draw on top in Unity UI, so the special renders above the modules
            // added after it.
            mSpecial.gameObject.transform.SetAsLastSibling();
        }
    }

    private void LoadShortContent()
    {
        mAfterSpecialHeight = 0.0f;

        List<string> bundles = new List<string>();

        // Also sets mDealExpires, which FillContent sets again through the same call.
        StoreDisplay large = StoreManager.Instance.GetLargeDisplayItem(out mDealExpires, mItem);

        if (large != null)
        {
            bundles.AddRange(large.Images);
        }

        // Images from both the short and full lists are preloaded, so expanding needs no further
        // loading.
        for (int i = 0; i < mData.ShortDisplayList.Count; ++i)
        {
            bundles.AddRange(mData.ShortDisplayList[i].Images);
        }

        for (int i = 0; i < mData.FullDisplayList.Count; ++i)
        {
            bundles.AddRange(mData.FullDisplayList[i].Images);
        }

        // Entries equal to "none" are stripped before packs are looked up.
        while (bundles.Contains("none"))
        {
            bundles.Remove("none");
        }

        StringBuilder log = new StringBuilder("Store Assets: ");

        for (int i = 0; i < bundles.Count; ++i)
        {
            log.Append(", " + bundles[i]);
        }

        Logger.Log(log.ToString(), 1, LogTag.Store);

        DialogManager.Instance.Show("LoadingLightDialog");

        // HandleTimeout runs after 5 seconds but does nothing if preload has already ended.
        Wait.For(5.0f, HandleTimeout);

        List<string> packs = AssetBundleManager.Instance.PackNamesForAssets(bundles);

        if (packs == null)
        {
            Logger.Log("Store Packs is Null. Pre-Load Failed.", 2, LogTag.Store);
            PreLoadFailed();
        }
        else
        {
            mPacksToLoad = packs.Count;

            // With no packs to load, content is filled at once and the loop below runs zero times.
            if (mPacksToLoad == 0)
            {
                PreLoadSuccess();
            }

            for (int i = 0; i < packs.Count; ++i)
            {
                Logger.Log("Pre-Loading Store Pack: " + packs[i], 1, LogTag.Store);
                // Each pack reports back through RegisterPackLoad on success or PreLoadFailed on
                // failure.
                AssetBundleManager.Instance.PreLoadPack(packs[i], RegisterPackLoad, PreLoadFailed);
            }
        }
    }

    private void RegisterPackLoad()
    {
        if (mPreloadEnded)
        {
            return;
        }

        // With 3 packs, the third callback brings the count to 0 and fills the content.
        --mPacksToLoad;

        if (mPacksToLoad <= 0)
        {
            Logger.Log("Store Packs Loaded Successfully", 1, LogTag.Store);
            PreLoadSuccess();
        }
    }

    private void PreLoadFailed()
    {
        // On failure the error panel is shown and no content is filled.
        mPreloadEnded = true;

        Logger.Log("Preload failure", 2, LogTag.AssetBundles);
        OtherError.SetActive(true);
        Logger.Log("Remove Loading screen", 1, LogTag.Dialogs);
        DialogManager.Instance.Remove("LoadingLightDialog");
    }

    private void PreLoadSuccess()
    {
        mPreloadEnded = true;
        DialogManager.Instance.Remove("LoadingLightDialog");

        FillContent(true);
    }

    private void HandleTimeout()
    {
        Logger.Log("Loading Store Packs Timed Out", 2, LogTag.Store);

        if (mPreloadEnded)
        {
            return;
        }

        PreLoadFailed();
    }

    /// <summary>
    /// Keeps displays whose gem reward plus the player's gems covers the item's gem cost. Example:
    /// cost 50, 20 owned; a 25-gem display is dropped (45 &lt; 50), a 30-gem one is kept. With no
    /// item at all, the input list itself is returned, not a copy.
    /// </summary>
    private List<StoreDisplay> FilterList(List<StoreDisplay> displays, StoreItem item = null)
    {
        if (item == null)
        {
            item = mItem;
        }

        if (item == null)
        {
            return displays;
        }

        List<StoreDisplay> list = new List<StoreDisplay>();

        for (int i = 0; i < displays.Count; ++i)
        {
            int avail = StoreManager.Instance.GetStoreItemByUniqueID(displays[i].ItemID).GetAmountOfRewardType(RCRID.Gem);

            if (item.GetAmountOfCostType(RCRID.Gem) > avail + Inventory.Instance.CountOf(RCRID.Gem))
            {
                continue;
            }

            list.Add(displays[i]);
        }

        return list;
    }

    public void BuyItemCallback(StoreItem requestItem, PurchaseRequestResult result, string special = "none")
    {
        // Only UnableToFindProduct goes down the success path; every other result goes to
        // OnBuyItemFailure.
        if (result == PurchaseRequestResult.UnableToFindProduct)
        {
            OnBuyItemSuccess(requestItem, special);
            return;
        }

        OnBuyItemFailure(requestItem);
    }

    private void OnBuyItemSuccess(StoreItem item, string special = "none")
    {
        // The shop is removed first. With a wanted item the caller's success callback runs;
        // otherwise a review dialog shows the bought item.
        DialogManager.Instance.Remove("ShopDialog");

        if (mItem != null)
        {
            if (!Inventory.CanMakeTransaction(mItem))
            {
                Logger.Log("Error! Could not process an expected transaction!!", 3, LogTag.Store);
            }

            if (SuccessfulPurchaseDelegate != null)
            {
                SuccessfulPurchaseDelegate();
            }
        }
        else
        {
            PurchaseReviewController dialog = (PurchaseReviewController)DialogManager.Instance.Show("PurchaseReviewDialog");
            dialog.SetData(item, SuccessfulPurchaseDelegate);
        }

        if (special != "none")
        {
            // A named special event records that it was bought.
            SaveUtils.LastEventPurchased(special);
        }

        ReEvaluatePlayerTrack(item);
        LogBrowseEvent(item);
        TelemetryManager.ProcessBrowseGemItemEvent(Path, mItem, item);

        // Called directly so the back button listener is removed now.
        Exited();
    }

    private void OnBuyItemFailure(StoreItem item)
    {
        // Failure only logs telemetry with no bought item, and the shop stays open.
        TelemetryManager.ProcessBrowseGemItemEvent(Path, mItem, null);
    }

#region Logging

    public void LogBrowseEvent(StoreItem item = null)
    {
        // The duration is measured from Initialize, and item is null when the player leaves
        // without buying.
        TelemetryManager.ProcessBrowseStoreEvent(Time.time - mStartTime, Path, mItem, item);
    }

    #endregion

    #region Scripted Sequence Functions

    public void ReEvaluatePlayerTrack(StoreItem boughtItem)
    {
    }

    #endregion

    #region Delegates

    private void HandleBackButton()
    {
        HandleExit();
    }

#endregion
}
