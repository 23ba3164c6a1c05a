using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The board in play. The player swipes a tile into a neighbour; a swap that lines up three or
/// more tiles of a colour is a move (otherwise the tiles go back). Matched tiles are cleared
/// (scored, counted for their objectives, their letters found in the quote), obstacles next to a
/// match are hit, a match of more than three leaves a boosted tile, and a boosted tile cleared
/// goes off. Tiles then fall straight down (obstacles and holes stop them) and new ones drop in
/// from the top (or from a dispenser above); drop items that reach the bottom are collected. This
/// repeats until no match is left; a board without a possible move is shuffled.
/// </summary>
public partial class Layout
{
	private GameObject mRoot;
	private SpriteRenderer[] mSquares;
	private Color mBaseColor = new Color(0.85f, 0.85f, 0.85f);
	private Color mAltColor = new Color(0.75f, 0.75f, 0.75f);
	private Color mHighlightColor = Color.white;
	private List<GameTileType> mColors;
	private readonly Dictionary<int, Queue<GameTileType>> mDispensed = new Dictionary<int, Queue<GameTileType>>();
	private bool mInput;

	/// Rounds of matches in the move being worked (1 = the player's own match).
	public int MatchRunCount { get; private set; }

	#region Build

	/// Lays out the level's squares and obstacles, centred in the game camera's view.
	public void Build(LevelData data)
	{
		mRoot = new GameObject("Board");
		Game.Instance.AddRemoveableObject(mRoot);
		Grid.SquareDimensions = Vector2.one;
		Grid.Origin = new Vector3(-(Grid.Width - 1) * 0.5f, (Grid.Height - 1) * 0.5f - 1f, 0f);

		mColors = new List<GameTileType>();
		foreach (SpawnData spawn in data.SpawnTiles)
			if (spawn.Active && spawn.Weight > 0 && Game.Instance.Tiles.IsColor(spawn.Type) && !mColors.Contains(spawn.Type))
				mColors.Add(spawn.Type);
		if (mColors.Count < 3)
			mColors = Game.Instance.Tiles.GetColors.ConvertAll(c => c.Type).FindAll(t => t != GameTileType.Pink);

		mSquares = new SpriteRenderer[Grid.Size];
		for (int i = 0; i < Grid.Size; i++)
		{
			GameTileData square = i < data.Grid.Count ? data.Grid[i] : new GameTileData();
			BoardTileType board = square.Board == BoardTileType.None || square.Board == BoardTileType.Slick ? BoardTileType.Normal : square.Board;
			Grid.SetBoardAt(i, board);
			if (board == BoardTileType.Empty)
				continue;
			GameObject back = ResourceManager.Create("BoardSquare", Grid.GetPositionOf(i));
			back.transform.SetParent(mRoot.transform, true);
			mSquares[i] = back.GetComponent<SpriteRenderer>();
			if (board != BoardTileType.Normal)
				CreateObstacle(board, i, square);
		}
		SetColors(mBaseColor, mAltColor, mHighlightColor);
	}

	ObstacleTile CreateObstacle(BoardTileType type, int index, GameTileData data)
	{
		string prefab = type == BoardTileType.FireFly ? "FireFlyObstacle" : type == BoardTileType.Dispenser ? "DispenserObstacle"
			: type == BoardTileType.Consumer ? "ConsumerObstacle" : "ObstacleTile";
		GameObject go = ResourceManager.Create(prefab, Grid.GetPositionOf(index));
		go.transform.SetParent(mRoot.transform, true);
		ObstacleTile obstacle = go.GetComponent<ObstacleTile>();
		obstacle.Setup(type, index, data);
		Grid.SetObstacleTileAt(index, obstacle);
		return obstacle;
	}

	/// How many pieces of an objective's kind the board holds (a clear-all objective's amount).
	public int CountOnBoard(ObjectiveType type)
	{
		int count = 0;
		for (int i = 0; i < Grid.Size; i++)
		{
			ObstacleTile obstacle = Grid.GetObstacleTileAt(i);
			if (obstacle != null && obstacle.Objective == type)
				count++;
			GameTile tile = Grid.GetGameTileAt(i);
			if (tile != null && GameUtils.GetObjectiveTypeFromGameTile(tile.Type) == type)
				count++;
		}
		return count;
	}

