/*
 * Shows a countdown for the current episode and slides itself off screen when the episode ends.
 * Initialize parks it 500 units below its place and registers it as the manager's alert. Enter and
 * FirstTimeEnter slide it up, while Select, Hide and EventOver slide it down. Update refreshes the
 * timer text once per second until there is no current episode or its time has run out. EventOver
 * then closes the alert and has the map HUD rebuild its episode display.
 */
using UnityEngine;
using System;

public class EpisodeAlert : MonoBehaviour
{
    public RectTransform Rect;
    public UnityEngine.UI.Text Timer;
    public float SecondTicker = 0;
    public bool Active = true;



    #region Unity lifecycle

    void Start()
    {
        
    }

    void Update()
    {
        // Active is cleared as soon as the episode ends, so later frames do not start EventOver
        // again.
        if (!Active) return;

        SecondTicker += Time.deltaTime;
        // This check runs every frame, not just on the one-second tick, so a missing episode
        // closes the alert at once.
        if (EpisodeManager.Instance.Current == null)
        {
            EventOver(TerminateAlert);
			Active = false;
            return;
        }
        if(SecondTicker >= 1.0f)
        {
          
            // Subtracting one instead of zeroing keeps the remainder: a frame landing at 1.3 s
            // leaves 0.3 s toward the next tick, so updates stay on real seconds.
            SecondTicker--;

            TimeSpan remaining = EpisodeManager.Instance.Current.TimeRemaining;
            // Only a negative span ends the alert; at exactly zero the timer still shows.
            if (remaining.CompareTo(TimeSpan.Zero) < 0)
            {
                EventOver(TerminateAlert);
				Active = false;
                return;
            }
            
            Timer.text = Utils.GetTimeSpanAsString(remaining);
        }
    }

    #endregion

    #region logic
    public virtual void Initialize()
    {
        TweenUtils.UIMoveInstant(gameObject, new Vector3(0, -500, 0));
        EpisodeManager.Instance.Alert = this;
    }

    public void Terminate()
    {
    }

    public void TerminateAlert()
    {
        MapHudController dialog = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");

        if (dialog != null)
        {
            dialog.TerminateAlert();
        }
    }

    #endregion

    #region Transistion

    public virtual void Enter(System.Action end = null)
    {
        TweenUtils.UISlideUp(gameObject, 500, 0.5f, () => { if (end != null)end(); }, 1, EaseType.EaseOutQuart);

    }

    public virtual void Select(System.Action end)
    {
        TweenUtils.UISlideDown(gameObject, 500, 0.5f, () => { if (end != null)end(); }, 0, EaseType.EaseInBack);

    }

    public virtual void Bounce(System.Action end)
    {

        if (end != null)
            end();
    }

    public virtual void Hide(System.Action end)
    {
        TweenUtils.UISlideDown(gameObject, 500, 0.3f, () => { if (end != null)end(); }, 0, EaseType.EaseOutQuad);
    }


    #endregion

    #region Tweens

    public virtual void FirstTimeEnter(System.Action end = null)
    {
        TweenUtils.UISlideUp(gameObject, 500, 0.5f, () => { if (end != null)end(); }, 1, EaseType.EaseOutQuart);

    }

    public virtual void EventOver(System.Action end)
    {
        // The follow-up runs after the slide-down finishes: end (TerminateAlert when called from
        // Update) first, then the episode lists are reparsed and the HUD rebuilt.
        TweenUtils.UISlideDown(gameObject, 500, 0.75f, () => {

            if (end != null)
                end();

            EpisodeManager.Instance.ParseCurrentAndUpcoming();
            MapHudController hud = (MapHudController)DialogManager.Instance.GetActiveDialog("MapHUD");
            if (hud != null)
            {
                hud.SetUpEpisode();
            }

        }, 0, EaseType.EaseInBack);


    }


    #endregion
}
