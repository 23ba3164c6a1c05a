using System.Collections.Generic;

/// <summary>
/// The map's pies: the pie (six theme slices) that the level to play next is on, with the themes
/// the player chose for its finished slices; a slice's theme.
/// </summary>
public partial class ProgressManager
{
	/// The theme the player chose for a finished slice; else the theme of the slice's pack.
	public LifeFocusType GetSliceTheme(int pie, int slice)
	{
		LifeFocusType chosen = GetSavedTheme(pie, slice);
		if (chosen != LifeFocusType.None)
			return chosen;
		int pack = pie * kSlicesPerPie + slice;
		return pack < mPacks.Count ? mPacks[pack].Theme : LifeFocusType.None;
	}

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
