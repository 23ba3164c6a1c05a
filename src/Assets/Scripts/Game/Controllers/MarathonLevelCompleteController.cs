using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marathon level complete controller.
/// </summary>
public class MarathonLevelCompleteController : DialogController
{
    const float WIDTH = 590f;

#region Containers
	/// <summary>
	/// The main container.
	/// </summary>
	public GameObject MainContainer;

	/// <summary>
	/// The level score container.
	/// </summary>
	public GameObject LevelScoreContainer;

    /// <summary>
    /// The darken.
    /// </summary>
    public GameObject Darken;

    public RectTransform TopHalfContainer;

#endregion

#region Main Colors
	/// <summary>
	/// The score box.
	/// </summary>
	public Image ScoreBox;

	/// <summary>
	/// The left tassle.
	/// </summary>
	public Image LeftTassle;

	/// <summary>
	/// The right tassle.
	/// </summary>
	public Image RightTassle;

	/// <summary>
	/// The center banner.
	/// </summary>
	public Image CenterBanner;
#endregion

    public Image ImageIconTheme;

    public Text EventTitle;

	public Text TextLevel;
	/// <summary>
	/// The text score.
	/// </summary>
	public Text TextScore;
	public Text LevelTitle;

	/// <summary>
	/// The image stars.
	/// </summary>
	public Image[] ImageStars;

	/// <summary>
	/// The colored graphics.
	/// </summary>
	public List<Graphic> ColoredGraphics;

	/// <summary>
	/// The banner folds.
	/// </summary>
	public List<Image> BannerFolds;

	/// <summary>
	/// The background.
	/// </summary>
	public Button Background;

	private bool mInitialized = false;

	private float mFinalHeight;

	private int mBoosterCount;

	private LevelData mData;

	private LifeFocusType mTheme;

	private float mSlideDistance = 1100f;

	/// <summary>
	/// Gets the title text.
	/// </summary>
	/// <value>The title text.</value>
	public string TitleText
	{
		get
		{
			return "LEVEL " + Game.Instance.GetUltimateLevelOrder(mData.ID).ToString();
		}
	}

	/// <summary>
	/// Gets the level ID.
	/// </summary>
	/// <value>The level ID.</value>
	public long LevelID
	{
		get
		{
			return mData.ID;
		}
	}

	/// <summary>
	/// Initialize this dialog.
	/// </summary>
	/// <param name="name">Name.</param>
	public override bool Initialize(string name)
	{
		Darken.GetComponent<Image>().color = 
               new Color(0f, 0f, 0f, 0f);
		base.Initialize(name);
		MoveBy(MainContainer, new Vector3(0, -1100));
		return true;
	}

	/// <summary>
	/// Enter this dialog.
	/// </summary>
	public override void Enter()
	{
		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Lock();
		}

        SlideUp(MainContainer, mSlideDistance, 0.75f, Entered, 0.20f, EaseType.EaseOutQuint);
        Fade(Darken, 0, 0.75f, 0.30f, null, 0, EaseType.EaseOutSine);
        DialogManager.Instance.Remove("MapHUD");
        DialogManager.Instance.Hide("MenuPanelDialog");

		Signal.AddListener(SigType.BackButton, HandleBackButton, true);

		base.Enter();
	}

	/// <summary>
	/// Exit this dialog.
	/// </summary>
	/// <param name="terminate">Terminate.</param>
	public override void Exit(bool terminate)
	{
        SlideDown(MainContainer, mSlideDistance, 0.50f, null, 0, EaseType.EaseInQuart);
        Fade(Darken, 0.75f, 0, 0.50f, Exited, 0, EaseType.EaseInQuart);
	

		if (Game.Instance.CurrentMapManager != null) {
			Game.Instance.CurrentMapManager.Resume();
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
		base.Entered();
	}

	/// <summary>
	/// Sets up.
	/// </summary>
	/// <param name="level">Level data.</param>
	public void SetUp(LevelData level)
	{
		if (mInitialized) {
			return;
		}

        mSlideDistance = 1100f;
		int levelDisplayNumber = EpisodeManager.Instance.Current.GetLevelDisplayNumberById(level.ID);
		int LevelSaveIndex = EpisodeManager.Instance.Current.GetLevelIndexBySequence(levelDisplayNumber - 1);


		mTheme = LifeFocusType.Event;
        EventTitle.text = EpisodeManager.Instance.Current.DisplayName.ToUpper();
		mData = level;

		mInitialized = true;
		SetColors();

		UpdateLevelScoreAndStars(LevelSaveIndex);

        LevelTitle.text = Translator.Instance.GetCopy("ui_level").ToUpper() + " " + levelDisplayNumber.ToString();
	}

	/// <summary>
	/// Closes the window.
	/// </summary>
	public void CloseWindow()
	{
		if (!IsEntered) {
			return;
		}

		DialogManager.Instance.Remove("MarathonLevelCompleteDialog");
		DialogManager.Instance.Show("MapHUD");
	}

	private void SetColors()
	{
		//button colors
		for (int i = 0; i < ColoredGraphics.Count; i++) {
			ColoredGraphics[i].color = ColorUtils.LifeFocusButtonColor(mTheme);
		}

		//banner folds
		for (int i = 0; i < BannerFolds.Count; i++) {
			BannerFolds[i].color = ColorUtils.PreGameRearBannerColor(mTheme);
		}
			
		CenterBanner.material = ColorUtils.ScoreBannerCenterGradient(mTheme);
		LeftTassle.material = ColorUtils.ScoreBannerLeftGradient(mTheme);
		RightTassle.material = ColorUtils.ScoreBannerRightGradient(mTheme);

		MainContainer.GetComponent<Image>().material = ColorUtils.LargeDialogThemedGradient(mTheme);
		ScoreBox.color = ColorUtils.PreGameScoreCardColor(mTheme);
	}

	private void UpdateLevelScoreAndStars(long levelSaveIndex)
	{
		LevelSaveData levelSave = SaveUtils.GetLevelSaveData(levelSaveIndex);

		if (levelSave.Score == 0) {
            if (mTheme == LifeFocusType.Event)
            {
                LevelScoreContainer.SetActive(false);
            }
            else
            {
                ImageIconTheme.gameObject.SetActive(true);
                ImageIconTheme.color = ColorUtils.GetThemeMarkerCenterColor(mTheme);
                TextScore.gameObject.SetActive(false);

                ImageIconTheme.sprite = ResourceManager.GetSprite("Icon_"+GameUtils.GetNaturalThemeName(mTheme));

                for (int i = 0; i < ImageStars.Length; i++)
                {
                    ImageStars[i].gameObject.SetActive(false);
                }
            }
		} else {
            ImageIconTheme.gameObject.SetActive(false);
            TextScore.gameObject.SetActive(true);

			LevelScoreContainer.SetActive(true);

			//Score
			TextScore.text = string.Format("{0:n0}", levelSave.Score);

			//stars
			int starCount = levelSave.StarCount;
			for (int i = 0; i < ImageStars.Length; i++) {
				if (i < starCount) {
					ImageStars[i].gameObject.SetActive(true);
				} else {
					ImageStars[i].gameObject.SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Determines whether this instance is parent entered.
	/// </summary>
	/// <returns><c>true</c> if this instance is parent entered; otherwise, <c>false</c>.</returns>
	public bool IsParentEntered()
	{
		return IsEntered;
	}

	private void HandleBackButton()
	{
		if (!DialogManager.Instance.IsActiveUI("PowerUpStoreDialog")
			&& !DialogManager.Instance.IsActiveUI("PurchaseReviewDialog")) {
			CloseWindow();
		}
	}
}
