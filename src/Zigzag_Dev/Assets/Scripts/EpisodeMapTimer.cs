/*
 * Counts down the time left until an episode's end and shows it as text with an icon centred
 * around x = 0. Initialize sets the remaining time from the end time minus TimeKeeper's UTC time.
 * After that, Update subtracts one second per second of frame time. When the count reaches zero or
 * below, it is clamped to zero and the current episode is ended through EpisodeManager.
 */
using UnityEngine;
using System;

public class EpisodeMapTimer : MonoBehaviour {

    public TextMesh TimerText;
    public GameObject TimerIcon;

    private TimeSpan mTimeRemaining; 
    private float mTicker;

    void Start()
    {

    }

    void Update()
    {
        mTicker += Time.deltaTime;

        if (mTicker >= 1.0f)
        {
            // Subtracting 1 keeps the fraction, so 1.03 becomes 0.03. At most one second is
            // removed per frame, however long the frame was.
            mTicker--;
            mTimeRemaining -= new TimeSpan(0, 0, 1);

            UpdateTimer();
        }
    }

    void UpdateTimer()
    {
        if (EpisodeManager.Instance.Current == null) { return; }

        if (mTimeRemaining.CompareTo(TimeSpan.Zero) <= 0)
        {
            mTimeRemaining = new TimeSpan();

            EpisodeManager.Instance.ForceEndCurrentEpisode();
        }
        else
        {
            TimerText.text = Utils.GetTimeSpanAsString(mTimeRemaining);
            // Both objects are offset by half the text width. With a width of 2, the text is
            // placed at x -0.85 and the icon at x -1.15, both at z 0.
            float width = GetWidth(TimerText);
            float y = TimerText.gameObject.transform.position.y;
            TimerText.gameObject.transform.position = new Vector3(-(width/2)+0.15f, y, 0);
            TimerIcon.transform.position = new Vector3(-(width / 2) - 0.15f, y, 0);
        }
    }


    public void Initialize(DateTime endTime)
    {
        mTimeRemaining = endTime.Subtract(TimeKeeper.SafeUtcTime);
        UpdateTimer();
    }

    /// <summary>
    /// Adds the advance of each character the font can supply at the mesh's size and style;
    /// characters not found add nothing. With advances summing to 40 and a characterSize of 1, the
    /// result is 40 × 1 × 0.1 = 4.
    /// </summary>
    public static float GetWidth(TextMesh mesh)
    {
        float length = 0f;
        foreach (char c in mesh.text)
        {
            CharacterInfo info;
            if (mesh.font.GetCharacterInfo(c, out info, mesh.fontSize, mesh.fontStyle))
            {
                length += info.advance;
            }
        }
        return length * mesh.characterSize * 0.1f;
    }
}
