/*
 * Drives the settings dialog: sound and music toggles that persist mute flags, version and client
 * id labels, a selectable profile picture, Facebook login and logout, and status icons for
 * network, time and account. Initialize reads saved state and starts the connection test before
 * base initialization. Login and logout callbacks go through FBRefreshButtons and SetPic to choose
 * which of mFBButtons is visible and which picture is shown. Both successful paths then close the
 * menu panel dialog. Read-only properties expose login and reward state from the managers.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MP_SettingsController : DialogController
{
	// INSPECTOR
	public enum FacebookStatus
	{
		/// <summary>
		/// Only CantConnect has an explicit value; the others follow as 1 and 2.
		/// </summary>
		CantConnect = 0,
		ConnectPrompt,
		LogoutPrompt
	}
	
	public Dictionary<FacebookStatus, GameObject> FacebookStatuses;
	public GameObject FacebookStatusArea;
	public Image ProfilePicture;
	
	public GameObject SoundsImage;
	public GameObject MusicImage;
	public GameObject SoundsInactiveImage;
	public GameObject MusicInactiveImage;
	
	/// <summary>
	/// Shown one at a time by SetFBButtons; FBRefreshButtons uses index 2 with no account login, 1
	/// when Facebook is tied to the account, and 0 otherwise.
	/// </summary>
	public GameObject[] mFBButtons;
	
	public GameObject mCollectGemsImage;
	public GameObject mGemsLineImage;
	
	public Text Version;
	public Text ClientID;
	public Text AvatarName;
	
	public RectTransform ConnectionPanel;
	public Image NetworkIcon;
	public Image TimeKeeperIcon;
	public Image AccountIcon;
	
	private bool mSoundOn;
	private bool mMusicOn;
	
	/// <summary>
	/// Each read queries save data or a manager, so none of these values is cached here.
	/// </summary>
	public bool RewardCollected
	{
		get 
		{
			return SaveUtils.CollectedFacebookLoginReward();
		}
	}
	
	public bool RewardNotCollected
	{
		get
		{
			return !RewardCollected;
		}
	}
	
	public bool ShowingFacebookImage
	{
		get
		{
			return !FacebookManager.Instance.IsActiveLoggedIn;
		}
	}
	
	public bool ConnectionProblems
	{
		get
		{
			return !AccountManager.Instance.IsLoggedIn;
		}
	}
	
	/// <summary>
	/// The setter keeps the on and off images mutually exclusive and stores the inverse as the
	/// muted flag, so true saves muted as false.
	/// </summary>
	public bool SoundOn 
	{ 
		get 
		{ 
			return mSoundOn; 
		}
		
		set 
		{ 
			mSoundOn = value; 
			SoundsImage.SetActive( mSoundOn );
			SoundsInactiveImage.SetActive( !mSoundOn );
			SaveUtils.SetSoundMuted( !mSoundOn );
		}
	}
	
	public bool MusicOn 
	{ 
		get 
		{ 
			return mMusicOn; 
		}
		
		set 
		{ 
			mMusicOn = value; 
			MusicImage.SetActive( mMusicOn );
			MusicInactiveImage.SetActive( !mMusicOn );
			SaveUtils.SetMusicMuted( !mMusicOn );
		}
	}
	
	public override bool Initialize( string name )
	{
		// Saved values are muted flags, so they are negated; going through the setters also syncs
		// the images and writes the same values back.
		MusicOn = !SaveUtils.GetMusicMuted();
		SoundOn = !SaveUtils.GetSoundMuted();
		Version.text = (Translator.Instance.GetCopy("ui_version")).ToUpper() + GameUtils.VersionString();
		// RefreshDeviceID also runs FBRefreshButtons, which calls SetPic, and SetPic then runs
		// again on the next line.
		RefreshDeviceID();
		SetPic();
		CheckConnectionStatus();
		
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
	
	public void CheckConnectionStatus()
	{
		// The network icon shows blue while the background test runs; EndConnectionTest hides it
		// on success or turns it red on failure. The other two icons are set at once from current
		// state.
		NetworkIcon.gameObject.SetActive( true );
		NetworkIcon.color = Utils.PSDColor( 128, 167, 255, 255 );
		NetworkTest.TestConnectionInBackground( PriorityType.Normal, EndConnectionTest );
		
		TimeKeeperIcon.gameObject.SetActive( !TimeKeeper.AreYouSure );
		AccountIcon.gameObject.SetActive( !AccountManager.Instance.IsLoggedIn );
	}
	
	private void EndConnectionTest( bool success )
	{
		Logger.Log( "Finished Settings Page Login test.", 1, LogTag.Default );
		if ( !success )
		{
			NetworkIcon.color = Utils.PSDColor( 216, 67, 67, 255 );
		}
		else
		{
			NetworkIcon.gameObject.SetActive( false );
		}
	}
	
	public override void Exit( bool terminate )
	{
		base.Exit( terminate );
		Exited();
	}

	public void FBLoginAndGetProfilePic()
	{
		Logger.Log( "Getting FB profile -- will need to login if not connected", 1, LogTag.Default );
		FacebookManager.Instance.Login( LoginSuccess, LoginFail );
	}
	
	private void LoginSuccess()
	{
		AvatarName.text = FacebookManager.Instance.FBProfileName;
		
		// If Facebook is not yet tied to the game account, the Facebook user id is saved and an
		// account login runs first; either way EndLoginSuccess finishes the flow.
		if ( !FacebookManager.Instance.IsAccountLoggedIn )
		{
			AccountManager.Instance.SaveFBID( FacebookManager.Instance.UserID );
			AccountManager.Instance.LogIn( false, EndLoginSuccess );
		}
		else
		{
			EndLoginSuccess( true );
		}
	}
	
	private void EndLoginSuccess( bool i_result )
	{
		// Runs the same steps whatever i_result holds, then closes the menu panel dialog.
		SetPic();
		FBRefreshButtons();
		UIBindings.Instance.Refresh( "ShowingFacebookImage" );
		
		DialogManager.Instance.GetActiveDialog< MenuPanelController >( "MenuPanelDialog" ).ForceClose( null );
	}
	
	private void LoginFail()
	{
		Logger.Log( "In Server Fail", 1, LogTag.Server );
		
		// A failed login still refreshes the buttons, so the view matches the current login state.
		FBRefreshButtons();
	}
	
	private void FBRefreshButtons()
	{
		// The label defaults to the profile text and is replaced by the Facebook name only in the
		// linked case.
		AvatarName.text = Translator.Instance.GetCopy( "ui_profile" ).ToUpper();
		SetPic();
		if ( !AccountManager.Instance.IsLoggedIn )
		{
			SetFBButtons( 2 );
		}
		else if ( FacebookManager.Instance.IsAccountLoggedIn )
		{
			AvatarName.text = FacebookManager.Instance.FBProfileName;
			SetFBButtons( 1 );
		}
		else
		{
			SetFBButtons( 0 );
			SetGemLine();
		}
	}
	
	public void FBLogOut()
	{
		Logger.Log( "Log out of FB", 1, LogTag.Default );
		FacebookManager.Instance.Logout( OnLogout );
	}
	
	public void OnLogout()
	{
		// Logging out advances to the next stored picture, resets the name and client id labels,
		// and shows button 0 with the gem line.
		NextPic();
		AvatarName.text = Translator.Instance.GetCopy( "player_name" ).ToUpper();
		ClientID.text = Translator.Instance.GetCopy( "ui_clientID" ).ToUpper() + ": " + GameUtils.AccountString();
		SetFBButtons( 0 );
		SetGemLine();
		
		DialogManager.Instance.GetActiveDialog< MenuPanelController >( "MenuPanelDialog" ).ForceClose( null );
	}
	
	private void ConfirmFBProfile( bool i_result )
	{
		// true updates the name, client id and picture from the Facebook profile; false only logs.
		if ( i_result )
		{
			Logger.Log( "Profile first name: " + FacebookManager.Instance.FBProfileName, 1, LogTag.Default );
			
			AvatarName.text = FacebookManager.Instance.FBProfileName;
			ClientID.text = Translator.Instance.GetCopy( "ui_clientID" ).ToUpper() + ": " + GameUtils.AccountString();
			SetPic();
		}
		else
		{
			Logger.Log( "Something went wrong with getting FB profile", 1, LogTag.Default );
		}
	}
	
	public void RateApp()
	{
		Application.OpenURL( Game.Instance.Tuning.URL.AndroidRateURL );
	}
	
	public void ShowHelp()
	{
		InstructionController id = (InstructionController)DialogManager.Instance.Show( "InstructionDialog", null );
		id.SetData( null );
	}
	
	public void ShowStore()
	{
		ShopController sc = (ShopController)DialogManager.Instance.Show( "ShopDialog" );
    	sc.SetData( null, null, null, SpendPath.PlainGemStore );
	}
	
	public void ToggleMusic()
	{
		MusicOn = !MusicOn;
	}
	
	public void ToggleSound()
	{
		SoundOn = !SoundOn;
	}
	
	public void HandleViewPolicy()
	{
		Application.OpenURL( Game.Instance.Tuning.URL.PrivacyPolicyURL );
	}
	
	public void HandleAccountInfo()
	{
		DialogManager.Instance.Show( "AccountFieldDialog", null );
	}
	
	public void RefreshDeviceID()
	{
		ClientID.text = Translator.Instance.GetCopy( "ui_clientID" ).ToUpper() + ": " + GameUtils.AccountString();
		FBRefreshButtons();
	}
	
	private void SetFBButtons( int which )
	{
		// A which value outside the array leaves every button hidden; otherwise exactly one is
		// active.
		for ( int i = 0; i < mFBButtons.Length; i ++ )
		{
			if ( i == which )
			{
				mFBButtons[i].SetActive( true );
			}
			else
			{
				mFBButtons[i].SetActive( false );
			}
		}
	}
	
	private void SetGemLine()
	{
		// Exactly one of the two images is active, chosen by whether the Facebook gems were
		// collected.
		mCollectGemsImage.SetActive( !FacebookManager.Instance.HasCollectedGems );
		mGemsLineImage.SetActive( FacebookManager.Instance.HasCollectedGems );
	}
	
	public void NextPic()
	{
		// NextPic and PrevPic differ only in the flag passed to SetPictureToNext; both redraw
		// through SetPic.
		SaveUtils.SetPictureToNext( true );
		SetPic();
	}
	
	public void PrevPic()
	{
		SaveUtils.SetPictureToNext( false );
		SetPic();
	}
	
	private void SetPic()
	{
		Texture2D facePic = SaveUtils.GetCurrentPictureTexture( true );
		Rect r = new Rect( 0, 0, facePic.width, facePic.height );
		
		// The sprite covers the whole texture with a centred pivot, and a new sprite is built on
		// every call.
		Sprite facePicSprite = Sprite.Create( facePic, r, new Vector2( 0.5f, 0.5f ) );
		ProfilePicture.sprite = facePicSprite;
		// The map marker is updated only when a map manager exists, so this also runs when no map
		// is loaded.
		if ( Game.Instance.CurrentMapManager != null )
		{
			Game.Instance.CurrentMapManager.UpdatePlayerMarkerPicture();
		}
	}
}
