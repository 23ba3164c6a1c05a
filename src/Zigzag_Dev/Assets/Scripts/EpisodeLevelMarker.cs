/*
 * Draws an episode level on the map. InitializeEpisodeMarker hands the base Initialize a
 * ProgressPoint built from the level's ID, a locked flag equal to not Available, and Complete. It
 * then sets the number, stars, mode bubble and check mark. The Enter overrides swap between the
 * locked and unlocked visuals and update the base mLocked and mComplete flags, while the Leave
 * overrides do nothing. SetColors tints the mode, check and unlocked border with one main color
 * and takes separate colors for the fills and the locked border.
 */
using UnityEngine;

public class EpisodeLevelMarker : BaseMapMarker
{
    public CircleCollider2D CircCol;
    
    public GameObject MarkerControl;
    public GameObject LockedObj;
    public GameObject Unlocked;
    
    public GameObject Stars;
    public GameObject Check;

    public GameObject Mode;

    public SpriteRenderer Star1;
    public SpriteRenderer Star2;
    public SpriteRenderer Star3;

    //matching and random level marker colors
    public TextMesh LevelNumber;
    public SpriteRenderer ModeMarkerColor;
    public SpriteRenderer CheckMarkerColor;

    //updated based on mode
    public SpriteRenderer ModeMarkerIcon;//the mode bubble

    public SpriteRenderer UnlockedBorder;
    public SpriteRenderer UnlockedFill;

    public SpriteRenderer LockedBorder;
    public SpriteRenderer LockedFill;

    public int Index;

    void Start()
    {

    }

    void Update()
    {

    }

    #region info

    public void InitializeEpisodeMarker(EpisodeLevel level,int index, bool marathon) {
		Logger.Log ("Init Level Marker: " + index+ " Available=" + level.Available + " Complete=" + level.Complete, LogLevel.DEBUG, LogTag.Episodes);
		Initialize (new ProgressPoint (level.Data.ID, MapMarkerType.Episode, !level.Available, level.Complete), index,0);
		// Check starts hidden and is turned back on at the end only for available marathon levels.
		Check.SetActive (false);

        Index = index;
        // The shown number is the one-based sequence within the episode, while Index keeps the
        // marker index passed in.
        LevelNumber.text = (level.Sequence+1).ToString();
        

        // Marathon markers hide the whole star group instead of showing saved stars.
        if(marathon)
            Stars.SetActive(false);
        else
            SetProgress(level.Score, level.Stars);

        SetMode(level.Data.Mode);

		if (marathon && level.Available)
			Check.SetActive (true);
	}
    
    public void SetColors(Color main, Color unlockedFill, Color lockedFill, Color lockedBorder)
    {
        ModeMarkerColor.color = main;
        CheckMarkerColor.color = main;

        UnlockedBorder.color = main;
        UnlockedFill.color = unlockedFill;

        LockedBorder.color = lockedBorder;
        LockedFill.color = lockedFill;
    }

    /// <summary>
    /// Stars are hidden from the top down: with 1 star, Star3 and Star2 are hidden and Star1 stays,
    /// and with 0 all three are hidden. Nothing here turns a star back on.
    /// </summary>
    public void SetProgress(int score, int stars)
    {
        //set stars
        if (stars < 3)
            Star3.gameObject.SetActive(false);
        if (stars < 2)
            Star2.gameObject.SetActive(false);
        if (stars < 1)
            Star1.gameObject.SetActive(false);
    }

    public void SetMode(LevelModeType mode)
    {
        // Only Normal hides the mode bubble; any other mode leaves it as it was.
        switch(mode)
        {
            case LevelModeType.Normal: Mode.SetActive(false); break;
        }
    }

    #endregion

    #region state Events

    public override void EnterLocked()
    {
        mLocked = true;
        Unlocked.SetActive(false);
        LockedObj.SetActive(true);

        Mode.SetActive(false);//mode doesnt show till unlocked
    }

    public override void EnterActive()
    {
        mLocked = false;
        Unlocked.SetActive(true);
        LockedObj.SetActive(false);
    }

    public override void EnterCompleted()
    {
        // Both flags are set because a completed level is also unlocked.
        mComplete = true;
        mLocked = false;
        Unlocked.SetActive(true);
        LockedObj.SetActive(false);
    }

    public override void EnterInitialized()
    {

    }

    public override void LeaveLocked()
    {
        return;
    }
    public override void LeaveLockedThemed() { }
    public override void LeaveActive() { }
    public override void LeaveCompleted() { }
    public override void LeaveInitialized() { }

    #endregion
}
