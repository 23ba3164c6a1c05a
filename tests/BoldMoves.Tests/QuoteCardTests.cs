/*
 * Checks the card shown after a level. PlayLevel puts a level in Game.Instance.CurrentLevel, and
 * the card dialog shown next reads that level's quote: level 6 gets the text card with its lines
 * and source, and level 2 gets the picture card. The map must be showing first, so that the HUD
 * holding the journal exists when CollectQuoteCardAction runs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	/// Q3: the quote card after a level.
	public class QuoteCardTests : OnlineGameTest
	{
		/// <summary>
		/// Builds a Level from the loaded level list and sets CurrentLevel through reflection, so
		/// no level is actually played.
		/// </summary>
		static void PlayLevel(long id)
		{
			// First throws if no level has this id.
			var level = new Level(Game.Instance.FullLevelsData.LevelsList.First(l => l.ID == id), LevelSource.Normal);
			typeof(Game).GetProperty("CurrentLevel").SetValue(Game.Instance, level);
		}

		[Fact]
		public void QuoteCardShowsThePhraseSharesAndGoesIntoTheJournal()
		{
			StartGame();
			ShowMap(0);
			MapHudController hud = DialogManager.Instance.GetActiveDialog<MapHudController>("MapHUD");
			Assert.NotNull(hud);

			PlayLevel(6);
			var card = (QuoteCardController)DialogManager.Instance.Show("LevelQuoteCardDialog");
			Assert.True(RunRealTime(() => card.IsEntered, 5f));
			Assert.True(card.DefaultCard.activeSelf);
			Assert.False(card.ImageCard.activeSelf);
			var lines = card.DefaultQuoteContainer.GetComponentsInChildren<QuoteCardLineModuleController>();
			Assert.Equal(new[] { "Nothing in excess." }, lines.Select(l => l.Line.text).ToArray());
			Assert.Equal("- Delphic maxim", card.DefaultSource.text);

			Assert.True(card.transform.Find("QuoteCard/ShareButton").GetComponent<Button>().Press());
			Assert.Equal("quote 6 to ShareSheet from LevelComplete", SocialShare.LastShare);

			// the level's way out collects the card into the map HUD's journal
			var collect = new CollectQuoteCardAction(false);
			collect.Start();
			Assert.True(RunRealTime(() => collect.Finished, 5f));
			Assert.Equal("recieve", hud.QuoteJournalContainer.GetComponentInChildren<SkeletonAnimation>().AnimationName);
			Assert.True(RunRealTime(() => DialogManager.Instance.GetActiveDialog("LevelQuoteCardDialog") == null, 3f));

			// an early level shows its picture card
			PlayLevel(2);
			// The same dialog name is shown again after the collect step has hidden it.
			card = (QuoteCardController)DialogManager.Instance.Show("LevelQuoteCardDialog");
			Assert.True(card.ImageCard.activeSelf);
			Assert.False(card.DefaultCard.activeSelf);
			Assert.NotNull(card.QuoteImage.sprite);
		}
	}
}
