using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	public class StoreTests : EngineTest
	{
		public StoreTests()
		{
			// The saves are this test's new device's, not those a game before left in memory.
			SaveLoadManager.Instance.Initialize();
		}

		static StoreItem GemPack()
		{
			// The item has an app-store ProductID and no gem cost, so buying it goes to the app
			// store.
			var item = new StoreItem { UniqueID = 26, UniqueName = "GemPack100", NameKey = "ui_free", ProductID = "gems_100", DisplayPrice = "$1.99" };
			item.Rewards.Add(new RCR(RCRID.Gem, 100));
			return item;
		}

		// The player reads the purchase error (or failure) and closes it; the buyer hears the result once it is gone.
		static void CloseErrorDialog(string dialog = "PurchaseErrorDialog", string button = "Contents/CloseButton")
		{
			DialogController error = DialogManager.Instance.GetActiveDialog(dialog);
			Assert.NotNull(error);
			error.transform.Find(button).GetComponent<UnityEngine.UI.Button>().Press();
			// One second of frames lets the dialog close and the buyer's callback run.
			FrameLoop.Run(1f);
		}

		// E2: a gem pack sold for money goes to the app store, which declines: the buyer hears so,
		// the wait dialog is gone and no purchase is on record.
		[Fact]
		public void PurchaseTheAppStoreDeclinesFailsAndGivesNothing()
		{
			MakeCanvases();
			StoreItem item = GemPack();
			StoreItem heardItem = null;
			PurchaseRequestResult? heard = null;

			PurchaseManager.Instance.RequestPurchase(item, SpendPath.PlainGemStore, (i, r) => { heardItem = i; heard = r; });
			// The result is not reported while the failure dialog is still up.
			Assert.Null(heard);
			CloseErrorDialog("PurchaseFailDialog", "Content/CloseButton");

			Assert.Same(item, heardItem);
			Assert.Equal(PurchaseRequestResult.PaymentDeclined, heard);
			Assert.False(DialogManager.Instance.IsActiveUI("PurchaseWaitDialog"));
			// A TimeSincePurchase of int.MaxValue seconds means no purchase is on record.
			Assert.Equal(int.MaxValue, StoreManager.Instance.TimeSincePurchase.TotalSeconds);
		}

		// E2: no item, or one with neither a gem cost nor an app-store product, cannot be bought.
		[Fact]
		public void PurchaseOfNoItemOrAnUnpricedItemIsRefusedBeforeAsking()
		{
			MakeCanvases();
			PurchaseRequestResult? heard = null;

			PurchaseManager.Instance.RequestPurchase(null, SpendPath.Debug, (i, r) => heard = r);
			CloseErrorDialog();
			Assert.Equal(PurchaseRequestResult.InvalidStoreItemID, heard);

			heard = null;
			// This item has neither a ProductID nor a gem cost.
			var unpriced = new StoreItem { UniqueID = 3, UniqueName = "Nothing" };
			unpriced.Rewards.Add(new RCR(RCRID.Life, 1));
			PurchaseManager.Instance.RequestPurchase(unpriced, SpendPath.Debug, (i, r) => heard = r);
			CloseErrorDialog();
			Assert.Equal(PurchaseRequestResult.InvalidStoreItemID, heard);
			Assert.False(DialogManager.Instance.IsActiveUI("PurchaseWaitDialog"));
		}

		// E2: the shop's special-offer module counts down to the end of its deal.
		[Fact]
		public void ShopSpecialOfferModuleCountsDownItsDeal()
		{
			MakeCanvases();
			DialogController shop = DialogManager.Instance.Show("DarkenDialog");
			var module = (SHOP_ModuleController)DialogManager.Instance.AddModuleOld("SHOP_Item", shop, shop.gameObject);

			// The deal ends 90 minutes ahead. A moment has passed by the time the timer is drawn,
			// so it reads 01:29:xx rather than 01:30:00.
			module.LoadData(new StoreDisplay { ItemID = 26, PrefabName = "SHOP_Item" }, DateTime.UtcNow.AddMinutes(90), "spring");
			Assert.StartsWith("01:29:", module.Timer.text);
			Assert.True(module.Wide);
			Assert.Same(shop, module.ModuleParent);

			// The timer is cleared so that the next frame's check proves the module rewrites it
			// each frame.
			module.Timer.text = string.Empty;
			FrameLoop.Step(FrameLoop.kFrameTime);
			Assert.StartsWith("01:29:", module.Timer.text);
		}

		// E3: today's login, kept under the player's local day, is read back by that day where the
		// UTC day is another one.
		[Fact]
		public void TodaysLoginIsReadByTheLocalDay()
		{
			string zone = Environment.GetEnvironmentVariable("TZ");
			// This zone always puts the local day on a different date from the UTC day. At 08:00
			// UTC, Etc/GMT+12 (UTC-12) gives 20:00 on the day before. At 15:00 UTC, Etc/GMT-14
			// (UTC+14) gives 05:00 on the next day.
			Environment.SetEnvironmentVariable("TZ", TimeKeeper.SafeUtcTime.Hour < 12 ? "Etc/GMT+12" : "Etc/GMT-14");
			// .NET caches the local zone, so the cache is cleared for the TZ change to take
			// effect.
			TimeZoneInfo.ClearCachedData();
			try
			{
				var retention = new RetentionManager();
				retention.Login();
				Assert.Equal(1, retention.TodaysStreak);
			}
			finally
			{
				// The zone is restored even when an assertion fails, so other tests keep the
				// machine's own zone.
				Environment.SetEnvironmentVariable("TZ", zone);
				TimeZoneInfo.ClearCachedData();
			}
		}
	}

	/// E2/E3 on the map, against the stand-in server and its CDN.
	public class ShopAndGiftTests : OnlineGameTest
	{
		static Transform Find(string dialog, string path)
		{
			Transform t = DialogManager.Instance.GetActiveDialog(dialog).transform.Find(path);
			// A missing path fails the test with its name, not with a NullReferenceException.
			Assert.True(t != null, "no " + path);
			return t;
		}

		static bool Press(string dialog, string path)
		{
			return Find(dialog, path).GetComponent<Button>().Press();
		}

		/// The HUD's gems open the shop; true once it lists its items within the seconds given.
		static bool ShopOpensAndFills(float seconds)
		{
			Assert.True(Press("MapHUD", "TopContent/TopRight/GemsModule/AddGems"));
			// The shop dialog may not exist yet during the wait, hence the null-conditional.
			return RunRealTime(() => DialogManager.Instance.GetActiveDialog("ShopDialog")?.GetComponentInChildren<SHOP_ModuleController>() != null, seconds);
		}

		// E2: the HUD's gems open the shop, which loads its pack and lists its items; a gem pack sold
		// for money is declined by the app store: the failure names it, and the shop stays open.
		[Fact]
		public void TheShopListsItsItemsAndTheAppStoreDeclinesAGemPack()
		{
			StartGame();
			ShowMap(0);
			Assert.True(ShopOpensAndFills(10f));
			// This price comes from the shipped shop data, not from a test item.
			Assert.Equal("$0.99", Find("ShopDialog", "Content/Scroll/ScrollContent/SHOP_Item/Price").GetComponent<Text>().text);

			Assert.True(Press("ShopDialog", "Content/Scroll/ScrollContent/SHOP_Item/BuyButton"));
			Assert.True(RunRealTime(() => DialogManager.Instance.IsActiveUI("PurchaseFailDialog"), 5f));
			Assert.Equal("10 Gems", Find("PurchaseFailDialog", "Content/DisplayedItemName").GetComponent<Text>().text);
			Assert.True(Press("PurchaseFailDialog", "Content/CloseButton"));
			Assert.True(RunRealTime(() => !DialogManager.Instance.IsActiveUI("PurchaseFailDialog"), 5f));
			Assert.True(DialogManager.Instance.IsActiveUI("ShopDialog"));
			// A declined purchase adds no gems.
			Assert.Equal(0, Inventory.Instance.CountOf(RCRID.Gem));
		}

		// S5: the store's pack, fetched when the shop first opened, is kept in the device's cache: with
		// the server gone at the next start the shop still fills.
		[Fact]
		public void TheShopFillsFromTheCachedPackWithTheServerGone()
		{
			StartGame();
			ShowMap(0);
			Assert.True(ShopOpensAndFills(10f));

			// The server is stopped before the restart, so the second fill can only come from the
			// device's cache.
			StopServer();
			RestartGame();
			ShowMap(0);
			Assert.True(ShopOpensAndFills(10f));
		}

		// E2: a shop whose items show no store art needs no pack: it fills at once.
		[Fact]
		public void AShopThatNeedsNoPackFills()
		{
			// The version is raised above the shipped 1 so the published shop is taken. With its
			// art set to "none", no pack has to load, so three seconds are enough.
			Publish("Data/Shop.json", Shipped("Shop.json").Replace("\"Version\": 1", "\"Version\": 2").Replace("shop_gems_10.png", "none").Replace("shop_gems_30.png", "none"));
			StartGame();
			ShowMap(0);
			Assert.True(ShopOpensAndFills(3f));
		}

		// E3: the daily gift's interrupt opens the menu where it is not up (before PLAY); what waits
		// for it goes on once the player has closed the menu.
		[Fact]
		public void TheGiftInterruptGoesOnOnceTheMenuItOpenedCloses()
		{
			StartGame();
			// Progress for level 1 is saved and the game restarted, so the retention features are
			// open at the next start.
			Game.Instance.Progress.SaveLevelProgress(1, 500, 2, false);
			RestartGame();
			bool finished = false;
			Game.Instance.Retention.AllowToOpen();
			// True means the interrupt took over. The callback must wait until the menu it opened
			// has closed.
			Assert.True(Game.Instance.Retention.RetentionInterrupt(() => finished = true));
			Assert.True(Press("RetentionTutorialDialog", "CloseButton"));
			// The wait is for the menu to be fully entered, so the close press lands on a ready
			// dialog.
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("MenuPanelDialog") is DialogController d && d.IsEntered, 5f));
			Assert.True(Press("MenuPanelDialog", "MenuButton"));
			Assert.True(RunRealTime(() => finished, 5f));
		}

		// E3: after level 1, the menu's gifts tab explains the daily gift once, then the calendar
		// opens today's gift and the player claims it.
		[Fact]
		public void TheGiftsTabExplainsThenGivesTodaysGift()
		{
			StartGame();
			Game.Instance.Progress.SaveLevelProgress(1, 500, 2, false);
			RestartGame();
			ShowMap(0);
			Assert.True(Press("MenuPanelDialog", "OtherTabs/RetentionTab"));
			Assert.True(Press("RetentionTutorialDialog", "CloseButton"));
			Assert.True(RunRealTime(() => !DialogManager.Instance.IsActiveUI("RetentionTutorialDialog"), 5f));
			Assert.True(Game.Instance.Retention.HasPendingReward);

			Button tap = Find("MenuPanelDialog", "Content/ModulePanel/MP_RetentionModule/MainButton").GetComponent<Button>();
			Assert.True(tap.Press());
			// The first press opens today's gift and the second claims it.
			Assert.True(tap.Press());
			Assert.False(Game.Instance.Retention.HasPendingReward);
			Assert.True(RunRealTime(() => !tap.gameObject.activeSelf, 5f));
		}

		// E3: online, a broken streak of days says so once; today's present shows its reward, and its
		// claim counts no offline strike.
		[Fact]
		public void ABrokenStreakSaysSoThenTodaysPresentIsClaimedOnline()
		{
			StartGame();
			Game.Instance.Progress.SaveLevelProgress(1, 500, 2, false);
			// With the tutorial marked as seen, the lost-streak dialog is the first thing the tab
			// shows.
			SaveUtils.SetRetTutSeen(true);
			SaveUtils.SetDayStreak(3);
			// A last claim three days ago breaks the streak of 3.
			SaveUtils.SetLastClaimDay(TimeKeeper.LocalDay - 3);
			SaveUtils.SetLastCheckedDay(TimeKeeper.LocalDay - 3);
			RestartGame();
			ShowMap(0);
			Assert.True(Press("MenuPanelDialog", "OtherTabs/RetentionTab"));
			Assert.True(Press("RetentionLostDialog", "CloseButton"));
			Assert.True(RunRealTime(() => !DialogManager.Instance.IsActiveUI("RetentionLostDialog"), 5f));

			RCR gift = Game.Instance.Retention.GetPresentForToday().Goodies[0];
			string today = "Content/ModulePanel/MP_RetentionModule/Scroller/ScrollContent/RET_TodayRewardModule/";
			Assert.Equal("+" + gift.Quantity, Find("MenuPanelDialog", today + "Reward/RCRUIModule/Badge/BadgeCount").GetComponent<Text>().text);
			Assert.True(Press("MenuPanelDialog", "Content/ModulePanel/MP_RetentionModule/MainButton"));
			Assert.True(Press("MenuPanelDialog", "Content/ModulePanel/MP_RetentionModule/MainButton"));
			Assert.True(Find("MenuPanelDialog", today + "Reward").gameObject.activeSelf);
			Assert.False(Game.Instance.Retention.HasPendingReward);
			// An online claim counts no offline strike.
			Assert.Equal(0, Game.Instance.Retention.mStrikes);
		}
	}
}
