/// <summary>
/// Which power-ups the player has unlocked (by reaching a level, or by being given one); kept in
/// the player's save.
/// </summary>
public partial class PowerUpManager
{
	private const string kRecord = "PowerUps";

	public bool IsPowerupUnlocked(PowerUpType type)
	{
		SaveLoadManager.SaveLoadRecord record = SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kRecord, false);
		return record != null && record.GetSaveLoadField(type.ToString(), false) != null;
	}

	public void UnlockPowerUp(PowerUpType type)
	{
		SaveLoadManager.Instance.GetSaveLoadFile().GetSaveLoadRecord(kRecord).GetSaveLoadField(type.ToString()).Integer = 1;
		SaveLoadManager.Instance.RequestSave();
	}
}
