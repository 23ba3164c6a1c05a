using System;
using System.Collections.Generic;
using UnityEngine;
using REST;

// generic server request
// base class for other server requests and used for simple leader board requests
[Serializable]
public class ServerRequest
{
  // type of request we need to make
  public Restful.eRequestType Type;

  // a list of callbacks (server and gui) to run after request is complete
  public List<ServerRequestCallback> Callbacks = new List<ServerRequestCallback>();

  // how many times we have tried to process this request
  public int ProcessAttempts;

  // should we poll network status for the user?
  public bool TestNetworkInBackground;

  // blank
  public ServerRequest()
  {
  }

  // create with all the callbacks
  public ServerRequest( Restful.eRequestType type, List<ServerRequestCallback> callbacks )
  {
    Type = type;
    Callbacks = callbacks;
  }

  public ServerRequest( Restful.eRequestType type, ServerRequestCallback callback )
  {
    Type = type;
    var list = new List<ServerRequestCallback>();
    if ( callback != null ) list.Add( callback );
    Callbacks = list;
  }

  // run callbacks
  public void RunCallbacks( bool success )
  {
    for ( int i = 0; i < Callbacks.Count; ++i )
    {
      if ( Callbacks[i] == null ) continue;
      Callbacks[i]( success );
      Callbacks[i] = null;
    }
    ClearCallbacks();
  }

  public void AddCallBack( ServerRequestCallback callback )
  {
    Callbacks.Add( callback );
  }

  public void AddCallbacks( ServerRequest request )
  {
    Callbacks.AddRange( request.Callbacks );
  }

  public void ClearCallbacks()
  {
    Callbacks.Clear();
  }

  public override string ToString()
  {
    return string.Format( "Server Request: Type={0}]", Type );
  }
}

// we need to create accounts and migrate accounts so we keep this pretty compact
[Serializable]
public class LoginRequest : ServerRequest
{
  // backing field
  private LoginType mLoginType; 
  // what sort of login to use
  public LoginType LoginType
  {
    get { return mLoginType; }
    set 
    {
      mLoginType = value;
      if ( mLoginType == LoginType.GUEST )
      {
        CreateAccount = true;
      }
      else if ( mLoginType == LoginType.NEW_FB )
      {
        CreateAccount = true;
        Migrate = true;
      }
    }
  }

  // the fb id to send
  public string FBID;

  // the fb access token
  public string AccessToken;

  // fb friends
  public string FriendsCSV;

  // is this a migration
  public bool Migrate;

  // new create account?
  public bool CreateAccount;

  // client data we want
  public bool GetData;

  public LoginRequest( Restful.eRequestType type, List<ServerRequestCallback> callbacks, bool getData )
  {
    Type = type;
    Callbacks = callbacks;
    GetData = getData;
  }

  // create with callbacks, a login type and an fb id
  public LoginRequest( Restful.eRequestType type, List<ServerRequestCallback> callbacks, LoginType login, bool i_create, bool i_migrate, string i_at, string id, bool getData )
  {
    Type = type;
    Callbacks = callbacks;
    LoginType = login;
    CreateAccount = i_create;
    Migrate = i_migrate;
    AccessToken = i_at;
    FBID = id;
    GetData = getData;
  }
}

[Serializable]
public class PurchaseRequest : ServerRequest
{
  public int ItemID;
  public string Certificate;
  public string TransactionID;

  public PurchaseRequest( Restful.eRequestType type, ServerRequestCallback callback, int i_itemID, string i_certificate, string i_transactionID )
  {
    Type = type;
    Callbacks = new List<ServerRequestCallback>();
    Callbacks.Add( callback );
    ItemID = i_itemID;
    Certificate = i_certificate;
    TransactionID = i_transactionID;
  }

  public PurchaseRequest( Restful.eRequestType type, List<ServerRequestCallback> callbacks, int i_itemID, string i_certificate, string i_transactionID )
  {
    Type = type;
    Callbacks = callbacks;
    ItemID = i_itemID;
    Certificate = i_certificate;
    TransactionID = i_transactionID;
  }
}

// special case for getting leaderboards, which are viewed with more than one pass
[Serializable]
public class LeadersRequest : ServerRequest
{
  public int StartLevel;
  public int EndLevel;


  public LeadersRequest( Restful.eRequestType type, ServerRequestCallback callback, int start, int end )
  {
    Type = type;
    Callbacks = new List<ServerRequestCallback>();
    Callbacks.Add( callback );
    StartLevel = start;
    EndLevel = end;
  }
}

[Serializable]
public class ManifestUpdateRequest : ServerRequest
{
  public bool Manifest;
  public string Name;
  public ManifestUpdateRequest( Restful.eRequestType type, ServerRequestCallback callback, bool manifest, string name )
  {
    Type = type;
    Callbacks = new List<ServerRequestCallback>();
    Callbacks.Add( callback );
    Manifest = manifest;
    Name = name;
  }
}
