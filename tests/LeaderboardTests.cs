/*
 * Tests the leaderboard screens against the game's Google Play, Facebook and PlayFab backends:
 * ranked rows, the record synced in both directions, friend unlocks, sign-out and the
 * no-connection panels. Scores and friends are set up in the beforeStart callback, then the test
 * taps through the screens and reads each row by field.
 */
using System.Linq;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
	const string Board = "CgkIspider_distance";
	static string[] Saved(params string[] more) => Game.Played.Concat(more).ToArray();
	static LeaderBoardController Screen => Game.Scene.leaderBoard.GetComponent<LeaderBoardController>();
	/// <summary>
	/// Returns one field's text from each row under the panel's scroll list, in row order.
	/// </summary>
	static string[] Rows(GameObject panel, string field) => panel.transform.Find("ScrollView/Panel").Cast<Transform>().Select(r => r.Find(field).GetComponent<Text>().text).ToArray();

	// what a game on another device has done: signed in to PlayFab with Facebook and posted a score
	static void PlayedElsewhere(string id, int score)
	{
		// Both calls pass empty callbacks, so the later checks depend on the login and the score
		// being stored by the time the game starts.
		PlayFabClientAPI.LoginWithFacebook(new LoginWithFacebookRequest { AccessToken = FB.TokenFor(id), CreateAccount = true }, r => { }, e => { });
		PlayFabClientAPI.UpdatePlayerStatistics(new UpdatePlayerStatisticsRequest { Statistics = new[] { new StatisticUpdate { StatisticName = "score", Value = score } }.ToList() }, r => { }, e => { });
	}

	static void FriendPlayed(string id, string name, int score)
	{
		FB.AddFriend(id, name, "Friend");
		PlayedElsewhere(id, score);
	}

	[Fact]
	public void GooglePlaySignInShowsTheRankedRowsTakesOverAHigherRemoteRecordAndGivesTheRankAfterARound()
	{
		using (Game g = new Game(x =>
		{
			// The entry with id 1000 and 500 points is the player's own: it ranks second, and
			// because 500 beats the saved 345 it becomes the local record.
			Local.AddScore(Board, "2000", "Anna", 900);
			Local.AddScore(Board, "1000", "Lerpz", 500);
			Local.AddScore(Board, "2001", "Ben", 100);
		}, Saved("recordDistance 345")))
		{
			g.Do("tap Leaderboard");
			Assert.True(Screen.leaderboardSignInPanel.activeSelf);
			// Signs in, then finishes the screen's animation so that its rows are built.
			g.Do("tap GooglePlaySignInButton", "wait 0.2", "anim LeaderBoard", "wait 0.2");
			Assert.Equal(new[] { "1.", "2.", "3." }, Rows(Screen.leaderboardPanel, "Rank"));
			Assert.Equal(new[] { "Anna", "Lerpz", "Ben" }, Rows(Screen.leaderboardPanel, "Name"));
			Assert.Equal(new[] { "900", "500", "100" }, Rows(Screen.leaderboardPanel, "Score"));
			Assert.Equal("2", Screen.leaderboardPositionPanel.transform.Find("LeaderBoardPosition").GetComponent<Text>().text);
			Assert.Equal(500f, Game.Data.GetRecordDistance());
			Assert.Equal("500''", Screen.recordDistanceText.text);

			g.Do("tap LeaderBoard/MainMenu", "tap Play", "wait 0.5");
			// Carrying past 1100 inches beats the top score of 900, so the posted score is the
			// rounded new record and the rank becomes 1.
			g.Carry(1100f);
			g.ToEndScreen();
			g.Do("wait 0.5");
			// Let sets the board id and loads its scores inside one expression before the player's
			// score is read.
			Assert.Equal((long)Mathf.RoundToInt(Game.Data.GetRecordDistance()), Social.CreateLeaderboard().Let(b => { b.id = Board; b.LoadScores(ok => { }); }).localUserScore.value);
			Assert.Equal("1", Game.EndScreen.leaderBoardPosition.GetComponent<Text>().text);
		}
	}

	[Fact]
	public void OnTheEndScreenTheSignInButtonSignsInAndShowsTheRank()
	{
		using (Game g = new Game(x => Local.AddScore(Board, "2000", "Anna", 900), Saved("recordDistance 345")))
		{
			g.Do("tap Play");
			g.ToEndScreen();
			Assert.True(Game.EndScreen.googlePlayLeaderboardSignInButton.activeSelf);
			g.Do("tap GooglePlaySignIn", "wait 0.2");
			Assert.False(Game.EndScreen.googlePlayLeaderboardSignInButton.activeSelf);
			Assert.Equal("2", Game.EndScreen.leaderBoardPosition.GetComponent<Text>().text);
		}
	}

	[Fact]
	public void FacebookSignInLogsIntoPlayFabAddsFriendsShowsTheirRowsAndUnlocksTheFriendlySpider()
	{
		using (Game g = new Game(x => FriendPlayed("200", "Anna", 900), Saved("recordDistance 345")))
		{
			g.Do("tap Leaderboard");
			Assert.True(Screen.facebookSignInPanel.activeSelf);
			g.Do("tap FacebookSignIn", "wait 0.2", "anim LeaderBoard", "wait 0.2");
			Assert.Equal(new[] { "Anna", "Lerpz" }, Rows(Screen.facebookLeaderBoardPanel, "Name"));
			// The player's own row follows the friend's, with the saved record of 345.
			Assert.Equal(new[] { "900", "345" }, Rows(Screen.facebookLeaderBoardPanel, "Score"));
			Assert.All(Screen.facebookLeaderBoardPanel.transform.Find("ScrollView/Panel").Cast<Transform>(), r => Assert.NotNull(r.Find("ProfilePicture").GetComponent<Image>().sprite));
			Assert.Single(Game.Manager.GetPlayFabService().GetFriendsFromCache());
			Assert.Equal(1, Game.Manager.GetSpiderService().activeSpiders[(int)Spiders.Friendly1]);
			Assert.True(Screen.spiderUnlockedMessage.activeSelf && Screen.spiderUnlockedMessage.transform.GetChild(0).GetChild(0).gameObject.activeSelf);

			g.Do("tap FacebookSignOut");
			Assert.True(Screen.facebookSignInPanel.activeSelf && !Screen.facebookLeaderBoardPanel.activeSelf);
			Assert.False(FB.IsLoggedIn);
		}
	}

	[Fact]
	public void TheRecordSyncsBothWaysAndAloneOnTheBoardTheFriendlySpiderStaysLocked()
	{
		// The score posted for this id is the player's own remote record, so 1200 replaces the
		// saved 345, and with no friend the friendly spider stays locked.
		using (Game g = new Game(x => PlayedElsewhere("100001", 1200), Saved("recordDistance 345")))
		{
			g.Do("tap Leaderboard", "tap FacebookSignIn", "wait 0.2", "anim LeaderBoard", "wait 0.2");
			Assert.Equal(1200f, Game.Data.GetRecordDistance());
			Assert.Equal("1200''", Screen.recordDistanceText.text);
			Assert.Equal(0, Game.Manager.GetSpiderService().activeSpiders[(int)Spiders.Friendly1]);
		}
		using (Game g = new Game(Saved("recordDistance 345")))
		{
			g.Do("tap Leaderboard", "tap FacebookSignIn", "wait 0.2", "anim LeaderBoard", "wait 0.2");
			int stored = 0;
			// With no remote score the saved 345 is posted; the assert relies on the callback
			// having run before it.
			PlayFabClientAPI.GetPlayerStatistics(new GetPlayerStatisticsRequest(), r => stored = r.Statistics[0].Value, e => { });
			Assert.Equal(345, stored);
			Assert.Equal(new[] { "Lerpz" }, Rows(Screen.facebookLeaderBoardPanel, "Name"));
			Assert.Equal(0, Game.Manager.GetSpiderService().activeSpiders[(int)Spiders.Friendly1]);
		}
	}

	[Fact]
	public void WithoutAConnectionBothBoardsShowTheirConnectionFailedPanels()
	{
		using (Game g = new Game(Saved()))
		{
			// The connection is cut after start, so it is the leaderboard screen itself that finds
			// no network.
			Application.internetReachability = NetworkReachability.NotReachable;
			g.Do("tap Leaderboard");
			Assert.True(Screen.facebookConnectionFailedPanel.activeSelf);
			g.Do("tap GooglePlaySignInButton");
			Assert.True(Screen.leaderboardConnectionFailedPanel.activeSelf && !Screen.leaderboardPanel.activeSelf);
		}
	}
}

static class Extensions
{
	/// <summary>
	/// Runs an action on a value and returns the same value, so setup can sit inside an expression.
	/// </summary>
	public static T Let<T>(this T value, System.Action<T> action) { action(value); return value; }
}
