/*
 * Drives the pregame dialog shown before a level starts. One of two setup methods runs once per
 * instance. It picks the theme and level data, colors the panel, shows score or stars, creates
 * booster and objective modules, sizes the panel, and wires the play button to start or restart
 * the level. Enter and Exit slide the content in and out, lock and resume the map, and add and
 * remove the back-button listener. SetBoosters must run before SetObjectives, because
 * mBoosterCount feeds the panel height and the booster container's visibility.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

// This file handles the entirety of the pregame dialog. It can be stylized as anything you'd like by swapping out the content, so long as the button structure is maintained inside.

public class PreGameController : DialogController
{
	/// <summary>
	/// Used as the panel width and as the starting height in SetFinalSize. For example, with
	/// boosters, no objectives and an episode, the height is 590 + 135 + 65 + 20 = 810.
	/// </summary>
	private const float WIDTH = 590;

	public GameObject MainContainer;
	public GameObject MainPanel;

	public GameObject LeaderBoardContainer;

	public GameObject LevelScoreContainer;
	public GameObject LevelContainer;
	public GameObject LevelStatusContainer;
	public GameObject ObjectiveContainer;
	public GameObject BoosterContainer;

	public GameObject Darken;

	public RectTransform TopHalfContainer;
	public Image ScoreBox;
	public Image LeftTassle;
	public Image RightTassle;
	public Image CenterBanner;
	public Image ImageIconTheme;
	public Image ImageLevelStatusIcon;
	public Image PlayIcon;

	public Text EventTitle;
	public Text TextLevel;
	public Text TextScore;
	public Text TextLevelStatus;
	public Text LevelTitle;

	public Button ButtonPlay;

	public Image[] ImageStars;

	public List<Graphic> ColoredGraphics;
	public List<Image> BannerFolds;

	public GameObject PresentAlert;

	public Button Background;

	public GameObject UninitializedContainer;

	public Graphic[] TopColoredText;
	public Graphic[] ButtonColor;
	public Graphic MidTextColor;

	/// <summary>
	/// Holds the level's objectives after FilterObjectives has dropped DeadTile and CompletePhrase
	/// entries.
	/// </summary>
	private List<ObjectiveData> mObjectives = new List<ObjectiveData>();
	private bool mObjectivesSet = false;
	/// <summary>
	/// Set by either setup method. A second setup call returns at once, so each instance is
	/// configured only once.
	/// </summary>
	private bool mInitialized = false;
	/// <summary>
	/// True after SetUpForEpisode. It makes StartLevel use the episode transition and adds 20 to
	/// the panel height.
	/// </summary>
	private bool EpisodeFlag = false;
	/// <summary>
	/// How far MainContainer slides in Enter and Exit. Initialize moves it down a fixed 1100, and
	/// SetObjectives adds 50 here when the level has no objectives.
	/// </summary>
	private float mSlideDistance = 1100f;

	private float mFinalHeight = 0f;
	/// <summary>
	/// For normal levels this is the index in the unordered level list; for episodes it is the
	/// episode level index for the sequence. StartLevel passes it to TransitionToLevel.
	/// </summary>
	private int mLevelIndex = 0;
	/// <summary>
	/// Number of modules SetBoosters created. When it is zero the booster container stays hidden
	/// and the 135 extra height is skipped.
	/// </summary>
	private int mBoosterCount = 0;
	/// <summary>
	/// For normal levels this is the ultimate level order, used for leaderboard data and booster
	/// unlocks. For episodes it is the episode sequence, shown as index + 1.
	/// </summary>
	private int mLevelSeq = 0;

	private PG_SimpleController mSimpleController;

	private LevelData mData;

	private LifeFocusType mTheme;

	private RectTransform mMainRT;

	public string TitleText
	{
		get
		{
			// Reads mData, so it only works after a setup method has run.
			return "LEVEL " + Game.Instance.GetUltimateLevelOrder(mData.ID);
		}
	}

	public long LevelID
	{
		get
		{
			return mData.ID;
		}
	}
	
	/// <summary>
	/// Starts with Darken fully transparent and moves MainContainer 1100 down and PresentAlert 200
	/// up, so that Enter can slide them into view.
	/// </summary>
	public override bool Initialize(string name)
	{
		Darken.GetComponent<Image>().color = new Color(0, 0, 0, 0);
		base.Initialize(name);
		MoveBy(MainContainer, new Vector3(0f, -1100f, 0f));
		MoveBy(PresentAlert, new Vector3(0f, 200, 0));
		return true;

	}

	public override void Enter()
	{
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}

		// Stays off until Entered runs at the end of the slide, so the level cannot start
		// mid-animation.
		ButtonPlay.interactable = false;

		SlideUp(MainContainer, mSlideDistance, tInSpeed, new System.Action(Entered), tInSpeedOff, EaseType.EaseOutQuint);
		SlideDown(PresentAlert, 200f, tInSpeed, null, 0f, EaseType.EaseOutQuint);
		Fade(Darken, 0f, tInSpeed, 0.3f, null, 0f, EaseType.EaseOutSine);
		DialogManager.Instance.Remove("MapHUD");
		DialogManager.Instance.Hide("MenuPanelDialog");
		// Paired with the RemoveListener call in Exit. Both must stay in step, or a closed dialog
		// would still react to the back button.
		Signal.AddListener(SigType.BackButton, HandleBackButton, true);


		base.Enter();
	}

	public override void Exit(bool terminate)
	{
		// Mirrors Enter. The darken fade has no delay here and calls Exited when it finishes.
		SlideDown(MainContainer, mSlideDistance, tOutSpeed, null, 0f, EaseType.EaseInQuart);
		SlideUp(PresentAlert, 200f, tOutSpeed, null, 0f, EaseType.EaseInQuart);
		Fade(Darken, 0.75f, 0f, tOutSpeed, new System.Action(Exited), 0f, EaseType.EaseInQuart);

		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Resume();
		}

		// Only exists when SetObjectives found no objectives and created the simple module.
		if (mSimpleController != null)
		{
			mSimpleController.Kill();
		}

		DialogManager.Instance.Remove("LeaderboardDialog");

		Signal.RemoveListener(SigType.BackButton, HandleBackButton);

		base.Exit(terminate);
	}

	public override void Exited()
	{
		base.Exited();
	}

	public override void Entered()
	{
		// Runs as the completion callback of the slide in Enter. It enables play and sends
		// PreGameDialogEntered.
		base.Entered();
		ButtonPlay.interactable = true;
		Signal.Send(SigType.PreGameDialogEntered);
	}

	/// <summary>
	/// Sets the dialog up for a map level by id. When inLevel is true, play restarts the current
	/// level instead of starting a new one.
	/// </summary>
	public void SetUpForNormalLevel(long levelId, bool inLevel)
	{
		if (mInitialized)
		{
			return;
		}

		mSlideDistance = 1100f;
		mMainRT= MainPanel.GetComponent<RectTransform>();

		mTheme = Game.Instance.Progress.GetThemeOfLevel(levelId);

		// Get Level Name
		int index = Game.Instance.GetLevelIndexFromUnorderedList(levelId);
		mLevelIndex = index;
		// mData must be assigned before SetColors, the score and booster setup and SetObjectives,
		// since all of them read it or the fields derived here.
		mData = Game.Instance.GetLevelDataFromUnorderedList(index);
		mLevelSeq = Game.Instance.GetUltimateLevelOrder(levelId);

		LevelTitle.text = Translator.Instance.GetCopy("ui_level").ToUpper() + " " + Game.Instance.GetUltimateLevelOrder(mData.ID);
		EventTitle.gameObject.SetActive(false);

		mInitialized = true;

		// Needs mTheme, which is set above.
		SetColors();

		// Get Level Info, update text

		UpdateLevelScoreAndStars(levelId);

		// Set Boosters based on what the level index is (if you've never used a booster before, need a call to action!)

		SetBoosters(mLevelSeq);

		// Set Objectives based on given Goals

		SetObjectives();


		// The leaderboard module is added only for a logged-in account, keyed by the ultimate
		// level order.
		if (FacebookManager.Instance.IsAccountLoggedIn)
		{
			LeaderboardController lc = (LeaderboardController)DialogManager.Instance.AddModuleOld("LeaderboardDialog", this, LeaderBoardContainer);
			lc.SetData(mLevelSeq);
		}

		if (inLevel)
		{
			// Clearing listeners first keeps the button from ever firing both StartLevel and
			// RestartLevel.
			ButtonPlay.onClick.RemoveAllListeners();
			ButtonPlay.onClick.AddListener(RestartLevel);
			// The present alert stays visible only when retention needs attention. In that case
			// the Background button uses the alert image as its target graphic.
			if (!Game.Instance.Retention.NeedsAttention)
			{
				PresentAlert.SetActive(false);
			}
			else
			{
				Background.targetGraphic = PresentAlert.GetComponent<Image>();
			}
		}
		else
		{
			ButtonPlay.onClick.RemoveAllListeners();
			ButtonPlay.onClick.AddListener(StartLevel);
			PresentAlert.SetActive(false);

		}

		RemoveErrorBox();
	}

	public void SetUpForEpisode(LevelData level, bool inLevel)
	{
		if (mInitialized)
		{
			return;
		}

		mSlideDistance = 1100f;
		int index = EpisodeManager.Instance.Current.GetLevelSequenceById(level.ID);
		// Forcing the Event theme makes SetColors read the current episode's hex colors rather
		// than the theme button colors.
		mTheme = LifeFocusType.Event;
		EventTitle.text = EpisodeManager.Instance.Current.DisplayName.ToUpper();
		EpisodeFlag = true;

		// Moves the top half down 20 to make room for the episode band; SetFinalSize adds the same
		// 20 to the height.
		TopHalfContainer.anchoredPosition = new Vector2(0, -20);

		mMainRT = MainPanel.GetComponent<RectTransform>();

		// Get Level Name
		mLevelSeq = index;
		mLevelIndex = EpisodeManager.Instance.Current.GetLevelIndexBySequence(index);
		mData = level;

		mInitialized = true;

		SetColors();

		// Get Level Info, update text

		UpdateLevelScoreAndStars(mLevelIndex);

		// Set Boosters based on what the level index is (if you've never used a booster before, need a call to action!)

		SetBoosters(mLevelIndex);

		// Set Objectives based on given Goals


		SetObjectives();

		// The sequence is zero-based here: sequence 0 shows the translated level word followed by
		// 1.
		LevelTitle.text = Translator.Instance.GetCopy("ui_level").ToUpper() + " " + (index + 1).ToString();

		if (inLevel)
		{
			ButtonPlay.onClick.RemoveAllListeners();
			ButtonPlay.onClick.AddListener(RestartLevel);
			{
				if (!Game.Instance.Retention.NeedsAttention)
				{
					PresentAlert.SetActive(false);
				}
				else
				{
					Background.targetGraphic = PresentAlert.GetComponent<Image>();
				}
			}
		}
		else
		{
			ButtonPlay.onClick.RemoveAllListeners();
			ButtonPlay.onClick.AddListener(StartLevel);
			PresentAlert.SetActive(false);
		}

		RemoveErrorBox();
	}

	public void RemoveErrorBox()
	{
		// Swaps the uninitialized placeholder for the real panel. Both setup methods call it last.
		UninitializedContainer.SetActive(false);
		MainPanel.SetActive(true);
	}

	public void CloseWindow()
	{
		// Ignores calls made before the enter animation has finished.
		if (!IsEntered)
		{
			return;
		}

		DialogManager.Instance.Remove("PreGameDialog");

		// On the map it rests the map manager and shows the HUD and menu again. In episode state
		// it shows only the HUD. Inside a level it returns either to the episode or to the map,
		// depending on the level's source.
		if (Game.Instance.CurrentState == GameState.Map)
		{
			Game.Instance.CurrentMapManager.Rest();
			ShowMapDialogs();
		}
		else if (Game.Instance.CurrentState == GameState.Episode)
		{
			DialogManager.Instance.Show("MapHUD");
		}
		else if (Game.Instance.CurrentLevel != null)
		{
			if (Game.Instance.CurrentLevel.Source == LevelSource.Episode)
			{
				SequenceManager.Instance.StartLevelToEpisodeSequence(false);
			}
			else
			{
				Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
			}
		}
	}

	private void ShowMapDialogs()
	{
		DialogManager.Instance.Show("MapHUD");
		DialogManager.Instance.Show("MenuPanelDialog");
	}

	public void StartLevel()
	{
		// Dialog removal happens first, so the MoreLives dialog below opens with the pregame
		// dialog already gone.
		if (!IsEntered || IsExiting)
		{
			return;
		}

		DialogManager.Instance.Remove("PreGameDialog");

		if (LifeManager.Instance.HasLife)
		{
			if (EpisodeFlag)
			{
				Game.Instance.TransitionToLevel(mLevelIndex, true);
			}
			else
			{
				Game.Instance.TransitionToLevel(mLevelIndex, false);
				// For map levels the map is locked again after the transition call.
				Game.Instance.CurrentMapManager.Lock();
			}
		}
		else
		{
			MoreLivesController ml = (MoreLivesController)DialogManager.Instance.Show("MoreLivesDialog");
			// The first callback repeats the normal start path once a life is available. The
			// second callback, on cancel, restores the map HUD and menu. The third argument is an
			// empty string.
			ml.SetData(delegate()
					  {
				if (EpisodeFlag)
				{
					Game.Instance.TransitionToLevel(mLevelIndex, true);
				}
				else
				{
					Game.Instance.TransitionToLevel(mLevelIndex, false);
					Game.Instance.CurrentMapManager.Lock();
				}
			},
					   delegate()
			{
				DialogManager.Instance.Show("MapHUD");
				DialogManager.Instance.Show("MenuPanelDialog");
			},
					   string.Empty
					   );
		}
	}

	/// <summary>
	/// Unlike StartLevel, the pregame dialog is removed only after the life check. Cancelling the
	/// lives dialog leaves the level for the map.
	/// </summary>
	private void RestartLevel()
	{
		if (!IsEntered || IsExiting)
		{
			return;
		}

		if (LifeManager.Instance.HasLife)
		{
			Game.Instance.RestartLevel(null);
		}
		else
		{
			MoreLivesController ml = (MoreLivesController)DialogManager.Instance.Show("MoreLivesDialog");
			ml.SetData(delegate()
			{
				Game.Instance.RestartLevel(null);
			},
					   delegate()
			{
				Game.Instance.TransitionToMap(false, Game.Instance.CurrentArea);
			},
					   string.Empty
					   );
		}

		DialogManager.Instance.Remove("PreGameDialog");
	}

	public void ContinuePlaying()
	{
		DialogManager.Instance.Remove("PreGameDialog");
		// Resumes the running level, if there is one.
		if (Globals.Level != null)
		{
			Globals.Level.Resume(true, false);
		}
	}

	// For episode mode, shift by 20 units due to the band height

	private void SetFinalSize()
	{
		// Filters the objectives again, so the height can be computed on its own. The base height
		// of 590 grows by 135 with boosters, by 65 with no objectives and by 20 for episodes.
		mObjectives = FilterObjectives(mData.Objectives);

		mFinalHeight = WIDTH;

		if (mBoosterCount > 0)
		{
			mFinalHeight += 135f;
		}

		if (mObjectives.Count == 0)
		{
			mFinalHeight += 65f;
		}

		if (EpisodeFlag)
		{
			mFinalHeight += 20f;
		}
	}

	private void SetObjectives()
	{
		// Stays false when the too-many-objectives branch returns early.
		if (mObjectivesSet)
		{
			return;
		}

		mObjectives = FilterObjectives(mData.Objectives);

		SetFinalSize();

		// The panel is sized before the objective count is checked, so an oversized list still
		// gets a sized panel but no objective module.
		mMainRT.sizeDelta = new Vector2(WIDTH, mFinalHeight);

		if (mObjectives.Count > 3)
		{
			Logger.Log("Error! Too many objectives to handle!", Logger.AssertLevel.Critical, LogTag.Default);
			return;
		}

		// If we have no objectives, show the "play a normal level" special case
		if (mObjectives.Count == 0)
		{
			// With no objectives, the level block moves down to y -480 and the simple module fills
			// the objective area.
			RectTransform positions = LevelContainer.GetComponent<RectTransform>();
			positions.anchoredPosition = new Vector2(0, -480f);

			mSimpleController = (PG_SimpleController)DialogManager.Instance.AddModuleOld("PG_SimpleModule", this, ObjectiveContainer);
			mSimpleController.Play(this);
			mSlideDistance += 50f;
		}
		else
		{
			PG_DynamicController pgd = (PG_DynamicController)DialogManager.Instance.AddModuleOld("PG_DynamicSmallModule", this, ObjectiveContainer);
			// The last argument is true for every mode other than Normal.
			pgd.SetData(mObjectives, mTheme, mData.Mode != LevelModeType.Normal);
		}

		if (mBoosterCount == 0)
		{
			BoosterContainer.SetActive(false);
		}

		if (mData.Mode == LevelModeType.Normal)
		{
			// Normal levels have no status row, so the booster row moves up to y 170.
			LevelStatusContainer.SetActive(false);
			RectTransform positions = BoosterContainer.GetComponent<RectTransform>();
			positions.anchoredPosition = new Vector2(0f, 170f);

		}
		else
		{
			// Builds the sprite name from "LevelMode_" plus the mode name, and the copy key from
			// "level_status_" plus the lower-case mode name.
			ImageLevelStatusIcon.sprite = ResourceManager.GetSprite("LevelMode_" + mData.Mode);
			TextLevelStatus.text = Translator.Instance.GetCopy("level_status_" + mData.Mode.ToString().ToLower());
		}

		mObjectivesSet = true;
	}

	private void SetColors()
	{
		// The Event theme requires EpisodeManager.Instance.Current, because its upper, middle and
		// button colors come from that episode's hex strings.
		if (mTheme == LifeFocusType.Event)
		{
			// Set the top text and event title colors

			Color topTextColor = Utils.HexToColor(EpisodeManager.Instance.Current.Data.UpperTextColor);

			for (int i = 0; i < TopColoredText.Length; i++)
			{
				TopColoredText[i].color = topTextColor;
			}

			MidTextColor.color = Utils.HexToColor(EpisodeManager.Instance.Current.Data.MidTextColor);

			Color buttonTextColor = Utils.HexToColor(EpisodeManager.Instance.Current.Data.ButtonColor);

			for (int i = 0; i < ButtonColor.Length; i++)
			{
				ButtonColor[i].color = buttonTextColor;
			}

		}
		else
		{
			for (int i = 0; i < ColoredGraphics.Count; i++)
			{
				ColoredGraphics[i].color = ColorUtils.LifeFocusButtonColor(mTheme);
			}
		}

		// Banner folds, play icon, gradient materials and score box are themed the same way for
		// every theme.
		for (int i = 0; i < BannerFolds.Count; i++)
		{
			BannerFolds[i].color = ColorUtils.PreGameRearBannerColor(mTheme);
		}

		PlayIcon.color = ColorUtils.PlayIconColor(mTheme);

		CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
		LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(mTheme);
		RightTassle.material = ColorUtils.ScoreBannerRightGradient(mTheme);

		Image panel = MainPanel.GetComponent<Image>();
		panel.material = ColorUtils.LargeDialogThemedGradient(mTheme);

		ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);

	}

	/// <summary>
	/// Shows the first StarCount star images. For example, 2 stars with 3 images shows images 0 and
	/// 1 and hides image 2.
	/// </summary>
	private void UpdateLevelScoreAndStars(long levelSaveIndex)
	{
		LevelSaveData data = SaveUtils.GetLevelSaveData(levelSaveIndex);

		int starCount = data.StarCount;

		for (int i = 0; i < ImageStars.Length; i++)
		{
			if (i < starCount)
			{
				ImageStars[i].gameObject.SetActive(true);
			}
			else
			{
				ImageStars[i].gameObject.SetActive(false);
			}
		}

		// A score of 0 hides all stars again. For an event level outside a marathon the whole
		// score block is hidden; otherwise the theme icon replaces the score text.
		if (data.Score == 0)
		{
			for (int i = 0; i < ImageStars.Length; i++)
			{
				ImageStars[i].gameObject.SetActive(false);
			}
			if (mTheme == LifeFocusType.Event && !EpisodeManager.Instance.MarathonActive)
			{
				LevelScoreContainer.SetActive(false);
				return;
			}

			// Special case where the user doesn't have any score yet, show the icon instead

			ImageIconTheme.gameObject.SetActive(true);
			ImageIconTheme.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
			TextScore.gameObject.SetActive(false);
			ImageIconTheme.sprite = ResourceManager.GetSprite("Icon_" + GameUtils.GetNaturalThemeName(mTheme));

		}
		else
		{
			ImageIconTheme.gameObject.SetActive(false);
			TextScore.gameObject.SetActive(true);
			LevelScoreContainer.SetActive(true);
			// "n0" adds group separators with no decimals, so 12345 shows as 12,345 in an English
			// culture.
			TextScore.text = string.Format("{0:n0}", data.Score);
		}
	}

	private void SetBoosters(int ultimateIndex)
	{
		// Clears earlier pregame power-up choices before the modules are rebuilt.
		Game.Instance.PowerUps.ResetPregamePowerups();

		List<PowerUpType> availablePowerUps = GameUtils.GetPreGamePowerUpList();
		List<PG_BoosterController> boosters = new List<PG_BoosterController>();

		// First we need to make sure to unlock anything we need to

		TryUnlock(ultimateIndex);

		// Then we load up the boosters in question
		for (int i = 0; i < availablePowerUps.Count; i++)
		{
			// One module is created for each pregame power-up, locked or not. Locked or excluded
			// ones get false in SetData.
			PG_BoosterController booster = (PG_BoosterController)DialogManager.Instance.AddModuleOld("PG_BoosterModule", this, BoosterContainer);

			boosters.Add(booster);
			// If the booster is unlocked and not excluded by the level, it's available
			if (booster != null)
			{
				if (Game.Instance.PowerUps.IsPowerupUnlocked(availablePowerUps[i]) && !ExcludeBooster(availablePowerUps[i]))
				{
					booster.SetData(availablePowerUps[i], true);
				}
				// Else it's locked!
				else
				{
					booster.SetData(availablePowerUps[i], false);
				}
			}
		}

		mBoosterCount = boosters.Count;
		if (mBoosterCount > 0)
		{
			BoosterContainer.SetActive(true);
		}
		float widthOfEach = 120;

		// Centers the row at 120 units apart. With 4 boosters totalWidth is 360, giving x
		// positions of -180, -60, 60 and 180.
		float totalWidth = widthOfEach * (boosters.Count - 1);
		for (int i = 0; i < boosters.Count; i++)
		{
			boosters[i].SetPosition(new Vector2(widthOfEach * i - totalWidth / 2.0f, 0));
		}
	}

	private bool ExcludeBooster(PowerUpType i_type)
	{
		// ExcludeBoosters is a bit mask: 1 is bomb, 2 is purge, 4 is line clear and 8 is star. For
		// example, 5 excludes bomb and line clear. Any other type is never excluded.
		int exclude = mData.ExcludeBoosters;
		switch(i_type)
		{
		case(PowerUpType.PGBomb):
			{
				return (exclude & 1) != 0;
			}
		case(PowerUpType.PGPurge):
			{
				return (exclude & 2) != 0;
			}
		case(PowerUpType.PGLineClear):
			{
				return (exclude & 4) != 0;
			}
		case(PowerUpType.PGStar):
			{
				return (exclude & 8) != 0;
			}
		}
		return false;
	}


	private void TryUnlock(int ultimateIndex)
	{
		List<PowerUpType> availablePowerUps = GameUtils.GetPreGamePowerUpList();
		for (int i = 0; i < availablePowerUps.Count; i++)
		{
			// Unlocks each locked power-up whose tuning threshold, looked up by the type's name,
			// is at or below the given index.
			if (!Game.Instance.PowerUps.IsPowerupUnlocked(availablePowerUps[i]) && Game.Instance.Tuning.UnlockPowerUp.UnlockedAt[availablePowerUps[i].ToString()] <= ultimateIndex)
			{
				Game.Instance.PowerUps.UnlockPowerUp(availablePowerUps[i]);
			}
		}

	}
	

	private List<ObjectiveData> FilterObjectives(List<ObjectiveData> objs)
	{
		// Returns a new list in the original order, without DeadTile and CompletePhrase
		// objectives. The input list is left unchanged.
		List<ObjectiveData> retVal = new List<ObjectiveData>();
		for (int i = 0; i < objs.Count; ++i)
		{
			if (objs[i].Type == ObjectiveType.DeadTile)
			{
				continue;
			}
			if (objs[i].Type == ObjectiveType.CompletePhrase)
			{
				continue;
			}
			retVal.Add(objs[i]);

		}
		return retVal;
	}

	// Use this to check and make sure that we do the right thing on the dialog manager

	public bool IsParentEntered()
	{
		return IsEntered;
	}

	private void HandleBackButton()
	{
		// While the power-up store or purchase review dialog is active UI, the back button does
		// not close this dialog.
		if (!DialogManager.Instance.IsActiveUI("PowerUpStoreDialog") && !DialogManager.Instance.IsActiveUI("PurchaseReviewDialog"))
		{
			CloseWindow();
		}
	}
}
