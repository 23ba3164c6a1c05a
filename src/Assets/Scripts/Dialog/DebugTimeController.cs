/*
 * Debug dialog that shows the game's time values and sets a debug time offset. Initialize loads
 * the current offset into the Days, Hours and Minutes fields. Enter fills the values that stay
 * fixed while the dialog is open, and Update refreshes the running clocks every frame.
 * SetDebugTime and ResetTime pass the offset to TimeKeeper and close the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DebugTimeController : DialogController
{
    public Image ContentBackground;
    public Image Darken;

    public Text SafeUTCTime;
    public Text SafeLocalTime;
    public Text DeviceUTCTime;
    public Text DebugOffset;
    public Text OfflineOffset;
    public Text LastLoginTime;
    public Text TimePassedSinceLastLogin;
    public Text SessionSeconds;
    public Text GameSeconds;
    public Text LifeTime;

    public int Minutes { get; set; }
    public int Hours { get; set; }
    public int Days { get; set; }

    public override bool Initialize(string name)
    {
        base.Initialize(name);

        // Keeps only the day, hour and minute parts of the offset and drops the seconds; Hours and
        // Minutes are the 0–23 and 0–59 components, not totals.
        TimeSpan timeSpan = TimeKeeper.DebugOffset;

        Days = timeSpan.Days;
        Hours = timeSpan.Hours;
        Minutes = timeSpan.Minutes;

        ContentBackground.material = ColorUtils.GenericMaterial();
        Darken.color = new Color(0, 0, 0, 0);

        return true;
    }

    void Update()
    {
        UpdateTimers();
    }

    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Fade(Darken.gameObject, 0f, .75f, .3f);
        // The map HUD is removed while the dialog is open; Exit shows it again only when the game
        // is on the map.
        DialogManager.Instance.Remove("MapHUD");

        UpdateStaticTimers();

        Entered();
    }


    public override void Exit(bool terminate)
    {
        base.Exit(terminate);

        Fade(Darken.gameObject, .75f, 0, .3f);
        EpisodeManager.Instance.ParseCurrentAndUpcoming();
        if (Game.Instance.CurrentState == GameState.Map)
        {
            DialogManager.Instance.Show("MapHUD");
        }
        Exited();
    }

    public void SetDebugTime()
    {
        TimeKeeper.SetDebugOffsetTime(Days, Hours, Minutes);

        DialogManager.Instance.Remove("DebugTimeDialog");
    }

    public void ResetTime()
    {
        TimeKeeper.SetDebugOffsetTime(0,0,0);

        DialogManager.Instance.Remove("DebugTimeDialog");
    }

    public void CloseWindow()
    {
        DialogManager.Instance.Remove("DebugTimeDialog");
    }

    void UpdateTimers()
    {
        // Dates use the "G" format, which is the short date plus the long time in the current
        // culture.
        SafeUTCTime.text = TimeKeeper.SafeUtcTime.ToString("G");
        SafeLocalTime.text = TimeKeeper.SafeLocalTime.ToString("G");
        DeviceUTCTime.text = DateTime.UtcNow.ToString("G");
        TimePassedSinceLastLogin.text = TimeSpanString(TimeKeeper.TimeSinceLastLogin);
        SessionSeconds.text = TimeSpanString(TimeKeeper.SessionTime);
        GameSeconds.text = TimeKeeper.GameSeconds.ToString();
        LifeTime.text = TimeSpanString(TimeKeeper.TotalTime);
    }

    void UpdateStaticTimers()
    {
        DebugOffset.text = TimeSpanString(TimeKeeper.DebugOffset);
        OfflineOffset.text = TimeSpanString(TimeKeeper.OfflineOffset);
        LastLoginTime.text = TimeKeeper.LastLogin.ToString("G");


    }

    /// <summary>
    /// Builds days:hours:minutes:seconds from the span's components, without zero padding. In a
    /// negative TimeSpan every component is zero or negative, so one sign check marks the whole
    /// value: minus 1 day 2 hours gives parts -1, -2, 0, 0 and the result "-1:2:0:0". A positive
    /// span of 1 day, 5 minutes and 7 seconds gives "1:0:5:7".
    /// </summary>
    string TimeSpanString(TimeSpan span)
    {
        int days = span.Days;
        int hours = span.Hours;
        int minutes = span.Minutes;
        int seconds = span.Seconds;

        bool isNeg = false;

        if (days < 0 || hours < 0 || minutes < 0 || seconds < 0)
        {
            isNeg = true;
        }

        days = Mathf.Abs(days);
        hours = Mathf.Abs(hours);
        minutes = Mathf.Abs(minutes);
        seconds = Mathf.Abs(seconds);

        string val = (isNeg ? "-" : string.Empty) + "" + days + ":" + hours + ":" + minutes + ":" + seconds;

        return val;
    }

}
