using System;
using System.Collections.Generic;
using UnityEngine;

// The steps of SequenceManager's level completion sequence: the celebration, the solve put away,
// the boosts left and moves left turned into points, the quote card, the results saved and the
// way on chosen; then (ContinueLevelComplete) out to the map, the card collected, the rate prompt,
// and the next level, a special offer or the map.

/// <summary>
/// Fireworks over the won board.
/// </summary>
public class StartCelebrationFireworksAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		ResourceManager.Create("FX_CelebrationFireworks", CameraManager.Instance.GetCameraObject("Game").transform.position + Vector3.forward * 3f);
		AudioManager.Instance.PlayCue("Audio/Cues/LevelComplete", 0, false);
		End();
		return true;
	}
}

/// <summary>
/// The solve HUD and the solve button go.
/// </summary>
public class HideSolveAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		Level level = Globals.Level;
		level.Solving = false;
		if (level.SolveButton != null)
			level.SolveButton.HideSolve();
		DialogManager.Instance.Remove("SolveHUD", End);
		return true;
	}
}

/// <summary>
/// The boosted tiles left on the board go off, for their points.
/// </summary>
public class ProcessBoostsAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		Globals.Board.FireRemainingBoosts();
		End();
		return true;
	}
}

/// <summary>
/// Each move left scores the moves bonus; slowly, a move at a time, or all at once.
/// </summary>
public class ProcessRemainingMovesAction : BaseAction
{
	const float kInterval = 0.1f;
	readonly bool mSlow;

	public ProcessRemainingMovesAction(bool slow)
	{
		mSlow = slow;
	}

	public override bool Start()
	{
		base.Start();
		Next();
		return true;
	}

	void Next()
	{
		Level level = Globals.Level;
		while (level.Goals.MovesRemaining > 0)
		{
			level.Goals.MovesRemaining--;
			Vector3 position = level.SolveButton != null ? level.SolveButton.transform.position : Vector3.zero;
			level.LevelScore.ScoreObjectiveCollected(ObjectiveType.Moves, position);
			if (mSlow && level.Goals.MovesRemaining > 0)
			{
				Wait.For(kInterval, Next);
				return;
			}
		}
		End();
	}
}

/// <summary>
/// The level's quote card ("LevelQuoteCardDialog") comes up.
/// </summary>
public class ShowQuoteCardAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		if (DialogManager.Instance.Show("LevelQuoteCardDialog", End) == null)
			End();
		return true;
	}
}

/// <summary>
/// The level's results are saved and shown, with the pack's theme when the level closed its
/// pack (SliceCompleteDialog); the sequence waits here for the player's way on (the HUD's next
/// or map, which go on through SequenceManager.ContinueLevelComplete).
/// </summary>
public class ShowEndGameDialogsAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		Level level = Globals.Level;
		level.SaveResults();
		if (level.Source == LevelSource.Normal)
		{
			ProgressPoint slice = CompletedSlice(level.Data.ID);
			if (slice != null)
			{
				SliceCompleteController sliceDialog = DialogManager.Instance.Show<SliceCompleteController>("SliceCompleteDialog");
				if (sliceDialog != null)
				{
					sliceDialog.SetData(slice.Theme);
					sliceDialog.Show();
				}
			}
		}
		GameHudController hud = DialogManager.Instance.GetActiveDialog<GameHudController>("GameHUD");
		if (hud == null)
		{
			End();
			return true;
		}
		hud.ShowLevelComplete(End);
		return true;
	}

	// The pack's theme marker, when this level was the last of its pack.
	static ProgressPoint CompletedSlice(long levelId)
	{
		List<ProgressPoint> markers = Game.Instance.Progress.Markers;
		int index = markers.FindIndex(m => m.Type == MapMarkerType.Normal && m.Id == levelId);
		if (index < 0 || index + 1 >= markers.Count || markers[index + 1].Type != MapMarkerType.Progress)
			return null;
		return markers[index + 1];
	}
}

/// <summary>
/// The level leaves for the map (locked still, when the next level follows at once).
/// </summary>
public class TransitionOutToMapAction : BaseAction
{
	readonly bool mAutoAdvance;

	public TransitionOutToMapAction(bool autoAdvance)
	{
		mAutoAdvance = autoAdvance;
	}

