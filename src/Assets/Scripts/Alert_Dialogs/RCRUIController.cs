/*
 * Displays an item icon with a quantity badge and an optional square resize. It can also spin a
 * set of glory images continuously.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

public class RCRUIController : DialogController
{
	public Image Item;
	public Image Border;
	public GameObject Badge;
	public Text BadgeCount;
	
	public Vector2 FinalDestination;

	public GameObject Glory;
	public List<GameObject> GloryImages;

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

    //---------- RCRUIController
    public void SetData(RCR rcr, bool showCount = true, int squareSize = 100)
    {
    	// 100 is the layout's default size, so only other values override sizeDelta. For example,
    	// 64 gives a 64×64 square.
    	if( squareSize != 100 )
    	{
    		gameObject.GetComponent<RectTransform>().sizeDelta = Vector2.one * squareSize;
    	}
    	
    	Badge.SetActive( showCount );

	    switch( rcr.ID )
	    {
	    // NewId19 shows its quantity with an "m" suffix, shifts the icon and hides the border. All
	    // other IDs show a "+" prefix, so a quantity of 5 reads "+5".
	    case RCRID.NewId19:
	    	Item.sprite = ResourceManager.GetSprite( GameUtils.RCRIDToImageName( rcr.ID ) );
	    	BadgeCount.text = rcr.Quantity + "m";
	    	
	    	Item.rectTransform.anchoredPosition = new Vector2(5.0f, -10.0f);	
	    	Border.enabled = false;
	    	break;
	    default:
	    	Item.sprite = ResourceManager.GetSprite( GameUtils.RCRIDToImageName( rcr.ID ) );
	    	BadgeCount.text = "+" + rcr.Quantity;
	    	break;
	    }
    }

    public void ShowGlory()
    {
    	Glory.SetActive( true );

    	TweenComp comp = Tween.CreateComp( "RCRGlory" );

    	for( int i = 0; i < GloryImages.Count; ++ i )
    	{
	    	// Random.Range(0, 2) returns 0 or 1, which picks the spin direction. The factor is 0.8
	    	// to 1.2 with that sign. Each image therefore turns 576 to 864 degrees either way over
	    	// 30 s, looping 999 times.
	    	float wiggleTime = UnityEngine.Random.Range( 0.8f, 1.2f ) * ( ( UnityEngine.Random.Range( 0, 2) == 1 ) ? -1 : 1 );
	    	comp.AddSequence( GloryImages[i], null, 0.0f ).AddClip( Tween.RotateTo( new Vector3( 0.0f, 0.0f, 720.0f * wiggleTime ), 30.0f, EaseType.Linear, 0.0f ).Loop( 999 ) );
	    }

	    comp.Play();
    }
}
