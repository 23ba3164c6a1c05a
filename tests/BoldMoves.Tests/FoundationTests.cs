using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BoldMoves.Tests
{
	public class FoundationTests : EngineTest
	{
		// S10: listeners are called by event name until removed.
		[Fact]
		public void EventDispatcherCallsListenersByNameUntilRemoved()
		{
			var dispatcher = new EventDispatcher();
			var heard = new List<string>();
			UnityEngine.Events.UnityAction onOpen = () => heard.Add(EventDispatcher.OPEN);
			dispatcher.AddEventListener(EventDispatcher.OPEN, onOpen);
			dispatcher.AddEventListener(EventDispatcher.CLOSE, () => heard.Add(EventDispatcher.CLOSE));

			dispatcher.DispatchEvent(EventDispatcher.OPEN);
			dispatcher.DispatchEvent(EventDispatcher.CLOSE);
			// CANCEL has no listener, so dispatching it does nothing.
			dispatcher.DispatchEvent(EventDispatcher.CANCEL);
			dispatcher.RemoveEventListener(EventDispatcher.OPEN, onOpen);
			// After removal, OPEN reaches no one, so "heard" holds each name only once.
			dispatcher.DispatchEvent(EventDispatcher.OPEN);

			Assert.Equal(new[] { EventDispatcher.OPEN, EventDispatcher.CLOSE }, heard);
		}

		// S8: on Start every text under the stabilizer is scaled from the 600-wide design to the screen.
		[Fact]
		public void FontStabilizerScalesTextsToTheScreenWidth()
		{
			var panel = new GameObject("Panel");
			var label = new GameObject("Label").AddComponent<Text>();
			label.fontSize = 20;
			label.transform.SetParent(panel.transform);
			panel.AddComponent<FontStabilizer>();

			// The stabilizer does its scaling in Start, which runs on the first frame.
			FrameLoop.Step(FrameLoop.kFrameTime);

			// For example, a 1200-wide screen gives 20 × 1200 / 600 = 40; fractions are cut off by
			// the int cast.
			Assert.Equal((int)(20f * Screen.width / 600f), label.fontSize);
		}

		// L6: a particle effect removes its object just before the particles end.
		[Fact]
		public void DestroyParticlesRemovesTheEffectWhenItsParticlesEnd()
		{
			var effect = new GameObject("Sparkle");
			effect.AddComponent<ParticleSystem>().duration = 0.5f;
			effect.AddComponent<DestroyParticles>();

			// At 0.4 s the 0.5 s effect is still there; by 0.6 s it is gone.
			FrameLoop.Run(0.4f);
			Assert.True(effect != null);
			FrameLoop.Run(0.2f);
			Assert.True(effect == null);
		}

		// T4: a level's autoplay history averages new plays in by their count.
		[Fact]
		public void AutoPlayHistoryWeighsNewPlaysByCount()
		{
			// Percent: (10 × 0.5 + 30 × 0.9) / 40 = 32 / 40 = 0.8. Moves: (10 × 20 + 30 × 10) / 40
			// = 500 / 40 = 12.5.
			var history = new AutoPlayLevelData(10, 0.5f, 20f);
			history.UpdateHistory(30, 0.9f, 10f);

			Assert.Equal(40, history.Plays);
			Assert.Equal(0.8f, history.Percent, 3);
			Assert.Equal(12.5f, history.Moves, 3);
		}
	}
}
