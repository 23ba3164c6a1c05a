/// <summary>
/// The piles LetterTileManager deals letters from: Bad = letters not in the quote, Color = the
/// guaranteed colour-tile letters, Fill = the other useful letters, Strong and Drop for drop items.
/// </summary>
public enum DistributionListType
{
	Bad,
	Strong,
	Drop,
	Color,
	Fill
}
