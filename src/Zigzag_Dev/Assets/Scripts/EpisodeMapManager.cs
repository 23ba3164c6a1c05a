/*
 * Runs the episode map screen. Initialize points the game camera at this object, sets up the level
 * markers, places the player marker, checks the reward, starts the timer and subscribes to click,
 * refresh and back signals. Terminate undoes the subscriptions and restores the camera size, and
 * it relies on MapCam having been set by Initialize. A click is turned into a world point and
 * tested first against the level markers, then against the reward marker. A marker's position in
 * Levels is its sequence within the event.
 */
using UnityEngine;
using System.Collections.Generic;

public class EpisodeMapManager : MonoBehaviour
{
    public GameObject Cameras;
    private Camera MapCam;

    public EpisodeMapTimer Timer;

    public List<EpisodeLevelMarker> Levels;
    public EpisodeRewardMarker Reward;

    private PlayerMarker mPlayer;

    public Color UnlockedBorder;
    public Color UnlockedFill;

    public Color LockedBorder;
    public Color LockedFill;
    
	public float mMarkerScale;

    #region lifetime
    void Start()
    {
        Cameras.SetActive(false);
    }

    void Update()
    {
        
    }

    #region public

    public void Initialize()
    {
        MapCam = CameraManager.Instance.GetCamera("Game");
        MapCam.orthographicSize = 8f;
        Vector3 camPos = gameObject.transform.position;
        CameraManager.Instance.MoveCameraTo("Game", new Vector2(camPos.x, camPos.y));

        InitLevelMarkers();

        ShowPlayer();

        CheckAward();

        if (Timer != null)
        {
            Timer.Initialize(EpisodeManager.Instance.Current.End);
        }

        // Records the first marker's x scale; ShowPlayer multiplies the player marker's scale by
        // this field.
        mMarkerScale = Levels[0].gameObject.transform.localScale.x;

        Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
        Signal.AddListener(SigType.EpisodeRefresh, RestartTimer, true);

		Signal.AddListener (SigType.BackButton, HandleBackButton, true);
    }

    public void Terminate()
    {
        Signal.RemoveListener(SigType.EpisodeRefresh, RestartTimer);

		Signal.RemoveListener (SigType.BackButton, HandleBackButton);

        Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);

