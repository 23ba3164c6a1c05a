using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// "LoadingLightDialog": shown while asset packs download (the shop's, AssetBundleManager's batches);
/// its caller removes it when they are in. AssetBundleManager sets its text and fills its bar with
/// the download's progress.
/// </summary>
public class LoadingController : DialogController
{
    public Text Label;
    public Image ProgressBar;

    public override void Enter()
    {
        base.Enter();
        Progress( 0.0f );
        Entered();
    }

    public override void Exit( bool terminate )
    {
        base.Exit( terminate );
        Exited();
    }

    /// The share done, 0 to 1.
    public void Progress( float amount )
    {
        if ( ProgressBar != null )
            ProgressBar.fillAmount = Mathf.Clamp01( amount );
    }

    public void SetText( string text )
    {
        if ( Label != null )
            Label.text = text;
    }
}