	/// Puts the level's first tiles on the board: those the level data sets, and random colours
	/// that make no match, with at least one move to play.
	public void Fill()
	{
		LevelData data = Globals.Level.Data;
		for (int i = 0; i < Grid.Size; i++)
		{
			if (!TakesTile(i))
				continue;
			GameTileData square = i < data.Grid.Count ? data.Grid[i] : new GameTileData();
			GameTileType type = square.Tile;
			if (square.Rand || type == GameTileType.None || type == GameTileType.ColorLetter)
				type = PickStartColor(i);
			GameTile tile = CreateTile(type, square.Boost == BoostType.Letter ? BoostType.Letter : square.Boost, i);
			tile.Locked = square.Locked;
			LetterType preset = Utils.ParseEnum<LetterType>(square.Letter, true);
			if (preset != LetterType.None)
				tile.SetLetter(preset);
			else if (square.Boost == BoostType.Letter)
				Globals.Level.LetterManager.AssignLetterToTile(tile, DistributionListType.Color);
		}
		Globals.Level.DropItemManager.SetInitialCounts();
		if (!HasPossibleMove())
			Shuffle();
	}

	GameTileType PickStartColor(int index)
	{
		List<GameTileType> colors = new List<GameTileType>(mColors);
		int col = Grid.GetColOfIndex(index);
		int row = Grid.GetRowOfIndex(index);
		if (col >= 2 && TypeAt(index - 1) == TypeAt(index - 2))
			colors.Remove(TypeAt(index - 1));
		if (row >= 2 && TypeAt(index - Grid.Width) == TypeAt(index - 2 * Grid.Width))
			colors.Remove(TypeAt(index - Grid.Width));
		if (colors.Count == 0)
			colors = mColors;
		return colors[Random.Range(0, colors.Count)];
	}

	// A square a tile can sit in: on the board, not a hole, not blocked by an obstacle.
	bool TakesTile(int index)
	{
		if (!Grid.IsPlayable(index))
			return false;
		ObstacleTile obstacle = Grid.GetObstacleTileAt(index);
		return obstacle == null || obstacle.HoldsTile;
	}

	GameTileType TypeAt(int index)
	{
		GameTile tile = Grid.GetGameTileAt(index);
		return tile == null ? GameTileType.None : tile.Type;
	}

	GameTile CreateTile(GameTileType type, BoostType boost, int index)
	{
		GameObject go = ResourceManager.Create("GameTile");
		GameTile tile = go.GetComponent<GameTile>();
		Grid.SetGameTileAt(index, tile);
		tile.Setup(type, boost, index);
		return tile;
	}

	void RemoveTile(int index)
	{
		GameTile tile = Grid.GetGameTileAt(index);
		if (tile == null)
			return;
		Grid.SetGameTileAt(index, null);
		tile.SetLetter(LetterType.None);
		ResourceManager.Destroy(tile.gameObject, "GameTile");
	}

	#endregion

	#region Look

	/// The board's square colours: alternating base and alt, highlight for highlighted squares.
	public void SetColors(Color baseColor, Color altColor, Color highlight)
	{
		mBaseColor = baseColor;
		mAltColor = altColor;
		mHighlightColor = highlight;
		UnhighlightAllTiles();
	}

	public void UnhighlightAllTiles()
	{
		if (mSquares == null)
			return;
		for (int i = 0; i < mSquares.Length; i++)
			if (mSquares[i] != null)
				mSquares[i].color = (Grid.GetColOfIndex(i) + Grid.GetRowOfIndex(i)) % 2 == 0 ? mBaseColor : mAltColor;
	}

	/// Height of the board in world units.
	public float GetBoardHeight()
	{
		return Grid.Height * Grid.SquareDimensions.y * InnerGridScale;
	}

	#endregion

	#region Input

	public void StartInput()
	{
		if (mInput)
			return;
		mInput = true;
		Signal.AddListener<Vector2, Vector2>(SigType.Swipe, HandleSwipe, true);
		Signal.AddListener<Vector2>(SigType.TouchDown, HandleTouchDown, true);
		Signal.AddListener<Vector2>(SigType.Click, HandleClick, true);
		Signal.AddListener(SigType.NoMoves, Shuffle, true);
	}

