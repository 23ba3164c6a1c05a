using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level in play: its board, quote, goals, score and the managers that drop tiles and deal
/// letters. It is set up by LevelInitAction, begins when the init sequence is over, and ends won
/// (the quote solved) or lost (out of moves with its objectives unmet, or the player gives up).
/// </summary>
public partial class Level
{
	public const string kStopped = "Stopped";
	public const string kPlaying = "Playing";
	public const string kLocked = "Locked";
	public const string kComplete = "Complete";
	public const string kFailed = "Failed";

	private string mState = kStopped;
	private float mStartTime;
	private float mEndTime = -1f;
	private bool mSolveActivated;

	public ScoreKeeper LevelScore { get; private set; }
	public ControlledDropItemManager DropItemManager { get; private set; }
	public LetterTileManager LetterManager { get; private set; }
	public FireFlyManager FireFlies { get; private set; }

	/// The solve button over the board.
	public SolveButtonController SolveButton { get; private set; }

	/// The player is solving the quote (the solve HUD is up).
	public bool Solving;

	/// The scene the level is played on, and the scene's controller once it is up.
	public string SceneName;
	public MonoBehaviour Environment;

	/// "Stopped" (not begun, or over), "Playing", "Locked" (a dialog is over the board),
	/// "Complete" or "Failed".
	public string LevelState
	{
		// mState never holds kLocked. The lock only shows over Playing; Complete and Failed show
		// as they are.
		get { return Locked && mState == kPlaying ? kLocked : mState; }
	}

	/// Seconds played since the level began.
	public float PlayTime
	{
		get
		{
			// 0 before Begin and after a Terminate from Playing, which leaves mEndTime at -1.
			if (mState == kStopped && mEndTime < 0f)
				return 0f;
			// A won or lost level keeps the time frozen at mEndTime.
			return (mEndTime >= 0f ? mEndTime : Time.time) - mStartTime;
		}
	}

	/// World height left between the board, the quote and the solve button, shared out by the
	/// tuning's gaps (see GameUtils.BoardGapPercent).
	public float BoardGaps
	{
		get
		{
			BoardTuningData tuning = Game.Instance.Tuning.Board;
			// Only the header and footer scale with the UI. The orthographic size is half the view
			// height, hence the * 2 below.
			float used = (tuning.Header + tuning.Footer) * DialogManager.Instance.UIScale + Board.GetBoardHeight()
				+ tuning.QuoteLetterHeight * Quote.LineCount + tuning.SolveButtonHeight;
			// 0 when the parts are taller than the view.
			return Mathf.Max(0f, CameraManager.Instance.OrthographicViewSize * 2f - used);
		}
	}

	/// Sets the level up: goals, quote, board, score and the drop and letter managers. The level
	/// must be the one in play (Game.CreateLevel).
	public void Initialize()
	{
		// Missing lists and data are replaced by empty ones, so the steps below can iterate them
		// without null checks.
		if (Data.GamePlay == null)
			Data.GamePlay = new GamePlayData();
		if (Data.Grid == null)
			Data.Grid = new List<GameTileData>();
		if (Data.Objectives == null)
			Data.Objectives = new List<ObjectiveData>();
		if (Data.SpawnTiles == null)
			Data.SpawnTiles = new List<SpawnData>();
		if (Data.StarGoals == null)
			Data.StarGoals = new List<int>();

		PhraseData phrase = QuoteManager.Instance.GetQuoteForLevelId(Data.ID).Data;
		Quote = new Phrase(phrase);
		// The board is built before Goals.Initialize because clear-all objectives take their
		// target from the tiles on it.
		Board = new Layout(new Grid(Data.Width, Data.Height));
		Board.Build(Data);
		Quote.Initialize();
		Goals.Initialize(this);

		LevelScore = new ScoreKeeper();
		LevelScore.Initialize();
		DropItemManager = new ControlledDropItemManager();
		DropItemManager.Initialize(Data);
		LetterManager = new LetterTileManager();
		LetterManager.Initialize(Data, phrase);
		FireFlies = new FireFlyManager();
		FireFlies.Initialize(Data);

		// The button comes after the goals: SetData takes the objectives, and until the button
		// exists a met objective is dropped rather than unlocked.
		GameObject button = ResourceManager.Create("SolveButton");
		SolveButton = button.GetComponent<SolveButtonController>();
		SolveButton.SetData(Goals.Objectives);
		SolveButton.Initialize();
		mState = kStopped;
	}

