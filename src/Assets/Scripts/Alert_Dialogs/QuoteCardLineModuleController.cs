/*
 * Shows one line of quote-card text; SetUp places it at a given downward offset, and the lifecycle
 * overrides pass through to DialogController and then signal Entered or Exited.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuoteCardLineModuleController : DialogController
{
    public Text Line;
    public RectTransform Rect;

    public float Height
    {
        get
        {
            return 40.0f;
        }
    }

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

    public void SetUp(string s, float pos)
    {
    	Line.text = s;
    	// A positive pos moves the line down: pos 80 gives anchored y -80, with x always centred
    	// at 0.
    	Rect.anchoredPosition = new Vector2( 0.0f, -pos );
    }
}