	public void StopInput()
	{
		mInput = false;
		Signal.RemoveListener<Vector2, Vector2>(SigType.Swipe, HandleSwipe);
		Signal.RemoveListener<Vector2>(SigType.TouchDown, HandleTouchDown);
		Signal.RemoveListener<Vector2>(SigType.Click, HandleClick);
		Signal.RemoveListener(SigType.NoMoves, Shuffle);
	}

	// A swipe from a screen point: the tile under it moves that way.
	void HandleSwipe(Vector2 screenPos, Vector2 screenDir)
	{
		Vector2 dir = Utils.GetNormalizedDirectionFromVector(screenDir);
		int index = Grid.GetIndexAt(CameraManager.Instance.ScreenToWorldPos(screenPos, "Game"));
		if (index < 0 || dir == Vector2.zero)
			return;
		TrySwap(index, new Direction((int)dir.x, -(int)dir.y));
	}

	// A touch on the solve button presses it; letting go on it (a click) releases it.
	void HandleTouchDown(Vector2 screenPos)
	{
		SolveButtonController button = Globals.Level.SolveButton;
		if (button != null && button.InsideButtonBounds(CameraManager.Instance.ScreenToWorldPos(screenPos, "Game")))
			button.HandlePress();
	}

	void HandleClick(Vector2 screenPos)
	{
		SolveButtonController button = Globals.Level.SolveButton;
		if (button != null)
			button.HandleRelease(CameraManager.Instance.ScreenToWorldPos(screenPos, "Game"));
	}

	#endregion

	#region Moves

	/// The player moves the tile in a square one square over; false when that is no move (the
	/// tiles go back, or cannot move at all).
	public bool TrySwap(int index, Direction direction)
	{
		Level level = Globals.Level;
		int target = Grid.GetIndexRelativeTo(index, direction);
		if (level.LevelState != Level.kPlaying || level.Solving || !Game.Instance.BoardSettled || level.Goals.OutOfMoves)
			return false;
		if (target < 0 || !Movable(index) || !Movable(target))
			return false;

		Swap(index, target);
		if (FindMatches(index, target).Count == 0)
		{
			Swap(index, target);
			return false;
		}

		Swap(index, target);
		GameTile a = Grid.GetGameTileAt(index);
		GameTile b = Grid.GetGameTileAt(target);
		level.Goals.UseMove();
		level.LevelScore.LogMove(new Move(a.Type, b.Type, index, target));
		level.DropItemManager.HandleMove();

		ActionGroup group = Game.Instance.TileActions.CreateGroup("Move");
		group.AddActionSetToBack("Swap").AddAction(new TileAction("Swap", index, step => { Swap(index, target); step.End(); }));
		group.AddActionSetToBack("Resolve").AddAction(new TileAction("Resolve", target, step => { Resolve(index, target); step.End(); }));
		group.SetCallback(level.MoveSettled);
		group.Play();
		return true;
	}

	bool Movable(int index)
	{
		GameTile tile = Grid.GetGameTileAt(index);
		return tile != null && !tile.Trapped && !Grid.IsLockedOrBlocked(index);
	}

	void Swap(int a, int b)
	{
		GameTile ta = Grid.GetGameTileAt(a);
		GameTile tb = Grid.GetGameTileAt(b);
		Grid.SetGameTileAt(a, tb);
		Grid.SetGameTileAt(b, ta);
		if (ta != null)
			ta.MoveTo(b);
		if (tb != null)
			tb.MoveTo(a);
	}

	// Matches, clears and falls until the board is still.
	void Resolve(int swapA, int swapB)
	{
		MatchRunCount = 0;
		List<MatchGroup> groups = FindMatches(swapA, swapB);
		while (groups.Count > 0)
		{
			MatchRunCount++;
			ClearGroups(groups);
			do
				Cascade();
			while (CollectDropItems());
			groups = FindMatches(-1, -1);
		}
		if (Globals.Level.LevelState == Level.kPlaying && !HasPossibleMove())
			Shuffle();
	}

	#endregion

	#region Matching

	GameTileType MatchColor(int index)
	{
		GameTile tile = Grid.GetGameTileAt(index);
		return tile != null && tile.IsColorTile ? tile.Type : GameTileType.None;
	}

