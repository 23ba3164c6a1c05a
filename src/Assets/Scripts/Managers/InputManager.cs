using UnityEngine;

/// <summary>
/// The player's touch: where on the screen it last was (the screen's centre before any).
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

	public Vector2 InputPosition { get; private set; }

	public bool Initialize()
	{
		InputPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		return true;
	}
}
