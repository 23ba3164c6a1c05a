/*
 * Marks an episode reward on the map. It stores its index, and on entering the completed state it
 * sets the base mComplete flag. Every other state hook is empty.
 */
using UnityEngine;

public class EpisodeRewardMarker : BaseMapMarker {

    public CircleCollider2D CircCol;
    
    public GameObject Marker;

    public int Index;

    void Start()
    {

    }

    void Update()
    {

    }

    #region state Events

    public void InitializeEpisodeMarker(int index)
    {
        // Only the index is stored; unlike the level marker, this does not call the base
        // Initialize.
        Index = index;
    }
    
    public override void EnterLocked()
    {
       
    }

    public override void EnterActive()
    {
       
    }

    public override void EnterCompleted()
    {
        // Only mComplete changes; mLocked keeps whatever value it had.
        mComplete = true;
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
