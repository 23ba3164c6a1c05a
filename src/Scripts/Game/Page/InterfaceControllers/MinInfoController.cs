/*
 * Shows a debug overlay with version, account, time and session details, or the startup log while
 * GameControl initialization is still running. Update drives it: until init completes it copies
 * the init log every frame. Afterwards it hides the init panel once, fills the version text, and
 * refreshes the time labels and the account label about once a second. Each text is written to
 * both a label and its shadow. SetManifestRefresh and SetAlt set flags on Globals.
 */
using UnityEngine;
using UnityEngine.UI;
using Stores;
using System;
using System.Text;

/// <summary>
/// Debug info overlay showing versions, account and timing details.
/// </summary>
public class MinInfoController : DialogController
{
	public Text LeftLabel;
	public Text CenterLabel;
	public Text RightLabel;
	public Text RightShadow;
	public Text LeftShadow;
	public Text TopLeftShadow;
	public Text TopLeftLabel;
	public Text TopRightShadow;
	public Text TopRightLabel;
	public Text InitLog;
	public GameObject InitPanel;
 	public Image RefreshButton;
	public Image Indicator;

	/// <summary>
	/// Guards the one-time switch from the init panel to the info labels once initialization
	/// completes.
	/// </summary>
	private bool mInitDone = false;
	private bool mAltOn = false;

	/// <summary>
	/// Unscaled seconds accumulated since the last once-per-second refresh.
	/// </summary>
	public float ticker = 0.0f;

	public override bool Initialize(string name)
	{
		base.Initialize(name);
		mInitDone = false;
		return true;
	}

	/// <summary>
	/// Terminate the dialog.
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog.
	/// </summary>
	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	/// <summary>
	/// Exit this dialog.
	/// </summary>
	/// <param name="terminate">Terminate.</param>
	public override void Exit(bool terminate)
	{
		Exited();
	}

    public void Refresh()
    {
        SetRightBottom();
        SetLeftBottom();
    }

	private void Update()
	{
		if (!GameControl.Instance.Init.Initialized) {
			UpdateInit();
		} else {
            ticker+=Time.unscaledDeltaTime;
            // Subtracting 1 instead of resetting keeps the remainder: 0.98 + 0.05 = 1.03 triggers
            // a refresh and leaves 0.03, so the refreshes keep pace with real time. After a frame
            // longer than a second it catches up one refresh per frame, and unscaled time keeps it
            // running whatever the game time scale is.
            if (ticker >= 1.0f) {
                ticker--;
                UpdateTime();
                SetRightBottom();
			}
			if (!mInitDone) {
				InitPanel.SetActive(false);
				mInitDone = true;
                // The bottom-left version text is not part of the per-second refresh; it is set
                // here once and again by Refresh.
                SetLeftBottom();
			}
            
		}
	}

    void UpdateTime()
    {
        SetLeftTop();
        SetRightTop();
    }

    void SetLeftBottom()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("  -  V " + GameUtils.GetManifestGameVersion());
        builder.Append("LD: " + Game.Instance.FullLevelsData.Version.ToString());
        LeftLabel.text = builder.ToString();
        LeftShadow.text = builder.ToString();
    }

    void SetRightBottom()
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine("FBID: " + Facebook.Unity.FacebookSettings.AppIds[Facebook.Unity.FacebookSettings.SelectedAppIndex].ToString());
        builder.AppendLine("Version: " + GameUtils.VersionString());
        builder.AppendLine("ID: " + GameUtils.AccountString() + (Globals.BadDeviceAccountFlag?" !BAD!":string.Empty));
        // Red marks a device account flagged bad, matching the !BAD! suffix added above.
        if (Globals.BadDeviceAccountFlag) {
            RightLabel.color = Color.red;
        } else {
            RightLabel.color = Color.white;
        }
        RightLabel.text = builder.ToString();
        RightShadow.text = builder.ToString();

        // The refresh button is tinted amber while a data refresh on login is pending and faded to
        // 40% white otherwise; SetManifestRefresh raises that flag, and the tint changes on the
        // next per-second refresh or Refresh call.
        if (Globals.RefreshDataOnLogin)
        {
            RefreshButton.color = new Color(1.0f, 0.75f, 0.0f, 1.0f);
        }
        else
        {
            RefreshButton.color = new Color(1.0f, 1.0f, 1.0f, 0.4f);
        }
    }

    void SetLeftTop()
    {
        var builder = new System.Text.StringBuilder();
        builder.AppendLine("UTC Time: " + TimeKeeper.SafeUtcTime.ToString("G"));
        builder.AppendLine("Local Time: " + TimeKeeper.SafeLocalTime.ToString("G"));
        if (TimeKeeper.IsTimeOffset) {
            // The debug offset line appears only while a time offset is active, formatted as days
            // : hours : minutes.
            var timeDebug = string.Format("{0:D} : {1:D} : {2:D}", TimeKeeper.DebugOffset.Days, TimeKeeper.DebugOffset.Hours, TimeKeeper.DebugOffset.Minutes);
            builder.AppendLine("Debug Offset = " + timeDebug);
        }
        builder.Append("OfflineOffset: " + TimeKeeper.OfflineOffset.ToString());

        if (!TimeKeeper.AreYouSure) {
            TopLeftLabel.color = Color.red;
        } else {
            TopLeftLabel.color = Color.white;
        }
        TopLeftLabel.text = builder.ToString();
        TopLeftShadow.text = builder.ToString();
    }

    void SetRightTop()
    {
        var builder = new System.Text.StringBuilder();
        builder.AppendLine("Last Login: " + TimeKeeper.LastLogin.ToString("G") + " - Day: " + TimeKeeper.LastLoginDay);
        builder.AppendLine("Session: " + TimeKeeper.SessionSeconds.ToString("N1") + " - Game: " + TimeKeeper.GameSeconds.ToString("N1") + " - Total: " + TimeKeeper.TotalTime.ToString());
        TopRightLabel.text = builder.ToString();
        TopRightShadow.text = builder.ToString();

    }

	private void UpdateInit()
	{
		InitLog.text = GameControl.Instance.Init.GetLog();
	}

	public void SetManifestRefresh()
	{
		Globals.RefreshDataOnLogin = true;
	}

	public void SetAlt()
	{
		// Toggles between on, with a red indicator, and off, with a fully transparent one, keeping
		// mAltOn and Globals.AltAction in step.
		if (mAltOn) {
			mAltOn = false;
			Globals.AltAction = false;
			Indicator.color = new Color(0f, 0f, 0f, 0f);
		} else {
			mAltOn = true;
			Globals.AltAction = true;
			Indicator.color = Color.red;
		}
	}
}
