using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// E2 on the map: the lives' "+" offers a refill of lives for gems through the purchase button;
	/// the game server spends the gems (a new account has 20 here).
	public class MoreLivesTests : OnlineMapTest
	{
		public MoreLivesTests() : base(20)
		{
		}

		[Fact]
		public void ARefillOfLivesIsBoughtWithGems()
		{
			MoreLivesController more = OfferMoreLives();
			bool synced = false;
			AccountManager.Instance.GetInventory(ok => synced = ok);
			Assert.True(RunRealTime(() => synced, 10f));
			Assert.Equal(20, Inventory.Instance.CountOf(RCRID.Gem));
			PurchaseButtonController button = more.GetComponentInChildren<PurchaseButtonController>();
			Assert.Equal("12", button.RightSideText.text);

			Assert.True(button.GetComponentInChildren<Button>().Press());
			Assert.True(RunRealTime(() => !DialogManager.Instance.IsActiveUI("MoreLivesDialog"), 10f));
			Assert.Equal(5, Inventory.Instance.CountOf(RCRID.Life));
			Assert.Equal(8, Inventory.Instance.CountOf(RCRID.Gem));
		}
	}
}
