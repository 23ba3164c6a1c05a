/// <summary>
/// A level's board: the grid of squares and how large its squares are drawn.
/// </summary>
public partial class Layout
{
	public Grid Grid;

	/// Scale of a tile inside its square (below 1 while the debug tile indicators show).
	public float InnerGridScale = 1f;

	public Layout(Grid grid)
	{
		Grid = grid;
	}
}
