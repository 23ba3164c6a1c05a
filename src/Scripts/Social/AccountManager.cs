using System;
using System.Collections.Generic;
using System.IO;

using Leaderboard;
using REST;
using UnityEngine;
using Pathfinding.Serialization.JsonFx;
using System.Runtime.Serialization.Formatters.Binary;

public class AccountManager
{
	private static AccountManager sInstance;

    public static AccountManager Instance
    {
        get
        {
            if (null == sInstance) { sInstance = new AccountManager(); }
            return sInstance;
        }
    }

    public bool InProgress
    {
        get { return mInProgress; }
    }

    public LoginType AccountType
    {
        get { return mAccountType; }
    }

    public LoginDetails Login
    {
        get { return mLoginDetails; }
    }

    public string DeviceID
    {
        get { return mUserIDs.DeviceID; }
    }

    public string FBID
    {
        get { return mUserIDs.FBID; }
    }

    public string TrackerID
    {
        get { return mUserIDs.TrackerID; }
    }

    public bool UsingFBIDForLogin
    {
        get { return IsLoggedIn && !String.IsNullOrEmpty(mUserIDs.FBID);}
    }

    public bool IsLoggedIn
    {
        get 
        { 
            return mLoginDetails != null && !string.IsNullOrEmpty(mLoginDetails.csrftoken) && 
                    !string.IsNullOrEmpty(mLoginDetails.sessionid); 
        }
    }

    public bool HasFriendsLevelList
    {
        get { return mLoginDetails.friends != null && mLoginDetails.friends.friends_max_levels.Count > 0; }
    }

    public bool CanMoveOn
    {
        get { return (mCanMoveOn || (IsLoggedIn && HasProfileData));}
    }

    public bool LogInComplete 
    {
        get { return mLoginComplete; }
    }

    public bool HasProfileData
    {
        get { return mLoginDetails != null && mLoginDetails.profile != null; }
    }

	public bool Initialize()
	{
        try
        {
            mLoginDetails = new LoginDetails();
            Logger.Log("Account Manager LogIn Details set to new Details", Logger.Level.RELEASE, LogTag.Data);
			mUserIDs = new ServerManager.UserSaveData();
            mPurchaseDetailsQueue = new Queue<PurchaseRequest>();
            mCanMoveOn = false;
            mDirtyProfileData = new ProfileDetails();
            mDirtyProfileData.Initialize();
            if (!LoadUserIDs(ref mUserIDs))
            {
                // its ok here, we will create an id on the fly in the login stage.
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Error Encountered During Account Manager Initialization:" + e);
            return false;
        }

        return true;
	}

    public void Update()
	{
        Restful.Instance.Update(Time.unscaledDeltaTime);

        if (mInProgress && Restful.Instance.Finished)
        {
            Logger.Log("REST finished", Logger.Level.RELEASE, LogTag.Server);

            if ("200" == Restful.Instance.ResponseCode)
            {
                Logger.Log("Operation finished: " + Restful.Instance.RequestType.ToString(), Logger.Level.RELEASE, LogTag.Server);
                HandleRequestSuccess();
            }
            else { Logger.Log("Operation failed: " + Restful.Instance.RequestType.ToString(), Logger.Level.RELEASE, LogTag.Server); HandleRequestFail(); }
            
            if (RequestQueue.Count > 0)
            {
                Logger.Log("Dequeing Server Request: ", Logger.Level.RELEASE, LogTag.Default);
                StartProcessServerRequest(DequeueRequest());
            }
        }
	}
 
    public void LogIn(bool getData, ServerRequestCallback callback = null)
    {
        try
        {
            List<ServerRequestCallback> callbacks = new List<ServerRequestCallback>();
            if (callback != null)
            {
                callbacks.Add(callback);
            }

            LogInList(getData, callbacks);
        }
        catch(Exception e)
        {
            Debug.LogError("Error Occured Attempting to Log in To Red Server." + e);
            if (callback != null)
            {
                callback(false);
            }
        }
    }

    private void LogInList(bool getData, List<ServerRequestCallback> callbacks)
    {
        Logger.Log("Public Login Call", Logger.Level.RELEASE, LogTag.Default);
        LoginRequest request = new LoginRequest(Restful.eRequestType.LOGIN, callbacks, getData);
        request.LoginType = GetLoginRequestType();
        if (request.LoginType == LoginType.FB)
        {
            request.FBID = mUserIDs.FBID;
            if (FacebookManager.Instance.Token != null)
            {
                request.AccessToken = FacebookManager.Instance.Token.TokenString;
            }
        }
        else if (request.LoginType == LoginType.NONE)
        {
            if(FacebookManager.Instance.IsActiveLoggedIn)
            {
                request.FBID = FacebookManager.Instance.UserID;
                request.LoginType = LoginType.NEW_FB;
                request.AccessToken = FacebookManager.Instance.Token.TokenString;
                request.FriendsCSV = FacebookManager.Instance.FriendCSVList;
            }
            else
            {
                request.LoginType = LoginType.NEW;
            }
        }

        StartProcessServerRequest(request);
    }

    public void LogInFromFacebook(string accessToken, List<ServerRequestCallback> callbacks)
    {
        if (!FacebookManager.Instance.IsActiveLoggedIn)
        {
            return;
        }

        LoginRequest request = new LoginRequest(Restful.eRequestType.LOGIN, callbacks, LoginType.NEW_FB, true, true, accessToken, FacebookManager.Instance.UserID, true);
        request.FriendsCSV = FacebookManager.Instance.FriendCSVList;
        StartProcessServerRequest(request);
    }

    public void LogOut(ServerRequestCallback callback = null)
    {
        ServerRequest request = new ServerRequest(Restful.eRequestType.LOGOUT, callback);
        StartProcessServerRequest(request);
    }

    public void LogoutFromFacebook()
    {
        if (mAccountType == LoginType.FB)
        {
            Logger.Log("Start Log out of Facebook Account", Logger.Level.RELEASE, LogTag.Default);
            LogOut(FinishLogOutFromFacebook);
        }
    }

    private void FinishLogOutFromFacebook(bool success)
    {
        if (!success)
        {
            return;
        }

        Logger.Log("Finish Logging out of Facebook Account, Start Log In to Device Account.", Logger.Level.RELEASE, LogTag.Default);
        mUserIDs.FBID = null;
        SaveUserIDs(mUserIDs);
        NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.NonFacebook);
        LogIn(false, ChangeAccountComplete);
    }

