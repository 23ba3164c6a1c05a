/*
 * Shows the stored quote picture for a level and shares it to a Facebook feed. SetData reads the
 * level's phrase ID from progress and loads the matching preloaded image. SharePicture builds a
 * server image URL from that same ID, and ShareCallback logs the outcome.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class QuotePictureController : DialogController
{
	public Image QuotePicture;
	private long mQuoteID = 0;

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

    public void SetData(long levelId)
    {
    	mQuoteID = Game.Instance.Progress.GetLevelPhrase( levelId );

    	// An ID of 0 leaves the picture unchanged. A missing image is logged and the picture is
    	// also left unchanged.
    	if( mQuoteID != 0 )
    	{
    		Sprite quoteImg = AssetBundleManager.Instance.GetPreloadedAsset<Sprite>( "quotecard_" + mQuoteID + ".jpg" );
    		if( quoteImg == null )
    		{
    			Logger.Log( "Error! Could not load quote " + mQuoteID + " image!", LogType.Error );
    			return;
    		}
    		QuotePicture.sprite = quoteImg;
    	}
    }

    public void SharePicture()
    {
    	// Uses the mQuoteID last stored by SetData, which starts at 0.
    	System.Uri uri = new System.Uri( Globals.URL + Globals.ServerQuoteFolder + "/QuoteCard_" + mQuoteID + ".jpg" );
    	FB.FeedShare( string.Empty, null, string.Empty, "I feel so inspired!", string.Empty, uri, string.Empty, new FacebookDelegate<IShareResult>( ShareCallback ) );
    }

    public void ShareCallback(IShareResult result)
    {
    	// A non-null Error is logged as an error; otherwise the raw result is logged.
    	if (result.Error != null)
		{
			Logger.Log( result.Error, LogType.Error );
		}
		else
		{
			Logger.Log( result.RawResult, LogType.Log );
		}
    }
}
