/*
 * Signs the player in to Facebook, keeps their Facebook profile, friend list and avatar images in
 * stored data, and then logs the game account in to the server with the Facebook token. Login runs
 * a connection test, then calls the SDK login. On success, UpdateProfileAndFriendsData fetches the
 * profile, then the friends, then downloads the avatars, saves the data and sets mLogInComplete.
 * Update polls ProcessingLogIn and mLogInComplete to start the server chain, which ends in
 * LazyLoginComplete. Graph callbacks and waiting coroutines share mRequest, a count of pending
 * calls, and mRequestDataFail, a failure flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using Facebook.Unity;
using UnityEngine;

public class FacebookManager : MonoBehaviour
{
	public FacebookManager()
	{
	}

	/// <summary>
	/// Singleton slot, filled either by Awake or by the Instance getter.
	/// </summary>
	private static FacebookManager s_Instance;

	/// <summary>
	/// Name of the legacy binary-serialized data file that ConvertOldFacebookData reads, joined to
	/// DataManager's PDP_PATH.
	/// </summary>
	private static string FACEBOOK_DATA_FILENAME = "FacebookData.txt";

	private FacebookData mFBData;

	/// <summary>
	/// Callbacks stored by Login and UpdateProfile; mOnSuccess runs from ShowLoginSuccessMessage,
	/// and mOnFail is handed to the failure dialog.
	/// </summary>
	private System.Action mOnSuccess;
	private System.Action mOnFail;

	/// <summary>
	/// Set once the data update finishes, or at once when Login finds the SDK already logged in;
	/// Update needs it together with ProcessingLogIn to start the server login.
	/// </summary>
	private bool mLogInComplete = false;

	/// <summary>
	/// Number of Graph API calls still awaited: each request adds one, each successful callback
	/// subtracts one, and any failure forces it to zero so the waiting loops exit; for example
	/// GetProfileData raises it to 3 and its three callbacks bring it back to 0.
	/// </summary>
	private int mRequest = 0;
	private string mRequestDetails = null;

	private string mUrlLarge;
	private string mUrlNormal;

	private AccessToken mAccessToken = null;
	/// <summary>
	/// Read permissions asked for in LoginInternal; user_friends is what lets the friends field
	/// come back in GetFriendDataCallback.
	/// </summary>
	private List<string> mReadPermissions = new List<string>() { "public_profile", "email", "user_friends" };

	/// <summary>
	/// Becomes true after a full profile and friends update; InternalUpdateFriendScores then treats
	/// an unknown friend id as a conflict instead of refreshing again.
	/// </summary>
	private bool mFBDataUpToDate = false;
	/// <summary>
	/// Set by any failing Graph callback; read by the coroutines after each wait to stop the
	/// update.
	/// </summary>
	private bool mRequestDataFail = false;

	/// <summary>
	/// Last friend progress passed to UpdateFriendHighScores, kept so InternalUpdateFriendScores
	/// can run again as the callback of a profile refresh.
	/// </summary>
	private Dictionary<string, List<string>> mFriendProgress;

	public static FacebookManager Instance
	{
		get
		{
			// Initialize runs only when this getter is the one that fills s_Instance, either by
			// finding a scene component or by creating a new GameObject for it.
			if (s_Instance == null)
			{
				s_Instance = FindObjectOfType(typeof(FacebookManager)) as FacebookManager;
				if (s_Instance == null)
				{
					s_Instance = new GameObject { name = "FacebookManager" }.AddComponent<FacebookManager>();
				}

				s_Instance.Initialize();
			}

			return s_Instance;
		}
	}

	public FacebookFriend[] FriendsArray
	{
		get
		{
			// With no data loaded, callers get an empty array rather than null.
			if (mFBData == null)
			{
				return new FacebookFriend[0];
			}

			return mFBData.GetFriends();
		}
	}

	public string UserID => AccessToken.CurrentAccessToken == null ? string.Empty : AccessToken.CurrentAccessToken.UserId;

	public string FBProfileName => mFBData == null ? "Profile" : mFBData.ProfileName;

	public string FriendCSVList => mFBData.FriendsCSVList();

	public int FriendsCount => mFBData == null ? 0 : mFBData.Friends.Count;

	/// <summary>
	/// Requires the token captured in LoginSuccess, so an SDK session with no login in this run
	/// gives false.
	/// </summary>
	public bool IsActiveLoggedIn => FB.IsLoggedIn && Token != null;

	public bool IsAccountLoggedIn => AccountManager.Instance.AccountType == LoginType.FB;

	public bool ProcessingLogIn { get; set; }

	public AccessToken Token => mAccessToken;

	public bool HasCollectedGems => mFBData == null ? false : mFBData.HasCollectedGems;

	/// <summary>
	/// False when there is no data or no byte dictionary; otherwise true if at least one size has
	/// stored image bytes.
	/// </summary>
	public bool HasAvatarTexture => mFBData == null || mFBData.AvatarImagesBytes == null ? false : mFBData.AvatarImagesBytes.Count > 0;

	private void Awake()
	{
		// Only the first instance claims the slot; later ones leave s_Instance unchanged.
		if (s_Instance == null)
		{
			s_Instance = this;
		}
	}

	/// <summary>
	/// Starts the SDK and loads stored data. It returns false if loading throws. mLogInComplete
	/// mirrors whether the account is a Facebook one, but ParseFromPDP clears ProcessingLogIn, so
	/// Update does not start a server login from this alone.
	/// </summary>
	public bool Initialize()
	{
		Logger.Log("Facebook Manager Init.", Logger.Level.INFO, LogTag.Default);
		FBSDKInit();

		try
		{
			ParseFromPDP();
			mLogInComplete = IsAccountLoggedIn;
		}
		catch
		{
			Logger.Log("FB Manager could not Parse data from PDP.", Logger.Level.ERROR, LogTag.Init);
			return false;
		}

		return true;
	}

	#region FACEBOOK GENERAL METHODS

	private void FBSDKInit()
	{
		// A second call after the SDK is ready only reports an app activation.
		if (!FB.IsInitialized)
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity);
		}
		else
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	/// <summary>
	/// SDK callback for FB.Init; logs an activation on success and only logs an error on failure.
	/// </summary>
	private void InitCallback()
	{
		if (FB.IsInitialized)
		{
			// Signal an app activation App Event
			FB.ActivateApp();
		}
		else
		{
			Logger.Log("Facebook SDK Initialization failed", Logger.Level.ERROR, LogTag.Default);
		}
	}

	public void Update()
	{
		// Polled every frame so the server login starts on the main loop after the asynchronous
		// data update; clearing ProcessingLogIn first makes it fire once per login.
		if (ProcessingLogIn && mLogInComplete)
		{
			ProcessingLogIn = false;
			OnFacebookLoginComplete();
		}
	}

	/// <summary>
	/// Fills mFBData from the stored data, then from the legacy file, then with a new empty object,
	/// so it is never null after this returns.
	/// </summary>
	public void ParseFromPDP()
	{
		ProcessingLogIn = false;
		mFBData = DataManager.Instance.GetData<FacebookData>(DataType.Facebook, AccessLevel.PDPOnly);

		// convert old data format if necessary
		if (mFBData != null && mFBData.AvatarImagesURLs == null)
		{
			// Stored data lacking the URL dictionary gets an empty one so DownloadAllAvatars can
			// enumerate it.
			mFBData.AvatarImagesURLs = new Dictionary<string, string>();
		}

		if (mFBData == null)
		{
			Logger.Log("Converting Facebook Data From old Format", Logger.Level.INFO, LogTag.Default);
			mFBData = ConvertOldFacebookData();
		}

		if (mFBData == null)
		{
			Logger.Log("Facebook Data in PDP is Null. Creating new FB Data", Logger.Level.INFO, LogTag.Default);
			mFBData = new FacebookData();
		}

		mFBData.PrintFriendsList("-- FACEBOOK MANAGER PARSE --");
	}

	/// <summary>
	/// The SDK reports when its own UI hides the game; the game is paused while hidden and resumed
	/// when shown.
	/// </summary>
	private void OnHideUnity(bool isGameShown)
	{
		Logger.Log("FacebookManager OnHideUnity Called", Logger.Level.ERROR, LogTag.Default);
		GameControl.Instance.PauseApplication(!isGameShown);
	}

	public void OnApplicationPause(bool pauseStatus)
	{
		// Only a resume with a ready SDK logs an app activation.
		if (!pauseStatus && FB.IsInitialized)
		{
			FB.ActivateApp();
		}
	}

	#endregion

	#region LOGIN METHODS

	public void Login(Action onSuccess, Action onFail)
	{
		// An existing SDK session skips the connection test, the data fetch and the server login,
		// and calls onSuccess directly.
		if (FB.IsLoggedIn)
		{
			mLogInComplete = true;
			if (onSuccess != null)
			{
				onSuccess();
			}

			return;
		}

		mLogInComplete = false;
		mOnFail = onFail;
		mOnSuccess = onSuccess;

		// The connection test calls LoginInternal when it passes and the caller's onFail directly
		// when it fails.
		NetworkTest.ConnectionTest(LoginInternal, onFail);
	}

	private void LoginInternal()
	{
		// Setting this before the SDK login lets Update hand off to the server login once the data
		// update sets mLogInComplete.
		ProcessingLogIn = true;
		ShowConnectingDialog();
		FB.LogInWithReadPermissions(permissions: mReadPermissions, callback: LoginCallback);
	}

	private void LoginCallback(ILoginResult i_result)
	{
		// The result is judged by the SDK's login state, not by fields of i_result.
		if (FB.IsLoggedIn)
		{
			LoginSuccess(i_result);
		}
		else
		{
			LoginFail();
		}
	}

	private void LoginFail()
	{
		Logger.Log("Facebook Login Failed. ", Logger.Level.WARNING, LogTag.Social);
		// Both flags are cleared so Update cannot start the server login after a failure.
		ProcessingLogIn = false;
		mLogInComplete = false;
		EndLogin();
		ShowLoginFailMessage();
	}

	private void LoginSuccess(ILoginResult i_result)
	{
		PrintPermissions();
		// Stored token backs Token and IsActiveLoggedIn.
		mAccessToken = i_result.AccessToken;

		// The reward is collected only once, according to the flag kept by SaveUtils.
		if (!SaveUtils.CollectedFacebookLoginReward())
		{
			CollectLoginReward();
		}

		StartCoroutine(UpdateProfileAndFriendsData());
	}

	public void PrintFacebookTokenData()
	{
		if (FB.IsLoggedIn)
		{
			string appID = FB.AppId;
			AccessToken currentToken = AccessToken.CurrentAccessToken;
			if (currentToken != null)
			{
				string userIdToken = currentToken.UserId;
				DateTime expiration = currentToken.ExpirationTime;
				Logger.Log("FACEBOOK DETAILS" +
					"\nApp ID: " + appID +
					"\nAccess Token: (hidden)" +
					"\nUser ID: " + userIdToken +
					"\nExpiration: " + expiration.ToString("G"), Logger.Level.INFO, LogTag.Default);
			}
			else
			{
				Logger.Log("FACEBOOK DETAILS" +
					"\nApp ID: " + appID +
					"\nAccess Token: NULL", Logger.Level.INFO, LogTag.Default);
			}
		}
		else
		{
			Logger.Log("FACEBOOK DETAILS: You are not logged in.", Logger.Level.INFO, LogTag.Default);
		}
	}

	/// <summary>
	/// Last step of the server login chain; the data is saved and the processing dialog closed
	/// whether the server login succeeded or not.
	/// </summary>
	private void LazyLoginComplete(bool result)
	{
		if (result)
		{
			ShowLoginSuccessMessage();
		}

		if (!result)
		{
			ShowLoginFailMessage();
		}

		ProcessingLogIn = false;
		DataManager.Instance.SaveUnversionedData(DataType.Facebook, mFBData, false);

		EndLogin();
	}

	#endregion

	#region LOGOUT METHODS

	public void Logout(Action onLogout)
	{
		DialogManager.Instance.Remove("GenericProcessingDialog");
		// Nothing changes until the player confirms; only the confirm button runs OnLogout.
		DialogManager.Instance.Show<GenericChoiceDialog>("GenericChoiceDialog", (ctrl) =>
		{
			ctrl.CancelText.text = "NEVER MIND";
			ctrl.ConfirmText.text = "LOGOUT";
			ctrl.TitleText.text = "ARE YOU SURE?";
			ctrl.TextBody.text = "If you log out of Facebook, your gems will stay on your Facebook account and your login streak will reset back to Day 1.";
			ctrl.UseText = true;
			ctrl.SetConfirmAction(() => OnLogout(onLogout));
		});
	}

	public void OnLogout(Action onLogout)
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}

		if (mFBData != null)
		{
			// Only HasCollectedGems carries over into the fresh data, so profile, friends and
			// avatars are dropped while the gem state is kept.
			FacebookData newData = new FacebookData();
			newData.HasCollectedGems = mFBData.HasCollectedGems;
			mFBData = newData;
			DataManager.Instance.SaveUnversionedData(DataType.Facebook, mFBData, false);
		}

		if (onLogout != null)
		{
			onLogout();
		}

		// The processing dialog stays up while AccountManager logs out; EndLogOut removes it.
		ShowConnectingDialog();
		AccountManager.Instance.LogoutFromFacebook();
	}

	public void CancelFBLogin()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}

		// Same reset as in OnLogout, but without the callback, the dialog or the account logout.
		FacebookData newData = new FacebookData();
		newData.HasCollectedGems = mFBData.HasCollectedGems;
		mFBData = newData;
		DataManager.Instance.SaveUnversionedData(DataType.Facebook, mFBData, false);
	}

	public void EndLogOut(bool success)
	{
		DialogManager.Instance.Remove("GenericProcessingDialog");
	}

	#endregion
	#region PROFILE/FRIENDS DATA METHODS

	public void UpdateProfile(Action onSuccess, Action onFail, bool logInIfNeeded)
	{
		// When the SDK is not logged in, logInIfNeeded chooses between a full login and calling
		// onFail at once.
		if (!FB.IsLoggedIn)
		{
			if (logInIfNeeded)
			{
				Login(onSuccess, onFail);
			}
			else if (onFail != null)
			{
				onFail();
			}
		}
		else
		{
			mOnFail = onFail;
			mOnSuccess = onSuccess;
			StartCoroutine(UpdateProfileAndFriendsData());
		}
	}

	private IEnumerator UpdateProfileAndFriendsData()
	{
		// The counter and flag are reset before each stage set so leftovers from an earlier run
		// cannot end the waits early.
		mRequest = 0;

		mRequestDataFail = false;
		yield return GetProfileData();
		// A failing stage has already called LoginFail, so the coroutine just stops without
		// saving.
		if (mRequestDataFail)
		{
			yield break;
		}
		yield return GetFriendsData();
		if (mRequestDataFail)
		{
			yield break;
		}
		// Download errors are only logged, so the save below still happens after a failed avatar.
		yield return DownloadAllAvatars();

		Logger.Log("Finished Update Profile and Friends Data.", Logger.Level.INFO, LogTag.Social);
		mFBDataUpToDate = true;
		DataManager.Instance.SaveUnversionedData(DataType.Facebook, mFBData, false);

		mLogInComplete = true;
		if (!ProcessingLogIn)
		{
			// UpdateProfile of a logged in player: a log in reports after the server's (LazyLoginComplete)
			ShowLoginSuccessMessage();
		}
	}

	#endregion

	#region GET PROFILE METHODS

	/// <summary>
	/// Issues the name request and two picture URL requests together, then waits for all three.
	/// </summary>
	private IEnumerator GetProfileData()
	{
		Logger.Log("Getting Player Profile Data", Logger.Level.INFO, LogTag.Social);

		// Get the players name
		GetProfileName();

		// Get the Avatar Image
		GetProfileImageURL(PictureSize.large);
		GetProfileImageURL(PictureSize.normal);

		// Each callback either subtracts one or sets the count to zero, so this ends after all
		// three replies or at the first failure.
		while (mRequest > 0)
		{
			yield return null;
		}

		if (mRequestDataFail)
		{
			LoginFail();
			yield break;
		}
	}

	private void GetProfileName()
	{
		mRequest++;
		string url = "/" + AccessToken.CurrentAccessToken.UserId + "?fields=first_name";
		FB.API(url, HttpMethod.GET, GetProfileNameCallback);
	}

	/// <summary>
	/// Handle and validate the facebook response for retrieving the player's name.
	/// </summary>
	/// <param name="i_result">I_result.</param>
	private void GetProfileNameCallback(IGraphResult i_result)
	{
		// On a failed check VerifyIGraphResults has already set the flag and cleared the counter.
		if (!VerifyIGraphResults("FB Profile Name", i_result))
		{
			return;
		}

		IDictionary<string, object> resultDictionary = i_result.ResultDictionary;
		if (resultDictionary != null && resultDictionary.Count > 0)
		{
			string name = string.Empty;

			if (Utilities.TryGetValue(resultDictionary, "first_name", out name))
			{
				Logger.Log("Got FB profile name: " + name, Logger.Level.INFO, LogTag.Default);
				mFBData.ProfileName = name;
				mRequest--;
				return;
			}
		}

		// A reply without first_name counts as a failure and releases the waiting loop at once.
		Logger.Log("Error: Unable to Parse Facebook Profile Name.", Logger.Level.WARNING, LogTag.Default);
		mRequestDataFail = true;
		mRequest = 0;
	}

	/// <summary>
	/// Grab the profile picture URL from facebook using the graph API.
	/// </summary>
	/// <param name="i_type">I_type.</param>
	private void GetProfileImageURL(PictureSize i_type)
	{
		mRequest++;
		string url = "/" + AccessToken.CurrentAccessToken.UserId + "/picture?";
		// With redirect=false the Graph API answers with JSON holding the picture URL under
		// data.url instead of the image itself.
		url += "type=" + i_type.ToString() + "&redirect=false";
		// The lambda captures the size so the callback files the URL under the right size.
		FB.API(url, HttpMethod.GET, (IGraphResult result) => { GetProfileImageURLCallback(result, i_type); });
	}

	/// <summary>
	/// Handle the facebook response for retrieving the avatar image URL.
	/// </summary>
	/// <param name="i_result">I_result.</param>
	private void GetProfileImageURLCallback(IGraphResult i_result, PictureSize i_size)
	{
		if (!VerifyIGraphResults("FB PIC URL", i_result))
		{
			return;
		}

		IDictionary<string, object> data = i_result.ResultDictionary["data"] as IDictionary<string, object>;

		if (data != null && data.Count > 0)
		{
			string urlResult = string.Empty;
			if (Utilities.TryGetValue(data, "url", out urlResult))
			{
				Logger.Log("Got picture URL: " + urlResult, Logger.Level.INFO, LogTag.Default);
				// URL is stored per size; the images themselves are fetched later in
				// DownloadAllAvatars.
				mFBData.AddAvatarURL(i_size, urlResult);

				mRequest--;
				return;
			}
		}

		Logger.Log("Error: Unable to Parse Facebook Avatar Image URLs.", Logger.Level.WARNING, LogTag.Default);
		mRequestDataFail = true;
		mRequest = 0;
	}

	#endregion

	#region FRIEND METHODS

	private IEnumerator GetFriendsData()
	{
		Logger.Log("Getting Facebook Friend Data", Logger.Level.INFO, LogTag.Social);

		// Checks SDK login and a connection test before the friends request, and fails the whole
		// login if either is missing.
		if (!FBConnectionTests())
		{
			Logger.Log("Unable to get FB profile - failure of FB connection test", Logger.Level.WARNING, LogTag.Default);
			mRequestDataFail = true;
			LoginFail();
			yield break;
		}

		mRequest++;
		// One call asks for up to 1000 friends, each with id, first name and large picture URL.
		string url = "/" + AccessToken.CurrentAccessToken.UserId + "?fields=friends.limit(1000).fields(id,first_name,picture.type(large))";
		FB.API(url, HttpMethod.GET, (IGraphResult result) => { GetFriendDataCallback(result); });

		while (mRequest > 0)
		{
			yield return null;
		}

		if (mRequestDataFail)
		{
			LoginFail();
			yield break;
		}
	}

	/// <summary>
	/// Handle and parse the Facebook response for getting the player's friends.
	/// </summary>
	/// <param name="i_result">I_result.</param>
	public void GetFriendDataCallback(IGraphResult i_result)
	{
		if (!VerifyIGraphResults("Friends List", i_result))
		{
			return;
		}

		IDictionary<string, object> resultDictionary = i_result.ResultDictionary;
		if (resultDictionary == null || resultDictionary.Count == 0)
		{
			mRequestDataFail = true;
			mRequest = 0;
			return;
		}

		Dictionary<string, object> friendList = resultDictionary.ContainsKey("friends") ? (Dictionary<string, object>)resultDictionary["friends"] : null; // none: the friends permission was declined
		List<object> friendListData = friendList == null ? new List<object>() : (List<object>)friendList["data"];

		// The casts expect the SDK's parsed JSON to hold Dictionary and List objects.
		for (int i = 0; i < friendListData.Count; i++)
		{
			Dictionary<string, object> user = (Dictionary<string, object>)friendListData[i];

			string id = user["id"] as string;
			string name = user["first_name"] as string;

			Dictionary<string, object> picture = user.ContainsKey("picture") ? (Dictionary<string, object>)user["picture"] : null;
			Dictionary<string, object> data = picture == null ? null : (Dictionary<string, object>)picture["data"];

			string url = data == null ? null : data["url"] as string;

			// Known friends are updated in place, so their textures and HighLevel stay; friends no
			// longer returned are not removed.
			if (mFBData.Friends.ContainsKey(id))
			{
				mFBData.Friends[id].Name = name;
				mFBData.Friends[id].AddUrl(PictureSize.large, url);
			}
			else
			{
				FacebookFriend friend = new FacebookFriend(id, name);
				friend.AddUrl(PictureSize.large, url);
				mFBData.Friends.Add(id, friend);
			}
		}

		mFBData.PrintFriendsList("FINISHED GET FRIEND LIST");
		// Only a fully parsed reply reduces the count.
		mRequest--;
	}

	#endregion

	#region DOWNLOADS

	private IEnumerator DownloadAllAvatars()
	{
		Logger.Log("Downloading All Avatar Images.", Logger.Level.INFO, LogTag.Social);

		// Download our pics
		foreach (KeyValuePair<string, string> url in mFBData.AvatarImagesURLs)
		{
			PictureSize size = Utils.ParseEnum<PictureSize>(url.Key, true);
			yield return StartCoroutine(DownloadAvatar(url.Value, size));
		}

		// Download friend pics
		foreach (var friend in mFBData.Friends.Values)
		{
			var url = friend.GetUrl(PictureSize.large);
			yield return StartCoroutine(DownloadAvatar(url, PictureSize.large, friend));
		}
	}
	private IEnumerator DownloadAvatar(string i_url, PictureSize i_size, FacebookFriend friend = null)
	{
		// An empty URL ends the download without a request.
		if (string.IsNullOrEmpty(i_url))
		{
			mRequest--;
			yield break;
		}

		string friendId = (friend == null) ? " " : friend.AccountID;
		Logger.Log("Start downloading " + ((friend == null) ? "profile" : "friend") + friendId + " image at: " + i_url, Logger.Level.INFO, LogTag.Default);
		using (WWW request = new WWW(i_url))
		{
			while (!request.isDone)
			{
				yield return null;
			}

			// A failed request or an undecodable image is logged, and nothing is stored.
			if (!string.IsNullOrEmpty(request.error))
			{
				Logger.Log("Error downloading FB picture : " + request.error, Logger.Level.INFO, LogTag.Default);
				yield break;
			}

			Texture2D texture = request.texture;

			if (texture == null)
			{
				Logger.Log("DownloadHandler texture returned null!", Logger.Level.INFO, LogTag.Default);
				yield break;
			}

			Logger.Log("Downloaded FB picture from: " + i_url, Logger.Level.INFO, LogTag.Default);

			// A null friend means the player's own avatar.
			if (friend == null)
			{
				mFBData.AddTexture(i_size, texture);
			}
			else
			{
				friend.AddTexture(i_size, texture);
			}
		}
	}

	public void UpdateFriendHighScores(Dictionary<string, List<string>> friendScores)
	{
		// Keys are level numbers as strings, and values are lists of friend ids at that level.
		mFriendProgress = friendScores;
		InternalUpdateFriendScores();
	}

	private void InternalUpdateFriendScores()
	{
		if (mFriendProgress == null || mFriendProgress.Count == 0)
		{
			return;
		}

		foreach (var entry in mFriendProgress)
		{
			// int.Parse throws on a key that is not a number; 10000 or more becomes 1, so "10500"
			// sets level 1 and "57" sets 57.
			int highlevel = int.Parse(entry.Key);
			highlevel = highlevel >= 10000 ? 1 : highlevel;

			var users = entry.Value;
			for (int i = 0; i < users.Count; i++)
			{
				var id = users[i];
				// A known friend gets the level and loses any conflict mark.
				if (mFBData.Friends.ContainsKey(id))
				{
					mFBData.Friends[id].HighLevel = highlevel;
					SaveUtils.RemoveFriendConflict(id);
				}
				else if (mFBDataUpToDate)
				{
					SaveUtils.SetFriendConflict(id);
				}
				else if (!SaveUtils.GetFriendConflict(id) && IsActiveLoggedIn)
				{
					UpdateProfile(InternalUpdateFriendScores, null, false);
					return;
				}
			}
		}
	}

	#endregion

	#region OTHER

	public void InviteFriend()
	{
		// Opens the SDK app request dialog; only the message is set.
		FB.AppRequest(
			message: "Play Match-O",
			filters: null,
			excludeIds: null,
			maxRecipients: null,
			data: null,
			title: null,
			callback: FriendRequestCallback);
	}

	private void FriendRequestCallback(IAppRequestResult result)
	{
		// The outcome is only logged, as raw result or error.
		if (result.Error == null)
		{
			Logger.Log(result.RawResult, Logger.Level.INFO, LogTag.Default);
		}
		else
		{
			Logger.Log(result.Error, Logger.Level.INFO, LogTag.Default);
		}
	}

	/// <summary>
	/// Converts the Byte[] data of the facebook picture into a Texture2D
	/// </summary>
	/// <returns>The profile picture by size.</returns>
	/// <param name="i_size">The size of the profile picture. Options are Normal and Large</param>
	public Texture2D GetProfilePictureBySize(PictureSize i_size)
	{
		// Returns null when there is no data or no stored bytes for the size; otherwise it builds
		// a new texture on each call.
		if (mFBData == null)
		{
			Logger.Log("Facebook Data is null.", Logger.Level.INFO, LogTag.Default);
			return null;
		}
		// Image bytes are keyed by the PictureSize name.
		if (!mFBData.AvatarImagesBytes.ContainsKey(i_size.ToString()))
		{
			Logger.Log("FB data doesnt contain key: " + i_size.ToString(), Logger.Level.INFO, LogTag.Default);
			return null;
		}

		// The 200x200 size is only a starting value, since Unity's LoadImage resizes the texture
		// to the decoded image.
		Texture2D picture = new Texture2D(200, 200);
		picture.LoadImage(mFBData.AvatarImagesBytes[i_size.ToString()]); // Thanks Unity!
		return picture;
	}

	public FacebookFriend GetFriendWithFBID(string i_id)
	{
		// Returns null for an id that is not in the friend list.
		if (mFBData.Friends.ContainsKey(i_id))
		{
			return mFBData.Friends[i_id];
		}
		return null;
	}

	public FacebookFriend[] GetFriendsAtHighLevel(int i_level)
	{
		// Returns null rather than an empty array when no data is loaded.
		if (mFBData == null)
		{
			return null;
		}
		return mFBData.GetFriendsWithMaxLevel(i_level);
	}

	private bool HasPermission(string permission)
	{
		// Linear search of the current token's granted permissions.
		foreach (var curPermission in AccessToken.CurrentAccessToken.Permissions)
		{
			if (curPermission == permission)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Verifies the facebook results. checks for empty/null results and cancelation. If it's one of those
	/// then the pending requests are ended and flagged as failed.
	/// </summary>
	/// <returns><c>true</c>, if IG raph results was verifyed, <c>false</c> otherwise.</returns>
	/// <param name="i_result">The Facebook result</param>
	private bool VerifyIGraphResults(string i_details, IGraphResult i_result)
	{
		string failMessage = string.Empty;
		bool hadFail = false;
		// Checks run in order: SDK error, then cancellation, then lost login; the first one found
		// decides the message.
		if (!string.IsNullOrEmpty(i_result.Error))
		{
			failMessage = i_details + " - Null/Empty - " + i_result.Error;
			Logger.Log("Error with FB PIC URL - No login", Logger.Level.WARNING, LogTag.Default);
			hadFail = true;
		}
		else if (i_result.Cancelled)
		{
			failMessage = i_details + " - Cancelled - " + i_result.Error;
			Logger.Log("Error with FB PIC URL - No login", Logger.Level.WARNING, LogTag.Default);
			hadFail = true;
		}
		else if (!FB.IsLoggedIn)
		{
			Logger.Log("Error with FB PIC URL - No login", Logger.Level.WARNING, LogTag.Default);
			failMessage = i_details + " - No login - " + i_result.Error;
			hadFail = true;
		}

		// Zeroing the counter releases the waiting coroutine at once, and the set flag makes it
		// stop the update.
		if (hadFail)
		{
			mRequestDataFail = true;
			// end everything
			mRequest = 0;
			Logger.Log(failMessage, Logger.Level.WARNING, LogTag.Social);
			return false;
		}

		return true;
	}

	private bool FBConnectionTests()
	{
		// Needs both a live SDK session and a passing network test.
		return (FB.IsLoggedIn && NetworkTest.ConnectionTest());
	}

	private void ShowConnectingDialog()
	{
		// The map is locked only when one is loaded, and the processing dialog shows either way.
		if (Game.Instance.CurrentMapManager != null)
		{
			Game.Instance.CurrentMapManager.Lock();
		}
		DialogManager.Instance.Show("GenericProcessingDialog");
	}

	private void EndLogin()
	{
		// Reports the current SDK login state to telemetry before closing the dialog.
		TelemetryManager.ProcessFBLogin(FB.IsLoggedIn);
		DialogManager.Instance.Remove("GenericProcessingDialog");
	}

	#endregion

	#region RED SERVER LOGIN METHODS

	private void OnFacebookLoginComplete()
	{
		// Subscribes to the Facebook notification topic, then logs the current server account out
		// before logging in with Facebook.
		Logger.Log("LOGGING INTO RED SERVER FROM FB MANAGER", Logger.Level.WARNING, LogTag.Default);
		NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.Facebook);
		AccountManager.Instance.LogOut(OnRedServerLogOutComplete);
	}

	private void OnRedServerLogOutComplete(bool success)
	{
		// Runs whether or not the logout succeeded, and sends the current SDK token to the server
		// login.
		string fbToken = AccessToken.CurrentAccessToken.TokenString;
		List<ServerRequestCallback> serverCallbacks = new List<ServerRequestCallback>();
		serverCallbacks.Add(FinishFBAccountLogin);
		AccountManager.Instance.LogInFromFacebook(fbToken, serverCallbacks);
	}

	private void FinishFBAccountLogin(bool success)
	{
		if (success)
		{
			// Server progress is synced only after a successful server login.
			Game.Instance.Progress.SyncServerProgress();
		}
		LazyLoginComplete(success);
	}

	#endregion

	/// <summary>
	/// Reads the legacy binary file and returns null when it is missing or cannot be deserialized,
	/// so ParseFromPDP falls back to new data.
	/// </summary>
	private FacebookData ConvertOldFacebookData()
	{
		string dataPath = FACEBOOK_DATA_FILENAME;
		string fullPath = DataManager.Instance.PDP_PATH + dataPath;
		if (!File.Exists(fullPath))
		{
			Logger.Log("FB file does not exist: " + dataPath, Logger.Level.INFO, LogTag.Default);
			return null;
		}

		BinaryFormatter bf = new BinaryFormatter();
		FacebookData save = null;
		try
		{
			using (FileStream file = new FileStream(fullPath, FileMode.Open))
			{
				save = (FacebookData)bf.Deserialize(file);
			}
		}
		catch (Exception err)
		{
			Logger.Log("Failed to deserialize FacebookData: " + err.Message, Logger.Level.WARNING, LogTag.Server);
			return null;
		}

		// Legacy data predates the URL dictionary, so it gets an empty one.
		save.AvatarImagesURLs = new Dictionary<string, string>();
		return save;
	}

	/// <summary>
	/// Marks the reward as collected and unlocks the connect achievement through GameCenterManager.
	/// </summary>
	private void CollectLoginReward()
	{
		SaveUtils.CollectFBReward();
		GameCenterManager.Instance.UnlockAchievement("YOUR_FACEBOOK_CONNECT_ACHIEVEMENT_ID");
	}

	private void ShowLoginSuccessMessage()
	{
		if (mOnSuccess != null)
		{
			mOnSuccess();
		}
	}

	private void ShowLoginFailMessage()
	{
		// The dialog takes mOnFail as its callback, so the caller's failure action runs from the
		// dialog.
		GenericDialogController loginControl = (GenericDialogController)DialogManager.Instance.Show("GenericDialog");
		loginControl.SetData(Translator.Instance.GetCopy("generic_msg_6"), mOnFail, false);
	}

	public void PrintPermissions()
	{
	}
}