    private void CancelFacebookLogin()
    {
        Logger.Log("Cancel Login to Facebook Account, Start Log In to Device Account.", Logger.Level.RELEASE, LogTag.Default);
        mUserIDs.FBID = null;
        SaveUserIDs(mUserIDs);
        NotificationManager.Instance.SubscribeToTopic(SubscriptionTopic.NonFacebook);
        LogIn(false, new ServerRequestCallback((bool success) => { ChangeAccountComplete(success);
            GenericDialogController gdc = DialogManager.Instance.Show("GenericDialog") as GenericDialogController;
            gdc.SetData("Unable to Process Facebook Login Data.\nPlease Contact Customer Support.", null); }));
    }

    private void ChangeAccountComplete(bool success)
    {
        if (success)
        {
            Logger.Log("Finished Switching Accounts from Facebook to Device.", Logger.Level.RELEASE, LogTag.Default);
            Game.Instance.Progress.SyncServerProgress();
        }

        FacebookManager.Instance.EndLogOut(success);
    }

    private void RetryLogin(LoginRequest failedRequest, LoginType type = LoginType.NONE)
    {
        Logger.Log("Retrying Login...", Logger.Level.RELEASE, LogTag.Server);
        LoginRequest request = new LoginRequest(Restful.eRequestType.LOGIN, failedRequest.Callbacks, failedRequest.GetData);
        if (type == LoginType.NONE)
        {
            request.LoginType = GetLoginRequestType();
            if (request.LoginType == LoginType.NONE)
            {
                if(FacebookManager.Instance.IsActiveLoggedIn)
                {
                    request.FBID = FacebookManager.Instance.UserID;
                    request.LoginType = LoginType.NEW_FB;
                    request.AccessToken = FacebookManager.Instance.Token.TokenString;
                    request.FriendsCSV = FacebookManager.Instance.FriendCSVList;
                }
                else
                {
                    request.LoginType = LoginType.NEW;
                }
            }
        }
        else
        {
            request.LoginType = type;
            request.FBID = failedRequest.FBID;
            request.AccessToken = failedRequest.AccessToken;
            request.FriendsCSV = failedRequest.FriendsCSV;
        }

        StartProcessServerRequest(request);
    }

	private void LogInFirst(ServerRequest postLogInRequest = null)
    {
        Logger.Log("Login First, and Queue " + postLogInRequest.Type + " Request for after.", Logger.Level.RELEASE, LogTag.Server);
        LogIn(false);
        if (postLogInRequest != null) { QueueRequest(postLogInRequest); }
    }

    private bool LogInInternal(LoginRequest request)
    {
        mLoginComplete = false;
 		string platform = "editor";
#if UNITY_IOS && !UNITY_EDITOR
		platform = "ios";
#elif UNITY_WEBGL && !UNITY_EDITOR
		platform = "webgl";
#elif UNITY_ANDROID && !UNITY_EDITOR
		platform = "android";
#endif
        Logger.Log("Start Login Internal - Type:" + request.LoginType.ToString() + " Create:" + request.CreateAccount.ToString() + " Migrate:" + request.Migrate.ToString() + " Friends:" + request.FriendsCSV, Logger.Level.RELEASE,  LogTag.Server);
		switch (request.LoginType)
        {
            case LoginType.DEVICE: { Restful.Instance.Login(mUserIDs.DeviceID, platform, false, null, null, null); break; }
            case LoginType.FB: { Restful.Instance.Login(mUserIDs.FBID, platform, false, null, request.AccessToken, null); break; }
            case LoginType.NEW: { Restful.Instance.Login(null, platform, true, null, null, null); break; }
            case LoginType.NEW_FB: { Restful.Instance.Login(request.FBID, platform, true, mUserIDs.DeviceID, request.AccessToken, request.FriendsCSV); break; }
		}

		return true;
	}
    
    private bool LogOutInternal(ServerRequest request)
	{
        if (!IsLoggedIn)
        {
            Logger.Log("Player is not Logged in - no need to log out/ cannot log out", Logger.Level.ERROR, LogTag.Default);
            return false; // we are not logged in, cant log out
        }

		Logger.Log("Start Logout", Logger.Level.RELEASE, LogTag.Server);

        Restful.Instance.Logout(mLoginDetails.CSRFToken, mLoginDetails.SessionId);

		return true;

	}

