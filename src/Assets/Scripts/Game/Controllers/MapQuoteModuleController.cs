using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map quote module controller.
/// </summary>
public class MapQuoteModuleController : DialogController
{
	/// <summary>
	/// Gets a value indicating whether this <see cref="MapQuoteModuleController"/> quote complete.
	/// </summary>
	/// <value><c>true</c> if quote complete; otherwise, <c>false</c>.</value>
	public bool QuoteComplete { get { return mData.Complete; } }

	/// <summary>
	/// Gets the level.
	/// </summary>
	/// <value>The level.</value>
	public long Level { get { return mData.Id; } }

	/// <summary>
	/// Gets the state of the module.
	/// </summary>
	/// <value>The state.</value>
	public string State { get { return mStates.CurrentState; } }
#region Content
	// Quote Panel Content
	/// <summary>
	/// The content rectangle.
	/// </summary>
	public RectTransform ContentRect;

	/// <summary>
	/// The fade content object.
	/// </summary>
	public GameObject FadeContent;

	/// <summary>
	/// The content container.
	/// </summary>
	public GameObject QuoteContainer;

	/// <summary>
	/// The simple quoteline template.
	/// </summary>
	public GameObject SimpleQuoteLine;

	/// <summary>
	/// The bold quoteline template.
	/// </summary>
	public GameObject BoldQuoteLine;

	/// <summary>
	/// Gets the attribute text label.
	/// </summary>
	/// <value>The attribute text label.</value>
	public Text AuthorText;

	/// <summary>
	/// Gets the source text label.
	/// </summary>
	/// <value>The source text label.</value>
	public Text SourceText;
	public RectTransform SourceContainer;

	/// <summary>
	/// The incomplete container.
	/// </summary>
	public GameObject UnfinishedQuoteContainer;

	/// <summary>
	/// The tile container.
	/// </summary>
	public GameObject TilesParent;

	/// <summary>
	/// The letters container.
	/// </summary>
	public GameObject LettersParent;

	/// <summary>
	/// The tile template.
	/// </summary>
	public GameObject TileTemplate;

	/// <summary>
	/// The letter template.
	/// </summary>
	public GameObject LetterTemplate;

	/// <summary>
	/// The select quote collider, which launches the quote journal.
	/// </summary>
	public BoxCollider2D SelectQuote;
#endregion

#region Member Variables
	// The map data.
	private ProgressPoint mData;

	// The quote data (built from above)
	private PhraseData mPhrase;

	// The theme.
	private LifeFocusType mTheme;

	// The showing states
	private StateMachine mStates;

	// our parent
	private MapQuoteController mParent;

	private long mLevelID;
#endregion

    public override bool Initialize(string name)
    {
        base.Initialize(name);
        InitializeStates();
        AuthorText.text = string.Empty;
        SourceText.text = string.Empty;
        return true;
    }

	// Initialize the show / hide states
	private void InitializeStates()
	{
		mStates = new StateMachine("MapQuoteType");
		mStates.CreateState("Hidden");
		mStates.CreateState("Visible");
		mStates.CreateState("Showing");
		mStates.CreateState("Hiding");
		mStates.Begin("Hidden");
	}

	/// <summary>
	/// Terminate the dialog.
	/// </summary>
	public override void Terminate()
	{
		base.Terminate();
	}

	/// <summary>
	/// Enter this dialog.
	/// </summary>
	public override void Enter()
	{
		base.Enter();
		Entered();
	}

	/// <summary>
	/// Exit this dialog.
	/// </summary>
	/// <param name="terminate">Terminate.</param>
	public override void Exit(bool terminate)
	{
		base.Exit(terminate);
		Exited();
	}

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="data">Data.</param>
	public void SetData(ProgressPoint data, MapQuoteController parent)
	{
		mData = data;
		mParent = parent;
		mTheme = Game.Instance.Progress.GetSliceTheme(data.Pie, data.Slice);
		mLevelID = data.Id;
		mPhrase = QuoteManager.Instance.GetQuoteForLevelId(mLevelID).Data;

		ParsePhraseData();
	}

