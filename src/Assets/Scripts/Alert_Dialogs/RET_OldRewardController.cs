/*
 * Shows a past retention reward: a day label plus one RCRUIModule child for each goodie, laid out
 * by how many there are. Only one, two or three goodies are placed. Any other count logs a warning
 * and shows the label alone. The lifecycle overrides only pass through to DialogController and
 * then signal Entered or Exited.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

public class RET_OldRewardController : DialogController
{
	public Text DayNumber;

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

	public void SetData(int daynumber, RetentionReward reward)
    {
    	// daynumber is shown as given, without the +1 that the future-reward dialog adds.
    	DayNumber.text = Translator.Instance.GetCopy("ui_day").ToUpper() + " " + daynumber;

	    // A null reward or Goodies list would throw here before any module is added.
	    switch( reward.Goodies.Count )
	    {
	    case 1:
	    	// The cast requires that the module created for this name is an RCRUIController;
	    	// anything else throws InvalidCastException.
	    	RCRUIController one = (RCRUIController)DialogManager.Instance.AddModuleOld( "RCRUIModule", this, gameObject );
	    	one.SetData( reward.Goodies[0], true, 100 );
	    	one.SetPosition( new Vector2( 0.0f, -30.0f ) );
	    	break;
	    case 2:
	    	RCRUIController one_2 = (RCRUIController)DialogManager.Instance.AddModuleOld( "RCRUIModule", this, gameObject );
	    	one_2.SetData( reward.Goodies[0], true, 100 );
	    	// Two goodies sit side by side, 120 units apart and centred on x 0.
	    	one_2.SetPosition( new Vector2( -60.0f, -30.0f ) );

	    	RCRUIController two_2 = (RCRUIController)DialogManager.Instance.AddModuleOld( "RCRUIModule", this, gameObject );
	    	two_2.SetData( reward.Goodies[1], true, 100 );
	    	two_2.SetPosition( new Vector2( 60.0f, -30.0f ) );
	    	break;
	    case 3:
	    	RCRUIController one_3 = (RCRUIController)DialogManager.Instance.AddModuleOld( "RCRUIModule", this, gameObject );
	    	one_3.SetData( reward.Goodies[0], true, 100 );
	    	// Three goodies form a triangle: two low at x ±120 and y -50, with the third centred
	    	// above at y 10.
	    	one_3.SetPosition( new Vector2( -120.0f, -50.0f ) );

	    	RCRUIController two_3 = (RCRUIController)DialogManager.Instance.AddModuleOld( "RCRUIModule", this, gameObject );
	    	two_3.SetData( reward.Goodies[1], true, 100 );
	    	two_3.SetPosition( new Vector2( 120.0f, -50.0f ) );

	    	RCRUIController three_3 = (RCRUIController)DialogManager.Instance.AddModuleOld( "RCRUIModule", this, gameObject );
	    	three_3.SetData( reward.Goodies[2], true, 100 );
	    	three_3.SetPosition( new Vector2( 0.0f, 10.0f ) );
	    	break;
	    default:
	    	// Zero, or more than three, goodies add no modules.
	    	Logger.Log( "Warning! Unexpected number of Goodies in RetentionReward!", LogType.Warning, LogTag.Data );
	    	break;
	    }
    }
}
