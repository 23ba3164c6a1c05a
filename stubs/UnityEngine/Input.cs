// Stand-in of the Unity engine: Input, the player's touches and keys in the frame. TouchScreen is
// the stand-in's screen: the host (or a test) puts fingers on it and takes them off, as a player's
// hand does, and presses a device key (Android's back key is Escape) for the next frame; the game
// reads them through Input as on a device.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		public static int touchCount
		{
			get { return TouchScreen.sTouches.Count; }
		}

		public static Touch GetTouch(int index)
		{
			return TouchScreen.sTouches[index];
		}

		/// Whether the key went down in this frame.
		public static bool GetKeyDown(KeyCode key)
		{
			return TouchScreen.sKeysDown.Contains(key) && TouchScreen.sKeyFrame == Time.frameCount;
		}
	}

	public enum KeyCode
	{
		None,
		Escape,
	}

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
	}

	public static class TouchScreen
	{
		internal static readonly List<Touch> sTouches = new List<Touch>();

		/// Puts fingers on the screen, one at each position, until Release.
		public static void Press(params Vector2[] positions)
		{
			sTouches.Clear();
			for (int i = 0; i < positions.Length; i++)
				sTouches.Add(new Touch { fingerId = i, position = positions[i] });
		}

		internal static readonly List<KeyCode> sKeysDown = new List<KeyCode>();
		internal static int sKeyFrame = -1;

		/// Presses a device key: it is down in the next frame.
		public static void PressKey(KeyCode key)
		{
			if (sKeyFrame != Time.frameCount + 1)
				sKeysDown.Clear();
			sKeysDown.Add(key);
			sKeyFrame = Time.frameCount + 1;
		}

		/// Takes every finger off the screen.
		public static void Release()
		{
			sTouches.Clear();
		}
	}
}
