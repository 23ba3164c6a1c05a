using System.Collections.Generic;

/// <summary>
/// The pre-game boosters the player chose for the next level (in the pre-game dialog); the level
/// init sequence puts them on the board (PregameAction).
/// </summary>
public partial class PowerUpManager
{
	private readonly List<PowerUpType> mPregamePowerups = new List<PowerUpType>();

	/// The boosters chosen for the next level.
	public List<PowerUpType> PregamePowerups
	{
		get { return mPregamePowerups; }
	}

	public bool IsPregamePowerupPrepped
	{
		get { return mPregamePowerups.Count > 0; }
	}

	/// No booster chosen.
	public void ResetPregamePowerups()
	{
		mPregamePowerups.Clear();
	}

	/// The chosen boosters, handed to the level starting (no longer chosen after).
	public List<PowerUpType> TakePregamePowerups()
	{
		List<PowerUpType> taken = new List<PowerUpType>(mPregamePowerups);
		mPregamePowerups.Clear();
		return taken;
	}
}
