/// <summary>
/// The shape of a match that earns a boost: four or five in a row (H = across, V = down), a T or an L.
/// </summary>
public enum MatchType
{
	HFour,
	VFour,
	HFive,
	VFive,
	HorzT,
	VertT,
	ShapeL
}
