using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// E1/E2 on the map: the lives come back over time; the lives' "+" offers a refill of lives for
	/// gems through the purchase button; the game server spends the gems (a new account has 20 here).
	public class MoreLivesTests : OnlineMapTest
	{
		/// <summary>
		/// New accounts here start with 20 gems: the gem count shown, and the 8 left after a 12-gem
		/// refill, rest on it.
		/// </summary>
		public MoreLivesTests() : base(20)
		{
		}

		public override void Dispose()
		{
			// The moved clock is zeroed so later tests don't start with time already passed.
			TimeKeeper.SetDebugOffsetTime(0, 0, 0);
			base.Dispose();
		}

		// E1/A1: a new account's first start shows the server's gems.
		[Fact]
		public void ANewAccountsFirstStartShowsTheServersGems()
		{
			StartAndPlay();
			MapHudController hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			Assert.True(RunRealTime(() => TextAt(hud, "TopContent/TopRight/GemsModule/GemCount") == "20", 10f));
		}

		// E1: a spent life comes back after the tuned minutes of the game's clock (the debug time moves
		// it), the HUD counting down to the next one, and the time away counts across a new start.
		[Fact]
		public void SpentLivesComeBackOverTime()
		{
			StartAndPlay();
			LifeManager.Instance.UseLife();
			LifeManager.Instance.UseLife();
			FrameLoop.Step(FrameLoop.kFrameTime);
			// Two lives are spent (5 to 3); moving the clock on brings one back (4), with the
			// timer counting down to the next.
			TimeKeeper.SetDebugOffsetTime(0, 0, 31);
			FrameLoop.Step(FrameLoop.kFrameTime);
			FrameLoop.Step(FrameLoop.kFrameTime);
			MapHudController hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			Assert.Equal("4", TextAt(hud, "TopContent/TopLeft/LivesModule/LivesCount"));
			Assert.StartsWith("00:28:", TextAt(hud, "TopContent/TopLeft/LivesModule/LivesTimer"));

			// Moved further and across a restart, the time away brings the last life back too, up
			// to 5.
			TimeKeeper.SetDebugOffsetTime(0, 1, 1);
			RestartGame();
			Assert.Equal(5, Inventory.Instance.CountOf(RCRID.Life));
		}

		[Fact]
		public void ARefillOfLivesIsBoughtWithGems()
		{
			MoreLivesController more = OfferMoreLives();
			Assert.True(RunRealTime(() => Inventory.Instance.CountOf(RCRID.Gem) == 20, 10f));
			PurchaseButtonController button = more.GetComponentInChildren<PurchaseButtonController>();
			// The refill's price in gems: 20 − 12 leaves the 8 checked below.
			Assert.Equal("12", button.RightSideText.text);

			Assert.True(button.GetComponentInChildren<Button>().Press());
			Assert.True(RunRealTime(() => !DialogManager.Instance.IsActiveUI("MoreLivesDialog"), 10f));
			Assert.Equal(5, Inventory.Instance.CountOf(RCRID.Life));
			Assert.Equal(8, Inventory.Instance.CountOf(RCRID.Gem));
		}
	}
}
