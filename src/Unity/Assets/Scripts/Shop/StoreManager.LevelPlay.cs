/// <summary>
/// The chapters' special offers.
/// </summary>
public partial class StoreManager
{
	/// A chapter's special offer ("ChapterOffer" + chapter in the store) is open once the player has
	/// reached the chapter.
	public bool IsChapterOfferUnlocked(int chapter)
	{
		if (GetStoreItemByUniqueName("ChapterOffer" + chapter) == null)
			return false;
		return Game.Instance.Progress.GetAreaOfLevel(Game.Instance.Progress.CurrentActiveLevel) >= chapter;
	}
}