	public override bool Start()
	{
		base.Start();
		DialogManager.Instance.Remove("SliceCompleteDialog");
		Game.Instance.TransitionToMap(mAutoAdvance, Game.Instance.CurrentArea);
		End();
		return true;
	}
}

/// <summary>
/// The quote card goes into the journal and leaves the screen.
/// </summary>
public class CollectQuoteCardAction : BaseAction
{
	readonly bool mAutoAdvance;

	public CollectQuoteCardAction(bool autoAdvance)
	{
		mAutoAdvance = autoAdvance;
	}

	public override bool Start()
	{
		base.Start();
		Logger.Log("Collecting the quote card" + (mAutoAdvance ? ", next level after" : ""), LogLevel.Verbose, LogTag.Default);
		QuoteCardController card = DialogManager.Instance.GetActiveDialog<QuoteCardController>("LevelQuoteCardDialog");
		if (card == null)
			End();
		else
			card.CollectQuoteJournal(End);
		return true;
	}
}

/// <summary>
/// The rate prompt, when the rate conditions call for it.
/// </summary>
public class CheckRateAppAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		RateAppManager.Instance.CheckShowRatePrompt(End);
		return true;
	}
}

/// <summary>
/// The next normal level after the one just won begins (the map when it was the last); while the
/// autoplayer plays, the won play is its record and its batch goes on.
/// </summary>
public class AutoPlayNextLevelAction : BaseAction
{
	readonly long mLevelId;
	readonly int mScore;
	readonly int mMovesLeft;

	public AutoPlayNextLevelAction()
	{
		Level level = Globals.Level;
		mLevelId = level == null ? 0 : level.Data.ID;
		// The moves left at the win, turned into points since: the moves less those the play data counts.
		PlayData play = level == null ? null : level.LevelScore.Data;
		mScore = level == null ? 0 : level.CurrentScore;
		mMovesLeft = play == null || play.Results == null ? 0 : level.Goals.StartingMoves - play.Results.MoveCount;
	}

	public override bool Start()
	{
		base.Start();
		if (Game.Instance.AutoPlayEngaged)
		{
			End();
			AutoPlayerManager.Instance.LevelPlayed(mLevelId, true, mScore, mMovesLeft);
			return true;
		}
		int next = Game.Instance.Progress.GetLevelOrder(mLevelId);
		End();
		if (next > 0 && next < Game.Instance.LevelSequence.Count)
			Game.Instance.StartNormalLevel(next);
		else
			Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
		return true;
	}
}

/// <summary>
/// The chapter's special offer ("SpecialOfferDialog"), seen once; the given step follows when it closes.
/// </summary>
public abstract class SpecialOfferBaseAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		int chapter = Game.Instance.CurrentArea;
		if (chapter >= 0 && chapter < Game.Instance.Progress.Chapters.Count)
			Game.Instance.Progress.Chapters[chapter].SeenSpecialOffer = true;
		DialogController offer = DialogManager.Instance.Show("SpecialOfferDialog");
		if (offer == null)
			Closed();
		else
			offer.ExitCompleteActions.Add(Closed);
		return true;
	}

	void Closed()
	{
		End();
		After();
	}

	protected abstract void After();
}

/// <summary>
/// After a win with auto advance: the chapter's special offer, then the next level.
/// </summary>
public class SpecialOfferAfterAdvanceAction : SpecialOfferBaseAction
{
	readonly AutoPlayNextLevelAction mNext = new AutoPlayNextLevelAction();

	protected override void After()
	{
		mNext.Start();
	}
}

/// <summary>
/// After a win: the chapter's special offer, then the map.
/// </summary>
public class ShowSpecialOfferAction : SpecialOfferBaseAction
{
	protected override void After()
	{
		new ResumeMapAction().Start();
	}
}

/// <summary>
/// The map takes the player's touches again, with its HUD.
/// </summary>
public class ResumeMapAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		if (!DialogManager.Instance.IsActiveUI("MapHUD"))
			Game.Instance.ShowMap(Game.Instance.CurrentArea);
		if (Game.Instance.CurrentMapManager != null)
			Game.Instance.CurrentMapManager.Resume();
		End();
		return true;
	}
}

/// <summary>
/// The level leaves for its event's (episode's) map.
/// </summary>
public class TransitionToEpisodeAction : BaseAction
{
	public override bool Start()
	{
		base.Start();
		Game.Instance.TransitionToEpisode();
		End();
		return true;
	}
}
