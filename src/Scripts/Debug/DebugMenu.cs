/*
 * Runs a debug sidebar dialog. It slides in when opened, or on a horizontal swipe while a key is
 * held, and offers debug actions matched to the current game context. Button definitions are kept
 * in a list and mapped onto a fixed pool of scene buttons each time the panel opens. The pool is
 * cleared again once the slide-out finishes. A lock flag blocks swipes while a slide is running.
 * Some actions use shared counters to chain repeated logins and report an average time.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Facebook.Unity;
using Tile;

// This class controls the debug sidebar.
// If you want to make a new debug button, create a function in the logic section, add a button to the panel, and assign the function to the onclick

public class DebugMainController : DialogController
{
	#region Public Members
	public GameObject MainPanel;
	public GameObject ExitButton;
	public Text DeviceID;
	public Text Output;
	/// <summary>
	/// Fixed pool of scene buttons. Definitions from _buttons fill it in order, and any definitions
	/// beyond its size are dropped.
	/// </summary>
	public List<Button> mActiveButtons;
	#endregion

	#region Private Members
	/// <summary>
	/// Every possible debug action, each tagged with the context it belongs to. LoadButtons filters
	/// this list into the pool.
	/// </summary>
	private List<DebugButtonData> _buttons = new List<DebugButtonData>();
	/// <summary>
	/// Set by TouchKey. Swipes open or close the panel only while this is true.
	/// </summary>
	private bool HoldingKey = false;
	private bool IsOpen = false;
	/// <summary>
	/// True from the start of a slide until its completion callback, so a swipe cannot start a
	/// second slide mid-animation.
	/// </summary>
	private bool Locked = false;
	/// <summary>
	/// State for the login timing test: the number of attempts made, the stop count, the start time
	/// of the current attempt, and the running total of successful durations.
	/// </summary>
	private int LoginCount = 0;
	private int LoginMax = 20;
	private float startTime;
	private float cumulativeTime = 0.0f;
	#endregion

	#region Properties

	/// <summary>
	/// True when no level is loaded or the loaded level is stopped.
	/// </summary>
	public bool ShowLevelSelect
	{
		get { return Game.Instance.CurrentLevel == null || Game.Instance.CurrentLevel.LevelState == Level.kStopped; }
	}
	#endregion Properties
	#region Overrides


	/// <summary>
	/// Registers the swipe listener that Terminate removes. It then moves the panel and exit button
	/// off by the same 500 and 150 distances that Open slides them back, builds the definitions,
	/// and hides every pool slot.
	/// </summary>
	public override bool Initialize(string name)
	{
		base.Initialize(name);
		Signal.AddListener<Vector2, Vector2>(SigType.Swipe, HandleSwipe, true);
		MoveBy(MainPanel, new Vector3(500, 0, 0));
		MoveBy(ExitButton, new Vector3(-150, 0, 0));
		LoadButtonsData();
		UnLoadButtons();
		return true;
	}

	/// <summary>
	/// Rebuilds the definition list from scratch, so repeated calls do not duplicate entries. It
	/// also refreshes the device ID label.
	/// </summary>
	private void LoadButtonsData()
	{
		_buttons.Clear();
		_buttons.Add(new DebugButtonData("Clear Save Data", ClearNormalSaveData, DebugType.Any));
		_buttons.Add(new DebugButtonData("Fill Moves", FillMoves, DebugType.Game));
		_buttons.Add(new DebugButtonData("Invite Friends", InviteFriends, DebugType.Map));
		_buttons.Add(new DebugButtonData("Make Today Last Login", SetLastDayToNow, DebugType.Any));
		_buttons.Add(new DebugButtonData("Re Shuffle Board", ReShuffleBoard, DebugType.Game));
		_buttons.Add(new DebugButtonData("ShowAchievements", ShowAchievements, DebugType.Map));

		_buttons.Add(new DebugButtonData("Reset Achievements", ResetAchievements, DebugType.Map));

		_buttons.Add(new DebugButtonData("Beat All Event Levels", BeatAllEventLevels, DebugType.Episode));
		_buttons.Add(new DebugButtonData("Test Login Speed", TestLoginTime, DebugType.Any));
		DeviceID.text = AccountManager.Instance.DeviceID;
	}

	public override void Terminate()
	{
		Signal.RemoveListener<Vector2, Vector2>(SigType.Swipe, HandleSwipe);
		base.Terminate();
	}

	public override void Enter()
	{
		base.Enter();
		Open();
	}

	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}
	#endregion Overrides
	#region Touch

	public void TouchKey(bool holding)
	{
		Logger.Log(holding ? "Touched" : "Released");
		HoldingKey = holding;
	}
	/// <summary>
	/// MusicTheme is zero-based, so the label shows 1 to 3.
	/// </summary>
	private string mMusicString { get { return "Music Theme #" + (Game.Instance.MusicTheme + 1); } }
	public void SetGameMusic()
	{
		// Cycles the theme 0 → 1 → 2 → 0. At 2, the increment gives 3, which is above 2, so it
		// resets to 0.
		if (++Game.Instance.MusicTheme > 2)
		{
			Game.Instance.MusicTheme = 0;
		}

		LoadButtonsData();
		// Prepends the new line, so the newest message is on top.
		Output.text = mMusicString + "\n" + Output.text;
	}

	public void HandleSwipe(Vector2 pos, Vector2 dir)
	{
		if (Locked)
		{
			return;
		}
		Logger.Log("Swiped!");

		if (HoldingKey)
		{
			// A rightward swipe (normalized x of 1) closes an open panel. A leftward swipe (x of
			// -1) opens a closed one. Other directions are ignored.
			if (IsOpen && Utils.GetNormalizedDirectionFromVector(dir).x == 1)
			{
				Close();
			}
			else if (!IsOpen && Utils.GetNormalizedDirectionFromVector(dir).x == -1)
			{
				Open();
			}
		}
	}

	#endregion Touch

	private void ResetAchievements()
	{
		LocalNotification.SendDefaultToast("Achievements Reset");
		GameCenterManager.Instance.ResetAchievements();
		NotificationManager.SetNotification(NotificationType.Default, 1, "BoldMoves", "Reset Achievement Test", false);
	}

	private void ShowAchievements()
	{
		LocalNotification.SendCustomToast("Showing Achievements");
		GameCenterManager.Instance.ShowAchievementsUIDefault();
		NotificationManager.SetNotification(NotificationType.ComeBack, 1, "BoldMoves", "Show Achievement Test", true);
	}

	// Slide in the UI
	private void Open()
	{
		// Buttons are filled before the slide so they are visible as the panel moves in. IsOpen
		// changes only in OpenComplete.
		LoadButtons();
		Locked = true;
		SlideLeft(MainPanel, 500, 0.25f, OpenComplete, 0f, EaseType.EaseOutQuart);
		SlideRight(ExitButton, 150, 0.25f, null, 0f, EaseType.EaseOutQuart);
	}

	// Slide out the UI
	private void Close()
	{
		// CloseComplete clears the lock, hides the buttons and removes the dialog once the slide
		// ends.
		Locked = true;
		SlideRight(MainPanel, 500, 0.25f, CloseComplete, 0f, EaseType.EaseOutQuart);
		SlideLeft(ExitButton, 150, 0.25f, null, 0f, EaseType.EaseOutQuart);
	}

	/// <summary>
	/// Called when the slide-in finishes. It ends the lock and marks the panel open before
	/// reporting the dialog as entered.
	/// </summary>
	private void OpenComplete()
	{
		Locked = false;
		IsOpen = true;
		Entered();
	}

	private void CloseComplete()
	{
		// Clears the listeners added by LoadButton. Without this, the next open would stack a
		// second handler on each slot.
		UnLoadButtons();
		Locked = false;
		IsOpen = false;
		DialogManager.Instance.Remove("DebugMainMenu");
	}

	#region Button Loaders
	/// <summary>
	/// The context is chosen in order: episode state first, then no level (Map), then a playing
	/// level (Game), otherwise Any. On the map, this gives Clear Save Data, Invite Friends, Make
	/// Today Last Login, ShowAchievements, Reset Achievements and Test Login Speed, in slots 0 to
	/// 5. Buttons tagged Any appear in every context.
	/// </summary>
	private void LoadButtons()
	{
		DebugType type;
		if (Game.Instance.CurrentState == GameState.Episode)
		{
			type = DebugType.Episode;
		}
		else if (Game.Instance.CurrentLevel == null)
		{
			type = DebugType.Map;
		}
		else if (Game.Instance.CurrentLevel.LevelState == Level.kPlaying)
		{
			type = DebugType.Game;
		}
		else
		{
			type = DebugType.Any;
		}
		// The next free pool slot. It advances only for buttons that match, so the visible buttons
		// are packed with no gaps.
		int butt = 0;
		for (int i = 0; i < _buttons.Count; i++)
		{
			if (_buttons[i].Type == type || _buttons[i].Type == DebugType.Any)
			{
				LoadButton(_buttons[i], butt);
				butt++;
			}
		}
	}
	
	/// <summary>
	/// Does nothing when the index is past the pool size. The lambda captures this definition, so
	/// each slot calls its own function.
	/// </summary>
	private void LoadButton(DebugButtonData data, int index)
	{
		if (mActiveButtons.Count <= index) return;
		mActiveButtons[index].gameObject.SetActive(true);
		mActiveButtons[index].onClick.AddListener(() => { data.Function(); });
		mActiveButtons[index].gameObject.GetComponentInChildren<Text>().text = data.Label;
	}

	/// <summary>
	/// Also called from Initialize, so the panel starts with every slot hidden.
	/// </summary>
	private void UnLoadButtons()
	{
		for (int i = 0; i < mActiveButtons.Count; i++)
		{
			mActiveButtons[i].onClick.RemoveAllListeners();
			mActiveButtons[i].gameObject.SetActive(false);
		}
	}
	#endregion

	#region Buttons For Asset Managers
	public void ShowChapterEditor()
	{
		Close();
		DialogManager.Instance.Show("ChapterEditorDialog");
	}

	// The Tile Editor Is started by the DebugMenu and performed by the GameHUD
	public void ShowTileEditor()
	{
		Logger.Log("Show Tile Editor", 1);
		GameHudController game = DialogManager.Instance.GetActiveDialog<GameHudController>("GameHUD");
		// Without an active GameHUD, the method returns and the menu stays open.
		if (game == null)
		{
			return;
		}
		game.InGameTileEditor();
		Close();
	}

	public void SetDebugTime()
	{
		DialogManager.Instance.Show("DebugTimeDialog");
		Close();
	}

	public void ViewConsole()
	{
		Game.Instance.HandleFourFingerTouch();
		Close();
	}

	public void ViewManifest()
	{
		DialogManager.Instance.Show("ManifestViewerDialog");
		Close();
	}
	#endregion

	#region Button Logic
	public void ClearNormalSaveData()
	{
		Logger.Log("Clear Save Data", 1);
		Close();
		SaveLoadManager.Instance.ClearSave();
	}

	public void ClearStaticSaveData()
	{
		Logger.Log("Clear Static Save Data", 1);
		Close();
		SaveLoadManager.Instance.ClearStaticSave();
	}

	public void UnlockAllLevels()
	{
		DialogManager.Instance.Show("DebugLevelJumpDialog");
	}

	public void ChangeABTest()
	{
		DialogManager.Instance.Show("ABTestDialog");
		Close();
	}

	public void AddInfLifeHour()
	{
		LifeManager.Instance.AddInfiniteHours(1);
	}

	public void AddInfLifeMinute()
	{
		LifeManager.Instance.AddInfiniteMinutes(1);
	}

	public void FillLives()
	{
		Logger.Log("Fill Lives", 1);
		LifeManager.Instance.FillLives();
		// Adds 5 life items on top of filling lives.
		Inventory.Add(RCRID.Life, 5);
		Close();
	}

	public void EmptyLives()
	{
		LifeManager.Instance.EmptyLives();
	}
	
	public void FillBoosters()
	{
		Inventory.Add(RCRID.PowerUpBreak, 5);
		Inventory.Add(RCRID.PowerUpGuess, 5);
		Inventory.Add(RCRID.PowerUpSwap, 5);
		Inventory.Add(RCRID.PowerUpDrag, 5);
		Inventory.Add(RCRID.PowerUpStar, 5);

		Inventory.Add(RCRID.PGBomb, 5);
		Inventory.Add(RCRID.PGLineClear, 5);
		Inventory.Add(RCRID.PGPurge, 5);
		Inventory.Add(RCRID.PGStar, 5);

		Output.text = "Boosters are now Filled";
	}

	public void EmptyBoosters()
	{
		Inventory.RemoveAll(RCRID.PowerUpBreak);
		Inventory.RemoveAll(RCRID.PowerUpGuess);
		Inventory.RemoveAll(RCRID.PowerUpSwap);
		Inventory.RemoveAll(RCRID.PowerUpDrag);
		Inventory.RemoveAll(RCRID.PowerUpStar);

		Inventory.RemoveAll(RCRID.PGBomb);
		Inventory.RemoveAll(RCRID.PGLineClear);
		Inventory.RemoveAll(RCRID.PGPurge);
		Inventory.RemoveAll(RCRID.PGStar);

		Output.text = "Boosters are now EMPTIED";
	}

	public void ResetTutorials()
	{
		// Resets the tutorial state and then refreshes the tutorials. It also clears two seen
		// flags.
		Game.Instance.Tutorials.SaveUsedTutorials(true);
		Game.Instance.Tutorials.RefreshTutorials();

		SaveUtils.SetRetTutSeen(false);
		SaveUtils.SetRetBreakTutSeen(false);
		Close();
	}
	
	public void ToggleTutorials()
	{
		Game.Instance.Tutorials.Toggle();
	}
	
	public void BeatAllEventLevels()
	{
		EpisodeManager.Instance.BeatAllLevels();
	}

	public void InviteFriends()
	{
		FacebookManager.Instance.InviteFriend();
	}

	public void ToggleDebugTiles()
	{
		Globals.DebugTiles = !Globals.DebugTiles;
		Output.text = "Debug Tiles are now " + (Globals.DebugTiles ? "ON" : "OFF");
	}

	private void FBPrompt()
	{
		string imageURL = "https://cdn.example/public/quotes/QuoteCard.png";
		var uri = new System.Uri(imageURL);

		FacebookDelegate<IShareResult> callback = ShareCallback;
		FB.FeedShare(toId: string.Empty, link: null, linkName: string.Empty, linkCaption: "I feel so inspired!", linkDescription: string.Empty, picture: uri, mediaSource: string.Empty, callback: callback);
	}

	private void ShareCallback(IShareResult result)
	{
		Logger.Log("ShareCallback", 1);
		if (result.Error != null)
		{
			Logger.Log(result.Error, 1);
			return;
		}
		Logger.Log(result.RawResult, 1);
	}

	public void CloseMenu()
	{
		Close();
	}

	private void ModifyMap()
	{
		Logger.Log("Modify Map: Currently not Functional", 1);
		Close();
	}

	public void AutoPlay()
	{
		Close();
	}

	private void FillMoves()
	{
		Logger.Log("Fill Moves", 1);
		Game.Instance.CurrentLevel.Goals.FillMoves();
		Close();
	}

	private void FillPowerUps()
	{
		Inventory.Add(RCRID.PowerUpBreak, 5);
		Inventory.Add(RCRID.PowerUpGuess, 5);
		Inventory.Add(RCRID.PowerUpSwap, 5);
		Inventory.Add(RCRID.PowerUpDrag, 5);
		Inventory.Add(RCRID.PowerUpStar, 5);
		Logger.Log("Fill Power Ups", 1);
		Close();
	}

	private void ReShuffleBoard()
	{
		Logger.Log("Re Shuffle Board", 1);
		Logger.Log("Shuffle");
		// Sends the signal used when no moves remain, so any listeners for that case run.
		Signal.Send(SigType.NoMoves);
		Close();
	}

	private void AccessAllLevels()
	{
		Game.Instance.UnlockAllLevels();
		Close();
	}

	public void TelemetryTest()
	{
		DialogManager.Instance.Show("TelemetryTestUI");
		Close();
	}

	public void EmptyPremiumCurrency()
	{
		// Spends the full current gem count, which leaves zero.
		Inventory.Spend(RCRID.Gem, Inventory.Instance.CountOf(RCRID.Gem));
		Close();
	}

	/// <summary>
	/// Resets the counters and then starts the first attempt. The attempts chain through the login
	/// callback rather than a loop.
	/// </summary>
	public void TestLoginTime()
	{
		LoginCount = 0;
		cumulativeTime = 0.0f;
		LoginMax = 20;

		TestLoginTimeStart();
	}

	public void TestLoginTimeStart()
	{
		LoginCount++;
		Debug.LogWarning("Loggin In Test - Count: " + LoginCount);
		// Unscaled time keeps the measurement independent of the game's time scale.
		startTime = Time.unscaledTime;

		AccountManager.Instance.LogIn(false, delegate(bool success)
		{
			TestLoginTimeComplete(success);
		});
	}

	public void TestLoginTimeComplete(bool success)
	{
		if (success)
		{
			// The duration of this attempt only. A failed attempt stops the chain and adds
			// nothing.
			float deltaTime = Time.unscaledTime - startTime;
			Debug.Log("Log in Success - Time: " + deltaTime);

			cumulativeTime += deltaTime;

			if (LoginCount < LoginMax)
			{
				// The next attempt starts a frame later. It runs until LoginCount reaches
				// LoginMax, which makes 20 attempts by default.
				Wait.NextFrame(TestLoginTimeStart);
			}
			else
			{
				EndLoginTest();
			}
		}
		else
		{
			Debug.Log("Filed to Login.");
			Output.text = "Login Time Test Failed.";
		}
	}

	public void EndLoginTest()
	{
		// Divides by LoginMax, not by the number of successes. This is reached only after every
		// attempt succeeds; for example, 20 logins totalling 10 s give 0.5.
		float averageTime = (cumulativeTime / LoginMax);
		string message = "AVE LOGIN TIME: " + averageTime + " - over " + LoginMax + " attempts";

		Debug.Log(message);
		Output.text = message;
	}

	public void Add10Gems()
	{
		// When the connection check fails, a generic message dialog is shown and no purchase is
		// requested.
		if (!NetworkTest.ConnectionTest(null))
		{
			var dialog = DialogManager.Instance.Show<GenericDialogController>("GenericDialog", CanvasTarget.Main);
			dialog.SetData(Translator.Instance.GetCopy("generic_msg_3"), null);
			return;
		}

		// Requests the store item with unique ID 26 through the Debug spend path. The callback
		// only logs the result.
		StoreItem itemToBuy = StoreManager.Instance.GetStoreItemByUniqueID(26);

		PurchaseManager.Instance.RequestPurchase(itemToBuy, SpendPath.Debug, delegate(StoreItem requestItem, PurchaseRequestResult result)
		{
			if (result == PurchaseRequestResult.UnableToFindProduct)
			{
				Debug.Log("Able to purchase item: " + requestItem.UniqueName);
			}
			else
			{
				Debug.LogWarning("Unable to buy item: " + requestItem.UniqueName + " Error: " + result);
			}
		});
	}


	public void CompleteCurrentLevel()
	{
		Game.Instance.UnlockCurrentLevel();
	}

	public void SetLastDayToNow()
	{
		Close();
	}
	#endregion Button Logic
}

/// <summary>
/// A debug button's label, its action, and the context in which LoadButtons shows it.
/// </summary>
public class DebugButtonData
{
	public string Label;
	public System.Action Function;
	public DebugType Type;

	public DebugButtonData(string name, System.Action func, DebugType type)
	{
		Label = name;
		Function = func;
		Type = type;
	}
}