	/// The groups of matched tiles on the board; a group's boosted tile goes where the player's
	/// swap put a tile (swapA, swapB; -1 for a cascade), or where its rows cross.
	List<MatchGroup> FindMatches(int swapA, int swapB)
	{
		List<List<int>> runs = new List<List<int>>();
		List<bool> horizontal = new List<bool>();
		for (int pass = 0; pass < 2; pass++)
		{
			bool across = pass == 0;
			int lines = across ? Grid.Height : Grid.Width;
			int length = across ? Grid.Width : Grid.Height;
			for (int line = 0; line < lines; line++)
			{
				List<int> run = new List<int>();
				GameTileType color = GameTileType.None;
				for (int k = 0; k <= length; k++)
				{
					int index = k == length ? -1 : (across ? line * Grid.Width + k : k * Grid.Width + line);
					GameTileType c = index < 0 ? GameTileType.None : MatchColor(index);
					if (c != GameTileType.None && c == color)
					{
						run.Add(index);
						continue;
					}
					if (run.Count >= 3)
					{
						runs.Add(run);
						horizontal.Add(across);
					}
					run = new List<int>();
					color = c;
					if (index >= 0)
						run.Add(index);
				}
			}
		}

		// Runs that share a tile are one group.
		List<MatchGroup> groups = new List<MatchGroup>();
		List<List<int>> groupRuns = new List<List<int>>();
		int[] groupOf = new int[Grid.Size];
		for (int i = 0; i < groupOf.Length; i++)
			groupOf[i] = -1;
		for (int r = 0; r < runs.Count; r++)
		{
			int found = -1;
			foreach (int index in runs[r])
				if (groupOf[index] >= 0)
					found = groupOf[index];
			if (found < 0)
			{
				found = groups.Count;
				groups.Add(new MatchGroup(MatchColor(runs[r][0])));
				groupRuns.Add(new List<int>());
			}
			groupRuns[found].Add(r);
			foreach (int index in runs[r])
			{
				if (groupOf[index] < 0)
					groups[found].Indices.Add(index);
				groupOf[index] = found;
			}
		}

		for (int g = 0; g < groups.Count; g++)
			AddAward(groups[g], groupRuns[g].ConvertAll(r => runs[r]), groupRuns[g].ConvertAll(r => horizontal[r]), swapA, swapB);
		return groups;
	}

	void AddAward(MatchGroup group, List<List<int>> runs, List<bool> horizontal, int swapA, int swapB)
	{
		if (group.Indices.Count < 4)
			return;
		MatchType type;
		int at = group.Indices.Contains(swapA) ? swapA : group.Indices.Contains(swapB) ? swapB : -1;
		int longest = 0;
		bool longestAcross = true;
		for (int r = 0; r < runs.Count; r++)
			if (runs[r].Count > longest)
			{
				longest = runs[r].Count;
				longestAcross = horizontal[r];
			}
		if (longest >= 5)
			type = longestAcross ? MatchType.HFive : MatchType.VFive;
		else if (runs.Count == 1)
			type = longestAcross ? MatchType.HFour : MatchType.VFour;
		else
		{
			// Crossing rows: an L when they meet at the ends of both, a T otherwise.
			int cross = runs[0].Find(i => runs[1].Contains(i));
			bool endOfBoth = (runs[0][0] == cross || runs[0][runs[0].Count - 1] == cross) && (runs[1][0] == cross || runs[1][runs[1].Count - 1] == cross);
			type = endOfBoth ? MatchType.ShapeL : (horizontal[0] ? MatchType.HorzT : MatchType.VertT);
			if (at < 0)
				at = cross;
		}
		if (at < 0)
			at = group.Indices[group.Indices.Count / 2];
		group.Awards.Add(new MatchGroup.Award(at, GameUtils.MatchToBoost(type)));
	}

	#endregion

	#region Clearing

