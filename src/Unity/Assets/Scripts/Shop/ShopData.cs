using System;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// What the shop shows (Data/Shop.json): the short list (the shop's first page), the full list
/// (after "more"), and the large special offer on top while it lasts.
/// </summary>
[Serializable]
public partial class ShopData : DataFile
{
	public List<StoreDisplay> ShortDisplayList = new List<StoreDisplay>();
	public List<StoreDisplay> FullDisplayList = new List<StoreDisplay>();
	public StoreDisplay LargeDisplay;
	// When the special offer ends (UTC, round-trip format); none: it does not end.
	public string LargeDisplayEnds;

	public DateTime LargeDisplayEndTime
	{
		get
		{
			return string.IsNullOrEmpty(LargeDisplayEnds) ? DateTime.MaxValue
				: DateTime.Parse(LargeDisplayEnds, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
		}
	}
}
