// The chapter editor calls the marker type MarkerType.
global using MarkerType = MapMarkerType;

/// <summary>
/// What a marker on the map (a ProgressPoint) stands for: a level, a theme's progress marker, the
/// intro, a portal to the next chapter, or an event's level and reward. Normal is the older name
/// of Level.
/// </summary>
public enum MapMarkerType
{
	Level,
	Progress,
	Intro,
	Portal,
	Episode,
	EpisodeReward,
	Normal = Level
}
