using System.Collections.Generic;

/// <summary>
/// The map's pies: the pie (six theme slices) that the level to play next is on, with the themes
/// the player chose for its finished slices.
/// </summary>
public partial class ProgressManager
{
	public Pie CurrentPie
	{
		get
		{
			ProgressPoint marker = GetMarkerForLevel(CurrentActiveLevel);
			Pie pie = new Pie(marker == null ? 0 : marker.Pie);
			for (int slice = 0; slice < kSlicesPerPie; slice++)
			{
				LifeFocusType theme = GetSavedTheme(pie.Index, slice);
				if (theme != LifeFocusType.None)
					pie.Completed.Add(theme);
			}
			return pie;
		}
	}
}

/// <summary>
/// A pie of the map: its index and the themes of its finished slices.
/// </summary>
public class Pie
{
	public readonly int Index;
	public readonly List<LifeFocusType> Completed = new List<LifeFocusType>();

	public Pie(int index)
	{
		Index = index;
	}
}
