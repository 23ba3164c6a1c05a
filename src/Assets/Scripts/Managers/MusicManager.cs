/// <summary>
/// The background music: on unless the player muted it in the settings.
/// </summary>
public class MusicManager
{
	private static MusicManager mInstance;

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
		Playing = !SaveUtils.GetMusicMuted();
		return true;
	}
}