	void ClearGroups(List<MatchGroup> groups)
	{
		Level level = Globals.Level;
		List<int> clear = new List<int>();
		HashSet<ObstacleTile> hit = new HashSet<ObstacleTile>();
		foreach (MatchGroup group in groups)
		{
			level.LevelScore.ScoreMatch(group);
			HashSet<ObstacleTile> groupHit = new HashSet<ObstacleTile>();
			foreach (int index in group.Indices)
			{
				if (!clear.Contains(index))
					clear.Add(index);
				for (int d = 0; d < GameConstants.NumOrthogonalDirections; d++)
				{
					ObstacleTile next = Grid.GetObstacleTileAt(Grid.GetIndexRelativeTo(index, new Direction(d)));
					if (next != null)
						groupHit.Add(next);
				}
				ObstacleTile holder = Grid.GetObstacleTileAt(index);
				if (holder != null)
					groupHit.Add(holder);
			}
			hit.UnionWith(groupHit);
		}

		// Boosted tiles among them go off, and may set off more.
		for (int k = 0; k < clear.Count; k++)
		{
			GameTile tile = Grid.GetGameTileAt(clear[k]);
			if (tile == null || !tile.IsBoosted)
				continue;
			Boost boost = FireBoost(tile);
			foreach (int index in boost.Indices)
				if (!clear.Contains(index) && Grid.GetGameTileAt(index) != null)
				{
					clear.Add(index);
					boost.StarDustCount++;
				}
			Signal.Send(SigType.Boost, boost);
		}

		foreach (ObstacleTile obstacle in hit)
			HitObstacle(obstacle);
		foreach (int index in clear)
			ClearTile(index);
		TallyDispensers(clear.Count);

		foreach (MatchGroup group in groups)
			foreach (MatchGroup.Award award in group.Awards)
				if (Grid.GetGameTileAt(award.Index) == null && TakesTile(award.Index))
					CreateTile(group.Type, award.Boost, award.Index);
	}

	Boost FireBoost(GameTile tile)
	{
		Boost boost = new Boost(tile.Boost, tile.Index);
		int col = Grid.GetColOfIndex(tile.Index);
		int row = Grid.GetRowOfIndex(tile.Index);
		for (int i = 0; i < Grid.Size; i++)
		{
			int c = Grid.GetColOfIndex(i);
			int r = Grid.GetRowOfIndex(i);
			bool inRow = r == row;
			bool inCol = c == col;
			bool take;
			switch (tile.Boost)
			{
				case BoostType.Horz: take = inRow; break;
				case BoostType.Vert: take = inCol; break;
				case BoostType.Cross: take = inRow || inCol; break;
				case BoostType.Bomb: take = Mathf.Abs(c - col) <= 1 && Mathf.Abs(r - row) <= 1; break;
				case BoostType.ColorPurge: take = TypeAt(i) == tile.Type; break;
				case BoostType.Bonus: take = i == tile.Index; break;
				default: take = false; break;
			}
			if (take && i != tile.Index)
				boost.Indices.Add(i);
		}
		return boost;
	}

	// A hit obstacle cleared off counts for its objective.
	void HitObstacle(ObstacleTile obstacle)
	{
		if (obstacle == null || !obstacle.Hit())
			return;
		CollectObjective(obstacle.Objective, obstacle.transform.position);
		DestroyObstacle(obstacle);
	}

	void ClearTile(int index)
	{
		Level level = Globals.Level;
		GameTile tile = Grid.GetGameTileAt(index);
		if (tile == null)
			return;
		CollectObjective(GameUtils.GetObjectiveTypeFromGameTile(tile.Type), tile.transform.position);
		level.DropItemManager.RemoveTile(tile);
		LetterType letter = tile.Letter;
		if (letter != LetterType.None)
		{
			level.LetterManager.CollectLetterTile(tile);
			level.CollectLetter(letter);
		}
		RemoveTile(index);
	}

	/// A piece of an objective was collected: its spark flies to the objective's lock.
	void CollectObjective(ObjectiveType type, Vector3 from)
	{
		if (type == ObjectiveType.None || !Globals.Level.Goals.Objectives.ContainsKey(type))
			return;
		GameObject spark = ResourceManager.Create("FX_ObjectiveSpark", from);
		ObjectiveCollectionHandler handler = spark.GetComponent<ObjectiveCollectionHandler>();
		if (handler == null)
		{
			Object.Destroy(spark);
			Globals.Level.Goals.ObjectiveCollected(type);
			return;
		}
		// The board is not settled while the spark flies.
		ActionGroup group = Game.Instance.TileActions.CreateGroup("Collect");
		group.AddActionSetToBack("Spark").AddAction(new TileAction("Spark", -1, step => handler.Activate(type, step.End)));
		group.Play();
	}

