/*
 * Builds and animates the daily-reward calendar dialog. It is a vertical scroll list with past
 * rewards at the bottom, today's reward above them, and five upcoming days at the top. SetupNoAnim
 * or SetupForAnim must run first, because both create the rows that later calls reach through
 * mTodayController and mFutureControllers. On the animated path, EnteredComplete starts a tween
 * that slides the content into place. Screen taps then step through settling the scroll, claiming
 * and revealing today's reward, and skipping that reveal. The offline setups only change which
 * header and warning objects are visible.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MP_RetentionController : DialogController
{
	// INSPECTOR / UI
	public GameObject ScrollContent;
	public ScrollRect Scroller;
	public Image MainBackground;
	public GameObject MainButton;
	public GameObject Elipses;
	public GameObject MainTitle;
	public GameObject OfflineWarning;
	public GameObject OfflineExplanation;
	
	/// <summary>
	/// Set by SetupForAnim and cleared by EnteredComplete, so the open animation starts at most
	/// once per setup.
	/// </summary>
	[HideInInspector]
	public bool PlayRetention;
	
	// For anim
	private TweenComp mOpenComp;
	private TweenSequence mOpenSeq;
	/// <summary>
	/// True from the moment today's reward starts its reveal; together with mScrollingSettled and
	/// mFinishedAllAnims it selects what HandleScreenButton does on each tap.
	/// </summary>
	private bool mOpenSeqPlaying;

	// For manipulating / adding presents
	private bool mReadyToCollect;
	private float mScrollHeight;
	private RET_TodayRewardController mTodayController;
	private List<RET_FutureRewardController> mFutureControllers = new List<RET_FutureRewardController>();
	private bool mScrollingSettled;
	private bool mFinishedAllAnims;
	/// <summary>
	/// Row heights and gaps in content units; every row position below is built from these as a
	/// negative y offset from the top of ScrollContent.
	/// </summary>
	private float mOldRewardHeight = 260.0f;
	private float mFutureHeight = 300.0f;
	private float mTodayHeight = 350.0f;
	private float mTodayAndOldGap = 20.0f;
	private float mElipsesGap = 150.0f;
	
	// SFX
	private int mSlideSFX = -1;

	public override bool Initialize( string name )
	{
		base.Initialize( name );
		return true;
	}
	
	public override void Exit( bool terminate )
	{
		base.Exit( terminate );
		Exited();
	}
	
	// Special anim
	private void CreateAndPlaceRetObjects()
	{
		RectTransform contentRect = ScrollContent.GetComponent<RectTransform>();
		
		int maxPastCount = 7;
		int numPreviousToShow = 3; // numPrevious < maxPastCount
		
		// Below 14 days every past day gets a row. For example, streak 3 gives height 260*3 +
		// 4*300 + 350 + 100 = 2430; day 1 (i = 0) sits at -1200 - 350 - 20 - 3*260 = -2350 and day
		// 3 at -1830, so older days sit lower.
		if ( Game.Instance.Retention.DayStreak < 14 )
		{
			mScrollHeight = mOldRewardHeight * Game.Instance.Retention.DayStreak + (4 * mFutureHeight) + mTodayHeight + 100.0f;
			for ( int i = 0; i < Game.Instance.Retention.DayStreak; i ++ )
			{
				RET_OldRewardController o = (RET_OldRewardController)DialogManager.Instance.AddModuleOld( "RET_OldRewardModule", this, ScrollContent );
				o.SetData( i + 1, Game.Instance.Retention.GetPastPresent( i ) );
				o.SetPosition( new Vector2( 0.0f, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - ((Game.Instance.Retention.DayStreak - i) * mOldRewardHeight) ) );
			}
		}
		else
		{
			// From 14 days on, only the first seven and the latest three days get rows, with the
			// ellipsis gap between them: 260*10 + 1200 + 350 + 150 + 100 = 4400. Day 1 lands at
			// -4320 and day 7 at -2760.
			mScrollHeight = (mOldRewardHeight * (numPreviousToShow + maxPastCount)) + (4 * mFutureHeight) + mTodayHeight + mElipsesGap + 100.0f;
			for ( int i = 0; i < maxPastCount; i ++ )
			{
				RET_OldRewardController o = (RET_OldRewardController)DialogManager.Instance.AddModuleOld( "RET_OldRewardModule", this, ScrollContent );
				o.SetData( i + 1, Game.Instance.Retention.GetPastPresent( i ) );
				o.SetPosition( new Vector2( 0.0f, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - mElipsesGap - ((numPreviousToShow + maxPastCount - i) * mOldRewardHeight) ) );
			}
			
			Elipses.SetActive( true );
			// Placed inside the gap under the latest three rows: -1200 - 350 - 20 - 780 - 75 - 25
			// = -2450.
			Elipses.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - (numPreviousToShow * mOldRewardHeight) - (mElipsesGap / 2.0f) - 25.0f );
			
			// The latest three days, newest first, reuse the under-14 formula, so they land at
			// -1830, -2090 and -2350 directly under today.
			for ( int i = Game.Instance.Retention.DayStreak - 1; i >= Game.Instance.Retention.DayStreak - numPreviousToShow; i -- )
			{
				RET_OldRewardController o = (RET_OldRewardController)DialogManager.Instance.AddModuleOld( "RET_OldRewardModule", this, ScrollContent );
				o.SetData( i + 1, Game.Instance.Retention.GetPastPresent( i ) );
				o.SetPosition( new Vector2( 0.0f, -(4 * mFutureHeight) - mTodayHeight - mTodayAndOldGap - ((Game.Instance.Retention.DayStreak - i) * mOldRewardHeight) ) );
			}
		}
		
		// A zero streak creates no past rows; this adds one row height, so the content is 1910
		// tall instead of 1650.
		if ( Game.Instance.Retention.DayStreak == 0 )
		{
			mScrollHeight += mOldRewardHeight;
		}
		
		contentRect.sizeDelta = new Vector2( 0.0f, mScrollHeight );
		
		mTodayController = (RET_TodayRewardController)DialogManager.Instance.AddModuleOld( "RET_TodayRewardModule", this, ScrollContent );
		// Today sits below the next-day row: -(4*300) - 350 = -1550.
		mTodayController.SetPosition( new Vector2( 0.0f, -(4 * mFutureHeight) - mTodayHeight ) );
		
		RET_FutureRewardController nextDayController = (RET_FutureRewardController)DialogManager.Instance.AddModuleOld( "RET_FutureRewardModule", this, ScrollContent );
		nextDayController.SetPosition( new Vector2( 0.0f, -(4 * mFutureHeight) ) );
		// The next-day row is the only future row set up with true, and it is the one RefreshClock
		// updates.
		nextDayController.SetData( Game.Instance.Retention.DayStreak + 1, true );
		mFutureControllers.Add( nextDayController );
		
		// i = 0 places day streak+2 at -900 and i = 3 places day streak+5 at 0, so later days sit
		// higher.
		for ( int i = 0; i < 4; i ++ )
		{
			int dayVal = Game.Instance.Retention.DayStreak + 2 + i;
			RET_FutureRewardController controller = (RET_FutureRewardController)DialogManager.Instance.AddModuleOld( "RET_FutureRewardModule", this, ScrollContent );
			controller.SetPosition( new Vector2( 0.0f, -((3 - i) * mFutureHeight) ) );
			controller.SetData( dayVal, false );
			mFutureControllers.Add( controller );
		}
	}
	
	public void RefreshClock()
	{
		if ( mFutureControllers.Count > 0 )
		{
			mFutureControllers[0].RefreshClock();
		}
	}
	
	public void SetupNoAnim()
	{
		CreateAndPlaceRetObjects();
		SkipToEnd();
	}
	
	public void SkipToEnd()
	{
		if ( mFinishedAllAnims )
			return;
		
		mTodayController.SkipToDisplayReward();
		Scroller.enabled = true;
		MainButton.SetActive( false );
		mOpenSeqPlaying = false;
		mFinishedAllAnims = true;
		OfflineWarning.SetActive( false );
		OfflineExplanation.SetActive( false );
		
		SetContentPos( 1.0f );
	}
	
	public void SetupForAnim()
	{
		PlayRetention = true;
		
		CreateAndPlaceRetObjects();
		SetContentPos( 0.0f );
	}
	
	public void SetupForOfflineWarning()
	{
		MainButton.SetActive( false );
		MainTitle.SetActive( false );
		OfflineWarning.SetActive( true );
		OfflineExplanation.SetActive( false );
	}
	
	public void SetupForFullyOffline()
	{
		MainButton.SetActive( false );
		MainTitle.SetActive( false );
		OfflineWarning.SetActive( false );
		OfflineExplanation.SetActive( true );
	}
	
	public void SetupForGiftAndWarn()
	{
		// The message dialog is shown first, then the calendar is prepared for the same animation
		// as SetupForAnim.
		GenericDialogController gdc = (GenericDialogController)DialogManager.Instance.Show( "GenericDialog", null );
		gdc.SetData( Translator.Instance.GetCopy( "generic_msg_5" ), null, false );
		
		SetupForAnim();
	}
	
	public void EnteredComplete()
	{
		if ( !PlayRetention )
			return;
		
		StartAnim();
		PlayRetention = false;
	}
	
	public void StartAnim()
	{
		// The clip feeds SetContentPos through an eased update; when the sequence ends,
		// OnScrollSettled runs with quick false. mSlideSFX keeps the cue id so a tap can stop the
		// sound.
		mOpenComp = Tween.CreateComp( "RetentionOpen" );
		mSlideSFX = AudioManager.Instance.PlayCue( "Audio/Cues/retcal_slidedown", 300, false );
		mOpenComp.AddSequence( gameObject, () =>
		{
			OnScrollSettled();
		} )
		.AddClip( Tween.OnUpdate( SetContentPos, 1.0f, EaseType.EaseInOutCubic, 0.5f ) )
		.Play();
		mOpenComp.Play();
	}
	
	// OPEN SEQUENCE
	public void FadePresents( float f )
	{
		// For example, f = 0.25 gives alpha 0.75, and every future row's present gets the same
		// alpha.
		float alpha = 1.0f - f;
		
		for ( int i = 0; i < mFutureControllers.Count; i ++ )
		{
			Color c = mFutureControllers[i].Present.color;
			mFutureControllers[i].Present.color = new Color( c.r, c.g, c.b, alpha );
		}
	}
	
	// @Param f - current percent of the settling ( 0 = 5 coming up, 1 = settled )
	public void SetContentPos( float f )
	{
		// f = 0 puts the content at y = 300 + 900 + 50 = 1250 and f = 1 at 950, so the settle
		// moves it 300 units; 900 is three future rows.
		float oldPot = ( 1.0f - f ) * 300.0f;
		float nextDayPot = 3 * mFutureHeight;
		float yPos = oldPot + nextDayPot + 50.0f;
		
		ScrollContent.transform.localPosition = new Vector3( 0.0f, yPos, 0.0f );
	}
	
	/// <summary>
	/// Each tap advances one stage: first it finishes the slide, next it claims today's reward and
	/// starts its reveal, then it skips the reveal. After mFinishedAllAnims is set, taps do
	/// nothing.
	/// </summary>
	public void HandleScreenButton()
	{
		// So we finish the settle
		if ( !mScrollingSettled )
		{
			// mOpenComp is null when no slide was started; the settle still runs, in its quick
			// form.
			if ( mOpenComp != null )
			{
				mOpenComp.Kill();
				SetContentPos( 1.0f );
				AudioManager.Instance.StopCue( mSlideSFX );
			}
			
			// Whether anim needed to start
			OnScrollSettled( true );
		}
		else if ( !mOpenSeqPlaying )
		{
			// The reward is claimed before the reveal starts, so skipping the reveal later does
			// not claim it again.
			Game.Instance.Retention.ClaimReward();
			
			mOpenSeqPlaying = true;
			mTodayController.PlayDisplayReward( OnPresentSettled );
		}
		else if ( !mFinishedAllAnims )
		{
			mTodayController.SkipToDisplayRewardWithBurst();
			OnPresentSettled();
		}
	}
	
	/// <summary>
	/// Called by the today row when its reveal ends, or directly when a tap skips it; after this
	/// HandleScreenButton has no stage left.
	/// </summary>
	public void OnPresentSettled()
	{
		mFinishedAllAnims = true;
		Scroller.enabled = true;
		MainButton.SetActive( false );
	}
	
	public void OnScrollSettled( bool quick = false )
	{
		// The guard stops the tween callback and a tap from both making the gift appear; quick
		// selects the instant version.
		if ( mScrollingSettled )
			return;
		
		mScrollingSettled = true;
		if ( quick )
		{
			mTodayController.GiftAppearQuick();
		}
		else
		{
			mTodayController.GiftAppear( null );
		}
	}
}
