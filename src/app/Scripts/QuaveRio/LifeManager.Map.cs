/// <summary>
/// Lives going into a level: the player may play with a life (or infinite lives); a life is used
/// when a level is given up or restarted. While a level is played its life is at stake (doomed),
/// kept in the static save with the lives.
/// </summary>
public partial class LifeManager
{
	private const string kDoomField = "Doom";

	public bool HasLife
	{
		get { return HasInfinite || Inventory.Instance.Contains(RCRID.Life); }
	}

	/// Spends a life (none with infinite lives).
	public void UseLife()
	{
		if (!HasInfinite && Inventory.Instance.Contains(RCRID.Life))
			Inventory.Spend(RCRID.Life, 1);
	}

	/// The life of the level under way is at stake (or no longer).
	public void SetDoom(bool doom)
	{
		SaveLoadManager.Instance.GetStaticSaveLoadFile().GetSaveLoadRecord(kRecord).GetSaveLoadField(kDoomField).Integer = doom ? 1 : 0;
		SaveLoadManager.Instance.RequestSave();
	}

	public void RemoveDoom()
	{
		SetDoom(false);
	}
}
