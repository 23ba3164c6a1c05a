/*
 * Static helpers for a game with a tile board, objectives, boosters and a phrase to solve. Most
 * members are lookup tables written as switches: they map tile, dispense, power-up, purchase-id,
 * match and theme enums to one another, or to sprite, sound, scene and display names. Many of them
 * log an error and fall back to None or an empty string for an unlisted value. The only shared
 * state is the pair of tile-to-objective dictionaries: Initialize fills them and the two
 * GetObjectiveType lookups read them, so Initialize has to run first. Other helpers handle board
 * geometry, version strings, editor data and progress, reading singletons such as Game.Instance,
 * Globals.Grid, CameraManager.Instance and LevelEditor.Instance, which must already exist when
 * they are called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Static class, so its two dictionaries live for the whole app domain and every caller shares
/// them.
/// </summary>
public static class GameUtils
{
    /// <summary>
    /// Map BoardTile to ObjectiveTypes
    /// Used for editor features to smartly add objectives to be completed as a board tile is added to the game
    /// </summary>
	private static Dictionary<GameTileType, ObjectiveType> GameTileToObjective = new Dictionary<GameTileType, ObjectiveType>();
	/// <summary>
	/// Like the game-tile table above, this starts empty and is filled only by Initialize. Until
	/// then both GetObjectiveType lookups return ObjectiveType.None for every input.
	/// </summary>
	private static Dictionary<BoardTileType, ObjectiveType> BoardTileToObjective = new Dictionary<BoardTileType, ObjectiveType>();

    /// <summary>
    /// Has to be called by StaticManager otherwise we get:
    /// NullReferenceException: A null value was found where an object instance was required.
    /// GameUtils.Initialize()
    /// </summary>
    public static void Initialize()
    {
		//For Flowers n seeds / Pollen
		GameTileToObjective.Add(GameTileType.Blue, ObjectiveType.CollectBlue);
		// Initialize must run exactly once. Dictionary.Add throws ArgumentException for a key that
		// is already present, so a second call stops at the first Add (Blue) and the tables keep
		// their first contents.
		GameTileToObjective.Add(GameTileType.Green, ObjectiveType.CollectGreen);
		GameTileToObjective.Add(GameTileType.Pink, ObjectiveType.CollectPink);
		GameTileToObjective.Add(GameTileType.Purple, ObjectiveType.CollectPurple);
		GameTileToObjective.Add(GameTileType.Red, ObjectiveType.CollectRed);
		GameTileToObjective.Add(GameTileType.Yellow, ObjectiveType.CollectYellow);
		// Item maps to DropLetter, ItemStrong to StrongDropLetter and SeedDrop to DropSeeds. A
		// GameTileType not added here, such as Water or Cactus, gets ObjectiveType.None from
		// GetObjectiveTypeFromGameTile.
		GameTileToObjective.Add(GameTileType.Item, ObjectiveType.DropLetter);
		GameTileToObjective.Add(GameTileType.ItemStrong, ObjectiveType.StrongDropLetter);
		GameTileToObjective.Add(GameTileType.SeedDrop, ObjectiveType.DropSeeds);

		//For Obstacles
		BoardTileToObjective.Add (BoardTileType.Consumer, ObjectiveType.GrowFlowers);
		BoardTileToObjective.Add(BoardTileType.Generator, ObjectiveType.OpenEggs);
		BoardTileToObjective.Add (BoardTileType.Block, ObjectiveType.ClearRocks);
		BoardTileToObjective.Add (BoardTileType.Virus, ObjectiveType.ClearThorns);
		BoardTileToObjective.Add (BoardTileType.Net,ObjectiveType.BreakVines);
    }
	
    /// <summary>
    /// Given a GameTile returns ObjectiveType of how to grade objective 
    /// </summary>
	public static ObjectiveType GetObjectiveTypeFromGameTile(GameTileType type)
    {
		// The ContainsKey guard turns a missing key into ObjectiveType.None instead of the
		// KeyNotFoundException the indexer would throw. Because of it, calling before Initialize
		// quietly returns None for everything.
		if (!GameTileToObjective.ContainsKey(type))
			return ObjectiveType.None;
		
		return GameTileToObjective[type];
	}

    /// <summary>
    /// Given a BoardTile returns ObjectiveType of how to grade objective
    /// </summary>
    public static ObjectiveType GetObjectiveTypeFromBoardTile(BoardTileType type)
    {
        // Same guard as the game-tile lookup: unlisted board tiles, and every call made before
        // Initialize, give ObjectiveType.None.
        if (!BoardTileToObjective.ContainsKey(type))
            return ObjectiveType.None;

        return BoardTileToObjective[type];
    }

    /// <summary>
    /// Builds a fully transparent black overlay that covers the whole "Game" camera view. It is
    /// returned at alpha 0, so the caller has to raise the alpha to darken the board.
    /// </summary>
    public static GameObject CreateDarkenAt750()
    {
        // ResourceManager.Create is expected to return an object that has a SpriteRenderer.
        // GetComponent returns null otherwise, and setting the color on the next lines would then
        // throw.
        GameObject darken = ResourceManager.Create("BoardDarken");
        SpriteRenderer renderer = darken.GetComponent<SpriteRenderer>();
        renderer.color = new Color(0f, 0f, 0f, 0f);
        // The overlay is centered on the "Game" camera's x and y and placed at z 0. It does not
        // take the camera's z.
        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        darken.transform.position = new Vector3(camPos.x, camPos.y, 0f);
        // The scale is the world-space size of the view, top-right minus bottom-left. For example,
        // corners (-5,-10) and (5,10) give a scale of (10,20), with z fixed at 1.
        Vector3 scale = Utils.WorldTopRight("Game") - Utils.WorldBottomLeft("Game");
        darken.transform.localScale = new Vector3(scale.x, scale.y, 1f);
        return darken;
    }

    /// <summary>
    /// Same construction as CreateDarkenAt750, but with a white sprite that starts at alpha 0 and
    /// is scaled differently.
    /// </summary>
    public static GameObject CreateWhiteFadeAt750()
    {
        GameObject fade = ResourceManager.Create("WhiteFade");
        SpriteRenderer renderer = fade.GetComponent<SpriteRenderer>();
        renderer.color = new Color(1f, 1f, 1f, 0f);
        Vector3 camPos = CameraManager.Instance.GetCameraObject("Game").transform.position;
        fade.transform.position = new Vector3(camPos.x, camPos.y, 0f);
        Vector3 scale = Utils.WorldTopRight("Game") - Utils.WorldBottomLeft("Game");
        // The view span is stretched by 150 across and shrunk to 5/16 vertically. A 10 by 20 view,
        // for example, gives a localScale of (1500, 6.25, 1).
        fade.transform.localScale = new Vector3(scale.x * 150f, (scale.y * 5f) / 16f, 1f);
        return fade;
    }

    /// <summary>
    /// Joins the two global version numbers with a dot. A MainVersion of 3 and a DataVersion of 2
    /// give "3.2". VersionString uses this as its first part.
    /// </summary>
    public static string GetManifestGameVersion()
    {
        return Globals.MainVersion.ToString() + "." + Globals.DataVersion.ToString();
    }


    /// <summary>
    /// Picks the theme for the level now being played from where it came from.
    /// Game.Instance.CurrentLevel must be set, because every branch reads its Source.
    /// </summary>
    public static LifeFocusType GetThemeForCurrentLevel()
    {
        switch (Game.Instance.CurrentLevel.Source)
        {
            // Only normally sourced levels look up a theme, by asking Progress for the theme of
            // the level's data ID. Episode and editor levels get fixed values.
            case LevelSource.Normal: { return Game.Instance.Progress.GetThemeOfLevel(Game.Instance.CurrentLevel.Data.ID); }
            case LevelSource.Episode: { return LifeFocusType.Event; }
            case LevelSource.Editor: { return LifeFocusType.None; }
            // Any other LevelSource value logs an error and falls back to LifeFocusType.None, the
            // same value editor levels get.
            default:
                {
                    Logger.Log("Cannot set color for SolveBackground controller! No setup for type: " + Game.Instance.CurrentLevel.Source.ToString(), LogType.Error, LogTag.Default);
                    return LifeFocusType.None;
                }
        }
    }

    #region Audio
    /// <summary>
    /// Name of the first of the two retention-reward sound clips. SecondRetSFXName supplies the
    /// second.
    /// </summary>
    public static string FirstRetSFXName(string presentName)
    {
        return "RetentionReward_Build";
    }

    public static string SecondRetSFXName(string presentName)
    {
        return "RetentionReward_Open";
    }
    #endregion

    /// <summary>
    /// Used for my privacy policy generator
    /// </summary>
    public static string AccountString()
    {
        // Returns the FBID kept by AccountManager while FacebookManager reports a logged-in
        // account. Otherwise it returns the DeviceID, so the result changes when the user logs in
        // or out.
        if (FacebookManager.Instance.IsAccountLoggedIn)
            return AccountManager.Instance.FBID;
        else
            return AccountManager.Instance.DeviceID;
    }

    /// <summary>
    /// Scheme: MainGameVersion.2ndVersion.LevelDataVersion(.AbTest)(.c) concat
    /// </summary>
    public static string VersionString()
    {
        // Builds the version in this order: the manifest version, then the level data version or
        // the literal "NoLevelData", then "OW", then ".c", then an optional AB tag.
        var versionString = new System.Text.StringBuilder();

        versionString.Append(GetManifestGameVersion() + ".");
        
        // With level data version 45 and no AB tag, the result is "3.2.45.OW.c". With
        // FullLevelsData null it becomes "3.2.NoLevelData.OW.c".
        if (Game.Instance.FullLevelsData != null)
            versionString.Append(Game.Instance.FullLevelsData.Version.ToString() + ".");
        else
            versionString.Append("NoLevelData.");

        versionString.Append("OW");

        versionString.Append(".c");

        // The AB tag is added last, after ".c", so a tag "B" gives "3.2.45.OW.c.B".
        if (Game.Instance.HasABTag)
            versionString.Append("." + Game.Instance.ABTag);

        return versionString.ToString();
    }

    /// <summary>
    /// Returns all the pre-game powerups with all the obsolete dlc powerups filtered out
    /// </summary>
    public static List<PowerUpType> GetPreGamePowerUpList()
    {
        // Filters by enum member name, not by value. Any PowerUpType whose name starts with "PG"
        // (for example PGBomb) is included, and others such as PowerBreak are left out.
        var list = new List<PowerUpType>();
        // The order follows Utils.GetEnumArray. Adding or renaming an enum member that starts with
        // "PG" changes this list without any edit here.
        PowerUpType[] enums = Utils.GetEnumArray<PowerUpType>();
        for (int i = 0; i < enums.Length; i++)
            if (enums[i].ToString().StartsWith("PG"))
                list.Add(enums[i]);
        return list;
    }

    /// <summary>
    /// Checks for supported (platform and device) share buttons
    /// </summary>
    public static bool IsShareTypeEnabled(ShareButtonType type)
    {
        // Android is the only share button type reported as disabled. Every other ShareButtonType,
        // including any added later, returns true.
        if (type == ShareButtonType.Android)
            return false;
        else
            return true;
    }

    /// <summary>
    /// Has to do with all the in-app buying logic
    /// </summary>
    public static bool IsRCRIDBooster(RCRID r)
    {
        // Only these five purchase ids count as boosters here. SolvePowerUpHint and the PG ids
        // return false, even though RCRIDToBooster maps them to a PowerUpType.
        if (r == RCRID.PowerUpBreak || r == RCRID.PowerUpDrag || r == RCRID.PowerUpGuess || r == RCRID.PowerUpStar || r == RCRID.PowerUpSwap)
            return true;

        return false;
    }

    /// <summary>
    /// Used to adjust the hint panel
    /// </summary>
    public static bool IsLetterAn_An_Letter(LetterType type)
    {
        // The twelve letters listed are those whose spoken English name starts with a vowel sound
        // ("an F", "an H", "an X"). Every other LetterType returns false.
        if (type == LetterType.A ||
            type == LetterType.E ||
            type == LetterType.F ||
            type == LetterType.H ||
            type == LetterType.I ||
            type == LetterType.L ||
            type == LetterType.M ||
            type == LetterType.N ||
            type == LetterType.O ||
            type == LetterType.R ||
            type == LetterType.S ||
            type == LetterType.X)
            return true;

        return false;
    }

    /// <summary>
    /// For the solve board panels, this determines how the panels and their gaps are laid out
    /// </summary>
    public static float BoardGapPercent(int which)
    {
        // The four tuning gaps, in index order 0 to 3: quote to top, button to quote, board to
        // button, board to bottom. The which argument picks one of them.
        float[] vals = { Game.Instance.Tuning.Board.GapBetweenQuoteAndTop,
            Game.Instance.Tuning.Board.GapBetweenButtonAndQuote,
            Game.Instance.Tuning.Board.GapBetweenBoardAndButton,
            Game.Instance.Tuning.Board.GapBetweenBoardAndBottom
        };

        // Normalizes the gaps so all four fractions add up to 1. Gaps 1, 2, 3 and 4 sum to 10, so
        // which = 2 gives 0.3.
        float sum = vals[0] + vals[1] + vals[2] + vals[3];
        // A which outside 0 to 3 throws IndexOutOfRangeException. If all four gaps are 0, the
        // float division gives NaN rather than throwing.
        return vals[which] / sum;
    }

    /// <summary>
    /// Used by solve board to makes the SGMs
    /// </summary>
    public static List<LetterType> GetUniqueLetters(PhraseData data)
    {
        // Returns each distinct letter of the phrase once, in order of first appearance. "Bee bob"
        // gives B, E, O.
        string phrase = data.Phrase;
        List<LetterType> unique = new List<LetterType>();
        for (int i = 0; i < phrase.Length; i++)
        {
            // Each character is taken as a one-character string and uppercased, so "b" and "B"
            // collapse into one entry.
            string letter = phrase.Substring(i, 1).ToUpper();
            // Spaces are skipped before parsing. Other non-letters reach ParseEnum and are
            // filtered on the next check.
            if (letter == " ") { continue; }

            LetterType type = Utils.ParseEnum<LetterType>(letter, true);
            // Punctuation types and None are dropped, so the result holds only letter types.
            if (type == LetterType.Comma || type == LetterType.Apostrophe || type == LetterType.Dash || type == LetterType.Period || type == LetterType.None) 
            { 
                continue;
            }

            // List.Contains is a linear scan, which keeps the first-seen order. The cost grows
            // with phrase length times the number of distinct letters.
            if (unique.Contains(type)) { continue; }

            unique.Add(type);
        }

        return unique;
    }

    /// <summary>
    /// A list of lines that makes the outline of an orthogonal group of board squares.
    /// Used for drawing, removing highlighted tiles
    /// </summary>
    public static List<Line> GetOutlineOfOrthogonalGroup(List<int> group)
    {
        // Collects the boundary edges of a set of grid indices. An edge is emitted wherever a
        // square's orthogonal neighbor is not in the group, so edges shared by two members are
        // left out.
        List<Line> outline = new List<Line>();
        for (int i = 0; i < group.Count; i++)
        {
            // One line can come from each orthogonal direction per square. With four directions,
            // one square gives 4 lines and two side-by-side squares give 6.
            for (int j = 0; j < GameConstants.NumOrthogonalDirections; j++)
            {
                Direction d = new Direction(j);
                // Whatever index GetIndexRelativeTo returns for a step off the board, it is not in
                // the group, so the board's outer border still produces edges.
                int newIndex = Globals.Grid.GetIndexRelativeTo(group[i], d);

                // A duplicate index in the group is visited twice and adds its edges twice.
                if (!group.Contains(newIndex))
                {
                    outline.Add(GetLineBetweenIndices(group[i], newIndex, d));
                }
            }
        }
        return outline;
    }

    /// <summary>
    /// Used by GetOutlineOfOrthogonalGroup. Finds the line segment between the 2 board squares
    /// </summary>
    public static Line GetLineBetweenIndices(int A, int B, Direction d)
    {
        // The segment is built only from A's center, the square size and the direction d.
        Vector3 position = Globals.Grid.GetPositionOf(A);
        // A nonzero d.x gives a vertical edge on the left or right side, and otherwise a
        // horizontal one. For a square centered at (2,3) with size (1,1) and d.x = 1, the line
        // runs from (2.5,2.5) to (2.5,3.5). In the horizontal branch y is negated, so d.y = 1 puts
        // the edge at 2.5, below the center.
        bool vert = d.x != 0;
        if (vert)
        {
            float x = position.x + Globals.Grid.SquareDimensions.x * d.x * 0.5f;
            float yBottom = position.y - Globals.Grid.SquareDimensions.y * 0.5f;
            float yTop = position.y + Globals.Grid.SquareDimensions.y * 0.5f;
            return new Line(new Vector3(x, yBottom, position.z), new Vector3(x, yTop, position.z));
        }
        else // horz
        {
            //flip y for some reason
            float y = position.y + Globals.Grid.SquareDimensions.y * -d.y * 0.5f;
            float xLeft = position.x - Globals.Grid.SquareDimensions.x * 0.5f;
            float xRight = position.x + Globals.Grid.SquareDimensions.x * 0.5f;
            return new Line(new Vector3(xLeft, y, position.z), new Vector3(xRight, y, position.z));
        }      
    }

	/// <summary>
	/// Filters through the tiles removing any that are trapped.
	/// Taken from powerDrag tiles while trapped were targeted
	/// </summary>
	public static void FilterTrappedTiles(List<int> tiles) {
		// Walks the list backwards so that RemoveAt only shifts items that have already been
		// checked. The list is changed in place.
		for(int i = tiles.Count-1; i >=0; i--)
		{
			// Indices with no GameTile are kept, because only non-null tiles are tested.
			GameTile tile = Globals.Grid.GetGameTileAt(tiles[i]);
			if(tile != null)
			{
				if(tile.Trapped)
				{
					tiles.RemoveAt(i);
				}
			}
		}
	}
	
	/// <summary>
	/// Filters through the tiles removing any that are locked.
	/// From powerup bomb didnt ignore locked tiles
	/// </summary>
	public static void FilterLockedTiles(List<int> tiles) {
		// Same backward in-place removal as FilterTrappedTiles, but it tests Locked instead of
		// Trapped. Indices with no tile stay in the list.
		for(int i = tiles.Count-1; i >=0; i--)
		{
			GameTile tile = Globals.Grid.GetGameTileAt(tiles[i]);
			if(tile != null)
			{
				if(tile.Locked)
				{
					tiles.RemoveAt(i);
				}
			}
		}
	}
	
//--------Editor Stuffs----------
	/// <summary>
	/// Given a game tile type returns the level editors spawn data on that tile
	/// </summary>
	public static SpawnData GetLevelEditorSpawnData(GameTileType type)
    {
		// Reads the spawn list of the level open in the editor, so LevelEditor.Instance and its
		// mThisLevel must exist.
		List<SpawnData> spawns = LevelEditor.Instance.mThisLevel.SpawnTiles;
		for(int i = 0; i < spawns.Count; i ++ )
        {
			// Returns the first SpawnData whose Type matches. Any later entries of the same type
			// are never returned.
			if(spawns[i].Type == type)
				return spawns[i];
		}
		// Returns null when the level has no spawn entry for this type, so callers must check
		// before using the result.
		return null;
	}

    /// <summary>
    /// Used by BoardScoreBurst to put present text above the note icon
    /// </summary>
    public static float GetPresentOffset(string name)
    {
        // The present name must match exactly, case included. "tiny1" falls to the default.
        switch (name)
        {
            case "Tiny1":
                {
                    return 125f;
                }
            case "Small1":
                {
                    return 150f;
                }
            case "Medium1":
                {
                    return 175f;
                }
            case "Large1":
                {
                    return 130f;
                }
            case "Huge1":
                {
                    return 150f;
                }
            case "Gigantic1":
                {
                    return 175f;
                }
            case "Gigantic2":
                {
                    return 160f;
                }
            case "Gigantic3":
                {
                    return 160f;
                }
            default:
                {
                    // Any present name not listed, including null, gets 175, the same as Medium1
                    // and Gigantic1.
                    return 175f;
                }
        }
    }

    /// <summary>
    /// For the level editor, this converts a dispense type to a game tile
    /// </summary>
    public static GameTileType GetGameTileTypeFromDispenseType(DispenseType type)
    {
        // The Normal, Horizontal and Vertical variants of each color all collapse to that plain
        // color tile. For example, RedVertical gives GameTileType.Red.
        switch (type)
        {
            case DispenseType.None:
                {
                    return GameTileType.None;
                }
            case DispenseType.RedNormal:
                {
                    return GameTileType.Red;
                }
            case DispenseType.RedHorizontal:
                {
                    return GameTileType.Red;
                }
            case DispenseType.RedVertical:
                {
                    return GameTileType.Red;
                }
            case DispenseType.BlueNormal:
                {
                    return GameTileType.Blue;
                }
            case DispenseType.BlueHorizontal:
                {
                    return GameTileType.Blue;
                }
            case DispenseType.BlueVertical:
                {
                    return GameTileType.Blue;
                }
            case DispenseType.GreenNormal:
                {
                    return GameTileType.Green;
                }
            case DispenseType.GreenHorizontal:
                {
                    return GameTileType.Green;
                }
            case DispenseType.GreenVertical:
                {
                    return GameTileType.Green;
                }
            case DispenseType.PinkNormal:
                {
                    return GameTileType.Pink;
                }
            case DispenseType.PinkHorizontal:
                {
                    return GameTileType.Pink;
                }
            case DispenseType.PinkVertical:
                {
                    return GameTileType.Pink;
                }
            case DispenseType.PurpleNormal:
                {
                    return GameTileType.Purple;
                }
            case DispenseType.PurpleHorizontal:
                {
                    return GameTileType.Purple;
                }
            case DispenseType.PurpleVertical:
                {
                    return GameTileType.Purple;
                }
            case DispenseType.YellowNormal:
                {
                    return GameTileType.Yellow;
                }
            case DispenseType.YellowHorizontal:
                {
                    return GameTileType.Yellow;
                }
            case DispenseType.YellowVertical:
                {
                    return GameTileType.Yellow;
                }
            case DispenseType.Butterfly:
                {
                    return GameTileType.ColorPurge;
                }
            case DispenseType.Lilly:
                {
                    return GameTileType.LineClear;
                }
            case DispenseType.Sunflower:
                {
                    return GameTileType.Box;
                }
            case DispenseType.Acorn:
                {
                    return GameTileType.ItemStrong;
                }
            case DispenseType.SeaShell:
                {
                    return GameTileType.Item;
                }
            case DispenseType.Cactus:
                {
                    return GameTileType.Cactus;
                }
            case DispenseType.SnowBall:
                {
                    return GameTileType.Snowball;
                }
            // SnowBall and SnowMan both give GameTileType.Snowball, so this result can't tell them
            // apart.
            case DispenseType.SnowMan:
                {
                    return GameTileType.Snowball;
                }
            case DispenseType.Water:
                {
                    return GameTileType.Water;
                }
            case DispenseType.Blossom:
                {
                    return GameTileType.Blossom;
                }
            case DispenseType.Wild:
                {
                    return GameTileType.Wild;
                }
            // An unlisted DispenseType logs an error and returns GameTileType.None, the same value
            // DispenseType.None gets.
            default:
                {
                    Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Error, LogTag.Dialogs);
                    return GameTileType.None;
                }
        }
    }

    /// <summary>
    /// For the level editor.
    /// </summary>
    public static string GetIconNameForDispenseType(DispenseType type)
    {
        bool newart = true;
        if (newart)
        {
            //Actually tiles
            switch (type)
            {
                case DispenseType.None:
                    {
                        return string.Empty;
                    }
                // The icon names are "DI_" plus the color plus N, H or V for normal, horizontal
                // and vertical. RedVertical gives "DI_RedV".
                case DispenseType.RedNormal:
                    {
                        return "DI_RedN";
                    }
                case DispenseType.RedHorizontal:
                    {
                        return "DI_RedH";
                    }
                case DispenseType.RedVertical:
                    {
                        return "DI_RedV";
                    }
                case DispenseType.BlueNormal:
                    {
                        return "DI_BlueN";
                    }
                case DispenseType.BlueHorizontal:
                    {
                        return "DI_BlueH";
                    }
                case DispenseType.BlueVertical:
                    {
                        return "DI_BlueV";
                    }
                case DispenseType.GreenNormal:
                    {
                        return "DI_GreenN";
                    }
                case DispenseType.GreenHorizontal:
                    {
                        return "DI_GreenH";
                    }
                case DispenseType.GreenVertical:
                    {
                        return "DI_GreenV";
                    }
                case DispenseType.PinkNormal:
                    {
                        return "DI_PinkN";
                    }
                case DispenseType.PinkHorizontal:
                    {
                        return "DI_PinkH";
                    }
                case DispenseType.PinkVertical:
                    {
                        return "DI_PinkV";
                    }
                case DispenseType.PurpleNormal:
                    {
                        return "DI_PurpleN";
                    }
                case DispenseType.PurpleHorizontal:
                    {
                        return "DI_PurpleH";
                    }
                case DispenseType.PurpleVertical:
                    {
                        return "DI_PurpleV";
                    }
                case DispenseType.YellowNormal:
                    {
                        return "DI_YellowN";
                    }
                case DispenseType.YellowHorizontal:
                    {
                        return "DI_YellowH";
                    }
                case DispenseType.YellowVertical:
                    {
                        return "DI_YellowV";
                    }
                case DispenseType.Butterfly:
                    {
                        return "DI_Butterfly";
                    }
                case DispenseType.Lilly:
                    {
                        return "DI_Lilly";
                    }
                case DispenseType.Sunflower:
                    {
                        return "DI_Sunflower";
                    }
                case DispenseType.Acorn:
                    {
                        return "DI_Acorn";
                    }
                case DispenseType.SeaShell:
                    {
                        return "DI_Shell";
                    }
                case DispenseType.Cactus:
                    {
                        return "DI_Cactus";
                    }
                case DispenseType.SnowBall:
                    {
                        return "DI_Snowball";
                    }
                case DispenseType.SnowMan:
                    {
                        return "DI_Snowman";
                    }
                case DispenseType.Water:
                    {
                        return "DI_Water";
                    }
                case DispenseType.Blossom:
                    {
                        return "DI_Blossom";
                    }
                case DispenseType.Wild:
                    {
                        // Wild uses the "DI_Jellyfish" icon, while GetGameTileTypeFromDispenseType
                        // maps Wild to GameTileType.Wild.
                        return "DI_Jellyfish";
                    }
                default:
                    {
                        Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Error, LogTag.Dialogs);
                        return string.Empty;
                    }
            }
        }
        else
        {
            switch (type)
            {
                case DispenseType.None:
                    {
                        return string.Empty;
                    }
                case DispenseType.RedNormal:
                    {
                        return "Red_Normal";
                    }
                case DispenseType.RedHorizontal:
                    {
                        return "Red_Horz";
                    }
                case DispenseType.RedVertical:
                    {
                        return "Red_Vert";
                    }
                case DispenseType.BlueNormal:
                    {
                        return "Blue_Normal";
                    }
                case DispenseType.BlueHorizontal:
                    {
                        return "Blue_Horz";
                    }
                case DispenseType.BlueVertical:
                    {
                        return "Blue_Vert";
                    }
                case DispenseType.GreenNormal:
                    {
                        return "Green_Normal";
                    }
                case DispenseType.GreenHorizontal:
                    {
                        return "Green_Horz";
                    }
                case DispenseType.GreenVertical:
                    {
                        return "Green_Vert";
                    }
                case DispenseType.PinkNormal:
                    {
                        return "Pink_Normal";
                    }
                case DispenseType.PinkHorizontal:
                    {
                        return "Pink_Horz";
                    }
                case DispenseType.PinkVertical:
                    {
                        return "Pink_Vert";
                    }
                case DispenseType.PurpleNormal:
                    {
                        return "Purple_Normal";
                    }
                case DispenseType.PurpleHorizontal:
                    {
                        return "Purple_Horz";
                    }
                case DispenseType.PurpleVertical:
                    {
                        return "Purple_Vert";
                    }
                case DispenseType.YellowNormal:
                    {
                        return "Yellow_Normal";
                    }
                case DispenseType.YellowHorizontal:
                    {
                        return "Yellow_Horz";
                    }
                case DispenseType.YellowVertical:
                    {
                        return "Yellow_Vert";
                    }
                case DispenseType.Butterfly:
                    {
                        return "Butterfly_Rest";
                    }
                case DispenseType.Lilly:
                    {
                        return "LineClear_Normal";
                    }
                case DispenseType.Sunflower:
                    {
                        return "Sunflower_Normal";
                    }
                case DispenseType.Acorn:
                    {
                        return "AcornDrop";
                    }
                case DispenseType.SeaShell:
                    {
                        return "Item_Normal";
                    }
                case DispenseType.Cactus:
                    {
                        return "CactusTemp";
                    }
                case DispenseType.SnowBall:
                    {
                        return "Editor_SnowballSmall";
                    }
                case DispenseType.SnowMan:
                    {
                        return "Editor_Snowball";
                    }
                case DispenseType.Water:
                    {
                        return "Consumable";
                    }
                case DispenseType.Wild:
                    {
                        return "Editor_Jellyfish";
                    }
                default:
                    {
                        Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Error, LogTag.Dialogs);
                        return string.Empty;
                    }
            }
        }
    }

    /// <summary>
    /// PowerupType to RRCID
    /// </summary>
    public static RCRID GetRCRIDForPowerUpType(PowerUpType type)
    {
        // The PowerUpType and RCRID member names differ for the in-game boosters. PowerBreak, for
        // example, maps to PowerUpBreak.
        switch (type)
        {
            case PowerUpType.PGBomb:
                {
                    return RCRID.PGBomb;
                }
            case PowerUpType.PGLineClear:
                {
                    return RCRID.PGLineClear;
                }
            case PowerUpType.PGPurge:
                {
                    return RCRID.PGPurge;
                }
            case PowerUpType.PGStar:
                {
                    return RCRID.PGStar;
                }
            // No PowerUpType here maps to RCRID.PowerUpGuess.
            case PowerUpType.PowerBreak:
                {
                    return RCRID.PowerUpBreak;
                }
            case PowerUpType.PowerDrag:
                {
                    return RCRID.PowerUpDrag;
                }
            case PowerUpType.PowerStar:
                {
                    return RCRID.PowerUpStar;
                }
            case PowerUpType.PowerSwap:
                {
                    return RCRID.PowerUpSwap;
                }
            case PowerUpType.SolvePowerHint:
                {
                    return RCRID.SolvePowerUpHint;
                }
            // Power-up types not listed log an error and return RCRID.None.
            default:
                {
                    Logger.Log("Error! " + type.ToString() + " is not set up with an RCRID!", LogType.Error, LogTag.Dialogs);
                    return RCRID.None;
                }
        }
    }

    #region Polaroid
    /// <summary>
    /// Each call loads the asset and builds a new Material from it. Edits to the result leave the
    /// loaded asset unchanged, and the caller owns the copy's lifetime.
    /// </summary>
    public static Material GetPolaroidMat()
    {
        return new Material(Resources.Load<Material>("Game/Materials/PolaroidMat"));
    }
    #endregion

    #region Formatting Utils
    /// <summary>
    /// Expects format "d,h,m,s"
    /// </summary>
    public static TimeSpan StringToTimeSpan(string s)
    {
        // The string is split on commas with no trimming, so "1,2,30,0" becomes day 1, hour 2,
        // minute 30, second 0.
        string[] pieces = s.Split(',');
        // Any piece count other than four logs an error and returns TimeSpan.Zero. Both "1,2,3"
        // and the empty string give Zero.
        if (pieces.Length != 4)
        {
            Logger.Log("Error! StringToTimeSpan expects \"d,h,m,s\" format!", LogType.Error, LogTag.Default);
            return TimeSpan.Zero;
        }

        int day = Utils.StringToInt(pieces[0]);
        int hr = Utils.StringToInt(pieces[1]);
        int min = Utils.StringToInt(pieces[2]);
        int sec = Utils.StringToInt(pieces[3]);

        // The TimeSpan constructor accepts values past their usual ranges and carries them over.
        // "0,25,0,0" becomes 1 day and 1 hour. It throws ArgumentOutOfRangeException only if the
        // total overflows TimeSpan.
        return new TimeSpan(day, hr, min, sec);
    }
    #endregion

    #region Strings
    /// <summary>
    /// Display name for each booster purchase id. Other ids such as Gem log an error and return an
    /// empty string.
    /// </summary>
    public static string RCRIDReadableName(RCRID id)
    {
        switch (id)
        {
            case RCRID.PowerUpBreak:
                {
                    return "Break Tile Booster";
                }
            case RCRID.PowerUpDrag:
                {
                    return "Power Drag Booster";
                }
            case RCRID.PowerUpGuess:
                {
                    return "Free Guess Booster";
                }
            case RCRID.PowerUpStar:
                {
                    return "Color Star Booster";
                }
            case RCRID.PowerUpSwap:
                {
                    return "Swap Tile Booster";
                }
            case RCRID.SolvePowerUpHint:
                {
                    return "Solve Hint Booster";
                }
            case RCRID.PGBomb:
                {
                    return "Pre-game bomb Booster";
                }
            case RCRID.PGLineClear:
                {
                    return "Pre-game line clear Booster";
                }
            case RCRID.PGPurge:
                {
                    return "Pre-game color purge Booster";
                }
            case RCRID.PGStar:
                {
                    return "Pre-game starfall Booster";
                }
            // PowerUpGuess has a readable name here but no PowerUpType in RCRIDToBooster.
            default:
                {
                    Logger.Log("No readable name for " + id.ToString() + " RCRID!", LogType.Error, LogTag.Default);
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// Reverse of GetRCRIDForPowerUpType for the nine ids that function produces. PowerUpGuess has
    /// no booster type and falls to the default.
    /// </summary>
    public static PowerUpType RCRIDToBooster(RCRID id)
    {
        switch (id)
        {
            case RCRID.PowerUpBreak:
                {
                    return PowerUpType.PowerBreak;
                }
            case RCRID.PowerUpDrag:
                {
                    return PowerUpType.PowerDrag;
                }
            case RCRID.PowerUpStar:
                {
                    return PowerUpType.PowerStar;
                }
            case RCRID.PowerUpSwap:
                {
                    return PowerUpType.PowerSwap;
                }
            case RCRID.SolvePowerUpHint:
                {
                    return PowerUpType.SolvePowerHint;
                }
            case RCRID.PGBomb:
                {
                    return PowerUpType.PGBomb;
                }
            case RCRID.PGLineClear:
                {
                    return PowerUpType.PGLineClear;
                }
            case RCRID.PGPurge:
                {
                    return PowerUpType.PGPurge;
                }
            case RCRID.PGStar:
                {
                    return PowerUpType.PGStar;
                }
            default:
                {
                    // Non-booster ids are logged at Debug level, not Error like the other lookups,
                    // and return PowerUpType.None.
                    Logger.Log("No Booster associated with the " + id.ToString() + " RCRID!", LogType.Debug, LogTag.Default);
                    return PowerUpType.None;
                }
        }
    }

    /// <summary>
    /// Sprite name for each purchase id shown in the shop or reward UI. Unlisted ids log an error
    /// and return an empty string.
    /// </summary>
    public static string RCRIDToImageName(RCRID id)
    {
        switch (id)
        {
            case RCRID.Gem:
            {
                return "Gems_Icon";
            }
            case RCRID.PowerUpBreak:
            {
                return "Booster_Break";
            }
            case RCRID.PowerUpStar:
            {
                return "Booster_StarFall";
            }
            case RCRID.PowerUpSwap:
            {
                return "Booster_Swap";
            }
            case RCRID.PowerUpDrag:
            {
                return "Booster_Drag";
            }
            case RCRID.Life:
            {
                return "UI_Map_Lives";
            }
            case RCRID.InfiniteLifeHours:
            {
                return "ShopInfLivesImg";
            }
            // NewId19 shares the image of InfiniteLifeHours.
            case RCRID.NewId19:
            {
                return "ShopInfLivesImg";
            }
            case RCRID.SolvePowerUpHint:
            {
                return "Booster_Hint";
            }
            case RCRID.PGBomb:
            {
                return "Booster_SunFlower";
            }
            case RCRID.PGLineClear:
            {
                return "Booster_Lilly";
            }
            case RCRID.PGPurge:
            {
                return "Booster_Butterfly";
            }
            case RCRID.PGStar:
            {
                return "Booster_ColorStars";
            }
            default:
            {
                Logger.Log("No Image associated with " + id.ToString() + " RCR type!", LogType.Error, LogTag.Default);
                return string.Empty;
            }
        }
    }
    #endregion

    #region Boosts
    /// <summary>
    /// Converts a match shape into the boost it spawns. Four in a row crosses orientation: a
    /// horizontal four gives a Vert boost and a vertical four a Horz one.
    /// </summary>
    public static BoostType MatchToBoost(MatchType m)
    {
        switch (m)
        {
            // HFour maps to Vert and VFour to Horz. Both five-in-a-row shapes give ColorPurge,
            // both T shapes give Cross, and the L shape gives Bomb.
            case MatchType.HFour:
                {
                    return BoostType.Vert;
                }
            case MatchType.VFour:
                {
                    return BoostType.Horz;
                }
            case MatchType.VFive:
                {
                    return BoostType.ColorPurge;
                }
            case MatchType.HFive:
                {
                    return BoostType.ColorPurge;
                }
            case MatchType.VertT:
                {
                    return BoostType.Cross;
                }
            case MatchType.HorzT:
                {
                    return BoostType.Cross;
                }
            case MatchType.ShapeL:
                {
                    return BoostType.Bomb;
                }
            // Any other match type logs an error and breaks out of the switch to the
            // BoostType.Normal return below.
            default:
                {
                    Logger.Log("This match type is not configured to convert to a boost!", LogType.Error, LogTag.Default);
                    break;
                }
        }

        return BoostType.Normal;
    }
    #endregion

    #region Themes + OLD INITIATIVES STUFF
    /// <summary>
    /// Color name for each theme. The six themes each get a distinct color.
    /// </summary>
    public static string GetThemeColorName(LifeFocusType theme)
    {
        switch (theme)
        {
            //red
            case LifeFocusType.Love: { return "Red"; }
            //purple
            case LifeFocusType.Knowledge: { return "Purple"; }
            //pink
            case LifeFocusType.Wellness: { return "Pink"; }
            //green
            case LifeFocusType.Nature: { return "Green"; }
            //blue
            case LifeFocusType.Spirituality: { return "Blue"; }
            //yellow
            case LifeFocusType.Creativity: { return "Yellow"; }
            // Event, None and any other value fall back to "Blue", the Spirituality color.
            // GetSliceColorName falls back to "Yellow" instead.
            default: { return "Blue"; }
        }
    }

    /// <summary>
    /// Display name for each theme. These differ from the enum names: Love shows as "Relationships"
    /// and Creativity as "Happiness". Unlisted values give "Unknown".
    /// </summary>
    public static string GetNaturalThemeName(LifeFocusType theme)
    {
        switch (theme)
        {
            case LifeFocusType.Love: { return "Relationships"; }
            case LifeFocusType.Creativity: { return "Happiness"; }
            case LifeFocusType.Wellness: { return "Wellness"; }
            case LifeFocusType.Nature: { return "Growth"; }
            case LifeFocusType.Knowledge: { return "Aspirations"; }
            case LifeFocusType.Spirituality: { return "Gratitude"; }
            case LifeFocusType.Event: { return "Event"; }
            default: { return "Unknown"; }
        }
    }

    /// <summary>
    /// Loads the theme icon with Resources.Load on every call, with no caching. Resources.Load
    /// returns null if the sprite is not found at that path. Unlisted themes get the Relationships
    /// icon.
    /// </summary>
    public static Sprite GetIconSpriteFromTheme(LifeFocusType theme)
    {
        switch (theme)
        {
            case LifeFocusType.Love: { return Resources.Load<Sprite>("Game/Sprites/Icon_Relationships"); }
            case LifeFocusType.Creativity: { return Resources.Load<Sprite>("Game/Sprites/Icon_Happiness"); }
            case LifeFocusType.Wellness: { return Resources.Load<Sprite>("Game/Sprites/Icon_Wellness"); }
            case LifeFocusType.Nature: { return Resources.Load<Sprite>("Game/Sprites/Icon_Growth"); }
            case LifeFocusType.Knowledge: { return Resources.Load<Sprite>("Game/Sprites/Icon_Aspirations"); }
            case LifeFocusType.Spirituality: { return Resources.Load<Sprite>("Game/Sprites/Icon_Gratitude"); }
            case LifeFocusType.Event: { return Resources.Load<Sprite>("Game/Sprites/Icon_Event"); }
            default: { return Resources.Load<Sprite>("Game/Sprites/Icon_Relationships"); }
        }
    }
    #endregion

    /// <summary>
    /// This is used to make the objective board on HUD
    /// There can only be one objective per GameTileType
    /// </summary>
	public static GameTileType GetGameTileTypeFromObjectiveType(ObjectiveType obj)
    {
		// The mapping is not the inverse of GameTileToObjective. DropSeeds gives Stackable1,
		// although SeedDrop is the tile that maps to DropSeeds. GrowFlowers gives Water, and
		// obstacle objectives give None.
		switch(obj) {
			case ObjectiveType.BreakVines: { return GameTileType.None; }
			case ObjectiveType.ClearRocks: { return GameTileType.None; }
			case ObjectiveType.ClearThorns: { return GameTileType.None; }
			case ObjectiveType.CollectBlue: { return GameTileType.Blue; }
			case ObjectiveType.CollectGreen: { return GameTileType.Green; }
			case ObjectiveType.CollectPink: { return GameTileType.Pink; }
			case ObjectiveType.CollectPurple: { return GameTileType.Purple; }
			case ObjectiveType.CollectRed: { return GameTileType.Red; }
			case ObjectiveType.CollectYellow: { return GameTileType.Yellow; }
			case ObjectiveType.CompletePhrase: { return GameTileType.None; }
			case ObjectiveType.DropLetter: { return GameTileType.Item; }
			// Only objectives tied to a single collectible tile return a type. Moves,
			// CompletePhrase, SpreadJam, FireFly and any unlisted objective return
			// GameTileType.None.
			case ObjectiveType.DropSeeds: { return GameTileType.Stackable1; }
			case ObjectiveType.GrowFlowers: { return GameTileType.Water; }
			case ObjectiveType.Moves: { return GameTileType.None; }
			case ObjectiveType.None: { return GameTileType.None; }
			case ObjectiveType.OpenEggs: { return GameTileType.None; }
			case ObjectiveType.SpreadJam: { return GameTileType.None; }
			case ObjectiveType.StrongDropLetter: { return GameTileType.ItemStrong; }
            case ObjectiveType.Cactus: { return GameTileType.Cactus; }
            case ObjectiveType.FireFly: { return GameTileType.None;  }
            case ObjectiveType.Blossom:{ return GameTileType.Blossom; }
            default: { return GameTileType.None; }
		}
	}

    /// <summary>
    /// For diagnostic window, given the objective return icon to be rendered to the side
    /// </summary>
    public static string GetSpriteNameForObjectiveType(ObjectiveType type)
    {
		// Sprite name used as the icon for each objective. Unlisted objectives return an empty
		// string.
		switch(type) {
			case ObjectiveType.CollectBlue: { return "Blue_Normal"; }
			case ObjectiveType.CollectRed: { return "Red_Normal"; }
			case ObjectiveType.CollectGreen: { return "Green_Normal"; }
			case ObjectiveType.CollectPurple: { return "Purple_Normal"; }
			case ObjectiveType.CollectYellow: { return "Yellow_Normal"; }
			case ObjectiveType.CollectPink: { return "Pink_Normal"; }
			case ObjectiveType.BreakVines: { return "Net"; }
			case ObjectiveType.ClearRocks: { return "grassRock1Health_5"; }
			case ObjectiveType.ClearThorns: { return "thorns"; }
			case ObjectiveType.EarnStars: { return "UI_StarFilled"; }
			case ObjectiveType.OpenEggs: { return "BlueEgg"; }
			case ObjectiveType.Moves: { return "PowerUp_SwapIcon"; }
			case ObjectiveType.GrowFlowers: { return "WildFlower"; }
			// DropSeeds returns an empty string, so it looks the same as an objective with no
			// icon.
			case ObjectiveType.DropSeeds: { return string.Empty; }
			case ObjectiveType.DropLetter: { return "Item_Normal"; }
			case ObjectiveType.StrongDropLetter: { return "SeedDrop_Normal"; }
			case ObjectiveType.Frozen: { return "Frozen_3"; }
			case ObjectiveType.Snowball: { return "Snowman_Objective"; }
            case ObjectiveType.Cactus: { return "Editor_Cactus"; }
            case ObjectiveType.Clay: { return "Clay_1"; }
            case ObjectiveType.FireFly: { return "Editor_FireFly_2"; }
            case ObjectiveType.Blossom: { return "Blossom_1"; }
            default: { return string.Empty; }
		}
	}

	/// <summary>
	/// For diagnostic window, given the objective return icon to be rendered to the side
	/// </summary>
	public static string GetSpriteNameForTileType(GameTileType type)
    {
		// Sprite name for each tile type. Types not listed, including None, Wild and SeedDrop,
		// return an empty string.
		switch(type) {
			case GameTileType.Blue: { return "Blue_Normal"; }
			case GameTileType.Red: { return "Red_Normal"; }
			case GameTileType.Green: { return "Green_Normal"; }
			case GameTileType.Purple: { return "Purple_Normal"; }
			case GameTileType.Yellow: { return "Yellow_Normal"; }
			case GameTileType.Pink: { return "Pink_Normal"; }
			case GameTileType.ColorPurge: { return "Butterfly_Rest"; }
			case GameTileType.Box: { return "Sunflower_Normal"; }
			case GameTileType.LineClear: { return "LineClear_Normal"; }
			case GameTileType.Item: { return "Item_Normal"; }
			case GameTileType.ItemStrong: { return "SeedDrop_Normal"; }
			case GameTileType.Water: { return "Water_Normal"; }
			case GameTileType.Stackable1: { return "Stackable1_Normal"; }
			case GameTileType.Snowball: { return "Editor_Snowball"; }
            case GameTileType.Cactus: { return "Editor_Cactus"; }
            case GameTileType.Blossom: { return "Blossom_1"; }
            default: { return string.Empty; }
		}
	}

	/// <summary>
	/// Given level data and the level's score, assume its right and grade the appropriate star scoring options for the level.
	/// This function assumes 3 base grading options - Normal, Easy, and Hard
	/// </summary>
	public static void CalculateStarsTheOldWay(long levelId, int score, ref int o_stars)
    {
		//used only star map to determine scoring.
        o_stars = Game.Instance.TheStarMap.GetStars(levelId, score);
	}

    /// <summary>
    /// True once the first level in LevelSequence has a saved score other than zero.
    /// </summary>
    public static bool BeatLevelOne()
    {
        // A missing or empty sequence counts as not beaten, so the save lookup is never reached in
        // that case.
        if (Game.Instance.LevelSequence == null || Game.Instance.LevelSequence.Count == 0)
            return false;

        // Only the first entry is checked, by its saved Score. Any nonzero score, negative values
        // included, counts as beaten.
        int score = SaveUtils.GetLevelSaveData(Game.Instance.LevelSequence[0]).Score;
        if (score == 0)
            return false;

        return true;
    }

    #region Bandwagon
    /// <summary>
    /// No longer unlocks the old initiatives
    /// </summary>
    public static void UnlockAllLevels(int completeThroughLevel = -1)
    {
		// First pass finds lastMarker, the id of the last marker to complete. It stays 0 if that
		// pass records nothing.
		long lastMarker = 0;
		// With a positive completeThroughLevel, lastMarker becomes the id of the marker just
		// before the first one whose LevelIndex matches. If no marker matches, it becomes the id
		// of the final marker.
		if(completeThroughLevel > 0) {
			for(int i = 0; i < Game.Instance.Progress.Markers.Count; i ++ ) {
				int level = Game.Instance.Progress.Markers[i].LevelIndex;
				
				// If the first marker matches, the loop breaks before recording anything and
				// lastMarker stays 0.
				if(level == completeThroughLevel) {
					break;
				}
				// Example: markers with LevelIndex 1, 2, 3 and ids 101, 102, 103, called with 3,
				// end this loop with lastMarker = 102.
				lastMarker = Game.Instance.Progress.Markers[i].Id;
			}
		} else {
			// Without a positive argument, lastMarker is the last id before the first negative id,
			// or the final id if none are negative.
			for(int i = 0; i < Game.Instance.Progress.Markers.Count; i ++ ) {
				long id = Game.Instance.Progress.Markers[i].Id;
				// A negative first id leaves lastMarker at 0.
				if(id < 0) {
					break;
				}
				lastMarker = id;
			}
		}
		
        //loop through list of markers
        for (int i = 0; i < Game.Instance.Progress.Markers.Count; i++)
        {
            // Second pass completes markers in list order up to and including the one whose id
            // equals lastMarker. In the example above, 101 and 102 are completed and 103 is not.
            long id = Game.Instance.Progress.Markers[i].Id;

            //if level, do the old save data thing
            if (Game.Instance.Progress.Markers[i].Type == MapMarkerType.Normal && !Game.Instance.Progress.Markers[i].Complete)
            {
                // Incomplete Normal markers are saved with score 10000 and the value 1. Markers
                // already complete are left untouched.
                Game.Instance.Progress.SaveLevelProgress(id, 10000, 1, false);
            }
            //else if theme, simulated completion of theme
            else if (Game.Instance.Progress.Markers[i].Type == MapMarkerType.Progress && !Game.Instance.Progress.Markers[i].Complete)
            {
                // Incomplete Progress markers save theme progress. The theme is cast from slice +
                // 1, so slice 0 gives the LifeFocusType whose numeric value is 1.
                Game.Instance.Progress.SaveThemeProgress(
                    Game.Instance.Progress.Markers[i].Pie,
                    Game.Instance.Progress.Markers[i].Slice,
                    (LifeFocusType)(Game.Instance.Progress.Markers[i].Slice + 1),
                    false);
            }
			
			// The break comes after the marker is processed, so the lastMarker marker is included.
			// If no marker has that id (for example, lastMarker is 0), every marker is processed.
			if(id == lastMarker) {
				break;
			}
        }

        // Progress and map refreshes run once, after all the saves, so the reset map is built from
        // the updated progress.
        Game.Instance.Progress.UpdateAllProgress();
        Game.Instance.Progress.UpdateLevelChanges();
        Game.Instance.ResetMap();
    }
    #endregion

    /// <summary>
    /// Returns the scene name for a chapter's background. Autoplay always gets "EditorEnvironment",
    /// whatever the index.
    /// </summary>
    public static string GetBackgroundSceneNameForChapter(int i)
    {
        if (Game.Instance.AutoPlayEngaged)
            return "EditorEnvironment";

        //out of range
        if (i < 0 || i >= Game.Instance.Areas.Count)
            return "GrassEnvironment";
        
        // Indices outside 0 to Areas.Count - 1 fall back to "GrassEnvironment" before reaching
        // this read, so the list index can't throw here.
        return Game.Instance.Areas[i].Environment;
    }

    #region Map

    /// <summary>
    /// This function takes in a life focus type and gives back the theme number it corresponds to. Used for map / FB posts
    /// </summary>
    public static int GetSliceNumber(LifeFocusType theme)
    {
        // Slice number for each theme, in the range 1 to 6.
        switch (theme)
        {
            //red
            case LifeFocusType.Love: { return 6; }
            //yellow
            case LifeFocusType.Creativity: { return 1; }
            //pink
            case LifeFocusType.Wellness: { return 4; }
            //green
            case LifeFocusType.Nature: { return 2; }
            //purple
            case LifeFocusType.Knowledge: { return 5; }
            //turquoise
            case LifeFocusType.Spirituality: { return 3; }
            // Unlisted themes, Event and None included, get 1, the same slice as Creativity.
            default: { return 1; }
        }
    }

	/// <summary>
	/// This function takes in a life focus type and gives back the theme number it corresponds to. Used for map / FB posts
	/// </summary>
	public static string GetSliceColorName(LifeFocusType theme)
    {
		// Slice color name for each theme. It matches GetThemeColorName for the six themes, but
		// differs in its fallback.
		switch (theme)
        {
			//red
			case LifeFocusType.Love: { return "Red"; }
			//yellow
			case LifeFocusType.Creativity: { return "Yellow"; }
			//pink
			case LifeFocusType.Wellness: { return "Pink"; }
			//green
			case LifeFocusType.Nature: { return "Green"; }
			//purple
			case LifeFocusType.Knowledge: { return "Purple"; }
			//turquoise
			case LifeFocusType.Spirituality: { return "Blue"; }
            // Unlisted themes get "Yellow", where GetThemeColorName gives "Blue".
            default: { return "Yellow"; }
        }
	}
	
    /// <summary>
    /// Given the pie and slice of a theme, return the marker id
    /// </summary>
	public static long CalculateSliceId(int pie, int slice)
    {
		// Pie 3, slice 2 gives 32. The ids stay unique only while slice is between 0 and 9: pie 1,
		// slice 12 also gives 22, the same as pie 2, slice 2. The product is computed in int
		// before widening to long.
		return pie * 10 + slice;
	}

	public static long CalculatePortalID(int area, bool start)
    {
		// Area 2 gives 10020 for the start portal and 10021 for the end portal. The 10000 base
		// keeps these apart from slice ids as long as pie * 10 + slice stays below 10000.
		return 10000 + area * 10 + ((start) ? 0 : 1);
	}

    //used for plugins
    public static string EditorUser()
    {
        // Returns the same fixed user string on every call.
        return "Device.User";
    }
    #endregion
}
