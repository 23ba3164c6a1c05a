/// <summary>
/// The game's side of Game Center (sign-in and achievements). There is no Game Center here: the
/// sign-in attempt ends at once without a player, and achievement calls are only logged.
/// </summary>
public class GameCenterManager
{
	private static GameCenterManager sInstance;

	public static GameCenterManager Instance
	{
		get
		{
			if (sInstance == null) { sInstance = new GameCenterManager(); }
			return sInstance;
		}
	}

	public bool AuthenticationComplete { get; private set; }

	public void Authenticate()
	{
		Logger.Log("Game Center: no service here, playing without a Game Center player.", Logger.Level.INFO, LogTag.Social);
		// Set to complete even without a player, so whatever waits for sign-in goes on.
		AuthenticationComplete = true;
	}

	public void UnlockAchievement(string achievementId)
	{
		// Only logged: nothing is stored, so progress and reset have no state to change.
		Logger.Log("Game Center: unlock achievement " + achievementId, Logger.Level.INFO, LogTag.Social);
	}

	public void IncrementAndReportProgress(string achievementId)
	{
		Logger.Log("Game Center: progress on achievement " + achievementId, Logger.Level.INFO, LogTag.Social);
	}

	public void ResetAchievements()
	{
		Logger.Log("Game Center: reset achievements", Logger.Level.INFO, LogTag.Social);
	}

	public void ShowAchievementsUIDefault()
	{
		Logger.Log("Game Center: show achievements", Logger.Level.INFO, LogTag.Social);
	}
}
