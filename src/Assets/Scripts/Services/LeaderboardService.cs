using UnityEngine;
using UnityEngine.SocialPlatforms;

// The leaderboards: Google Play (GooglePlayService) and Facebook friends (FacebookService), children of this object.
public class LeaderboardService : MonoBehaviour
{
	private GooglePlayService googlePlayService;
	private FacebookService facebookService;

	public GooglePlayService GetGooglePlayService()
	{
		if( googlePlayService == null )
		{
			googlePlayService = GetComponentInChildren< GooglePlayService >( true );
		}
		return googlePlayService;
	}

	public FacebookService GetFacebookService()
	{
		if( facebookService == null )
		{
			facebookService = GetComponentInChildren< FacebookService >( true );
		}
		return facebookService;
	}

	// posts the record distance when the player is signed in; the Google Play service reports the outcome
	public void PostRecordDistanceToLeaderboard()
	{
		if( GetGooglePlayService().IsUserLoggedIn() )
		{
			GetGooglePlayService().SubmitScore( Mathf.RoundToInt( MainGameManager.GetMainGameManager().GetPlayerDataService().GetRecordDistance() ) );
		}
	}

	public void LoadScores()
	{
		if( GetGooglePlayService().IsUserLoggedIn() )
		{
			GetGooglePlayService().LoadLeaderboardScores();
		}
	}

	// the player's rank on the Google Play leaderboard, 0 while it is unknown
	public int GetPlayerLeaderBoardRank()
	{
		IScore score = GetGooglePlayService().GetCurrentPlayerScoreInfo();
		return score == null ? 0 : score.rank;
	}
}
