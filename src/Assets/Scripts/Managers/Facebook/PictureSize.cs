/// <summary>
/// Facebook avatar sizes; the names go into Graph requests as they are (type=large).
/// </summary>
public enum PictureSize
{
	/// <summary>
	/// Lowercase so that ToString() gives the Graph query value as it is.
	/// </summary>
	normal,
	large,
}
