/*
 * Runs Facebook sign-in as a chain of callbacks: LoginWithReadPermissinos, then OnLoggedIn, then
 * the "me" Graph query (OnUserInfo), then the "me/friends" query (OnFriends), then PlayFab's
 * LoginWithFacebook. When PlayFab answers, HandlePlayFabLoginWithFacebook asks for the friends'
 * PlayFab IDs. A failing step raises its own failure event and ends the chain, so each later step
 * runs only after the earlier ones succeed. Profile pictures are fetched on demand through
 * FacebookProfilePicture and cached by user id as WWW downloads. The MainGameManager reference is
 * taken in Awake, which Unity runs before OnEnable uses it to subscribe to the PlayFab service.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Facebook.Unity;
using PlayFab.ClientModels;

public delegate void FacebookInitCompleteHandler();
public delegate void FacebookInternetConnectionOKHandler();
public delegate void FacebookInternetConnectionNOKHandler();
public delegate void FacebookOnLoggedinHandler();
public delegate void FacebookOnFailedToLogInHandler();
public delegate void FacebookOnLoggedoutHandler();
public delegate void FacebookOnFailedToGetUserInfoHandler();
public delegate void FacebookOnFailedToGetUserFriendsHandler();
public delegate void FacebookOnUserProfilePictureDownloadedHandler( string aUserId, WWW aPictureWWW );

// Facebook sign-in, the player's and the friends' profiles and pictures; after sign-in the PlayFab login,
// whose answers LeaderBoardController follows.
public class FacebookService : MonoBehaviour
{
	private MainGameManager mainGameManager;

	public Vector2 profilePictureDimensions = new Vector2( 64, 64 );
	public bool debug;

	public event FacebookInitCompleteHandler facebookInitComplete;
	public event FacebookInternetConnectionOKHandler facebookInternetConnectionOK;
	public event FacebookInternetConnectionNOKHandler facebookInternetConnectionNOK;
	public event FacebookOnLoggedinHandler facebookOnLoggedin;
	public event FacebookOnFailedToLogInHandler facebookOnFailedToLogIn;
	public event FacebookOnLoggedoutHandler facebookOnLoggedout;
	public event FacebookOnFailedToGetUserInfoHandler facebookOnFailedToGetUserInfo;
	public event FacebookOnFailedToGetUserFriendsHandler facebookOnFailedToGetUserFriends;
	public event FacebookOnUserProfilePictureDownloadedHandler facebookOnUserProfilePictureDownloaded;

	private FacebookUserInfo userInfo = new FacebookUserInfo();
	private List< FacebookUserInfo > friends = new List< FacebookUserInfo >();
	/// <summary>
	/// Keyed by Facebook user id; a stored WWW may still be downloading.
	/// </summary>
	private Dictionary< string, WWW > profilePictures = new Dictionary< string, WWW >();

	void Awake()
	{
		mainGameManager = MainGameManager.GetMainGameManager();
		FB.Init( OnInitComplete );
	}

	void OnEnable()
	{
		// Mirrored in OnDisable, so a disabled service receives neither pictures nor PlayFab login
		// answers.
		FacebookProfilePicture.facebookProfilePictureOnUserProfilePictureArrived += HandleProfilePictureArrived;
		mainGameManager.GetPlayFabService().playFabLoginWithFacebookCallback += HandlePlayFabLoginWithFacebook;
	}

	void OnDisable()
	{
		FacebookProfilePicture.facebookProfilePictureOnUserProfilePictureArrived -= HandleProfilePictureArrived;
		mainGameManager.GetPlayFabService().playFabLoginWithFacebookCallback -= HandlePlayFabLoginWithFacebook;
	}

	private void OnInitComplete()
	{
		if( facebookInitComplete != null )
		{
			facebookInitComplete();
		}
	}

	public void CheckInternetConnection()
	{
		if( Application.internetReachability != NetworkReachability.NotReachable )
		{
			if( facebookInternetConnectionOK != null )
			{
				facebookInternetConnectionOK();
			}
		}
		else if( facebookInternetConnectionNOK != null )
		{
			facebookInternetConnectionNOK();
		}
	}

	public void LoginWithReadPermissinos()
	{
		FB.LogInWithReadPermissions( new List< string >() { "public_profile", "user_friends" }, OnLoggedIn );
	}

	private void OnLoggedIn( ILoginResult result )
	{
		// A result with no error still counts as a failure when FB.IsLoggedIn is false.
		if( result.Error != null || !FB.IsLoggedIn )
		{
			if( debug )
			{
				Debug.Log( "FacebookService - login failed: " + result.Error );
			}
			if( facebookOnFailedToLogIn != null )
			{
				facebookOnFailedToLogIn();
			}
			return;
		}

		if( facebookOnLoggedin != null )
		{
			facebookOnLoggedin();
		}
		// facebookOnLoggedin fires before the user's profile is loaded, so its handlers still see
		// the previous userInfo.
		FB.API( "me?fields=id,name,first_name,last_name", HttpMethod.GET, OnUserInfo );
	}

	private static FacebookUserInfo ToUserInfo( IDictionary< string, object > aData )
	{
		FacebookUserInfo info = new FacebookUserInfo();
		// Each key must be present and hold a string; otherwise the lookup or the cast throws
		// inside the callback.
		info.id = ( string )aData[ "id" ];
		info.name = ( string )aData[ "name" ];
		info.first_name = ( string )aData[ "first_name" ];
		info.last_name = ( string )aData[ "last_name" ];
		return info;
	}

	private void OnUserInfo( IGraphResult result )
	{
		if( result.Error != null )
		{
			if( facebookOnFailedToGetUserInfo != null )
			{
				facebookOnFailedToGetUserInfo();
			}
			return;
		}

		userInfo = ToUserInfo( result.ResultDictionary );
		FB.API( "me/friends?fields=id,name,first_name,last_name", HttpMethod.GET, OnFriends );
	}

	private void OnFriends( IGraphResult result )
	{
		if( result.Error != null )
		{
			if( facebookOnFailedToGetUserFriends != null )
			{
				facebookOnFailedToGetUserFriends();
			}
			return;
		}

		// Cleared first, so a second sign-in replaces the list instead of appending duplicates.
		friends.Clear();
		foreach( object friend in ( List< object > )result.ResultDictionary[ "data" ] )
		{
			friends.Add( ToUserInfo( ( IDictionary< string, object > )friend ) );
		}
		// The PlayFab login starts only after the friends list is filled, because
		// HandlePlayFabLoginWithFacebook reads that list.
		mainGameManager.GetPlayFabService().LoginWithFacebook();
	}

	// signed in to PlayFab: find the friends' PlayFab accounts
	private void HandlePlayFabLoginWithFacebook( LoginResult result )
	{
		mainGameManager.GetPlayFabService().GetPlayFabIDsFromFacebookIDs( friends.Select( f => f.id ).ToList() );
	}

	public void Logout()
	{
		// Only the Facebook session ends; userInfo, friends and cached pictures are kept.
		FB.LogOut();
		if( facebookOnLoggedout != null )
		{
			facebookOnLoggedout();
		}
	}

	public FacebookUserInfo GetUserInfo()
	{
		return userInfo;
	}

	public FacebookUserInfo GetUserInfoById( string anId )
	{
		// An unknown id gives a new empty FacebookUserInfo, never null.
		return friends.FirstOrDefault( f => f.id == anId ) ?? new FacebookUserInfo();
	}

	// the picture when it has been downloaded; otherwise null, and the download starts
	public WWW GetProfilePictureByUserId( string anId )
	{
		WWW picture;
		if( profilePictures.TryGetValue( anId, out picture ) )
		{
			return picture;
		}
		// Until the answer stores an entry, every call for this id starts another fetch.
		FacebookProfilePicture.FetchUserProfilePicture( anId, profilePictureDimensions );
		return null;
	}

	private void HandleProfilePictureArrived( string anId, string aPictureURL )
	{
		WWW picture = new WWW( aPictureURL );
		// The indexer replaces an earlier download for the same id.
		profilePictures[ anId ] = picture;
		if( facebookOnUserProfilePictureDownloaded != null )
		{
			facebookOnUserProfilePictureDownloaded( anId, picture );
		}
	}
}