	/// The init sequence is over: the board takes the player's moves.
	public void Begin()
	{
		mState = kPlaying;
		mStartTime = Time.time;
		// Reset so a begun-again level's PlayTime runs instead of staying frozen.
		mEndTime = -1f;
		Locked = false;
		Board.StartInput();
		Signal.Send(SigType.StartLevel, Data.ID);
		AutoPlayTurn();
	}

	/// While the autoplayer is engaged the game plays the level itself, a turn a frame once the
	/// board is still: a swap that makes a match; in the solve, a letter the quote still needs.
	void AutoPlayTurn()
	{
		// The loop ends when autoplay is off, another level is current, or play is over. Only
		// Begin starts it again.
		if (!Game.Instance.AutoPlayEngaged || Game.Instance.CurrentLevel != this || mState != kPlaying)
			return;
		// Rescheduled before the lock and settled checks, so a busy or locked board delays the
		// turn without ending the loop.
		Wait.NextFrame(AutoPlayTurn);
		if (Locked || !Game.Instance.BoardSettled)
			return;
		int index;
		Direction direction;
		if (Solving)
		{
			SolveHudController hud = DialogManager.Instance.GetActiveDialog("SolveHUD") as SolveHudController;
			if (hud != null)
				hud.Guess(Quote.GetRandomAvailableLetter(true));
		}
		else if (!Goals.OutOfMoves && Board.FindPossibleMove(out index, out direction))
			Board.TrySwap(index, direction);
	}

	/// The board takes input again after a dialog over it. A restarted clock gives a speed
	/// level its full time again.
	public void Resume(bool unlock = true, bool restartClock = false)
	{
		// With unlock false the board stays locked, but a speed level's clock still runs again.
		if (unlock)
			Locked = false;
		if (restartClock)
			Goals.RestartClock();
		Goals.ResumeGame();
	}

	/// A move was played: once the board has settled (objectives' sparks landed, fire flies
	/// collected), whether the moves have run out.
	public void MoveSettled()
	{
		if (mState != kPlaying)
			return;
		FireFlies.Evaluate();
		if (!Game.Instance.BoardSettled)
		{
			// Polls each frame until the board is still; fire flies are evaluated again on every
			// retry.
			Wait.NextFrame(MoveSettled);
			return;
		}
		if (Goals.OutOfMoves)
			OutOfMoves();
	}

	/// A letter tile was cleared: its letter is found in the quote (a wild one, any letter still
	/// to find).
	public void CollectLetter(LetterType letter)
	{
		if (letter == LetterType.Wild)
			letter = Quote.GetRandomAvailableLetter(true);
		// None comes when a wild has no letter left to find.
		if (letter == LetterType.None)
			return;
		foreach (LetterTile tile in Quote.Reveal(letter))
			LevelScore.ScoreLetterCollect(tile);
		if (Quote.IsComplete)
			PhraseComplete();
	}

	/// The player went to solve: from then on the drops bring hint letters, and the letters held
	/// back go into the deal again.
	public void ActivateSolve()
	{
		Solving = true;
		// Solving is set on every solve, including one bought again, but the managers are told
		// only the first time.
		if (mSolveActivated)
			return;
		mSolveActivated = true;
		DropItemManager.HandleActivateSolve();
		LetterManager.HandleActivateSolve();
	}

	/// A letter guessed in the solve: found when the quote has it still to find; a wrong guess
	/// ends the solve, which the player may buy again (SolveContinueDialog).
	public bool GuessLetter(LetterType letter)
	{
		if (!Solving || mState != kPlaying)
			return false;
		List<LetterTile> found = Quote.Reveal(letter);
		foreach (LetterTile tile in found)
			LevelScore.ScoreLetterCollect(tile);
		if (found.Count > 0)
		{
			if (Quote.IsComplete)
				PhraseComplete();
			return true;
		}
		SolveContinueController dialog = DialogManager.Instance.Show<SolveContinueController>("SolveContinueDialog");
		if (dialog != null)
			dialog.SetData(letter);
		return false;
	}

