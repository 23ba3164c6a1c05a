/*
 * Drives the map screen's heads-up display. Initialize adds the lives and gems modules, hides
 * every pie slice, moves the bottom and top bars off screen and spawns the journal animation.
 * Enter slides the bars back in, lights one slice per completed pie entry, and subscribes
 * SetEpisodeContent to episode refresh signals, which Exit removes. Episode alerts load in two
 * steps: SetEpisodeContent preloads a prefab named by the current episode id, then
 * HandleEpisodeAlertLoaded instantiates it under the alert container and shows it. Exited destroys
 * any alert before finishing the base exit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class MapHudController : DialogController
{
	public RectTransform	JournalRect;
	public GameObject 		BottomContent;
	public GameObject 		TopContent;
	public GameObject 		TopRight;
	public GameObject 		TopLeft;
	public GameObject 		TopCenter;
	public GameObject		EpisodeAlertContainer;
	public GameObject		EpisodeAlertButton;
	
	public GameObject BackToMap;
	
	public Image[] Slices;
	public GameObject QuoteJournalContainer;

	/// <summary>
	/// Enter and Exit slide TopContent only while this is true, so clearing it before Enter leaves
	/// the top bar where Initialize moved it.
	/// </summary>
	private bool mShowingTopHud = true;
	
	private List< DialogModule > mActiveDialogs;
	
	private int mGems;
	private int mLives;
	
	private LevelMarkerEditorController mEditor;
	
	private int mStarCount;
	
	private SpineAnim mJournal;

	/// <summary>
	/// Holds at most one alert: HandleEpisodeAlertLoaded returns early while it is set, and Exited
	/// and TerminateAlert destroy it and clear it.
	/// </summary>
	private EpisodeAlert Alert;
	
	public string AreaName
	{
		get
		{
			return Game.Instance.ChapterList[ Game.Instance.CurrentArea ].Data.Map;
		}
	}
	
	public bool ShowingTopHud
	{
		get
		{
			return mShowingTopHud;
		}
		
		set
		{
			mShowingTopHud = value;
		}
	}
	
	public override bool Initialize( string name )
	{
		base.Initialize( name );
		mActiveDialogs = new List< DialogModule >();
		FillInventory();
		
		for ( int i = 0; i < Slices.Length; i ++ )
		{
			Slices[i].gameObject.SetActive( false );
		}
		
		// These 200-unit offsets match the 200-unit SlideUp and SlideDown distances used in Enter
		// and Exit, so the bars start hidden and slide back by the same amount.
		MoveBy( BottomContent , new Vector3( 0.0f, -200.0f, 0.0f ) );
		MoveBy( TopContent , new Vector3( 0.0f, 200.0f, 0.0f ) );
		
		mJournal = SpineAnimManager.Instance.GetSpineAnim( "QuoteBookPrefab" , QuoteJournalContainer.transform , false );
		mJournal.PlayAnimation( "idle", false );

		EpisodeAlertButton.SetActive( false );
		BackToMap.SetActive(false);
		
		return true;
	}
	
	public override void Enter()
	{
		base.Enter();
	
		Signal.AddListener( SigType.EpisodeRefresh , SetEpisodeContent );
		
		SetSlices();
			
		Wait.For( 0.15f , () =>
		{
			mJournal.PlayAnimation( "slideUp" , false , () => 
			{
				mJournal.PlayAnimation( "idle" , false );
			} , 1.0f );
		}
		);
	
		// Only this slide passes Entered as its callback, so entry completes when the bottom bar
		// arrives, after the 0.2 s delay plus the 0.35 s slide.
		SlideUp( BottomContent, 200.0f, 0.35f, Entered, 0.2f, EaseType.EaseOutQuint );
		
		if ( mShowingTopHud )
		{
			SlideDown( TopContent, 200.0f, 0.35f, null, 0.2f, EaseType.EaseOutQuint );
		}
		
		// If no episode is current but the upcoming one's start time has passed (TimeUntilStart
		// below zero), the manager re-parses so that SetUpEpisode sees the started episode.
		if ( EpisodeManager.Instance.Current == null
			&& EpisodeManager.Instance.Upcoming != null
		)
		{
			if ( EpisodeManager.Instance.Upcoming.TimeUntilStart.CompareTo( System.TimeSpan.Zero ) < 0 )
			{
				EpisodeManager.Instance.ParseCurrentAndUpcoming();
			}
		}
		
		SetUpEpisode();
	}
	
	public void SetUpEpisode()
	{
		// Inside an episode, the centre group is hidden, the back-to-map button is shown, and the
		// corner groups move in to ±10 instead of ±40.
		if ( Game.Instance.CurrentState == GameState.Episode )
		{
			BackToMap.SetActive(true);
			TopCenter.SetActive( false );
			TopRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(  10, -20 );
			TopLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2( -10, -20 );
		}
		else
		{
			BackToMap.SetActive(false);
			TopCenter.SetActive(true);
			TopRight.GetComponent<RectTransform>().anchoredPosition = new Vector2(  40, -20 );
			TopLeft.GetComponent<RectTransform>().anchoredPosition = new Vector2( -40, -20 );
			
			if ( EpisodeManager.Instance.HasCurrentEpisode )
			{
				EpisodeAlertButton.SetActive( true );
				SetEpisodeContent();
			}
		}
	}
	
	private void ShowAlert()
	{
		if ( Alert != null )
		{
			// On the first view FirstTimeEnter plays, and Seen is saved by episode id so that
			// later views use the plain Enter.
			if ( EpisodeManager.Instance.Current.Seen )
			{
				Alert.Enter();
			}
			else
			{
				Alert.FirstTimeEnter();
				EpisodeManager.Instance.Current.Seen = true;
				SaveUtils.SaveEpisodeSeen( EpisodeManager.Instance.Current.Id );
			}
		}
	}
	
	public void ShowTopHud()
	{
		ShowingTopHud = true;
		// Unlike Enter, this slide passes Entered as its callback.
		SlideDown( TopContent, 200.0f, 0.35f, Entered, 0.2f, EaseType.EaseOutQuint );
	}
	
	public override void Entered()
	{
		base.Entered();
	}
	
	public override void Exit( bool terminate )
	{
		base.Exit( terminate );
		
		mJournal.PlayAnimation( "slideDown" , false );
		
		// Exited runs when the bottom bar finishes sliding out; the top bar's slide has no
		// callback.
		SlideDown( BottomContent,  200.0f, 0.25f, Exited, 0.0f, EaseType.EaseInQuart );
		if ( ShowingTopHud )
		{
			SlideUp(	 TopContent, 200.0f, 0.25f, null, 0.0f, EaseType.EaseInQuart );
		}
		
		// This removal pairs with the AddListener in Enter, so refresh signals reach
		// SetEpisodeContent only between Enter and Exit.
		Signal.RemoveListener( SigType.EpisodeRefresh , SetEpisodeContent );
	}
	
	public void Receive()
	{
		mJournal.PlayAnimation( "recieve" , false );
	}
	
	public void SetSlices()
	{
		for ( int i = 0; i < Game.Instance.Progress.CurrentPie.Completed.Count; i ++ )
		{
			// Subtracting 1 converts the slice number to an array index; for example, slice number
			// 3 lights Slices[2]. Slices are only switched on here and are hidden again only by
			// Initialize.
			int sliceNumber = GameUtils.GetSliceNumber( Game.Instance.Progress.CurrentPie.Completed[i] ) - 1;
			Slices[ sliceNumber ].gameObject.SetActive( true );
		}
	}
	
	public override void Exited()
	{
		if ( Alert != null )
		{
			Destroy( Alert.gameObject );
			Alert = null;
		}
		
		mActiveDialogs.Clear();
		// Last: it runs what waits for the exit (the HUD shown again takes a new alert).
		base.Exited();
	}
	
	private void FillInventory()
	{
		AddModule( "LivesModule", TopLeft, Vector2.zero );
		AddModule( "GemsModule",  TopRight, Vector2.zero );
	}
	
	public void TerminateAlert()
	{
		if ( Alert != null )
		{
			Destroy( Alert.gameObject );
			Alert = null;
		}
	}
	
	public void SetEpisodeContent()
	{
		if ( !EpisodeManager.Instance.HasCurrentEpisode )
		{
			EpisodeAlertButton.SetActive( false );
			return;
		}
		
		if ( Game.Instance.CurrentState == GameState.Episode )
		{
			return;
		}
		
		EpisodeAlertButton.SetActive( true );
		// The name is built from the current id; for example, id 7 gives "Episode7_Alert.prefab".
		string assetName = "Episode" + EpisodeManager.Instance.Current.Id.ToString() + "_Alert.prefab";
		AssetBundleManager.Instance.PreLoadAsset( assetName , () => 
			{
				HandleEpisodeAlertLoaded( assetName );
			} , 
			FailLoadEpisode );
	}
	
	/// <summary>
	/// Any preload failure is handed to the episode manager's failure handling.
	/// </summary>
	private void FailLoadEpisode()
	{
		EpisodeManager.Instance.CatastrophicFailure();
	}

	private void HandleEpisodeAlertLoaded( string name )
	{
		// The preload finishes asynchronously, so an alert that arrives after the HUD has stopped
		// being the active UI is dropped.
		if ( !DialogManager.Instance.IsActiveUI( "MapHUD" ) )
		{
			return;
		}
		
		if ( Alert != null )
		{
			Logger.Log( "Found Existing Episode Alert." , Logger.Level.DEBUG , LogTag.Episodes );
			return;
		}
		
		GameObject eventAlert = AssetBundleManager.Instance.GetPreloadedAsset<GameObject>( name );
		
		if ( eventAlert == null )
		{
			Logger.Log( "Could not find Event Asset " + name , Logger.Level.WARN , LogTag.Episodes );
			return;
		}
		
		GameObject newEvent = Instantiate( eventAlert , Vector3.zero , Quaternion.identity );
		// SetParent keeps the world position by default, which is why the anchored position and
		// scale are reset to zero and one below.
		newEvent.transform.SetParent( EpisodeAlertContainer.transform );
		
		Alert = newEvent.GetComponent< EpisodeAlert >();
		
		if ( Alert != null )
		{
			Alert.Rect.anchoredPosition3D = Vector3.zero;
			Alert.Rect.localScale = Vector3.one;
			
			Alert.Initialize();
			
			ShowAlert();
		}
		else
		{
			Logger.Log( "Error: The event Alert does not have its Alert Script attached." , Logger.Level.WARN , LogTag.Episodes );
			Destroy( newEvent );
			TerminateAlert();
		}
	}
	
	public void ResetTutorials()
	{
		Game.Instance.Tutorials.SaveUsedTutorials( true );
		Game.Instance.Tutorials.RefreshTutorials();
	}
	
	public void RefreshColors()
	{
		UIBindings.Instance.Refresh("QuoteColor");
		UIBindings.Instance.Refresh("AltQuoteColor");
	}
	
	public void Journal()
	{
		// Taps during a slide-in or slide-out are ignored.
		if ( IsEntering || IsExiting )
		{
			return;
		}
		
		DialogManager.Instance.Show( "QuoteBrowserDialog" );
	}
	
	public void NavigateChapters()
	{
		DialogManager.Instance.Show( "ChapterNavigationDialog" );
	}
	
	public void UnlockLevels()
	{
		Game.Instance.UnlockAllLevels();
	}
	
	public void SelectCurrentEpisode()
	{
		Logger.Log( "Select Current Event:" + EpisodeManager.Instance.Current.Data.Name , Logger.Level.DEBUG , LogTag.Episodes );
		
		if ( Alert != null )
		{
			// Alert.Select receives TransitionToEpisode as the action to run.
			Alert.Select( EpisodeManager.Instance.TransitionToEpisode );
		}
	}
	
	public void SelectBackToMap()
	{
		if (Game.Instance.CurrentState == GameState.Episode)
		{
			EpisodeManager.Instance.TransitionOut();
		}
	}
}
