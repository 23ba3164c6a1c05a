/*
 * Slides a side menu panel in and out over the map and swaps which module (map, settings or
 * retention) is loaded into ModulePanel. TouchButton, HandleSlideButton, ForceOpen and ForceClose
 * all lead into SlideToShow or SlideToHide. These start tweens whose callbacks, EndSlideToShow and
 * EndSlide, clear the mAnimating and mLockInputs flags that block repeated taps and the back
 * button during a slide. mTab and mMenuModule hold the selected tab and its loaded module, and
 * mOnOutComplete holds a callback run once when a hide slide finishes. While the panel is open,
 * the map manager is modally locked and a back button listener is registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Menu panel controller.
/// </summary>
public class MenuPanelController : DialogController
{
	/// <summary>
	/// Gets a value indicating whether this <see cref="MenuPanelController"/> is locked.
	/// </summary>
	/// <value><c>true</c> if locked; otherwise, <c>false</c>.</value>
	public bool Locked { get { return mLockInputs; }  }

#region Content
	// The Panel Content
	/// <summary>
	/// The content.
	/// </summary>
	public GameObject Content;
	// The Panel Button Content
	/// <summary>
	/// The other tabs.
	/// </summary>
	public GameObject OtherTabs;

	/// <summary>
	/// The inactive shade graphic.
	/// </summary>
	public List<Image> InactiveShade;
	/// <summary>
	///  The Menu darkening graphic.
	/// </summary>
	public GameObject FadeObject;

	/// <summary>
	/// The highlights.
	/// </summary>
	public List<Image> Highlights;

	/// <summary>
	/// The tab gradients.
	/// </summary>
	public List<Image> TabGradients;

	/// <summary>
	/// The module container.
	/// </summary>
	public GameObject ModulePanel;
	/// <summary>
	/// The module arrow.
	/// </summary>
	public GameObject Arrow;

	/// <summary>
	/// The panel background gradient.
	/// </summary>
	public Image Gradient;

    public GameObject ActionRequiredBlip;


	#endregion

	/// <summary>
	/// Selected tab index as used by TouchButton: 0 close, 1 map, 2 settings, 3 retention.
	/// </summary>
	private int mTab = 1;
	// Keep track of the slide state.
	private bool mShowing = false;
	/// <summary>
	/// Set when a slide toggle starts and cleared in EndSlide, so HandleSlideButton ignores taps
	/// until the current slide finishes.
	/// </summary>
	private bool mAnimating;
	private DialogController mMenuModule;
	private TweenSequence mArrowRotate;

	/// <summary>
	/// Raised for the whole of either slide and cleared in EndSlide; HandleBackButton does nothing
	/// while it is set.
	/// </summary>
	private bool mLockInputs;
	/// <summary>
	/// Map focus captured when the panel opens, so HandleSlideButton can showcase the same marker
	/// again after closing.
	/// </summary>
	private BaseMapMarker mMapFocusMarker;
	private System.Action mOnOutComplete;

    /// <summary>
    /// Set by SpecialInitialize so the next Enter opens the panel fully instead of showing only the
    /// collapsed tab strip; Enter resets it.
    /// </summary>
    private bool DisplayOnOpen;
    /// <summary>
    /// Becomes true only when the show slide has finished, unlike mShowing, which flips at its
    /// start; SetupRetention uses it to decide whether the retention module can complete its entry
    /// at once.
    /// </summary>
    private bool mFullyShowing;
	/// <summary>
	/// Initialize this dialog.
	/// </summary>
	/// <param name="name">Name.</param>
	public override bool Initialize(string name)
	{
        base.Initialize(name);

        // The content starts 75 units to the left; Enter slides it right by the same 75.
        MoveBy(Content, new Vector3(-75, 0, 0));
        Gradient.material = ColorUtils.MenuPanelMaterial();

        if(!Game.Instance.Retention.ShowPanel) {
            OtherTabs.gameObject.transform.GetChild(2).gameObject.SetActive(false);
        }

        for(var i = 0; i < TabGradients.Count; i++) {
            // Tab materials are numbered from 1, so TabGradients[0] gets MenuTabMaterial(1).
            TabGradients[i].material = ColorUtils.MenuTabMaterial(i+1);
        }

        mFullyShowing = false;

		return true;
	}

    public void SpecialInitialize(System.Action onClose = null)
    {
        DisplayOnOpen = true;
        mOnOutComplete = onClose;
    }

	public override void Terminate()
	{
		MP_MapController map = mMenuModule as MP_MapController;
		if (map != null) {
			map.DestroyPortals();
		}

		base.Terminate();
	}
	/// <summary>
	/// Enter this dialog.
	/// </summary>
	public override void Enter()
	{
		base.Enter();

		if (Game.Instance.Retention.NeedsAttention) {
			ActionRequiredBlip.SetActive(true);
		} else {
			ActionRequiredBlip.SetActive(false);
		}
		if (!DisplayOnOpen) {
			// HighlightTab(-1) matches no index and so shades every tab; the first shade is then
			// uncovered again for the collapsed state.
			HighlightTab(-1);
			InactiveShade[0].enabled = false;
			FadeObject.SetActive(false);
			// Place the content at -75 and slide it right 75 to rest at 0 after a 0.5 s delay,
			// calling Entered when it lands.
			Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(-75, 0);
			SlideRight(Content, 75, 0.35f, Entered, 0.50f, EaseType.EaseOutExpo);
		} else {
            DisplayOnOpen = false;
            // SlideToShow clears mOnOutComplete when retention needs attention, so the callback
            // from SpecialInitialize is saved here and restored after it.
            System.Action onClose = mOnOutComplete;
            SlideToShow();
            mOnOutComplete = onClose;
        }

	}

	/// <summary>
	/// Exit this dialog.
	/// </summary>
	/// <param name="terminate">Terminate.</param>
	public override void Exit(bool terminate)
	{
        mFullyShowing = false;
        // Snap to 0 first, so the 75-unit slide ends at -75, where Enter expects the content,
        // whether or not the panel was open.
        Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		SlideLeft(Content, 75, 0.25f, Exited, 0, EaseType.EaseInQuart);
		
		base.Exit(terminate);
	}

	private void HandleSlideButton()
	{
		if (mAnimating) {
			return;
		}

		mAnimating = true;

		if (mShowing) {
			Logger.Log("HandleSlideButton - Slide to Hide Menu Panel.");
			SlideToHide();

			if (Game.Instance.CurrentMapManager != null) {
				Game.Instance.CurrentMapManager.ModalUnlock();
				Game.Instance.CurrentMapManager.ShowcaseMarker(mMapFocusMarker);
			}
		} else {

            Logger.Log("HandleSlideButton - Slide to Show Menu Panel.");
            SlideToShow();
            // When the retention module is already loaded, it is removed and re-added after the
            // day-change check, and SetupRetention configures the new instance.
            MP_RetentionController retention = mMenuModule as MP_RetentionController;
            if (retention != null) {
                Game.Instance.Retention.CheckForDayChange();
                Game.Instance.Retention.RetentionInterrupt(null, true);
                DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
                mMenuModule = DialogManager.Instance.AddModuleOld("MP_RetentionModule", this, ModulePanel);
                SetupRetention();
            }
		}
	}

	private void SlideToShow()
	{
        ActionRequiredBlip.SetActive(false);
        mShowing = true;
        mLockInputs = true;
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		if (Game.Instance.Retention.NeedsAttention) {
			if (mMenuModule != null) {
				DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
			}

			// Needing attention overrides the current tab: the retention module replaces whatever
			// was loaded, tab 3 is selected and any pending close callback is dropped.
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_RetentionModule", this, ModulePanel);
			mTab = 3;
			HighlightTab(3);

            mOnOutComplete = null;
            SetupRetention();
		} else if(mMenuModule == null) {
			// mTab is set to 0 first so TouchButton(1) sees a different tab and loads the map
			// module, instead of treating it as a repeat tap that would toggle the slide.
			mTab = 0;
			TouchButton(1);
		}
        DialogManager.Instance.Remove("MapHUD");

		HighlightTab(mTab);
		InactiveShade[0].enabled = true;
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
		// Opening slides the content from 0 to 540, moves the tab strip to x 0 and turns the arrow
		// back to 0 degrees; SlideToHide reverses each of these.
		SlideRight(Content, 540, 0.5f, EndSlideToShow, 0.20f, EaseType.EaseInOutQuint);
		OtherTabs.AnimateUIPositionTo(new Vector2(0, 0), 0.35f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.2f);

		FadeObject.SetActive(true);
		Fade(FadeObject, 0, 0.76f, 0.50f, null, 0, EaseType.EaseOutSine);

		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.ModalLock();
			// Remember the focused marker before hiding the showcase, so HandleSlideButton can
			// restore it on close.
			mMapFocusMarker = Game.Instance.CurrentMapManager.CurrentFocus;
			Game.Instance.CurrentMapManager.HideShowcaseLevel();
		}

		if (mTab == 2) {
			MP_SettingsController settings = mMenuModule as MP_SettingsController;
			if (settings != null) {
				settings.CheckConnectionStatus();
			}
		}

		Arrow.AnimateRotationTo(new Vector3(0, 0, 0), 0.5f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0.2f);
	}

	private void SlideToHide()
	{
        mFullyShowing = false;
		mShowing = false;
		mLockInputs = true;
		Signal.RemoveListener(SigType.BackButton, HandleBackButton);
		DialogManager.Instance.Show("MapHUD");
		HighlightTab(-1);
		InactiveShade[0].enabled = false;
		Content.GetComponent<RectTransform>().anchoredPosition = new Vector2(540, 0);
		//no callback warnings
		SlideLeft(Content, 540, 0.35f, () => EndSlide(), 0, EaseType.EaseInOutQuart);
		OtherTabs.AnimateUIPositionTo(new Vector2(-60, 0), 0.35f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0);

		Fade(FadeObject, 0.77f, 0, 0.50f, null, 0, EaseType.EaseOutSine);
		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.ModalUnlock();
		}
		Arrow.AnimateRotationTo(new Vector3(0, 180, 0), 0.5f, EaseMode.InOut, EaseFunctionType.Quintic, null, 0);
	}

	private void EndSlideToShow() 
	{
        // Work specific to each module waits until the slide ends: retention finishes its entry,
        // settings refreshes its device ID, and the map draws friends.
        mFullyShowing = true;
		//two things to need to do here to keep from flickering art. 
		MP_RetentionController retention = mMenuModule as MP_RetentionController;
		if (retention != null) {
			retention.EnteredComplete();
		} else {
			MP_SettingsController settings = mMenuModule as MP_SettingsController;
			if (settings != null) {
				settings.RefreshDeviceID();
			} else {
				MP_MapController map = mMenuModule as MP_MapController;
				if (map != null) {
					map.DrawFriends();
				}
			}
		}

		EndSlide();
        Entered();
	}

	private void EndSlide()
	{
		FadeObject.SetActive(mShowing);
		mAnimating = false;
		mLockInputs = false;

		if (!mShowing) {
			// The close callback runs at most once: it is cleared right after running, and
			// TouchButton also clears it, as does SlideToShow when retention needs attention.
			if (mOnOutComplete != null) {
				mOnOutComplete();
			}

			mOnOutComplete = null;
			if (Game.Instance.Retention.NeedsAttention) {
				ActionRequiredBlip.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Touches the button.
	/// </summary>
	/// <param name="index">Index.</param>
	public void TouchButton(int index)
	{
		// Tapping the selected tab toggles the panel instead of reloading the module.
		if (index == mTab) {
			HandleSlideButton();
			return;
		}

		HighlightTab(index);

		mTab = index;
		mOnOutComplete = null;
		// The previous module is removed before the switch for every index, including 0 and
		// unknown indexes, which only toggle the slide.
		if (mMenuModule != null) {
			DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
		}

		switch(index)
		{
		case 0: // X button
			// If this toggle opened the panel, tab 1 is highlighted over the tab-0 highlight that
			// SlideToShow just applied, though mTab stays 0.
			HandleSlideButton();
			if (mShowing) {
				HighlightTab(1);
			}
			break;

		case 1: //map
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_MapModule", this, ModulePanel);

			MP_MapController map = mMenuModule as MP_MapController;
			if (map != null) {
				map.DrawFriends();
			}
			break;

		case 2: //settings
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_SettingsModule", this, ModulePanel);
			break;
		case 3: //retention
			Game.Instance.Retention.CheckForDayChange();
			Game.Instance.Retention.RetentionInterrupt(null, true);
			mMenuModule = DialogManager.Instance.AddModuleOld("MP_RetentionModule", this, ModulePanel);
			SetupRetention();
			break;

		default:
			HandleSlideButton();
			break;
		}
	}

	private void SetupRetention()
	{
		MP_RetentionController retention = mMenuModule as MP_RetentionController;
		if (retention == null) {
			return;
		}

		// The order sets the priority: offline warning, then fully offline, then the animated
		// attention state, then the plain state.
		if (Game.Instance.Retention.OfflineWarning) {
			retention.SetupForOfflineWarning();
		} else if (Game.Instance.Retention.OfflineBreak) {
			retention.SetupForFullyOffline();
		} else {
			if (Game.Instance.Retention.NeedsAttention) {
				retention.SetupForAnim();
				// If the show slide has already finished, EndSlideToShow will not run again, so
				// the entry is completed here.
				if(mFullyShowing){
					retention.EnteredComplete();
				}
			} else {
				retention.SetupNoAnim();
			}
		}
	}

	public void RefreshClock()
	{
		MP_RetentionController retention = mMenuModule as MP_RetentionController;
		if (retention == null) {
			return;
		}

		retention.RefreshClock();
	}

	/// <summary>
	/// Extends the button.
	/// </summary>
	public void ExtendButton()
	{
		if (!IsEntered) {
			return;
		}
		HandleSlideButton();
	}

	private void HighlightTab(int index)
	{
		// Inactive masks turn on when a tab is not selected.
		for (int i = 0; i < InactiveShade.Count; i++) {
			// Only the selected tab's shade is off; an index outside the list, such as -1, leaves
			// all shades on.
			if (i == index) {
				InactiveShade [i].enabled = false;
			} else {
				InactiveShade [i].enabled = true;
			}
		}
	}

	/// <summary>
	/// Forces the close.
	/// </summary>
	/// <param name="onComplete">On complete.</param>
	public void ForceClose(System.Action onComplete)
	{
		if (mShowing) {
			SlideToHide();
			// Assigned after SlideToHide, because the callback is only read in EndSlide when the
			// slide ends, so it still runs for this close.
			mOnOutComplete = onComplete;
		}
	}

	/// <summary>
	/// Forces the open.
	/// </summary>
	/// <param name="onClose">On close.</param>
	public void ForceOpen(System.Action onClose = null)
	{
		Logger.Log("Force Open Menu Panel Dialog", (int)LogLevel.Debug);
		if (mMenuModule != null) {
			DialogManager.Instance.RemoveModuleOld(mMenuModule, this);
		}

		// Clearing the module makes SlideToShow load the map tab, unless retention needs
		// attention.
		mMenuModule = null;

		SlideToShow();

		// Assigned after SlideToShow, which may clear mOnOutComplete.
		mOnOutComplete = onClose;
	}

	private void HandleBackButton()
	{
		// Back presses during a slide animation are ignored.
		if (!mLockInputs) {
			SlideToHide();

			if (Game.Instance.CurrentMapManager != null) {
				Game.Instance.CurrentMapManager.ModalUnlock();
			}
		}
	}
}