	/// No moves (or time) left: with the objectives met the player solves with the letters found
	/// so far; otherwise the level is lost.
	public void OutOfMoves()
	{
		// Ignored while solving, so running out during the solve does not lose the level.
		if (Solving || mState != kPlaying)
			return;
		if (Goals.Match3ObjectivesComplete)
		{
			// Objectives met with moves gone: the solve opens and the HUD guesses with the
			// remaining letters.
			SolveButton.SolvePhrase();
			SolveHudController hud = DialogManager.Instance.GetActiveDialog<SolveHudController>("SolveHUD");
			if (hud != null)
				hud.SprayAndPray();
			return;
		}
		Logger.Log("Out of moves: level " + Data.ID + " lost", LogLevel.Info, LogTag.Default);
		LevelGiveUp(false);
	}

	/// The quote is complete: the level is won and its completion sequence runs.
	public void PhraseComplete()
	{
		// Repeated calls, e.g. from CollectLetter and GuessLetter, complete the level once.
		if (mState == kComplete)
			return;
		Goals.WinConditionMet();
		mState = kComplete;
		mEndTime = Time.time;
		Board.StopInput();
		Signal.Send(SigType.WinConditionMet);
		SequenceManager.Instance.StartLevelCompleteSequence();
	}

	/// Saves the won level's result (its score and stars) and tells the game.
	public void SaveResults()
	{
		LevelScore.LogFinalResults();
		LevelScore.PrintScoreHistory();
		CurrentScore = LevelScore.TotalScore;
		int stars = LevelScore.StarScore;
		// Normal levels save through Progress and event levels under their event index. Editor
		// levels save nothing.
		if (Source == LevelSource.Normal)
			Game.Instance.Progress.SaveLevelProgress(Data.ID, CurrentScore, stars, true);
		else if (Source == LevelSource.Episode && EpisodeManager.Instance.Current != null)
		{
			// The event keeps its levels' results under their index in the event (EpisodeLevel).
			Episode episode = EpisodeManager.Instance.Current;
			int index = IndexInEvent(episode);
			SaveUtils.SaveLevelResults(index, CurrentScore, stars);
			if (episode.IsMarathon)
				episode.RecordMarathonLevel(index, CurrentScore, stars);
		}
		Signal.Send(SigType.LevelComplete, Data.ID);
	}

	/// This level's index in the event, which its results are kept under.
	int IndexInEvent(Episode episode)
	{
		return episode.GetLevelIndexBySequence(episode.GetLevelSequenceById(Data.ID));
	}

	/// The level is lost: the player quit (quit) or failed. The try counts, a life is spent and
	/// the game goes back to the map.
	public void LevelGiveUp(bool quit)
	{
		// A level already won or lost cannot be lost again.
		if (mState == kComplete || mState == kFailed)
			return;
		Logger.Log((quit ? "Quit" : "Failed") + " level " + Data.ID, LogLevel.Info, LogTag.Default);
		mState = kFailed;
		mEndTime = Time.time;
		Board.StopInput();
		// Editor plays neither save an attempt nor cost a life.
		if (Source != LevelSource.Editor)
		{
			// An event's level keeps its results under its index in the event (as SaveResults does).
			Episode episode = EpisodeManager.Instance.Current;
			// Saving 0 and 0 counts the attempt but keeps the best score and stars.
			SaveUtils.SaveLevelResults(Source == LevelSource.Episode && episode != null ? IndexInEvent(episode) : Data.ID, 0, 0);
			LifeManager.Instance.UseLife();
		}
		DialogManager.Instance.Remove("SolveHUD");
		if (Game.Instance.AutoPlayEngaged)
			AutoPlayerManager.Instance.LevelPlayed(Data.ID, false, CurrentScore, 0);
		else if (Source == LevelSource.Episode)
			SequenceManager.Instance.StartLevelToEpisodeSequence(false);
		else
			Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
	}

	/// Takes the level off the screen (Game does this when it leaves the level).
	public void Terminate()
	{
		// Complete and Failed are kept, so PlayTime still reads the final time.
		if (mState == kPlaying)
			mState = kStopped;
		if (LevelScore != null)
			LevelScore.Terminate();
		if (LetterManager != null)
			LetterManager.Terminate();
		if (Board != null)
			Board.Clear();
		if (Quote != null)
			Quote.Clear();
		if (SolveButton != null)
			Object.Destroy(SolveButton.gameObject);
		DialogManager.Instance.Remove("SolveHUD");
		DialogManager.Instance.Remove("SolveContinueDialog");
		DialogManager.Instance.Remove("GameHUD");
	}
}
