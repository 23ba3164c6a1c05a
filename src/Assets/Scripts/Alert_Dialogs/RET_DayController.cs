/*
 * Fills one day cell with its number, a highlight when it is the current day, and a debug label
 * built from the size text and the opened flag.
 */
using UnityEngine;
using UnityEngine.UI;

public class RET_DayController : DialogController
{
	public Text DayNumber;
	public GameObject ActiveDay;
	public Image Present;
	public Text DebugPresent;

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

    public void SetData(int daynumber, bool currentDay, bool opened, string size)
    {
    	DayNumber.text = daynumber.ToString();

    	if( currentDay )
    	{
    		ActiveDay.SetActive( true );
    	}
    	else
    	{
    		ActiveDay.SetActive( false );
    	}
    	
    	// With size "Large" and opened false, the label reads "Large Closed".
    	DebugPresent.text = "" + size + ( ( true == opened ) ? " Opened" : " Closed" );
    }
}
