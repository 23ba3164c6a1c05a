/// <summary>
/// The theme (mood) of a quote and of its slice of the map. The six moods are numbered as the slices
/// are (a slice's theme is its 0-based index + 1); Event marks a timed event's quotes and levels,
/// Disabled the "all quotes" filter.
/// </summary>
public enum LifeFocusType
{
	None = 0,
	Creativity = 1,
	Nature = 2,
	Spirituality = 3,
	Wellness = 4,
	Knowledge = 5,
	Love = 6,
	Event,
	Disabled
}
