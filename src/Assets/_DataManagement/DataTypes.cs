/// <summary>
/// The game's data files. The names are the keys of the manifest's DataPaths; None stands for a key
/// the game does not know, so that reading an unknown key never picks a real file type.
/// </summary>
public enum DataType
{
	None,
	Assets,
	Levels,
	LevelsPack,
	Content,
	Phrases,
	Store,
	Shop,
	Rate,
	Tutorials,
	Episodes,
	Retention,
	RetentionRecord,
	Rewards,
	Tuning,
	Likes,
	Notifications,
	Facebook,
	AmazonUpload,
	GameResources,
	AutoPlayerHistory,
}

/// <summary>
/// Where a data file came from: nowhere yet, the game's own Resources, the CDN, or the CDN's newest
/// (hottest) manifest during a live refresh.
/// </summary>
public enum DataSource
{
	None,
	Resources,
	Internet,
	Hottest,
}

/// <summary>
/// Where DataManager looks first for a file: the copy from the server (memory, then the
/// persistent-data folder, then Resources), the game's Resources first, or the persistent-data folder only.
/// </summary>
public enum AccessLevel
{
	StartAtServer,
	StartAtResources,
	PDPOnly,
}

/// <summary>
/// Which build the data is published for (Globals.BuildType names the running one).
/// </summary>
public enum BuildType
{
	Normal,
}
