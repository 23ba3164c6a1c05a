using UnityEngine;

/// <summary>
/// A marker's state follows the player's progress at its point of the map: locked (a locked theme
/// marker is locked themed), active (open to play) or completed. Each change leaves the old state
/// and enters the new one; a marker shows its state in its Enter and Leave handlers.
/// </summary>
public partial class BaseMapMarker
{
	private enum MarkerState { None, Initialized, Locked, LockedThemed, Active, Completed }

	protected bool mLocked;
	protected bool mComplete;
	private MarkerState mState = MarkerState.None;

	public MapMarkerType MarkerType;

	/// The point of the map the marker stands for.
	public ProgressPoint Data { get; private set; }

	public bool Locked
	{
		get { return mLocked; }
	}

	public bool Completed
	{
		get { return mComplete; }
	}

	/// Sets the marker up for a point of the map (the index-th marker of a chapter's map) and takes
	/// the state of the player's progress there.
	public void Initialize(ProgressPoint data, int index, int area)
	{
		Data = data;
		MarkerType = data.Type;
		// Only a new marker enters Initialized. EnterInitialized therefore runs once per marker,
		// even if Initialize is called again with other data.
		if (mState == MarkerState.None)
			SetState(MarkerState.Initialized);
		// Refresh moves on at once, so Initialized lasts only through this call.
		Refresh();
	}

	/// Takes the state of the progress point again.
	public void Refresh()
	{
		if (Data == null)
			return;
		// Locked is checked first, so a point both locked and complete shows locked.
		if (Data.Locked)
			SetState(Data.Type == MapMarkerType.Progress ? MarkerState.LockedThemed : MarkerState.Locked);
		else if (Data.Complete)
			SetState(MarkerState.Completed);
		else
			SetState(MarkerState.Active);
	}

	private void SetState(MarkerState state)
	{
		// The same state again does nothing, so no Leave or Enter handler runs twice.
		if (state == mState)
			return;
		// Leave runs while mState still holds the old state; None has no Leave.
		switch (mState)
		{
			case MarkerState.Initialized: LeaveInitialized(); break;
			case MarkerState.Locked: LeaveLocked(); break;
			case MarkerState.LockedThemed: LeaveLockedThemed(); break;
			case MarkerState.Active: LeaveActive(); break;
			case MarkerState.Completed: LeaveCompleted(); break;
		}
		mState = state;
		// The flags are set before Enter, so handlers already see the new Locked and Completed.
		mLocked = state == MarkerState.Locked || state == MarkerState.LockedThemed;
		mComplete = state == MarkerState.Completed;
		switch (state)
		{
			case MarkerState.Initialized: EnterInitialized(); break;
			case MarkerState.Locked:
			// Both locked states share EnterLocked but leave through their own handlers. Going
			// from one to the other counts as a change.
			case MarkerState.LockedThemed: EnterLocked(); break;
			case MarkerState.Active: EnterActive(); break;
			case MarkerState.Completed: EnterCompleted(); break;
		}
	}

	public virtual void EnterInitialized() { }
	public virtual void EnterLocked() { }
	public virtual void EnterActive() { }
	public virtual void EnterCompleted() { }
	public virtual void LeaveInitialized() { }
	public virtual void LeaveLocked() { }
	public virtual void LeaveLockedThemed() { }
	public virtual void LeaveActive() { }
	public virtual void LeaveCompleted() { }
}
