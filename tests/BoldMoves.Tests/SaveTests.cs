using System.IO;
using Xunit;

namespace BoldMoves.Tests
{
	public class SaveTests : EngineTest
	{
		// S3/E1: what is saved is read back from disk after a restart; clearing the player's save
		// leaves the static (device) save, where the inventory and retention live.
		[Fact]
		public void SavesSurviveAReloadAndClearSaveKeepsTheStaticSave()
		{
			SaveLoadManager.Instance.Initialize();
			SaveUtils.SaveLevelResults(12, 450, 2);
			SaveUtils.SetRetStrikes(2);

			// Initializing again reads the saves back from disk.
			SaveLoadManager.Instance.Initialize();
			Assert.True(SaveUtils.GetAlreadyBeat(12));
			// The one saved result counts as one attempt.
			Assert.Equal(1, SaveUtils.GetAttempts(12));
			Assert.Equal(2, SaveUtils.GetRetStrikes());

			// ClearSave clears only the player's save; the strikes live in the static save and
			// stay.
			SaveLoadManager.Instance.ClearSave();
			SaveLoadManager.Instance.Initialize();
			Assert.False(SaveUtils.GetAlreadyBeat(12));
			Assert.Equal(2, SaveUtils.GetRetStrikes());
		}

		// A save cleared before the saves were read (a new run) leaves the static save as it was.
		[Fact]
		public void ClearingTheSaveBeforeLoadingKeepsTheStaticSave()
		{
			SaveUtils.SetRetStrikes(2);
			// As a new run: no saves read yet when ClearSave is called.
			ForgetSingletons();

			SaveLoadManager.Instance.ClearSave();
			SaveUtils.SaveLevelResults(12, 450, 2);
			SaveLoadManager.Instance.Initialize();
			Assert.Equal(2, SaveUtils.GetRetStrikes());
			Assert.True(SaveUtils.GetAlreadyBeat(12));
		}

		// An unreadable save starts empty and is kept aside, not written over.
		[Fact]
		public void AnUnreadableSaveStartsEmptyAndIsKeptAside()
		{
			string save = Path.Combine(DataFolder, SaveLoadManager.kSaveFile);
			File.WriteAllText(save, "{ broken");

			// An unreadable file still initializes (true), but empty.
			Assert.True(SaveLoadManager.Instance.Initialize());
			Assert.Equal(0, SaveUtils.GetAttempts(12));
			// The broken file is kept, unchanged, beside the save under ".bad".
			Assert.Equal("{ broken", File.ReadAllText(save + ".bad"));
		}

		// E1: the server's gems, added as the log in does before the inventory loads, are still there
		// once it has loaded from the static save; an item at its maximum takes no more.
		[Fact]
		public void GemsAddedBeforeTheInventoryLoadsStayAndAFullItemTakesNoMore()
		{
			SaveLoadManager.Instance.Initialize();
			Inventory.Add(RCRID.Gem, 20);
			Inventory.Instance.Save();
			// Loading the static save keeps the 20 gems added before it.
			Assert.True(Inventory.Instance.Initialize());
			Assert.Equal(20, Inventory.Instance.CountOf(RCRID.Gem));
			// Lives start at their maximum, so Add refuses one more and returns false.
			Assert.False(Inventory.Add(RCRID.Life, 1));
		}
	}
}