        MapCam.orthographicSize = CameraManager.Instance.OrthographicViewSize;
    }

    /// <summary>
    /// Only the first marker whose collider contains the point is selected. The method returns
    /// there, so the reward is tested only when no level marker was hit.
    /// </summary>
    public void HandleClick(Vector2 pos)
    {
        Camera cam = CameraManager.Instance.GetCamera("Game");
        Vector3 wPos = cam.ScreenToWorldPoint(new Vector3(pos.x, pos.y, 0));//screen to world
        for (int i= 0; i < Levels.Count; ++i)
        {
            if (Levels[i] == null) { continue; }//a marker without its level was destroyed
            CircleCollider2D col  = Levels[i].CircCol;//get the bounds for this marker
            if (col.OverlapPoint(new Vector2(wPos.x, wPos.y)))
            {
                Logger.Log("MARKER HIT!!!", LogLevel.DEBUG, LogTag.Interactions);
                SelectLevelMarker(Levels[i],i);
                return;
            }
        }

        CircleCollider2D rCol = Reward.CircCol;
        if(rCol.OverlapPoint(new Vector2(wPos.x, wPos.y)))
        {
            SelectReward();
        }
    }

    public void HandleFiveFingerTouch()
    {
        //debug option for now
        DialogManager.Instance.Show("DebugMainMenu");
    }

	/// <summary>
	/// Acts only while the game is in the Episode state; otherwise the back signal is ignored here.
	/// </summary>
	public void HandleBackButton()
	{
		if (Game.Instance.CurrentState == GameState.Episode)
		{
			EpisodeManager.Instance.TransitionOut ();
		}
	}
 
    #endregion

    #endregion

    #region Private
    void RestartTimer()
    {
        if (Timer != null)
        {
            Timer.Initialize(EpisodeManager.Instance.Current.End);
        }
    }
    void InitLevelMarkers()
    {
        // Each list slot i is resolved to a level index through the current episode's sequence. If
        // that lookup fails, the marker's GameObject is destroyed but its slot stays in Levels,
        // which is why HandleClick skips null entries.
        for (int i = 0; i < Levels.Count; ++i)
        {
            int posInEvent = i;
            int index = EpisodeManager.Instance.Current.GetLevelIndexBySequence(posInEvent);
            if (index < 0)
            {
                Logger.Log("Error: could not Get index for Initializig Level Marker: " + (posInEvent + 1), LogLevel.ERROR, LogTag.Episodes);
                Destroy(Levels[i].gameObject);
                continue;
            }
            EpisodeLevel level = EpisodeManager.Instance.Current.GetLevel(index);
            if(level == null)
            {
                Logger.Log("Error: could not find the level info for Level: "+index, LogLevel.ERROR, LogTag.Episodes);
                Destroy(Levels[i].gameObject);
                continue;
            }

            Levels[i].InitializeEpisodeMarker(level,index, EpisodeManager.Instance.MarathonActive);

            Levels[i].SetColors(UnlockedBorder, UnlockedFill, LockedFill, LockedBorder);
        }

        Reward.MarkerType = MapMarkerType.EpisodeReward;

    }

    /// <summary>
    /// Locked markers do nothing. In a marathon, any unlocked marker other than the player's
    /// current one opens a completion dialog with that level's data instead of starting play.
    /// Otherwise the level is played with its index and its list position.
    /// </summary>
    void SelectLevelMarker(EpisodeLevelMarker marker, int sequence)
    {
        Logger.Log("Selected level: "+marker.LevelNumber, LogLevel.DEBUG, LogTag.Interactions);
        if(!marker.Locked)
        {
            if (EpisodeManager.Instance.Current.Data.Type == EpisodeType.Marathon && marker != GetMarkerForPlayer())
            {
                DialogManager.Instance.Show<MarathonLevelCompleteController>("MarathonLevelCompleteDialog", dialog => {
                   dialog.SetUp(EpisodeManager.Instance.Current.GetLevelDataAtIndex(marker.Index));
                });
            }else
                EpisodeManager.Instance.PlayLevel(marker.Index, sequence);
        }
    }

    void SelectReward()
    {
        // Message priority: an already claimed reward, then the marathon rule, then the default
        // time-limit hint.
        EpisodeMessageController dialog = (EpisodeMessageController)DialogManager.Instance.Show("EpisodeMessageDialog");

        if(EpisodeManager.Instance.Current.RewardReceived)
        {//has been claimed
            dialog.SetData("You have already collected this reward!");
        }else if (EpisodeManager.Instance.MarathonActive)
        {//only complete the levels without dying
            dialog.SetData("Complete all the levels without losing a life to receive the reward!");
        }
        else
        {
            dialog.SetData("Complete all the levels before the event ends to earn the reward!");
        }
    }

    void ShowPlayer()
    {
        BaseMapMarker startPos = GetMarkerForPlayer();

        if (startPos == null) { return; }

        // Removes any earlier player marker so that repeated calls leave only one.
        if (mPlayer != null)
        {
            Destroy(mPlayer.gameObject);
        }

        GameObject playerMarker = ResourceManager.Create("PlayerMarker");
        playerMarker.transform.SetParent(gameObject.transform);
        playerMarker.transform.localScale *= mMarkerScale;
        mPlayer = playerMarker.GetComponent<PlayerMarker>();
        mPlayer.Initialize();

        mPlayer.PlaceAboveMarker(startPos);
    }

    /// <summary>
    /// Returns the first marker not yet completed. For example, if three markers have the first two
    /// completed, it returns Levels[2]. When all are completed, it returns the reward marker if a
    /// marathon is active, and otherwise the last level marker.
    /// </summary>
    BaseMapMarker GetMarkerForPlayer()
    {
        for (int i = 0; i < Levels.Count; ++i)
        {
            if (!Levels[i].Completed)
            {
                return Levels[i];
            }
        }

        if (EpisodeManager.Instance.MarathonActive)
            return Reward;

        return Levels[(Levels.Count - 1)];
    }

    /// <summary>
    /// Runs on each Initialize. The reward dialog opens only when the reward has not been received
    /// and the episode objectives check passes.
    /// </summary>
    void CheckAward()
    {
        if(EpisodeManager.Instance.Current.RewardReceived)
        {
            Logger.Log("EPISODE REWARD COMPLETE!", LogLevel.DEBUG, LogTag.Episodes);
        }else if(EpisodeManager.Instance.CheckEpisodeObjectives())
        {
            Logger.Log("EPISODE OBJECTIVES COMPLETE! GIVE REWARD NOW!", LogLevel.DEBUG, LogTag.Episodes);
            DialogManager.Instance.Show("EpisodeRewardDialog");
        }
        else
        {
            Logger.Log("EPISODE NOT COMPLETE", LogLevel.DEBUG, LogTag.Episodes);
        }
    }
    #endregion
}
