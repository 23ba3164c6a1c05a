/*
 * Shows the quote card for the current level, either as a prebuilt image or as a text card built
 * from line modules. It scales the card in with a tween and a delayed particle burst. Initialize
 * builds the state machine before SetUp picks the quote, so the state exists by the time
 * ShowQuoteCard forces it. mPhrase, set in SetUp, feeds card building and sharing.
 * CollectQuoteJournal animates the card toward a journal marker, stores its end action in
 * mEndAction and removes the dialog when the animation finishes.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class QuoteCardController : DialogController
{
	public GameObject DefaultCard;
	public GameObject DefaultSourceContainer;
	public GameObject DefaultQuoteContainer;
	public Text DefaultSource;

	public GameObject ImageCard;
	public Image QuoteImage;

	public Image ShareDefaultImage;
	public Image ShareIconImage;
	public Image AndroidShareIconImage;

	public RectTransform QuoteCardTransform;
	public RectTransform JournalMarker;

	/// <summary>
	/// Line modules made by SetUpCard, added top to bottom.
	/// </summary>
	private List<QuoteCardLineModuleController> normalLines = new List<QuoteCardLineModuleController>();

	private StateMachine mState;
	/// <summary>
	/// Callback given to CollectQuoteJournal, run by EndCollectQuoteJournal before the dialog is
	/// removed.
	/// </summary>
	private System.Action mEndAction;
	private PhraseData mPhrase;

	public override bool Initialize(string name) 
    {
        base.Initialize( name );

        // Must run before SetUp and Enter, since ShowQuoteCard forces a state on mState.
        InitializeStates();

        SetUp( Game.Instance.CurrentLevel.Data.ID );

        return true;
    }

   
    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        // Only the Android share icon is shown here; the other share icon is hidden.
        ShareIconImage.gameObject.SetActive( false );
        AndroidShareIconImage.gameObject.SetActive( true );

        // Entered is passed as the tween's end action, so entry completes only after the scale-in
        // finishes.
        ShowQuoteCard( () => Entered() );
    }
    
    public override void Exit(bool terminate)
    {
        base.Exit( terminate );

        Exited();
    }

    public void SetUp(long levelId)
    {
        mPhrase = QuoteManager.Instance.GetQuoteForLevelId( levelId ).Data;

    	// Levels whose source is not Episode and whose ultimate order is 5 or less take the large
    	// image from bundled resources. For example, order 3 from a non-Episode source takes this
    	// branch and skips the asset bundle lookup.
    	if( Game.Instance.CurrentLevel.Source != LevelSource.Episode && Game.Instance.GetUltimateLevelOrder( levelId ) <= 5 )
    	{
	    	Sprite quoteImgDefault = ResourceManager.GetSprite( "QuoteCard_LG_" + mPhrase.UniqueID );
	    	ShowImageCard( quoteImgDefault );
	    	return;
    	}
    	
    	// Any other level looks up a preloaded bundle image named from Globals.LargeImageName and
    	// the quote's UniqueID. A null result falls back to the text card.
    	Sprite quoteImg = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>( "quotecard_" + Globals.LargeImageName + "_" + mPhrase.UniqueID + ".jpg" );
    	if( quoteImg == null )
    	{
	    	ShowDefaultCard( mPhrase.UniqueID );
	    }
	    else
	    { 	
    		ShowImageCard( quoteImg );
    	}
    }

    public void ShowQuoteCard(System.Action endAction)
    {
    	// Resets to Showing whatever the current state is.
    	mState.ForceSetState( "Showing" );

    	//sparkles
    	Vector3 uiPos = QuoteCardTransform.position;
		// The card's position is converted from UI-camera world space to viewport coordinates and
		// then into Alert-camera world space, so the burst appears over the card in that camera.
		Vector3 uiNormPos = CameraManager.Instance.GetCamera("UI").WorldToViewportPoint( uiPos );
		Vector3 alertPos = CameraManager.Instance.GetCamera("Alert").ViewportToWorldPoint( uiNormPos );
		// The burst fires 0.25 s into the 0.75 s scale-in.
		Wait.For( 0.25f, 
			() => { 
				ResourceManager.Create( "QuoteBurstParticles", alertPos );
			} );

		// size the card and create the tween
		QuoteCardTransform.localScale = new Vector3( 0.0f, 0.0f, 0.0f );
    	// The card starts at zero scale. Each update, the eased value goes to PlayQuoteCardEnter,
    	// and endAction runs when the sequence ends.
    	TweenSequence seq = Tween.CreateSequence( "PlayQuote", QuoteCardTransform.gameObject, endAction, 0.0f );
    	seq.AddClip( Tween.OnUpdate( PlayQuoteCardEnter, 0.75f, EaseType.EaseOutCubic, 0.0f ) );
    	seq.Play();

    	AudioManager.Instance.PlayCue( "Audio/Cues/CompleteCardCollect", 0, false );
    }

    public void PlayQuoteCardEnter(float val)
    {
        // Applies one value to all three axes, keeping the card's proportions while it grows.
        QuoteCardTransform.localScale = new Vector3( val, val, val );
    }

    public void ShowDefaultCard(long id)
    {
    	DefaultCard.SetActive( true );
    	ImageCard.SetActive( false );

    	SetUpCard();
    }

    public void ShowImageCard(Sprite s)
    {
    	ImageCard.SetActive( true );
    	DefaultCard.SetActive( false);

    	QuoteImage.sprite = s;
    }
    
    public void SetUpCard()
    {
    	// '^' separates lines in the phrase text, so "A^B" gives two lines.
    	string[] quoteLines = mPhrase.Full.Split('^');

    	float pos = 0.0f;
    	for( int i = 0; i < quoteLines.Length; ++i )
    	{
	    	QuoteCardLineModuleController normalLine = (QuoteCardLineModuleController)DialogManager.Instance.AddModuleOld( "QuoteCardLineModule", this, DefaultQuoteContainer );
	    	normalLine.SetUp( quoteLines[i], pos );
	    	// pos is the running total of line heights, which is also the next line's offset.
	    	pos += normalLine.Height;

	    	normalLines.Add( normalLine );
    	}

    	// The quote block is moved up by half its total height, and the source line is moved down
    	// by the same amount. If the lines total 120 units, the quote container sits at -180 and
    	// the source at -320.
    	DefaultQuoteContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -240.0f + pos * 0.5f );

		DefaultSource.text = "- " + mPhrase.Source;

    	DefaultSourceContainer.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -260.0f - pos * 0.5f );
    }

    public void ShareQuote()
    {
    	// The signal goes out before the native share is started.
    	Signal.Send( SigType.SharedQuote, mPhrase.UniqueID );
    	SocialShare.ShareQuote( mPhrase.UniqueID, "LevelComplete" );
    }

	public void CollectQuoteJournal(System.Action endAction)
	{
		float quoteX = JournalMarker.localPosition.x;
		float cardX = QuoteCardTransform.localPosition.x;
		// moveX is the local-space horizontal gap from the card to the journal marker. The two
		// slide clips cover 25% and then 70% of it.
		float moveX = quoteX - cardX;
		
		// The HUD receive is timed by Wait, 1.25 s after this call, separately from the tween
		// composition.
		Wait.For( 1.25f, QuoteJournalReceive );
		mEndAction = endAction;
		
		TweenComp card = Tween.CreateComp( "CollectQuoteCard" );

		// The card squashes, stretches, then shrinks to a small size over 0.15 + 0.25 + 0.5 s.
		// These steps match the lift clip durations.
		TweenSequence scaleCard = card.AddSequence( QuoteCardTransform.gameObject, null, 1.0f );
		scaleCard.AddClip( Tween.ScaleTo( new Vector3( 1.1f, 0.8f, 1.0f ), 0.150f, EaseType.EaseOutQuad, 0.0f ) );
		scaleCard.AddClip( Tween.ScaleTo( new Vector3( 0.8f, 0.9f, 1.0f ), 0.250f, EaseType.EaseInQuad, 0.0f ) );

		scaleCard.AddClip( Tween.ScaleTo( new Vector3( 0.075f, 0.1f, 1.0f ), 0.5f, EaseType.EaseOutQuad, 0.0f ) );

		TweenSequence lift = card.AddSequence( QuoteCardTransform.gameObject, null, 1.0f );
		// The card dips 65 units, rises 165, then drops 900.
		lift.AddClip( Tween.UIMoveBy( QuoteCardTransform, new Vector3( 0.0f, -65.0f, 0.0f ), 0.150f, EaseType.EaseOutQuad, 0.0f ) );
		lift.AddClip( Tween.UIMoveBy( QuoteCardTransform, new Vector3( 0.0f, 165.0f, 0.0f ), 0.250f, EaseType.EaseInOutQuad, 0.0f ) );

		lift.AddClip( Tween.UIMoveBy( QuoteCardTransform, new Vector3( 0.0f, -900.0f, 0.0f ), 0.500f, EaseType.EaseInQuad, 0.0f ) );

		TweenSequence slide = card.AddSequence( QuoteCardTransform.gameObject, null, 1.15f );
		slide.AddClip( Tween.UIMoveBy( QuoteCardTransform, new Vector3( moveX * 0.25f, 0.0f, 0.0f ), 0.3f, EaseType.EaseInCubic, 0.0f ) );
		slide.AddClip( Tween.UIMoveBy( QuoteCardTransform, new Vector3( moveX * 0.70f, 0.0f, 0.0f ), 0.45f, EaseType.Linear, 0.0f ) );

		TweenSequence spin = card.AddSequence( QuoteCardTransform.gameObject, null, 1.15f );
		// The card tilts to 12 degrees, then settles at 2.
		spin.AddClip( Tween.RotateTo( new Vector3( 0.0f, 0.0f, 12.0f ), 0.3f, EaseType.EaseInOutQuad, 0.0f ) );
		spin.AddClip( Tween.RotateTo( new Vector3( 0.0f, 0.0f, 2.0f ), 0.4f, EaseType.EaseInOutQuad, 0.0f ) );

		// When every sequence has finished, the card is hidden. Half a second later, the end
		// action runs and the dialog is removed.
		card.OnComplete = () => { 
									QuoteCardTransform.gameObject.SetActive( false );
									Wait.For( 0.5f, EndCollectQuoteJournal );
								};

		card.Play();
	}

    public void QuoteJournalReceive()
    {
    	MapHudController hud = (MapHudController)DialogManager.Instance.GetActiveDialog( "MapHUD" );
    	// If MapHUD is not an active dialog, nothing receives the quote.
    	if( hud == null )
    	{
    		return;
    	}
    	
 		hud.Receive();
 	}

    public void HideQuoteCard()
    {
    	// The card slides up 500 units over 0.5 s, then the dialog exits with terminate set to
    	// true.
    	SlideUp( QuoteCardTransform.gameObject, 500.0f, 0.5f, () => { Exit( true ); }, 0.0f, EaseType.EaseInBack );
    }

    void EndCollectQuoteJournal()
    {
    	if( mEndAction != null )
    	{
    		mEndAction();
    	}

    	// Runs after mEndAction, so the callback still executes while the dialog is registered.
    	DialogManager.Instance.Remove( "LevelQuoteCardDialog" );
    }

    #region Initialization
    void InitializeStates()
    {
    	mState = new StateMachine( "QuoteCardStates" );
    	mState.CreateState( "Showing" );
    	mState.CreateState( "Display" );
    	mState.CreateState( "Hiding" );

    	// The machine begins in Showing, the same state ShowQuoteCard forces.
    	mState.Begin( "Showing" );
    }
    #endregion
}