	/// Takes an obstacle off the board; its square takes tiles again.
	public void DestroyObstacle(ObstacleTile obstacle)
	{
		if (obstacle == null)
			return;
		if (Grid.GetObstacleTileAt(obstacle.Index) == obstacle)
			Grid.SetObstacleTileAt(obstacle.Index, null);
		Object.Destroy(obstacle.gameObject);
	}

	/// Every fire fly is lit: each is collected for the objective.
	public void CollectFireFlies(List<int> fireFlies)
	{
		ActionGroup group = Game.Instance.TileActions.CreateGroup("CollectFireFlies");
		ActionSet set = group.AddActionSetToBack("Collect");
		foreach (int index in fireFlies)
		{
			FireFlyObstacle fly = Grid.GetObstacleTileAt(index) as FireFlyObstacle;
			if (fly != null)
				set.AddAction(new FireFlyCollectAction(fly));
		}
		group.AddActionSetToBack("Refill").AddAction(new TileAction("Refill", -1, step =>
		{
			do
				Cascade();
			while (CollectDropItems());
			Resolve(-1, -1);
			step.End();
		}));
		group.SetCallback(Globals.Level.MoveSettled);
		group.Play();
	}

	void TallyDispensers(int cleared)
	{
		for (int i = 0; i < Grid.Size; i++)
		{
			DispenserObstacle dispenser = Grid.GetObstacleTileAt(i) as DispenserObstacle;
			if (dispenser == null)
				continue;
			int payload = dispenser.TallyTiles(cleared);
			if (payload <= 0 || dispenser.PayloadTile == GameTileType.None)
				continue;
			if (!mDispensed.ContainsKey(i))
				mDispensed[i] = new Queue<GameTileType>();
			for (int k = 0; k < payload; k++)
			{
				mDispensed[i].Enqueue(dispenser.PayloadTile);
				Globals.Level.DropItemManager.TallyDispenserPayload();
			}
		}
	}

	/// Drop items that reached the bottom are collected; true when there were any.
	bool CollectDropItems()
	{
		bool collected = false;
		for (int i = 0; i < Grid.Size; i++)
		{
			GameTile tile = Grid.GetGameTileAt(i);
			if (tile == null || (tile.Type != GameTileType.Item && tile.Type != GameTileType.ItemStrong && tile.Type != GameTileType.SeedDrop))
				continue;
			int below = Grid.GetIndexRelativeTo(i, Direction.down);
			if (below >= 0 && TakesTile(below))
				continue;
			ClearTile(i);
			collected = true;
		}
		return collected;
	}

	/// A plain colour tile (no letter, no boost) takes a boost; false when there is none to take it.
	public bool PlaceBoost(BoostType boost)
	{
		List<int> plain = new List<int>();
		for (int i = 0; i < Grid.Size; i++)
		{
			GameTile tile = Grid.GetGameTileAt(i);
			if (tile != null && tile.IsColorTile && !tile.IsBoosted && tile.Letter == LetterType.None && Movable(i))
				plain.Add(i);
		}
		if (plain.Count == 0)
			return false;
		GameTile chosen = Grid.GetGameTileAt(plain[Random.Range(0, plain.Count)]);
		chosen.Boost = boost;
		chosen.SetSprite();
		return true;
	}

	/// The won level's boosted tiles go off, one after another, for their points.
	public void FireRemainingBoosts()
	{
		for (int i = 0; i < Grid.Size; i++)
		{
			GameTile tile = Grid.GetGameTileAt(i);
			if (tile == null || !tile.IsBoosted)
				continue;
			MatchGroup single = new MatchGroup(tile.Type);
			single.Indices.Add(i);
			ClearGroups(new List<MatchGroup> { single });
			do
				Cascade();
			while (CollectDropItems());
		}
	}

	#endregion

	#region Falling

