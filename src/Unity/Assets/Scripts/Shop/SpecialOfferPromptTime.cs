/// <summary>
/// When the shop offers a chapter's special offer by itself: never, or after a level is won.
/// </summary>
public enum SpecialOfferPromptTime
{
	Never,
	AfterWin
}
