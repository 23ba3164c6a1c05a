using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sound effects ("cues", clips under Resources/Audio/Cues). Each play gets a handle to stop it
/// by; sounds are off while the player has muted them in the settings.
/// </summary>
public class AudioManager
{
	private static AudioManager mInstance;

	private class Cue
	{
		public string Name;
		public AudioClip Clip;
		public float StartTime;
	}

	private readonly Dictionary<int, Cue> mPlaying = new Dictionary<int, Cue>();
	private int mNextHandle;

	public static AudioManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new AudioManager();
			return mInstance;
		}
	}

	public bool Initialize()
	{
		mPlaying.Clear();
		mNextHandle = 0;
		return true;
	}

	/// Plays a cue after a delay in milliseconds; with stopSame, a play of the same cue still
	/// going is stopped first. The handle is -1 when nothing plays (sound muted, no clip).
	public int PlayCue(string cue, int delayMs, bool stopSame)
	{
		if (SaveUtils.GetSoundMuted())
			return -1;
		AudioClip clip = Resources.Load<AudioClip>(cue);
		if (clip == null)
		{
			Logger.Log("No audio cue " + cue, LogLevel.Warning, LogTag.Default);
			return -1;
		}
		if (stopSame)
			foreach (KeyValuePair<int, Cue> playing in new List<KeyValuePair<int, Cue>>(mPlaying))
				if (playing.Value.Name == cue)
					mPlaying.Remove(playing.Key);
		int handle = mNextHandle++;
		mPlaying[handle] = new Cue { Name = cue, Clip = clip, StartTime = Time.unscaledTime + delayMs / 1000f };
		return handle;
	}

	public void StopCue(int handle)
	{
		mPlaying.Remove(handle);
	}
}
