/*
 * Holds game-wide constants, mutable session flags and shortcut properties in one static class.
 * The shortcut properties go through Game.Instance on every read, so they always return whatever
 * level, board and tuning are current at that moment. Continue costs, move and time allowances are
 * fixed values. Life timers come from the tuning data when it exists and fall back to built-in
 * defaults otherwise. Turning DebugTiles on or off also changes the tile objects that are already
 * in the resource pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Globals {

  public const int MainVersion = 1;

	// Increment this number every time a consumable or unlockable change is pushed
  public const int DataVersion = 19;
  public const int LevelsVersion = 1;
  public const int ReleaseVersion = 8;
	
	// Inventory offset so we know where the inventory lives in the pieces
	public const int INVENTORY_OFFSET = 10100;
	
	// Here is where we can add as many offets that we want
  // Don't include any more fake consumables than we have offset, as they will overlap!
  public const int EPISODE_ADMIN_OFFSET = 10200;

  public static string URL = "https://cdn.example/";
  public static string DEV_URL = "https://dev-assets.example/";

    /// <summary>
    /// The concatenation runs once, when the static fields are initialized, so assigning a new
    /// value to URL later does not change AssetURL.
    /// </summary>
    public static string AssetURL = URL + "AssetBundles/android_";
    public static string ServerQuoteFolder = "QuoteCards/";
    public static string ServerDataFolder = "Data/";
    public static string PushNotesDeviceToken = "none: 0O";

	public static string EnvironmentOverride = null;
	public static string MapOverride = null;
	public static bool UseMapOverride = false;
	public static bool UseEnvironmentOverride = false;
	
	public static string DefaultEnvironment = "GrassEnvironment";
	public static string DefaultMap = "MountainLake";
    public static bool RefreshDataOnLogin = false;
    public static bool GameVersionUpToDate = false;
	
    public const string UnassignedTag = "u";
	public static string TrackingTag = string.Empty;
	public static bool ABTestExclude = false;
	public static DateTime ServerLoginTime;
	public static string LastChapterEditorChapter = "0";
	public static string LargeImageName = "LG";
	public static string SmallImageName = "SM";
  public static string LastLoginRequest;
  public static string LastLoginResponse;
	public static ColorStatus UnsavedLevelEdits = ColorStatus.Transparent;
  public static bool BadDeviceAccountFlag = false;
  public static int EpisodeBaseOffset = 10000;
  public static bool AltAction = false;
  public const string BackupTag = "BACKUP";
  
	public static int ContinueCost { 
		get{ return 9; }
  }

  public static int SolveContinueCost {
    get { return 25; }
  }

	public static int ContinueMoves { 
		get{ return 5; }
	}

	public static int ContinueTime { // in seconds
		get{ return 30; }
	}

	public static int MinutesToGainLife {
		// When tuning data is loaded, its Lives setting is used. Without it, lives regenerate
		// every 30 minutes.
		get {
			if(Game.Tuning != null)
        return Game.Instance.Tuning.Lives.MinutesToGainLife;
      return 30;
		}
  }

  public static int MinMinutesForGainLifeNotification {
    get {
      // Same fallback pattern as MinutesToGainLife, with a default of 10 minutes.
      if (Game.Tuning != null)
        return Game.Instance.Tuning.Lives.MinMinutesForGainLifeNotification;
      return 10;
    }
  }

  public static TimeSpan TimeBetweenComeBackNotifications {
    get {
      // Days, hours, minutes, seconds: this is exactly one day.
      return new TimeSpan(1, 0, 0, 0);
    }
  }

  /// <summary>
  /// These shortcuts do no caching or null checks and depend on Game.Instance.CurrentLevel being
  /// set when they are read.
  /// </summary>
  public static Grid Grid { 
		get { return Game.Instance.CurrentLevel.Board.Grid; }
	}

	public static Layout Board { 
		get { return Game.Instance.CurrentLevel.Board; }
	}

	public static Level Level { 
		get { return Game.Instance.CurrentLevel; }
	}

	public static Phrase Quote { 
		get { return Game.Instance.CurrentLevel.Quote; }
	}

	public static Game Game {
		get { return Game.Instance; }
	}

	public static ActionManager TileActions {
		get { return Game.Instance.TileActions; }
	}
	
	private static bool mDebugTiles = false;
	public static bool DebugTiles {
		get { return mDebugTiles; }
		// The flag is stored first, then the inner grid is rescaled, and then every pooled
		// "GameTile" gains or loses a TileLockIndicator. Tiles created later are not touched here.
		set { 
        mDebugTiles = value;
        Game.Instance.SetInnerGridScale(mDebugTiles);
        List<GameObject> pooled = ResourceManager.Instance.GetAllPooledObjects("GameTile");
        for (int i = 0; i < pooled.Count; ++i) {
          if (mDebugTiles) {
            // Null pool entries are only logged when enabling. When disabling they are silently
            // skipped.
            if (pooled[i] == null)
              Logger.Log("Error! Pool is not returning the proper list of pooled tiles!", Logger.Level.WARN);
            else
              pooled[i].AddComponent<TileLockIndicator>();
          } else if (pooled[i] != null) {
            var indicator = pooled[i].GetComponent<TileLockIndicator>();
            UnityEngine.Object.Destroy(indicator);
          }
        }
    }
	}

  public static bool FirstPlay { get; set; }

  public static bool QuickPlay {
    get {
      // Read-only view of the game's auto-play state, with no separate storage.
      return Game.Instance.AutoPlayEngaged;
    }
  }

  public static string NormalTileSuffix {
    get { return "_Normal"; }
  }

  // Version-based key used to refresh static data when needed
  public static string DataKey {
    // With DataVersion 19 the key is "19", so incrementing DataVersion produces a new key.
    get { return DataVersion.ToString(); }
  }

  public static string BuildType {
    get {
      return "Normal";
    }
  }
}
