// Stand-ins, until the branches meet, for what level play (Game.LevelPlay.cs, Level.LevelPlay.cs,
// LevelGoals.LevelPlay.cs, Phrase.LevelPlay.cs, TileManager.cs, GameHudController.cs) and the map
// (Game.Map.cs, EpisodeManager.Map.cs, TutorialManager.Map.cs) write in their own files with the
// same signatures. The tools call them; delete this file once those are merged.
using System;
using System.Collections.Generic;

public partial class Game
{
	private TileManager mTiles;

	public TileManager Tiles
	{
		get
		{
			if (mTiles == null)
				mTiles = new TileManager();
			return mTiles;
		}
	}

	public List<Chapter> ChapterList
	{
		get { return Progress.Chapters; }
	}

	public void UnlockAllLevels()
	{
		GameUtils.UnlockAllLevels();
	}

	public void StartNormalLevel(int sequenceIndex)
	{
		if (sequenceIndex < 0 || sequenceIndex >= LevelSequence.Count)
			return;
		long id = LevelSequence[sequenceIndex];
		LevelData data = FullLevelsData.LevelsList.Find(l => l.ID == id);
		if (data != null)
			StartLevel(data, LevelSource.Normal, null);
	}

	public void ExitToMain()
	{
		CurrentLevel = null;
		CurrentState = GameState.Map;
	}

	// Level play runs SequenceManager's level init sequence here; until then the level is only
	// made the one in play.
	private void StartLevel(LevelData data, LevelSource source, Action onInitialized)
	{
		CurrentLevel = new Level(data, source);
		CurrentState = GameState.Level;
	}
}

public class TileManager
{
	public class TileInfo
	{
		public GameTileType Type;

		public TileInfo(GameTileType type)
		{
			Type = type;
		}
	}

	private readonly List<TileInfo> mColors = new List<TileInfo>
	{
		new TileInfo(GameTileType.Red), new TileInfo(GameTileType.Yellow), new TileInfo(GameTileType.Green),
		new TileInfo(GameTileType.Blue), new TileInfo(GameTileType.Purple), new TileInfo(GameTileType.Pink)
	};

	public List<TileInfo> GetColors
	{
		get { return mColors; }
	}

	public bool IsColor(GameTileType type)
	{
		return mColors.Exists(c => c.Type == type);
	}
}

public partial class Level
{
	public string LevelState
	{
		get { return "Stopped"; }
	}
}

public partial class LevelGoals
{
	public void FillMoves()
	{
		if (Globals.Level != null && Globals.Level.Data.GamePlay != null)
			MovesRemaining = Globals.Level.Data.GamePlay.Moves;
	}
}

public partial class EpisodeManager
{
	public void ParseCurrentAndUpcoming()
	{
		StartUp();
	}

	public void BeatAllLevels()
	{
	}
}

public partial class Phrase
{
	public bool IsInPhrase(LetterType letter)
	{
		return Data != null && Data.Phrase != null && Data.Phrase.ToUpperInvariant().IndexOf(letter.ToString()) >= 0;
	}

	public bool IsAvailable(LetterType letter)
	{
		return IsInPhrase(letter);
	}

	public bool IsUntried(LetterType letter)
	{
		return true;
	}

	public List<LetterType> GetPlayableLetters()
	{
		List<LetterType> letters = new List<LetterType>();
		for (char c = 'A'; c <= 'Z'; c++)
			letters.Add((LetterType)Enum.Parse(typeof(LetterType), c.ToString()));
		return letters;
	}
}

public class GameHudController : DialogController
{
	public void InGameTileEditor()
	{
		DialogManager.Instance.Show("TileEditorDialog");
	}
}

public partial class TutorialManager
{
	public void SaveUsedTutorials(bool reset)
	{
	}

	public void RefreshTutorials()
	{
	}
}
