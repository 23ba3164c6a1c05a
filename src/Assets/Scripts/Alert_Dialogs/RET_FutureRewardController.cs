/*
 * Shows an upcoming retention gift either as a numbered day or with a live countdown to the next
 * gift. SetData picks the mode and sets up the present sprite. While in countdown mode, Update
 * lowers mTimeLeft by one second per elapsed second. When the time runs out, Update stops the
 * countdown, re-evaluates retention and force-closes the menu panel. FadeOutGift is separate and
 * fades the present's alpha to zero.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RET_FutureRewardController : DialogController
{
	public Image Present;
	public GameObject Title;

	public GameObject CountdownArea;
	public Text Countdown;

	private bool mTomorrow;
	
	private TimeSpan mTimeLeft;
	private TimeSpan mOneSecond = new TimeSpan(0, 0, 1);
	private float mTicker;

	public override bool Initialize(string name) 
    {
        base.Initialize( name );

        return true;
    }
	
    public override void Terminate()
    {
        base.Terminate();
    }

    public override void Enter()
    {
        base.Enter();

        Entered();
    }
    
    public override void Exit(bool terminate)
    {
        base.Exit( terminate );

        Exited();
    }

    public void SetData(int day, bool tomorrow = false)
    {
    	mTomorrow = tomorrow;

    	string presentName = Game.Instance.Retention.GetPresentNameForDay(day);
    	Present.sprite = ResourceManager.GetSprite( "Present_" + presentName );
    	// The present's vertical offset is scaled to 80%: an offset of 50 places the sprite at
    	// local y 40.
    	Vector3 offset = new Vector3( 0.0f, Game.Instance.Retention.GetPresentOffset( presentName ) * 0.8f, 0.0f );
        Present.gameObject.transform.localPosition = offset;

        // Day mode hides the countdown and writes the title directly, so Update returns early and
        // nothing ticks.
        if( false == tomorrow )
    	{
    		CountdownArea.SetActive( false );
    		
    		Destroy( Title.GetComponent<TextTranslator>() );
    		// day is zero-based here: day 0 shows the upper-cased day label followed by 1.
    		Title.GetComponent<Text>().text = Translator.Instance.GetCopy("ui_day").ToUpper() + " " + (day+1);
    	}
    	else
    	{
    		CountdownArea.SetActive( true );
    		// Seeds mTimeLeft so that Update has a starting value to count down from.
    		RefreshClock();
    	}
    }

    public void Update()
    {
    	if( false == mTomorrow )
    	{
    		return;
    	}

    	mTicker += Time.deltaTime;
    	if( mTicker >= 1.0f )
    	{
    		// Subtracting one second rather than zeroing keeps the overshoot: 1.03 becomes 0.03,
    		// so frame timing does not add drift.
    		mTicker--;

    		mTimeLeft = mTimeLeft.Subtract( mOneSecond );
    		// Days are folded into the hour field: 1 day 2 h 5 m 9 s shows as 26:05:09.
    		Countdown.text = ( ( mTimeLeft.Hours + ( mTimeLeft.Days * 24 ) ) ).ToString( "D2" ) + ":" + mTimeLeft.Minutes.ToString( "D2" ) + ":" + mTimeLeft.Seconds.ToString("D2");
    	}
    	

    	// The Seconds component only goes negative once the whole span drops below zero; for
    	// example, 00:00:00 minus one second gives -1.
    	if( mTimeLeft.Seconds < 0.0f )
    	{
    		// Clearing the flag makes Update return early from now on, so this block runs once per
    		// countdown.
    		mTomorrow = false;

    		CountdownArea.SetActive( false );
    		Game.Instance.Retention.Evaluate( false );

    		MenuPanelController menuPanel = DialogManager.Instance.GetActiveDialog<MenuPanelController>( "MenuPanelDialog" );
    		// RetentionInterrupt is handed to ForceClose as its callback rather than being called
    		// here.
    		menuPanel.ForceClose( () => { Game.Instance.Retention.RetentionInterrupt(); } );
    	}
    }

    public void RefreshClock()
    {
    	// Re-reads the remaining time from Retention; mTicker is not reset, so the next tick may
    	// come early.
    	mTimeLeft = Game.Instance.Retention.TimeUntilNextGift();
    	Countdown.text = ( ( mTimeLeft.Hours + ( mTimeLeft.Days * 24 ) ) ).ToString( "D2" ) + ":" + mTimeLeft.Minutes.ToString( "D2" ) + ":" + mTimeLeft.Seconds.ToString( "D2" );
    }

    public void FadeOutGift()
    {
    	// Runs a one-second eased tween that feeds progress values from 0 to 1 into FadeGift.
    	Tween.CreateSequence( "fadePresent", gameObject, null, 0.0f ).AddClip( Tween.OnUpdate( FadeGift, 1.0f, EaseType.EaseInOutQuad, 0.0f ) ).Play();
    }

    private void FadeGift(float f)
    {
    	// Progress is inverted into alpha: f 0 gives full opacity and f 1 gives none, while RGB is
    	// kept.
    	float val = 1.0f - f;
    	Color color = Present.color;
    	Present.color = new Color( color.r, color.g, color.b, val );
    }
}
