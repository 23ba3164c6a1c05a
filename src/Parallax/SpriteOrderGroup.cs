/// <summary>
/// The band of sorting orders a parallax layer's sprites draw in. ParallaxObjectController adds
/// 100 - Distance to the band's base, so nearer objects draw above farther ones within a band and
/// the bands never overlap.
/// </summary>
public enum SpriteOrderGroup
{
	Background = 0,
	Midground = 200,
	Foreground = 400,
}
