using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A level's goals as it is played: its match-three objectives (each a lock on the solve
/// button), its moves (or a speed level's seconds), the stars its score has reached, and whether
/// it is won (the quote solved).
/// </summary>
public partial class LevelGoals
{
	private Level mLevel;
	private bool mPaused;
	private bool mMatch3Met;

	/// The objectives that lock the solve button, by type.
	public Dictionary<ObjectiveType, Objective> Objectives { get; private set; }

	/// Moves the level starts with (a speed level: its seconds).
	public int StartingMoves { get; private set; }

	public int Stars { get; private set; }

	public bool LevelWon { get; private set; }

	/// Every objective is collected (the solve button may still be unlocking).
	public bool Match3ObjectivesComplete
	{
		get
		{
			foreach (Objective objective in Objectives.Values)
				if (!objective.Complete)
					return false;
			return true;
		}
	}

	/// No moves left to play (no time, in a speed level).
	public bool OutOfMoves
	{
		// A speed level ends on time alone; its MovesRemaining is 0 throughout.
		get { return IsSpeed ? SecondsLeft <= 0 : MovesRemaining <= 0; }
	}

	bool IsSpeed
	{
		get { return mLevel.Data.Mode == LevelModeType.Speed; }
	}

	public void Initialize(Level level)
	{
		mLevel = level;
		LevelWon = false;
		mMatch3Met = false;
		mPaused = false;
		Stars = 0;
		// A level with no positive move count gets 20; for a speed level that means 20 seconds.
		StartingMoves = level.Data.GamePlay.Moves > 0 ? level.Data.GamePlay.Moves : 20;
		MovesRemaining = IsSpeed ? 0 : StartingMoves;
		SecondsLeft = IsSpeed ? StartingMoves : 0;

		Objectives = new Dictionary<ObjectiveType, Objective>();
		foreach (ObjectiveData data in level.Data.Objectives)
		{
			// These types never lock the solve button.
			if (data.Type == ObjectiveType.None || data.Type == ObjectiveType.CompletePhrase || data.Type == ObjectiveType.Moves || data.Type == ObjectiveType.DeadTile)
				continue;
			// A repeated type keeps only its first entry.
			if (Objectives.ContainsKey(data.Type))
				continue;
			Objective objective = new Objective(data.Type, data.Amount);
			if (objective.ClearAll)
				objective.Target = objective.Amount = level.Board.CountOnBoard(data.Type);
			// Nothing of it on the board: it holds no lock.
			if (objective.Target > 0)
				Objectives.Add(data.Type, objective);
		}
	}

	/// Sets how many of an objective are still to collect (the fire flies not yet lit).
	public void ForceSetObjectiveAmount(ObjectiveType type, int amount)
	{
		Objective objective;
		if (!Objectives.TryGetValue(type, out objective))
			return;
		// A negative amount counts as none left, which meets the objective.
		objective.Target = Mathf.Max(0, amount);
		ShowCount(objective);
		if (!objective.Complete)
			return;
		// Nothing left to collect: the objective is met; before the solve button is made it holds no lock.
		mLevel.DropItemManager.ObjectiveMet(type);
		if (mLevel.SolveButton != null)
			mLevel.SolveButton.ObjectiveComplete(type);
		else
			Objectives.Remove(type);
	}

	/// One of an objective was collected; the last one unlocks its lock on the solve button.
	public void ObjectiveCollected(ObjectiveType type)
	{
		Objective objective;
		if (!Objectives.TryGetValue(type, out objective) || objective.Complete)
			return;
		// Target counts down what is left; Amount keeps the original total.
		objective.Target--;
		ShowCount(objective);
		if (!objective.Complete)
			return;
		mLevel.DropItemManager.ObjectiveMet(type);
		if (mLevel.SolveButton != null)
			mLevel.SolveButton.ObjectiveComplete(type);
	}

	/// An objective's lock has broken open; with the last one the solve button shows.
	public void LockComplete(ObjectiveType type)
	{
		if (mLevel.SolveButton == null)
			return;
		mLevel.SolveButton.LockComplete(type);
		// mMatch3Met makes the reveal and signal happen once, even when further locks report in.
		if (mMatch3Met || !Match3ObjectivesComplete)
			return;
		mMatch3Met = true;
		mLevel.SolveButton.InitialSolveReveal();
		Signal.Send(SigType.Match3ObjectivesMet);
	}

	/// The score changed: the stars it reaches, and the earn-stars objective.
	public void ProcessStarAchievements()
	{
		mLevel.CurrentScore = mLevel.LevelScore.TotalScore;
		int stars = StarsFor(mLevel.CurrentScore);
		// Stars only rise; a lower score never takes one away.
		if (stars <= Stars)
			return;
		Stars = stars;
		mLevel.LevelScore.SetStars(stars);
		Signal.Send(SigType.StarReached, stars);
		Objective earn;
		if (Objectives.TryGetValue(ObjectiveType.EarnStars, out earn))
			while (!earn.Complete && earn.Amount - earn.Target < stars)
				ObjectiveCollected(ObjectiveType.EarnStars);
	}

	/// The stars a score earns: one per star goal reached (a level without goals: one for any score).
	public int StarsFor(int score)
	{
		return StarMap.StarsFor(mLevel.Data.StarGoals, score);
	}

	public void WinConditionMet()
	{
		LevelWon = true;
	}

	public bool AllWinConditionsMet()
	{
		return LevelWon;
	}

	/// A move was played; false when there was none left.
	public bool UseMove()
	{
		if (IsSpeed)
			return SecondsLeft > 0;
		if (MovesRemaining <= 0)
			return false;
		MovesRemaining--;
		return true;
	}

	/// Gives the level its starting moves (or time) again.
	public void FillMoves()
	{
		if (IsSpeed)
			SecondsLeft = StartingMoves;
		else
			MovesRemaining = StartingMoves;
	}

	/// A speed level's clock stops while a dialog is over the board.
	public void PauseGame()
	{
		mPaused = true;
	}

	public void ResumeGame()
	{
		mPaused = false;
	}

	public void RestartClock()
	{
		if (IsSpeed)
			SecondsLeft = StartingMoves;
	}

	/// Runs a speed level's clock; its end is the end of the moves (once the board is still).
	public void Tick(float deltaTime)
	{
		if (!IsSpeed || mPaused || mLevel.Solving || mLevel.LevelState != Level.kPlaying)
			return;
		mClock += deltaTime;
		// Only whole seconds are taken: 0.4 then 0.7 takes one second and carries 0.1.
		while (mClock >= 1f && SecondsLeft > 0)
		{
			mClock -= 1f;
			SecondsLeft--;
		}
		// Time past the end is not kept for seconds given again (FillMoves, RestartClock).
		if (SecondsLeft <= 0)
			mClock = 0f;
		// Runs every frame until the board is still; OutOfMoves then solves or fails, which stops
		// the ticking.
		if (SecondsLeft <= 0 && Game.Instance.BoardSettled)
			mLevel.OutOfMoves();
	}

	private float mClock;

	void ShowCount(Objective objective)
	{
		if (mLevel.SolveButton != null)
			mLevel.SolveButton.SetObjectiveQuantity(objective.Type, Mathf.Max(0, objective.Target));
	}
}