	/// <summary>
	/// Parses the phrase data.
	/// </summary>
	public void ParsePhraseData()
	{
		string theme = GameUtils.GetNaturalThemeName(mTheme);

		int yOffset = 0;
		UnfinishedQuoteContainer.SetActive(!mData.Complete);
		QuoteContainer.SetActive(mData.Complete);

		if(mData.Complete) {
			yOffset = SetFullText();
		} else {
			yOffset = SetGameTiles();
		}

		yOffset += 20;

		SourceContainer.anchoredPosition = new Vector2(0, -yOffset);


		string[] authorSource = mPhrase.Source.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);

		if(authorSource.Length > 0) {
			AuthorText.text = authorSource[0];
		}

		if(authorSource.Length > 1) {
			SourceText.text = authorSource[1];
		}

		yOffset += 60;

		if(yOffset < 300) {
            float diff = (300-yOffset) * 0.5f;
			ContentRect.anchoredPosition = new Vector2(0, -diff);
		}

	}

	/// <summary>
	/// Launch Quote Journal
	/// </summary>
	public void LaunchQuoteJournal()
	{
		QuoteBrowserController controller = (QuoteBrowserController)DialogManager.Instance.Show("QuoteBrowserDialog");
		controller.SetData(Game.Instance.Progress.GetLevelPhrase(mLevelID));
	}

	//SET the game tiles.
	int SetGameTiles()
	{
		int yOffset = 0;

		string[] lines = mPhrase.Phrase.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);
		for(int line_i = 0; line_i < lines.Length; line_i++) {
			for (int char_i = 0; char_i < lines[line_i].Length; char_i++) {
				if (lines[line_i].Substring(char_i, 1) == " ") {
					continue;
				}

				GameObject newLetter = GameObject.Instantiate(TileTemplate);
				newLetter.transform.SetParent(TilesParent.transform, false);
				RectTransform newLetterTransform = newLetter.GetComponent<RectTransform>();
				var posX = (char_i * 43) - ((lines[line_i].Length-1) * (43/2.0f));
				var posY = -(line_i * 55);
				newLetterTransform.anchoredPosition = new Vector2(posX, posY);
			}

			yOffset += 55;
		}

		TileTemplate.SetActive(false);

		return yOffset;
	}

	//SET FULL QUOTE
	int SetFullText()
	{
		string[] lines = mPhrase.Full.Split(new char[] { '^' }, StringSplitOptions.RemoveEmptyEntries);

		int yOffset = 0;

		for(int i = 0; i < lines.Length; i++) {
			GameObject newLine = GameObject.Instantiate(SimpleQuoteLine);
			newLine.transform.SetParent(QuoteContainer.transform, false);
			newLine.GetComponent<Text>().text = lines[i];
			newLine.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -yOffset);

			yOffset += 32;


		}

		SimpleQuoteLine.SetActive(false);
		BoldQuoteLine.SetActive(false);

		return yOffset;
	}
#region Alpha Functions
	public void Show()
	{
		if (mStates.CurrentState == "Hiding") {
			mStates.ForceSetState("Showing");
			foreach (AnimateAlpha anim in FadeContent.GetComponents<AnimateAlpha>()) {
				Destroy(anim);
			}

			FadeContent.AnimateAlphaTo(1, 0.5f, EaseMode.Out, EaseFunctionType.Exponential, null, 0, EndShow);
		} else {
			FadeContent.SetActive(false);
			FadeContent.SetActive(true);
			EndShow();
		}
	}

	public void Hide()
	{
		foreach (AnimateAlpha anim in FadeContent.GetComponents<AnimateAlpha>()) {
			Destroy(anim);
		}

		FadeContent.AnimateAlphaTo(0, 0.5f, EaseMode.Out, EaseFunctionType.Exponential, null, 0, EndHide);
		mStates.ForceSetState("Hiding");
	}

	public void HideInstant()
	{
		FadeContent.SetActive(false);
	}

	void EndHide()
	{
		if (mStates.CurrentState != "Hiding") {
			return;
		}

		mStates.ForceSetState("Hidden");
		FadeContent.SetActive(false);

		mParent.EndHide(this);
	}

	void EndShow()
	{
		mStates.ForceSetState("Visible");
	}
#endregion
}
