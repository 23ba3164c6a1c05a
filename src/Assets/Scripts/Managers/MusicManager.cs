/// <summary>
/// The background music: on unless the player muted it in the settings. GameControl pumps it each
/// frame, so the settings' switch stops it and plays it again at once.
/// </summary>
public class MusicManager
{
	private static MusicManager mInstance;

	private bool mInitialized;

	public static MusicManager Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new MusicManager();
			return mInstance;
		}
	}

	/// True while the music plays.
	public bool Playing { get; private set; }

	public bool Initialize()
	{
		// Starts in the saved state: playing unless muted.
		Playing = !SaveUtils.GetMusicMuted();
		mInitialized = true;
		return true;
	}

	/// Follows the saved mute, as AudioManager does for each sound.
	public void Update()
	{
		// Returns while Playing already matches the setting (playing when not muted, stopped when
		// muted). Otherwise it flips.
		if (!mInitialized || Playing != SaveUtils.GetMusicMuted())
			return;
		Playing = !Playing;
		Logger.Log(Playing ? "Music plays again." : "Music stops.", LogLevel.Info, LogTag.Default);
	}
}