	/// Tiles fall into the empty squares below them and new tiles fill the tops, worked out on a
	/// scratch grid first. A run of squares is fed by its column's spawner when only holes lie
	/// above it, by the dispenser over it, and otherwise by tiles beside its top sliding down into it.
	void Cascade()
	{
		ScratchGrid scratch = new ScratchGrid();
		for (int i = 0; i < Grid.Size; i++)
		{
			ScratchTile st = scratch.GetTileAt(i);
			if (!Grid.IsPlayable(i))
				st.Board = BoardTileType.Empty;
			else if (Grid.GetObstacleTileAt(i) != null && Grid.GetObstacleTileAt(i).HoldsTile && st.Tile == GameTileType.None)
				st.Board = BoardTileType.Normal;
		}

		List<KeyValuePair<int, GameTileType>> spawns = new List<KeyValuePair<int, GameTileType>>();
		do
			Fall(scratch, spawns);
		while (SlideIn(scratch));

		// Moved tiles take their new squares; new tiles are made.
		GameTile[] before = new GameTile[Grid.Size];
		Dictionary<int, int> squareOf = new Dictionary<int, int>();
		for (int i = 0; i < Grid.Size; i++)
		{
			squareOf[scratch.GetTileAt(i).Id] = i;
			before[i] = Grid.GetGameTileAt(i);
			if (!(Grid.GetObstacleTileAt(i) != null && Grid.GetObstacleTileAt(i).HoldsTile))
				Grid.SetGameTileAt(i, null);
		}
		for (int i = 0; i < Grid.Size; i++)
		{
			ScratchTile st = scratch.GetTileAt(i);
			if (st.Id >= 0 && st.Id < Grid.Size && st.Id != i && before[st.Id] != null && st.Tile != GameTileType.None)
			{
				Grid.SetGameTileAt(i, before[st.Id]);
				before[st.Id].MoveTo(i);
			}
			else if (st.Id == i && before[i] != null && st.Tile != GameTileType.None)
				Grid.SetGameTileAt(i, before[i]);
		}

		List<GameTileType> drops = Globals.Level.DropItemManager.GetItemsToDrop(spawns.FindAll(s => s.Value == GameTileType.None).Count);
		foreach (KeyValuePair<int, GameTileType> spawn in spawns)
		{
			GameTileType type = spawn.Value;
			if (type == GameTileType.None && drops.Count > 0)
			{
				type = drops[0];
				drops.RemoveAt(0);
			}
			if (type == GameTileType.None || type == GameTileType.ColorLetter)
				type = mColors[Random.Range(0, mColors.Count)];
			GameTile tile = CreateTile(type, BoostType.Normal, squareOf[spawn.Key]);
			if (tile.IsColorTile && Globals.Level.DropItemManager.CheckSpawnColorLetter())
				Globals.Level.LetterManager.AssignLetterToTile(tile, DistributionListType.Color);
		}
	}

	// Each column's runs of open squares: their tiles fall to the bottom, and a fed run fills up.
	void Fall(ScratchGrid scratch, List<KeyValuePair<int, GameTileType>> spawns)
	{
		for (int col = 0; col < Grid.Width; col++)
		{
			int bottom = Grid.Height - 1;
			while (bottom >= 0)
			{
				// A run of open squares, from its bottom up to a blocker or the top.
				int top = bottom;
				while (top >= 0 && Open(scratch, top * Grid.Width + col))
					top--;
				if (top < bottom)
				{
					int write = bottom;
					for (int row = bottom; row > top; row--)
					{
						int from = row * Grid.Width + col;
						ScratchTile st = scratch.GetTileAt(from);
						if (st.Tile == GameTileType.None)
							continue;
						int to = write * Grid.Width + col;
						if (to != from)
							scratch.MoveTile(from, to);
						write--;
					}
					int above = top;
					while (above >= 0 && !Grid.IsPlayable(above * Grid.Width + col))
						above--;
					int feeder = above < 0 ? -1 : top * Grid.Width + col;
					bool fed = above < 0 ? Globals.Level.Data.IsSpawnerAt(col) : mDispensed.ContainsKey(feeder);
					for (int row = write; row > top && fed; row--)
					{
						int square = row * Grid.Width + col;
						GameTileType type = GameTileType.None;
						if (feeder >= 0)
						{
							if (mDispensed[feeder].Count == 0)
								break;
							type = mDispensed[feeder].Dequeue();
						}
						// A new tile's colour is picked once it has landed: till then it holds its square.
						int id = scratch.GetNextId();
						scratch.PlaceTile(type == GameTileType.None ? GameTileType.ColorLetter : type, square, id);
						spawns.Add(new KeyValuePair<int, GameTileType>(id, type));
					}
				}
				bottom = top - 1;
			}
		}
	}

