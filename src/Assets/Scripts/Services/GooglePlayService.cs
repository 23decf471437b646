/*
 * Signs the local user in with Social.localUser.Authenticate and, on success, loads the
 * leaderboard named by leaderboardId and then the profiles of the users on it. The loading chain
 * is OnAuthenticated, then LoadLeaderboardScores, then OnScoresLoaded, then OnUsersLoaded. The
 * leaderboard and the profiles are kept in fields for the getters, which give null until a load
 * has succeeded. Score submission is a separate call that reports its outcome through its own pair
 * of events. Each event is raised only when it has subscribers.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Linq;

public delegate void GooglePlayOnLoggedinHandler();
public delegate void GooglePlayOnLogInFailedHandler();
public delegate void GooglePlayOnScoreSubmittedHandler();
public delegate void GooglePlayOnScoreSubmitFailedHandler();
public delegate void GooglePlayOnLocaUserScoreLoadedHandler();
public delegate void GooglePlayOnLeaderboardFailedToLoadScoresHandler();
public delegate void GooglePlayOnLeaderboardFailedToLoadUserProfilesHandler();

// Google Play Games through Unity's Social API: sign-in, the record submitted, the leaderboard's scores and users.
public class GooglePlayService : MonoBehaviour
{
	public string leaderboardId;
	public string playServicesUrl;
	public bool debug;

	public event GooglePlayOnLoggedinHandler googlePlayOnLoggedin;
	public event GooglePlayOnLogInFailedHandler googlePlayOnLogInFailed;
	public event GooglePlayOnScoreSubmittedHandler googlePlayOnScoreSubmitted;
	public event GooglePlayOnScoreSubmitFailedHandler googlePlayOnScoreSubmitFailed;
	public event GooglePlayOnLocaUserScoreLoadedHandler googlePlayOnLocaUserScoreLoaded;
	public event GooglePlayOnLeaderboardFailedToLoadScoresHandler googlePlayOnLeaderboardFailedToLoadScores;
	public event GooglePlayOnLeaderboardFailedToLoadUserProfilesHandler googlePlayOnLeaderboardFailedToLoadUserProfiles;

	private ILeaderboard leaderboard;
	/// <summary>
	/// Starts empty rather than null, so GetUserProfileByID can run before any load.
	/// </summary>
	private IUserProfile[] userProfiles = new IUserProfile[ 0 ];

	public void Login()
	{
		Social.localUser.Authenticate( OnAuthenticated );
	}

	// signed in: the leaderboard is loaded for the screens that wait for it
	private void OnAuthenticated( bool success )
	{
		if( debug )
		{
			Debug.Log( "GooglePlayService - logged in: " + success );
		}

		if( success )
		{
			if( googlePlayOnLoggedin != null )
			{
				googlePlayOnLoggedin();
			}
			LoadLeaderboardScores();
		}
		else if( googlePlayOnLogInFailed != null )
		{
			googlePlayOnLogInFailed();
		}
	}

	public bool IsUserLoggedIn()
	{
		return Social.localUser.authenticated;
	}

	public ILocalUser GetLocalUser()
	{
		return IsUserLoggedIn() ? Social.localUser : null;
	}

	public void SubmitScore( long aScore )
	{
		Social.ReportScore( aScore, leaderboardId, OnScoreReported );
	}

	private void OnScoreReported( bool success )
	{
		if( success )
		{
			if( googlePlayOnScoreSubmitted != null )
			{
				googlePlayOnScoreSubmitted();
			}
		}
		else if( googlePlayOnScoreSubmitFailed != null )
		{
			googlePlayOnScoreSubmitFailed();
		}
	}

	public void LoadLeaderboardScores()
	{
		ILeaderboard board = Social.CreateLeaderboard();
		board.id = leaderboardId;
		// The lambda hands the callback the board that was loaded. The leaderboard field changes
		// only when loading succeeds, so a failed reload keeps the previous board.
		board.LoadScores( success => OnScoresLoaded( board, success ) );
	}

	private void OnScoresLoaded( ILeaderboard aBoard, bool success )
	{
		if( !success )
		{
			if( googlePlayOnLeaderboardFailedToLoadScores != null )
			{
				googlePlayOnLeaderboardFailedToLoadScores();
			}
			return;
		}

		leaderboard = aBoard;
		// One id per score, in the board's order; all the profiles are requested in a single call.
		string[] userIds = aBoard.scores.Select( s => s.userID ).ToArray();
		Social.LoadUsers( userIds, profiles => OnUsersLoaded( userIds, profiles ) );
	}

	private void OnUsersLoaded( string[] aUserIds, IUserProfile[] aProfiles )
	{
		// Stored before the check, so after a partial load (for example 8 profiles for 10 scores)
		// the 8 can still be looked up while the failure event fires.
		userProfiles = aProfiles;

		if( aProfiles.Length < aUserIds.Length )
		{
			if( googlePlayOnLeaderboardFailedToLoadUserProfiles != null )
			{
				googlePlayOnLeaderboardFailedToLoadUserProfiles();
			}
		}
		else if( googlePlayOnLocaUserScoreLoaded != null )
		{
			googlePlayOnLocaUserScoreLoaded();
		}
	}

	// the signed-in player's score on the loaded leaderboard; null when there is none
	public IScore GetCurrentPlayerScoreInfo()
	{
		return leaderboard == null ? null : leaderboard.localUserScore;
	}

	public IScore[] GetLeaderBoardScores()
	{
		return leaderboard == null ? null : leaderboard.scores;
	}

	public IUserProfile GetUserProfileByID( string anId )
	{
		// Null for an id with no loaded profile.
		return userProfiles.FirstOrDefault( p => p.id == anId );
	}

	public void OpenPlayServicesUrl()
	{
		Application.OpenURL( playServicesUrl );
	}
}
