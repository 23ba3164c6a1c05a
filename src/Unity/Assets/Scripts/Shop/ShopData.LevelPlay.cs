/// <summary>
/// When the shop offers the chapters' special offers (the shop data's PromptTime).
/// </summary>
public partial class ShopData
{
	public SpecialOfferPromptTime PromptTime;
}