	// A square left empty under a blocker or a hole takes the tile beside its top, one down
	// diagonally (the left one first); true when a tile slid.
	bool SlideIn(ScratchGrid scratch)
	{
		bool slid = false;
		for (int i = Grid.Size - 1; i >= Grid.Width; i--)
		{
			if (!Open(scratch, i) || scratch.GetTileAt(i).Tile != GameTileType.None)
				continue;
			int col = Grid.GetColOfIndex(i);
			foreach (int from in new[] { col > 0 ? i - Grid.Width - 1 : -1, col < Grid.Width - 1 ? i - Grid.Width + 1 : -1 })
				if (from >= 0 && Open(scratch, from) && scratch.GetTileAt(from).Tile != GameTileType.None)
				{
					scratch.MoveTile(from, i);
					slid = true;
					break;
				}
		}
		return slid;
	}

	// A square tiles fall through: on the board with no obstacle, and no fixed tile in it.
	static bool Open(ScratchGrid scratch, int index)
	{
		ScratchTile st = scratch.GetTileAt(index);
		return st.Board == BoardTileType.Normal && !st.Locked;
	}

	#endregion

	#region Shuffle

	/// Some swap of two neighbouring tiles would match.
	public bool HasPossibleMove()
	{
		int index;
		Direction direction;
		return FindPossibleMove(out index, out direction);
	}

	/// A swap of two neighbouring tiles that would match: the square of one and the way it moves.
	public bool FindPossibleMove(out int index, out Direction direction)
	{
		for (index = 0; index < Grid.Size; index++)
		{
			if (!Movable(index))
				continue;
			foreach (Direction d in new[] { Direction.right, Direction.down })
			{
				int j = Grid.GetIndexRelativeTo(index, d);
				if (j < 0 || !Movable(j))
					continue;
				Swap(index, j);
				bool match = MatchesAt(index) || MatchesAt(j);
				Swap(index, j);
				direction = d;
				if (match)
					return true;
			}
		}
		direction = Direction.right;
		return false;
	}

	bool MatchesAt(int index)
	{
		GameTileType color = MatchColor(index);
		if (color == GameTileType.None)
			return false;
		int col = Grid.GetColOfIndex(index);
		int row = Grid.GetRowOfIndex(index);
		int across = 1, down = 1;
		for (int c = col - 1; c >= 0 && MatchColor(row * Grid.Width + c) == color; c--) across++;
		for (int c = col + 1; c < Grid.Width && MatchColor(row * Grid.Width + c) == color; c++) across++;
		for (int r = row - 1; r >= 0 && MatchColor(r * Grid.Width + col) == color; r--) down++;
		for (int r = row + 1; r < Grid.Height && MatchColor(r * Grid.Width + col) == color; r++) down++;
		return across >= 3 || down >= 3;
	}

	/// Moves the free tiles around until the board has no match and a move to play.
	public void Shuffle()
	{
		List<int> squares = new List<int>();
		for (int i = 0; i < Grid.Size; i++)
			if (Movable(i))
				squares.Add(i);
		for (int attempt = 0; attempt < 100; attempt++)
		{
			for (int k = squares.Count - 1; k > 0; k--)
				Swap(squares[k], squares[Random.Range(0, k + 1)]);
			if (FindMatches(-1, -1).Count == 0 && HasPossibleMove())
				return;
		}
		// No order of these tiles works: new colours for them.
		foreach (int i in squares)
		{
			GameTile tile = Grid.GetGameTileAt(i);
			if (tile.IsColorTile)
			{
				tile.Type = PickStartColor(i);
				tile.SetSprite();
			}
		}
	}

	#endregion

	/// Takes the board off the screen; its tiles go back to their pool.
	public void Clear()
	{
		StopInput();
		for (int i = 0; i < Grid.Size; i++)
		{
			RemoveTile(i);
			DestroyObstacle(Grid.GetObstacleTileAt(i));
		}
		mDispensed.Clear();
		if (mRoot != null)
			Object.Destroy(mRoot);
	}
}
