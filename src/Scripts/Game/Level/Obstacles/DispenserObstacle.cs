using UnityEngine;

/// <summary>
/// A dispenser: every Interval tiles cleared on the board it puts out its payload (Amount tiles
/// of its dispense type), which fall into the squares below it. Its settings are its spawn data
/// (the level's, or the level editor's).
/// </summary>
public class DispenserObstacle : ObstacleTile
{
	SpawnData mSettings;
	int mTally;

	public SpawnData Settings
	{
		get { return mSettings; }
	}

	public override void Setup(BoardTileType type, int index, GameTileData data)
	{
		base.Setup(type, index, data);
		SpawnData settings = null;
		if (Globals.Level != null && Globals.Level.Data.SpawnTiles != null)
			settings = Globals.Level.Data.SpawnTiles.Find(s => s.IsDispenser && s.DispenserIndex == index);
		SetEditorSpawnSettings(settings ?? new SpawnData(index, DispenseType.None, 0, 0));
	}

	/// Takes new settings (from the level editor's dispenser options).
	public void SetEditorSpawnSettings(SpawnData settings)
	{
		mSettings = settings;
		mTally = settings.StartDispenserFull ? Mathf.Max(settings.GrossTileInterval, 1) : 0;
	}

	/// Counts tiles cleared; the payload's tiles when it is due (none otherwise).
	public int TallyTiles(int cleared)
	{
		if (mSettings == null || !mSettings.Active || mSettings.PayloadType == DispenseType.None || mSettings.GrossTileInterval <= 0)
			return 0;
		mTally += cleared;
		if (mTally < mSettings.GrossTileInterval)
			return 0;
		mTally = 0;
		return Mathf.Max(1, mSettings.MaxAtOnce);
	}

	public GameTileType PayloadTile
	{
		get { return mSettings == null ? GameTileType.None : GameUtils.GetGameTileTypeFromDispenseType(mSettings.PayloadType); }
	}

	/// A dispenser is not hit by matches.
	public override bool Hit()
	{
		return false;
	}

	/// Shows what it puts out.
	public override void SetSprite()
	{
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		if (sprite != null && mSettings != null)
			sprite.sprite = ResourceManager.GetSprite(GameUtils.GetIconNameForDispenseType(mSettings.PayloadType));
	}
}