    public bool IsProcessingType(Restful.eRequestType type)
    {
        if (null == mCurrentRequest) { return false; }
        if (mCurrentRequest.Type == type) { Logger.Log("The current Request is of the same type.", Logger.Level.RELEASE, LogTag.Server); return true; }
        for (int i = 0; i < RequestQueue.Count; ++i)
        {
            if (type == RequestQueue[i].Type)
            {
                Logger.Log("A requst of " + type + " is allready in the Queue.", Logger.Level.RELEASE, LogTag.Server);
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Gets additional data from the server.
    /// </summary>
    public bool GetProfileData(ServerRequestCallback callback = null)
    {
        try
        {
            Logger.Log("Public Get Profile Data.", Logger.Level.RELEASE, LogTag.Server);
            ServerRequest request = new ServerRequest(Restful.eRequestType.GETDATA, callback);
            StartProcessServerRequest(request);
        }
        catch (Exception e)
        {
            Debug.LogError("Error occurred attempting to Get Player Profile Data: " + e.Message);
            if (callback != null)
            {
                callback(false);
            }

            return false;
        }

        return true;
    }

    private void GetProfileDataList(List<ServerRequestCallback> callbacks = null)
    {
        Logger.Log("Public Get Profile Data.", Logger.Level.RELEASE, LogTag.Server);
        ServerRequest request = new ServerRequest(Restful.eRequestType.GETDATA, callbacks);
        StartProcessServerRequest(request);
    }

    public void PutProfileData(ServerRequestCallback callback = null, bool backgroundTest = false)
    {
        Logger.Log("Public PUT Profile Data.", Logger.Level.RELEASE, LogTag.Server);
        if (!VerifyDirtyData())
        {
            if (callback != null) { callback(true); }
            return;
        }

        ServerRequest request = new ServerRequest(Restful.eRequestType.PUTDATA, callback);
        request.TestNetworkInBackground = backgroundTest;
        StartProcessServerRequest(request);
    }

    public void PostAppsFlyerData(ServerRequestCallback callback = null)
    {
        Logger.Log("Posting ID Info to RedServer", Logger.Level.RELEASE, LogTag.Server);

        ServerRequest request = new ServerRequest(Restful.eRequestType.APPSFLYER, callback);

        StartProcessServerRequest(request);
    }

    public void UpdateGamefile(bool manifest, string name)
    {
        Logger.Log("Updating the manifest change", Logger.Level.RELEASE, LogTag.Server);
        if (manifest)
            name = "ManifestData.txt";

        ManifestUpdateRequest request = new ManifestUpdateRequest(Restful.eRequestType.MANIFEST, null, manifest, name);
        StartProcessServerRequest(request);

    }

    public void GetInventory(ServerRequestCallback callback = null)
    {
        Logger.Log("Getting Inventory", Logger.Level.RELEASE, LogTag.Server);
        ServerRequest request = new ServerRequest(Restful.eRequestType.INVENTORY, callback);
        StartProcessServerRequest(request);
    }

    public void PutProfileData(ProfileResponse.eInclude include, Dictionary<string, int> data, ServerRequestCallback callback = null, bool backgroundTest = false )
    {
        if (include == ProfileResponse.eInclude.LEVEL)
        {
            UpdateDirtyLevels(data);
        }
        else if (include == ProfileResponse.eInclude.PACKS)
        {
            UpdateDirtyPacks(data);
        }

        PutProfileData(callback, backgroundTest);
    }

    public void UpdateDirtyLevels(Dictionary<string, int> dirtyLevels)
    {
        foreach (KeyValuePair<string, int> kvp in dirtyLevels)
        {
            if (!mDirtyProfileData.level_scores.ContainsKey(kvp.Key))
            {
                mDirtyProfileData.level_scores.Add(kvp.Key, kvp.Value);
            }
            else if (kvp.Value > mDirtyProfileData.level_scores[kvp.Key])
            {
                mDirtyProfileData.level_scores[kvp.Key] = kvp.Value;
            }
        }
    }

    public void UpdateDirtyPacks(Dictionary<string, int> dirtyPacks)
    {
        foreach (KeyValuePair<string, int> kvp in dirtyPacks)
        {
            if (!mDirtyProfileData.packs.ContainsKey(kvp.Key))
            {
                mDirtyProfileData.packs.Add(kvp.Key, kvp.Value);
            }
            else
            {
                mDirtyProfileData.packs[kvp.Key] = kvp.Value;
            }
        }

    }
    public void UpdateDataBlob(string s)
    {
        mDirtyProfileData.blob = s;
    }

    private void GetDataFirst(ServerRequest postGetDataRequest = null)
    {
    }

    private bool GetProfileDataInternal(ServerRequest request)
    {
        Logger.Log("GetProfileDataInternal", Logger.Level.RELEASE, LogTag.Server);

        Restful.Instance.GetCurrentUser(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
        return true;
    }

    private bool PutProfileDataInternal(ServerRequest request)
    {
        if (!VerifyDirtyData())
        {
            Logger.Log("There is no Dirty Data to PUT up to the server. Request Complete!", Logger.Level.RELEASE, LogTag.Server);
            return false;
        }

        Restful.Instance.UpdateCurrentUser(mDirtyProfileData, mLoginDetails.CSRFToken, mLoginDetails.SessionId);
        return true;
    }

    private bool PostAppsFlyerInternal(ServerRequest request)
    {
        Restful.Instance.SendAppsFlyerData(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
        return true;
    }

    private bool GetGemsInternal(ServerRequest request)
    {
        Restful.Instance.GetInventory(mLoginDetails.CSRFToken, mLoginDetails.SessionId);
        return true;
    }

    private bool UpdateManifestInternal(ServerRequest request)
    {
        ManifestUpdateRequest mRequest = (ManifestUpdateRequest)request;
        Restful.Instance.UpdateManifest(mLoginDetails.CSRFToken, mLoginDetails.SessionId, mRequest.Manifest, mRequest.Name);
        return true;
    }

    public void SaveFBID(string i_id)
    {
        mUserIDs.FBID = i_id;
        if (!SaveUserIDs(mUserIDs))
        {
        }
    }

    public void PostPurchase(int i_itemID, string i_certificate, string i_transactionID, ServerRequestCallback i_callback = null)
    {
        Logger.Log("Public Post Purchase.", Logger.Level.RELEASE, LogTag.Server);
        if (!string.IsNullOrEmpty(i_certificate))
        {
            i_certificate = i_certificate.Replace("\\", string.Empty);
        }
        PurchaseRequest request = new PurchaseRequest(Restful.eRequestType.PURCHASE, i_callback, i_itemID, i_certificate, i_transactionID);
        StartProcessServerRequest(request);
    }

    public bool PostPurchaseInternal(PurchaseRequest request)
    {
        Logger.Log("Start Purchase", Logger.Level.RELEASE, LogTag.Server);
        mInProgress = true;
        Restful.Instance.PurchaseItem(mLoginDetails.CSRFToken, mLoginDetails.SessionId, request.ItemID, request.Certificate, request.TransactionID);
        return true;
    }

    private bool DoesPurchaseNeedRetry(string i_code)
    {
        bool needsRetry = false;
        int code;
        if (Int32.TryParse(i_code, out code))
        {
            if (0 == code || 500 <= code)
            {
                needsRetry = true;
            }
        }
        return needsRetry;
    }

    public void GetLeaderboard(int level, ServerRequestCallback i_callback = null)
    {
        GetLeaderboard(level, -1, i_callback);
    }

    public void GetLeaderboard(int i_start, int i_end, ServerRequestCallback i_callback = null)
    {
        Logger.Log("Public Get Leader Board for Levels: " + i_start + " - " + i_end, Logger.Level.RELEASE, LogTag.Server);
        mLeaderboardDetails = new LeaderBoardResponse(i_start, i_end);
        LeadersRequest request = new LeadersRequest(Restful.eRequestType.LEADERBOARD, i_callback, i_start, i_end);
        StartProcessServerRequest(request);
    }

    private bool GetLeaderboardInternal(LeadersRequest request)
    {

        Logger.Log("GetProfileDataInternal", Logger.Level.RELEASE, LogTag.Server);
        mLeaderboardDetails = new LeaderBoardResponse(request.StartLevel, request.EndLevel); // the levels of the request sent, not of one queued since
        Restful.Instance.GetLeaderboard(request.StartLevel, request.EndLevel, mLoginDetails.CSRFToken, mLoginDetails.SessionId);
        return true;
    }

    private void StartProcessServerRequest(ServerRequest request)
    {
        Logger.Log("Processing " + request.ToString() + " (" + request.ProcessAttempts + " Tries)", Logger.Level.RELEASE, LogTag.Default);
        
        if (request.ProcessAttempts > 1)
        {
            Logger.Log("This request cannot be processed.", Logger.Level.ERROR, LogTag.Server);
            request.RunCallbacks(false);
            return;
        }

        request.ProcessAttempts++;

        if (request.TestNetworkInBackground)
        {
			FinishProcessServerRequest (true, request);
        }
        else
        {
            FinishProcessServerRequest(true, request);
        }
	}

    private void FinishProcessServerRequest(bool hasNetwork,  ServerRequest request)
    {
		if (!hasNetwork)
		{
            Logger.Log("There is no internet connection. " + request.Type + " Request Canceled", Logger.Level.ERROR, LogTag.Server);
            request.RunCallbacks(false);
			return;
		}
        if (mInProgress)
        {
            Logger.Log("Another Server Request is Processing: " + mCurrentRequest.ToString() + " - Queing this request for later.", Logger.Level.RELEASE, LogTag.Default);
            QueueRequest(request);
            return;
        }

		if (RequiresLogIn(request.Type) && !IsLoggedIn)
		{
            Logger.Log("A " + request.Type.ToString() + " Request Requires that the player be Logged In First", Logger.Level.RELEASE, LogTag.Server);
			LogInFirst(request);
			return;
		}

        mCurrentRequest = request;
		bool success = false;
		switch (request.Type)
		{
			case Restful.eRequestType.LOGIN: success = LogInInternal((LoginRequest)request); break;
			case Restful.eRequestType.LOGOUT: success = LogOutInternal(request); break;
            case Restful.eRequestType.GETDATA: success = GetProfileDataInternal(request); break;
            case Restful.eRequestType.LEADERBOARD: success =  GetLeaderboardInternal((LeadersRequest)request); break;
            case Restful.eRequestType.PURCHASE: success = PostPurchaseInternal((PurchaseRequest)request); break;
            case Restful.eRequestType.PUTDATA: success = PutProfileDataInternal(request); break;
            case Restful.eRequestType.APPSFLYER: success = PostAppsFlyerInternal(request); break;
            case Restful.eRequestType.INVENTORY: success = GetGemsInternal(request); break;
            case Restful.eRequestType.MANIFEST: success = UpdateManifestInternal(request); break;
		}
      
		if (success) { mInProgress = true; }
		else { CompleteCurrentRequest(true); } // success is true because this means no operation was needed, or very little needs to be done.
    }

    private void QueueRequest(ServerRequest request)
    {
        // a purchase, a manifest file or a leaderboard range is a request of its own: it is never merged
        bool mergeable = request.Type != Restful.eRequestType.PURCHASE && request.Type != Restful.eRequestType.MANIFEST && request.Type != Restful.eRequestType.LEADERBOARD;
        if(mergeable && mCurrentRequest != request && mCurrentRequest.Type == request.Type)
        {
            Logger.Log("The current Request is of the same type.", Logger.Level.RELEASE, LogTag.Server);
            mCurrentRequest.AddCallbacks(request);
            return;
        }
        for(int i = 0; i < RequestQueue.Count; i++)
        {
            if(mergeable && request.Type == RequestQueue[i].Type)
            {
                Logger.Log("A requst of " + request.Type + " is allready in the Queue.", Logger.Level.RELEASE, LogTag.Server);
                RequestQueue[i].AddCallbacks(request);
                return;
            }
        }

        RequestQueue.Add(request);
    }

    private ServerRequest DequeueRequest()
    {
        if (RequestQueue.Count == 0) { return null; }
        ServerRequest returnRequest = RequestQueue[0];
        RequestQueue.RemoveAt(0);
        return returnRequest;
        
    }
    
    private bool RequiresProfileData(Restful.eRequestType type)
    {
        if (type == Restful.eRequestType.PUTDATA || type == Restful.eRequestType.LEADERBOARD)
        {
            return true;
        }

        return false;
    }

    private bool RequiresLogIn(Restful.eRequestType type)
    {
        if (type == Restful.eRequestType.LEADERBOARD || type == Restful.eRequestType.GETDATA ||
            type == Restful.eRequestType.PUTDATA || type == Restful.eRequestType.PURCHASE ||
            type == Restful.eRequestType.APPSFLYER || type == Restful.eRequestType.INVENTORY)
        {
            return true;
        }

        return false;
    }

    private void HandleRequestSuccess()
    {
        Logger.Log("Handle Success Request: " + Restful.Instance.RequestType.ToString(), Logger.Level.RELEASE, LogTag.Default);
        bool success = true;
        try
        {
            OnRequestSuccess(Restful.Instance.ResponseCode, Restful.Instance.Details);
            if (Restful.eRequestType.LOGIN == Restful.Instance.RequestType) { success = ProcessLoginSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.LOGOUT) { success = ProcessLogoutSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.GETDATA) { success = ProcessGetDataSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.PUTDATA) { success = ProcessPutDataSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.PURCHASE) { success = ProcessPurchaseSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.LEADERBOARD) { success = ProcessLeaderboardSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.APPSFLYER) { success = ProcessAppsFlyerSuccess(); }
            else if (Restful.Instance.RequestType == Restful.eRequestType.INVENTORY) { success = ProcessGetInventorySuccess(); }
        }
        catch
        {
            success = false;
        }
        if (!success)
        {
            HandleRequestFail(); // the process method above had some problems, its interpretation might actually be a falure.
            return;
        }
        CompleteCurrentRequest(true);
    }

    private void HandleRequestFail()
    {
        Logger.Log("Handle Failed Request", Logger.Level.RELEASE, LogTag.Default);
        switch(Restful.Instance.RequestType)
        {
            case Restful.eRequestType.LOGIN: { if(!ProcessFailedLogin()) { return; } break; } // If we are remaking an account we return at this point
            case Restful.eRequestType.GETDATA: ProcessFailedGetData(); break;
            case Restful.eRequestType.PUTDATA: ProcessFailedPutData(); break;
            case Restful.eRequestType.PURCHASE: ProcessFailedPurchases(); break;
        }

        OnRequestFailure(Restful.Instance.ResponseCode, Restful.Instance.Details);
        CompleteCurrentRequest(false); // request is the current request
    }

    private void CompleteCurrentRequest(bool success, bool skipCallbacks = false)
    {
        if (null != mCurrentRequest)
        {
            Logger.Log("END " + mCurrentRequest.Type.ToString() + " REQUEST.", Logger.Level.ERROR, LogTag.Server);
            if(!skipCallbacks && !RequestQueue.Contains(mCurrentRequest))  { mCurrentRequest.RunCallbacks(success);  } // a request queued again (retry after a re-login) keeps its callbacks
            mCurrentRequest = null;
        }
        else
        {
            Logger.Log("Current Request was NULL, Cannot wrap up request callbacks.", Logger.Level.WARNING, LogTag.Server);
        }
		mInProgress = false;
    }

    private bool ProcessFailedLogin()
    {
        mLoginComplete = true;
        mCanMoveOn = true;      // we need to be able to move on here or starting the game will hang when trying to login
        if (mCurrentRequest == null)
        {
            Logger.Log("Error Processing Login Fail: mCurrentRequest is null", Logger.Level.ERROR, LogTag.Server);
            return true;
        }
        LoginRequest request = mCurrentRequest as LoginRequest;
        if (request == null)
        {
            Logger.Log("Request Processing Error: Restful.RequstType = Login but mCurrentRequest = " + mCurrentRequest.Type, Logger.Level.ERROR, LogTag.Server);
            return true;
        }

        if(Restful.Instance.ResponseCode == "900" && (request.LoginType == LoginType.NEW_FB || request.LoginType == LoginType.FB))
        {
            Logger.Log("Facebook Login was successful, but Process Login Success Failed", Logger.Level.WARNING, LogTag.Default);
            FacebookManager.Instance.CancelFBLogin();
            CompleteCurrentRequest(true, false);
            CancelFacebookLogin();
            return false;
        }

        // BAD ACCOUNT, lets check FB 
        if (Restful.Instance.ResponseCode == "003" || Restful.Instance.ResponseCode == "401")
        {
            Logger.Log("Error: This Account Does not Exist on the Server - " + mUserIDs.DeviceID, Logger.Level.WARNING, LogTag.Server);
            // See if the Facebook Account is Bad.
            if (request.LoginType == LoginType.FB)
            {
                if (FacebookManager.Instance.IsActiveLoggedIn)
                {
                    if (mNewFBAccountFailed)
                    {
                        // Still didn't work? We just get no friends list.
                        Logger.Log("Cannot Log in with this Facebook Account or create a new account with this ID." + FacebookManager.Instance.Token.UserId, Logger.Level.WARNING, LogTag.Server);
                    }
                    else
                    {
                        Logger.Log("Facebook account is missing, try creating new facebook account with id:" + FacebookManager.Instance.Token.UserId, Logger.Level.ERROR, LogTag.Server);
                        CompleteCurrentRequest(false, true); // fail the current request, but do not handle callbacks yet;
                        LogInFromFacebook(FacebookManager.Instance.Token.TokenString, request.Callbacks);
                        return false;
                    }
                }
                else
                {
                    // Player will need to log in to facebook again to create a new account. 
                    Logger.Log("Cannot Log in with this Facebook Account. Player needs to Log in to Facebook again to create a new FB account.", Logger.Level.WARNING, LogTag.Server);
                }
            }
            else
            {
                // Device Account is bad,
                if (SaveUtils.CheckBadDeviceAccount())
                {
                    Logger.Log("Device Account is Bad. Create New Device Account and Transfre progress.", Logger.Level.DEBUG, LogTag.Default);
                    SaveUtils.SetBadDeviceAccount(false);
                    CompleteCurrentRequest(false, true); // fail the current request, but do not handle callbacks yet;
                    mUserIDs.DeviceID = null;
                    RetryLogin(request, LoginType.NEW); // Let the server create a new account for us, Force Migrate
                    return false;
                }
                else
                {
                    Logger.Log("Player Device Account is Bad or missing. Play Offline", Logger.Level.ERROR, LogTag.Server);
                    SaveUtils.SetBadDeviceAccount(true);
                }
            }
        }
        else if(Restful.Instance.ResponseCode == "400")
        {
            // Failed Creating account. We must be online
            if(request.LoginType == LoginType.NEW_FB)
            {
                Logger.Log("New Facebook Account Creation Failed!", Logger.Level.ERROR, LogTag.Server);
                mNewFBAccountFailed = true;
                if(FacebookManager.Instance.IsActiveLoggedIn)
                {
                    mUserIDs.FBID = FacebookManager.Instance.Token.UserId; // just to be safe
                    request.FBID = FacebookManager.Instance.Token.UserId;
                    request.AccessToken = FacebookManager.Instance.Token.TokenString;
                    Logger.Log("Player is Logged Into Facebook. Retry login using existing Facebook Account: " + mUserIDs.FBID.ToString(), Logger.Level.ERROR, LogTag.Server);
                    CompleteCurrentRequest(false, true); // fail the current request, but do not handle callbacks yet;
                    RetryLogin(request, LoginType.FB);
                    return false;
                }
                else
                {
                    // use device account, who cares;
                    Logger.Log("Player is not Logged into Facebook. Switch to Device Account and retry login.", Logger.Level.WARNING, LogTag.Server);
                    mUserIDs.FBID = null;
                    CompleteCurrentRequest(false, true);
                    RetryLogin(request, LoginType.DEVICE);
                    return false;
                }
            }
            // just a bad request, play offline;
            Logger.Log("Login Request was Bad. Play offline.", Logger.Level.ERROR, LogTag.Server);
        }
        else if(Restful.Instance.ResponseCode == "000" && Restful.Instance.Details.Contains("Aborted"))
        {
            Logger.Log("Login Request Timed Out. Internet is Bad. Play offline.", Logger.Level.ERROR, LogTag.Server);
            NetworkTest.FailedConnection();
        }
        else
        {
            Logger.Log("Login Failed with an Unknown response: " + Restful.Instance.ResponseCode + " Details: " + Restful.Instance.Details + ". Play offline.", Logger.Level.ERROR, LogTag.Server);
        }

        return true;
    }

	private void ProcessFailedGetData()
	{
		if (Restful.Instance.ResponseCode == "001")
		{
            Logger.Log("Player was not logged in before attemtping to get data. Log In now and queue the get data request for later.", Logger.Level.ERROR, LogTag.Server);
			// We were denied, because we are not logged in, we should log in, then try again.
			LogInFirst(mCurrentRequest);
			return;
		}
        else
        {
            Logger.Log("Get Data Failed.", Logger.Level.ERROR, LogTag.Server);
        }
	}

    private void ProcessFailedPutData()
    {
        switch (Restful.Instance.ResponseCode)
        {
            case "001":
                {
                    Logger.Log("Player was not logged in before attemtping to get data. Log In now and queue the get data request for later.", Logger.Level.ERROR, LogTag.Server);
                    // We were denied, because we are not logged in, we should log in, then try again.
                    LogInFirst(mCurrentRequest);
                    break;
                }
            case "002": 
                { 
                    break; 
                }
        }
    }

    private void ProcessFailedPurchases()
    {
        PurchaseRequest request = (PurchaseRequest)mCurrentRequest;

        if (request == null)
        {
            Restful.Instance.SetConnectionDetails("700", "Purchase in Queue is null");
            Logger.Log("Purchase Request Failed: Purchase Details are null", Logger.Level.ERROR, LogTag.Store);
        }
        else
        {
            Logger.Log("Purchase Request Failed - Transaction ID:" + request.TransactionID + " Certificate: " + request.Certificate + " Item: " + request.ItemID, Logger.Level.RELEASE, LogTag.Store);
        }
        switch (Restful.Instance.ResponseCode)
        {
            case "001":
                {
                    if (request.ProcessAttempts > 1) { goto default; } // denied again after a re-login: the purchase fails
                    // We were denied, because we are not logged in, we should log in, then try again.
                    ServerRequest req = mCurrentRequest;
                    LogInFirst(req);
                    break;
                }
            default:
                {
                    bool needsRetry = DoesPurchaseNeedRetry(Restful.Instance.ResponseCode);
                    PurchaseManager.Instance.PurchaseValidator(false, request.ItemID, needsRetry, request.TransactionID);
                    //The item they are perchasing caused a dup attempt, so we should sync their gems with the server.
                    if (Restful.Instance.Details != "{}")
                    {
                        try
                        {
                            Dictionary<string, object> dict = JsonReader.Deserialize<Dictionary<string, object>>(Restful.Instance.Details);


                            if (dict != null && dict.ContainsKey("gems"))
                            {
                                SyncGems((int)dict["gems"]);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.Log("Bad response unable to parse: " + e.Message, Logger.Level.WARNING, LogTag.Server);
                        }
                    }
                    QueueFailedPurchases();
                    break;
                }
        }
    }

    private void QueueFailedPurchases()
    {
        if (mPurchaseDetailsQueue != null && mPurchaseDetailsQueue.Count > 0)
        {
            while (mPurchaseDetailsQueue.Count > 0)
            {
                PurchaseRequest req = mPurchaseDetailsQueue.Dequeue();
                if (req.ItemID != 0)
                {
                    Logger.Log("Failing purchse " + req.ItemID, Logger.Level.ERROR, LogTag.Server);
                    PurchaseManager.Instance.PurchaseValidator(false, req.ItemID, DoesPurchaseNeedRetry(Restful.Instance.ResponseCode), req.TransactionID);
                }
            }
        }
    }

    private bool ProcessLoginSuccess()
    {
        Globals.LastLoginResponse = "StatusCode: " + Restful.Instance.ResponseCode + " Details: " + Restful.Instance.Details;
        LoginRequest request = (LoginRequest)mCurrentRequest;
        if (request == null)
        {
            Logger.Log("LogIn request is null.", Logger.Level.ERROR, LogTag.Default);
            return false;
        }
        if(!CheckResponse())
        {
            return false;
        }

        CheckABExclude(request.LoginType);

        try
        {
            mLoginDetails = Data.DeserializeJsonString<LoginDetails>(Restful.Instance.Details);
            Logger.Log("Account Manager LogIn Details set to Account: " + mLoginDetails.AccountId, Logger.Level.RELEASE, LogTag.Data);
            mLoginDetails.SetFriendsProgress(Restful.Instance.Details); // because one field of this object can be many types...
            Logger.Log(mLoginDetails.ToString(), Logger.Level.RELEASE, LogTag.Default);
        }
        catch(Exception e)
        {
            Restful.Instance.SetConnectionDetails("900", "Unable to Parse Login Details: " + e.Message);
            return false;
        }

        //set login type
        mAccountType = request.LoginType == LoginType.FB || request.LoginType == LoginType.NEW_FB ? LoginType.FB : LoginType.DEVICE;
        //process new device account login
        if(request.LoginType == LoginType.NEW)
        {
            HandleNewDeviceLogin();
        }
        else if (request.LoginType == LoginType.NEW_FB || request.LoginType == LoginType.FB)
        {
            Logger.Log("This was a Facebook Login. LoginRequest ID=" + request.FBID + " - mUsers.FBID=" + mUserIDs.FBID, Logger.Level.RELEASE, LogTag.Default);
            HandleFacebookLogin(request.FBID);
        }

        Logger.Log("Log In Success: " + request.LoginType.ToString() + " ID: " + GameUtils.AccountString(), Logger.Level.ERROR, LogTag.Server);
        ProcessLoginDetails();
        mLoginComplete = true;
       
        return true;
    }

    private bool ProcessLogoutSuccess()
    {
        Logger.Log("Processing Log Out Success", Logger.Level.RELEASE, LogTag.Default);
        mLoginDetails.Clear();
        lock (sDataLock)
        {
            mDirtyProfileData.Clear();
        }
        Game.Instance.Progress.ClearProgress();
        return true;
    }

    private bool ProcessGetDataSuccess()
    {
        return true;
    }

    private bool ProcessPutDataSuccess()
    {
        mDirtyProfileData.Clear();
        return true;
    }
    
    private bool ProcessPurchaseSuccess()
    {
        if (Restful.Instance.Details == "{}")
        {
            Restful.Instance.SetConnectionDetails("800", "Response is empty");
            return false;
        }
        PurchaseRequest request = (PurchaseRequest)mCurrentRequest;
        Logger.Log("Purchase Request Succeeded - Transaction ID:" + request.TransactionID + " Certificate: " + request.Certificate + " Item: " + request.ItemID, Logger.Level.RELEASE, LogTag.Store);
        ProfileResponse response = new ProfileResponse();
        try
        {
            response.ConvertFromString(Restful.Instance.Details);
        }
        catch(Exception)
        {
            Restful.Instance.SetConnectionDetails("700", "Unable to parse response");
            return false;
        }

        SyncGems(response.gems);
        PurchaseManager.Instance.PurchaseValidator(true, request.ItemID, false, request.TransactionID, request.Certificate);
        return true;
    }

    private bool ProcessLeaderboardSuccess()
    {
        if (Restful.Instance.Details == "{}")
        {
            Restful.Instance.SetConnectionDetails("800", "Details returned empty");
            return false;
        }

        try 
        {
            mLeaderboardDetails.ConvertFromString(Restful.Instance.Details);
        }
        catch (Exception e)
        {
            Restful.Instance.SetConnectionDetails("700", "Unable to parse details: " + e.Message);
            return false;
        }
        
        foreach (KeyValuePair<string, List<Leader>> kvp in mLeaderboardDetails.LeaderBoards)
        {
            LeaderboardManager.AddToLeaderboard(kvp.Key, kvp.Value);
        }
        return true;
    }

    private bool ProcessAppsFlyerSuccess()
    {
        Logger.Log("Processing AppsFlyer Post Success", Logger.Level.RELEASE, LogTag.Default);
        return true;
    }

    private bool ProcessGetInventorySuccess()
    {
        Logger.Log("Processing Get inventory success", Logger.Level.RELEASE, LogTag.Default);
        if (Restful.Instance.Details == "{}")
        {
            Restful.Instance.SetConnectionDetails("800", "Details returned empty");
            return false;
        }

        ProfileResponse response = new ProfileResponse();
        try
        {
            response.ConvertFromString(Restful.Instance.Details);
        }
        catch (Exception)
        {
            Restful.Instance.SetConnectionDetails("700", "Unable to parse response");
            return false;
        }

        SyncGems(response.gems);

        return true;
    }

    private void OnRequestFailure(string i_code, string i_details)
    {
        Logger.Log("Request failure: " + i_code + " Details: " + i_details, Logger.Level.ERROR, LogTag.Server);
    }

    private void OnRequestSuccess(string i_code, string i_details)
    {
        Logger.Log("Request success: " + i_code + " Details: " + i_details, Logger.Level.RELEASE, LogTag.Server);
    }

    /// <summary>
    /// saves the data in an UserSaveData structure and puts it on the disc
    /// </summary>
    private bool SaveUserIDs(ServerManager.UserSaveData i_data)
    {
        string tFilepath = Application.persistentDataPath + "/GameSave/";

        if (!Directory.Exists(tFilepath))
        {
            Directory.CreateDirectory(tFilepath);
        }
      
        tFilepath += sDeviceIDFile;

        try
        {
            BinaryFormatter data = new BinaryFormatter();
#if UNITY_WEBGL && !UNITY_EDITOR
			string json = JsonUtility.ToJson(i_data);
			PlayerPrefs.SetString("fileString", json);
			PlayerPrefs.Save();
#else
            using (FileStream fs = new FileStream(tFilepath, FileMode.Create))
            {
                data.Serialize(fs, i_data);
            }
#endif
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Expection: " + e.Message + " -- unable to serialize UserSaveData", Logger.Level.WARNING, LogTag.Server);
            return false;
        }

        return true;
    }

    /// <summary>
    /// loads the stored userIDs into a structure.
    /// </summary>
    private bool LoadUserIDs(ref ServerManager.UserSaveData o_userData)
    {
        Logger.Log("Loading User Ids.", Logger.Level.RELEASE, LogTag.Server);
        string tFilepath = Application.persistentDataPath + "/GameSave/" + sDeviceIDFile;
#if UNITY_WEBGL && !UNITY_EDITOR
		if (!PlayerPrefs.HasKey("fileString")){
			Debug.LogError("User Userids PlayerPrefs not exist!");
			return false;
		}
		try {
			string datastring = PlayerPrefs.GetString("fileString");
			o_userData = JsonUtility.FromJson<ServerManager.UserSaveData>(datastring);
		}catch (Exception e){
			Logger.Log("Warning: Expection: " + e.Message + " -- unable to deserialize UserSaveData", Logger.Level.WARNING, LogTag.Server);
			mAccountType = LoginType.NONE;
			return false;
        }
#else
        if (!File.Exists(tFilepath))
        {
            Debug.Log("No UserID file");
            return false;
        }
        try
        {
            BinaryFormatter data = new BinaryFormatter();
            using (FileStream fs = new FileStream(tFilepath, FileMode.Open))
            {
                o_userData = (ServerManager.UserSaveData)data.Deserialize(fs);
            }
        }
        catch (Exception e)
        {
            Logger.Log("Warning: Expection: " + e.Message + " -- unable to deserialize UserSaveData", Logger.Level.WARNING, LogTag.Server);
            mAccountType = LoginType.NONE;
            return false;
        }
#endif
        return true;
    }

    /* Fields */
    private AccountManager() { }
    
    private LoginType mAccountType = LoginType.NONE;
    private LoginDetails mLoginDetails;
    private ProfileDetails mDirtyProfileData = new ProfileDetails();
    private LeaderBoardResponse mLeaderboardDetails;
    private ServerManager.UserSaveData mUserIDs;
    private List<ServerRequest> RequestQueue = new List<ServerRequest>();

    private bool mInProgress = false;
    private ServerRequest mPostRetryLogInRequest;
    private int mLogInRetryCount = 0;
    private ServerRequest mCurrentRequest = null;

    // game logic members
    private bool mCanMoveOn = false;
    private bool mLoginComplete = false;
    private bool mNewFBAccountFailed = false;

    private Queue<PurchaseRequest> mPurchaseDetailsQueue;

    private const string sDeviceIDFile = "DeviceIDs.txt";

    private static object sDataLock = new object();

    private void SyncGems(int i_serverGems)
    {
        int difference = i_serverGems - Inventory.Instance.CountOf(RCRID.Gem);
        Inventory.Add(RCRID.Gem, difference);
        Inventory.Instance.Save();
    }

    private void HandleNewDeviceLogin()
    {
        mUserIDs.DeviceID = mLoginDetails.AccountId;
        SaveUserIDs(mUserIDs);
        TelemetryManager.ProcessNewAccountAssigned(TimeKeeper.UtcDay);
    }

    private void HandleFacebookLogin(string fbid)
    {
        mUserIDs.FBID = fbid;
        if (!SaveUserIDs(mUserIDs))
        {
            Debug.LogWarning("Warning: Unable to save FB id: " + fbid);
        }
    }

    private bool CheckResponse()
    {
        if (Restful.Instance.Details == "{}")
        {
            Logger.Log("Request Responce details are empty.", Logger.Level.RELEASE, LogTag.Default);
            Restful.Instance.SetConnectionDetails("800", "Details returned empty");
            return false;
        }
        return true;
    }

    private bool CheckABExclude(LoginType type)
    {
        if (LoginType.NEW == type && GameUtils.BeatLevelOne())
        {
            Logger.Log("This user is excluded from AB tests, from now until FOREVER!", Logger.Level.ERROR, LogTag.Default);
            SaveUtils.SetABExclude();
            Globals.ABTestExclude = true;
            return true;
        }

        return false;
    }

    private bool VerifyDirtyData()
    {
        List<string> cleanKeys = new List<string>();
        foreach (KeyValuePair<string, int> kvp in mDirtyProfileData.level_scores)
        {
            if (HasProfileData && mLoginDetails.profile.level_scores.ContainsKey(kvp.Key) &&
                mLoginDetails.profile.level_scores[kvp.Key] == kvp.Value)
            {
                cleanKeys.Add(kvp.Key);
            }
        }

        for (int i = 0; i < cleanKeys.Count; i++)
        {
            mDirtyProfileData.level_scores.Remove(cleanKeys[i]);
        }

        cleanKeys.Clear();
        foreach (KeyValuePair<string, int> kvp in mDirtyProfileData.packs)
        {
            if (HasProfileData && mLoginDetails.profile.packs.ContainsKey(kvp.Key) &&
                mLoginDetails.profile.packs[kvp.Key] == kvp.Value)
            {
                cleanKeys.Add(kvp.Key);
            }
        }

        for (int i = 0; i < cleanKeys.Count; i++)
        {
            mDirtyProfileData.packs.Remove(cleanKeys[i]);
        }

        if (!String.IsNullOrEmpty(mDirtyProfileData.blob))  { return true; }

        if (0 == mDirtyProfileData.level_scores.Count && 0 == mDirtyProfileData.packs.Count)
        {
            return false;
        }

        return true;
    }

    private bool ProcessLoginDetails()
    {
        if (mLoginDetails == null || mLoginDetails.profile == null)
        {
            Debug.LogError("Login Details is null after successful login.");
            return false;
        }

        try
        {
            Game.Instance.ABTag = mLoginDetails.Tag;
            DateTime serverLoginTime = mLoginDetails.TimeStamp;
            if (serverLoginTime != default(DateTime))
            {
                Globals.ServerLoginTime = serverLoginTime;
                TimeKeeper.PlayerLogin(serverLoginTime);
            }

            RefreshManager.Instance.SetManifestChangedTimes(mLoginDetails.ManifestChangeTime, mLoginDetails.RedirectChangeTime);

          
            int change = mLoginDetails.profile.gems - Inventory.Instance.CountOf(RCRID.Gem);
            if(change != 0)
            {
                Inventory.Add(RCRID.Gem, change);
                Inventory.Instance.Save();
            }

            BlobUtil.SetDataBlobFromServer(mLoginDetails.profile.blob);

            if(FacebookManager.Instance.IsActiveLoggedIn && mLoginDetails.friends.friends_max_levels.Count > 0)
            {
                FacebookManager.Instance.UpdateFriendHighScores(mLoginDetails.friends.friends_max_levels);
            }
        }
        catch(Exception e)
        {
             Debug.LogError("An Error Occured While Processing the Login Details: " + e.Message);
             return false;
        }

        return true;
    }

    private LoginType GetLoginRequestType()
    {
        if(!String.IsNullOrEmpty(mUserIDs.FBID)) { return LoginType.FB; }
        if(!String.IsNullOrEmpty(mUserIDs.DeviceID)) { return LoginType.DEVICE; }
        return LoginType.NONE;
    }
}
