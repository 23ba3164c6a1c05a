using UnityEngine;

/// <summary>
/// The player's touch: where on the screen it last was (the screen's centre before any). A
/// four-finger touch is the developer's: it goes to Game.HandleFourFingerTouch.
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

	private int mTouchCount;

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
		if (count > 0)
			InputPosition = Input.GetTouch(0).position;
		if (count == 4 && mTouchCount < 4)
			Game.Instance.HandleFourFingerTouch();
		mTouchCount = count;
	}
}
