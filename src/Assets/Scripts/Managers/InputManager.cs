using UnityEngine;

/// <summary>
/// The player's touch: where on the screen it last was (the screen's centre before any), and the
/// signals the game listens to for it. A finger put down sends TouchDown (and, on a level's board,
/// TileSelect with the square under it); moved far enough it sends one Swipe (start, move);
/// lifted without a swipe it sends Click. The device's back key sends BackButton. A four-finger touch is the developer's: it goes to
/// Game.HandleFourFingerTouch.
/// </summary>
public class InputManager
{
	private static InputManager mInstance;

	public static InputManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new InputManager();
			return mInstance;
		}
	}

	// How far (screen pixels) a finger moves before its touch is a swipe.
	private const float kSwipeDistance = 20f;

	private int mTouchCount;
	private Vector2 mTouchStart;
	private bool mSwiped;

	public Vector2 InputPosition { get; private set; }

	public bool Initialize()
	{
		InputPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		return true;
	}

	/// Reads the frame's touches (GameControl calls it every frame).
	public void Update()
	{
		int count = Input.touchCount;
		if (count == 1)
		{
			Vector2 position = Input.GetTouch(0).position;
			// Only the first frame of a lone touch sends TouchDown. Going from two fingers down to
			// one does not.
			if (mTouchCount == 0)
			{
				mTouchStart = position;
				mSwiped = false;
				Signal.Send(SigType.TouchDown, position);
				if (Game.Instance.CurrentLevel != null && Game.Instance.CurrentLevel.Board != null)
				{
					int index = Globals.Grid.GetIndexAt(CameraManager.Instance.ScreenToWorldPos(position, "Game"));
					// A negative index is a touch off the board, which selects no tile.
					if (index >= 0)
						Signal.Send(SigType.TileSelect, index);
				}
			}
			else if (mTouchCount == 1 && !mSwiped && Vector2.Distance(position, mTouchStart) >= kSwipeDistance)
			{
				mSwiped = true;
				Signal.Send(SigType.Swipe, mTouchStart, position - mTouchStart);
			}
		}
		else if (count == 0 && mTouchCount == 1 && !mSwiped)
			Signal.Send(SigType.Click, InputPosition);
		if (count > 0)
			InputPosition = Input.GetTouch(0).position;
		if (Input.GetKeyDown(KeyCode.Escape))
			Signal.Send(SigType.BackButton);
		// Fires once, on the frame the fourth finger lands, not every frame it is held.
		if (count == 4 && mTouchCount < 4)
			Game.Instance.HandleFourFingerTouch();
		// Kept for the next frame's checks of touches starting and ending.
		mTouchCount = count;
	}
}
