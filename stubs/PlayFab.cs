// Stand-in for the PlayFab client SDK for Unity (PlayFab, PlayFab.ClientModels): an in-memory game server
// with accounts made at LoginWithFacebook, display names, user data, statistics, friends and the friend
// leaderboard ordered by a statistic. One player is signed in at a time, as on one device. Without a network
// connection every call fails.
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
	public enum PlayFabErrorCode { ConnectionError, NotAuthenticated, InvalidFacebookToken, AccountNotFound, UsersAlreadyFriends, FacebookAccountAlreadyLinked }

	public class PlayFabError
	{
		public PlayFabErrorCode Error;
		public string ErrorMessage;
	}

	public static class PlayFabSettings { public static string TitleId; }

	public static class PlayFabClientAPI
	{
		class Account
		{
			public string PlayFabId, FacebookId, DisplayName;
			public readonly Dictionary<string, int> statistics = new Dictionary<string, int>();
			public readonly Dictionary<string, UserDataRecord> data = new Dictionary<string, UserDataRecord>();
			public readonly List<string> friends = new List<string>();
		}

		static readonly List<Account> accounts = new List<Account>();
		static Account session;

		internal static void Reset() { accounts.Clear(); session = null; }

		/// <summary>
		/// The callback or error handler runs before the call returns, whereas the PlayFab SDK
		/// delivers its answers asynchronously, after the request has reached the server.
		/// </summary>
		static bool Serve<TResult>(Action<PlayFabError> error, bool needsSession, Func<TResult> answer, Action<TResult> callback)
		{
			PlayFabError e = null;
			if (Application.internetReachability == NetworkReachability.NotReachable) e = new PlayFabError { Error = PlayFabErrorCode.ConnectionError, ErrorMessage = "Cannot reach the PlayFab server" };
			else if (needsSession && session == null) e = new PlayFabError { Error = PlayFabErrorCode.NotAuthenticated, ErrorMessage = "Must be logged in to call this method" };
			TResult result = default(TResult);
			if (e == null)
			{
				try { result = answer(); }
				catch (InvalidOperationException x) { e = new PlayFabError { Error = (PlayFabErrorCode)x.Data["code"], ErrorMessage = x.Message }; }
			}
			if (e != null) { if (error != null) error(e); return false; }
			if (callback != null) callback(result);
			return true;
		}

		static Exception Fail(PlayFabErrorCode code, string message) { Exception x = new InvalidOperationException(message); x.Data["code"] = code; return x; }

		static Account Find(string playFabId) => accounts.FirstOrDefault(a => a.PlayFabId == playFabId) ?? throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");

		public static void LoginWithFacebook(LoginWithFacebookRequest request, Action<LoginResult> callback, Action<PlayFabError> error) =>
			Serve(error, false, () =>
			{
				string facebookId = Facebook.Unity.FB.UserOfToken(request.AccessToken) ?? throw Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
				Account account = accounts.FirstOrDefault(a => a.FacebookId == facebookId);
				bool created = account == null;
				if (created)
				{
					if (!request.CreateAccount) throw Fail(PlayFabErrorCode.AccountNotFound, "User not found");
					account = new Account { PlayFabId = (accounts.Count + 1).ToString("X16"), FacebookId = facebookId };
					accounts.Add(account);
				}
				session = account;
				return new LoginResult { PlayFabId = account.PlayFabId, NewlyCreated = created };
			}, callback);

		public static void LinkFacebookAccount(LinkFacebookAccountRequest request, Action<LinkFacebookAccountResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				string facebookId = Facebook.Unity.FB.UserOfToken(request.AccessToken) ?? throw Fail(PlayFabErrorCode.InvalidFacebookToken, "Invalid Facebook token");
				if (accounts.Any(a => a.FacebookId == facebookId && a != session)) throw Fail(PlayFabErrorCode.FacebookAccountAlreadyLinked, "Facebook account already linked");
				session.FacebookId = facebookId;
				return new LinkFacebookAccountResult();
			}, callback);

		/// <summary>
		/// Any name is accepted here, whereas the service rejects names outside its length limits
		/// and names another player already uses.
		/// </summary>
		public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () => new UpdateUserTitleDisplayNameResult { DisplayName = session.DisplayName = request.DisplayName }, callback);

		public static void GetAccountInfo(GetAccountInfoRequest request, Action<GetAccountInfoResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				Account a = request.PlayFabId == null ? session : Find(request.PlayFabId);
				return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = a.PlayFabId, TitleInfo = new UserTitleInfo { DisplayName = a.DisplayName } } };
			}, callback);

		public static void GetPlayFabIDsFromFacebookIDs(GetPlayFabIDsFromFacebookIDsRequest request, Action<GetPlayFabIDsFromFacebookIDsResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () => new GetPlayFabIDsFromFacebookIDsResult
			{
				Data = request.FacebookIDs.Select(f => new FacebookPlayFabIdPair { FacebookId = f, PlayFabId = accounts.FirstOrDefault(a => a.FacebookId == f)?.PlayFabId }).ToList()
			}, callback);

		public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				foreach (KeyValuePair<string, string> d in request.Data) session.data[d.Key] = new UserDataRecord { Value = d.Value, LastUpdated = DateTime.UtcNow };
				return new UpdateUserDataResult();
			}, callback);

		public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				// Another player's data comes back whole here, whereas the service gives other
				// players only the entries marked public.
				Account a = request.PlayFabId == null ? session : Find(request.PlayFabId);
				return new GetUserDataResult { Data = a.data.Where(d => request.Keys == null || request.Keys.Contains(d.Key)).ToDictionary(d => d.Key, d => d.Value) };
			}, callback);

		public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				foreach (StatisticUpdate s in request.Statistics) session.statistics[s.StatisticName] = s.Value;
				return new UpdatePlayerStatisticsResult();
			}, callback);

		public static void GetPlayerStatistics(GetPlayerStatisticsRequest request, Action<GetPlayerStatisticsResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () => new GetPlayerStatisticsResult
			{
				Statistics = session.statistics.Select(s => new StatisticValue { StatisticName = s.Key, Value = s.Value }).ToList()
			}, callback);

		/// <summary>
		/// The Steam and Facebook flags are ignored, so only friends added with AddFriend are
		/// listed, whereas the service can also list linked Facebook friends when asked.
		/// </summary>
		public static void GetFriendsList(GetFriendsListRequest request, Action<GetFriendsListResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () => new GetFriendsListResult
			{
				Friends = session.friends.Select(f => new FriendInfo { FriendPlayFabId = f, Username = Find(f).DisplayName }).ToList()
			}, callback);

		public static void AddFriend(AddFriendRequest request, Action<AddFriendResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				Find(request.FriendPlayFabId);
				if (session.friends.Contains(request.FriendPlayFabId)) throw Fail(PlayFabErrorCode.UsersAlreadyFriends, "Users are already friends");
				session.friends.Add(request.FriendPlayFabId);
				return new AddFriendResult { Created = true };
			}, callback);

		public static void RemoveFriend(RemoveFriendRequest request, Action<RemoveFriendResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () => { session.friends.Remove(request.FriendPlayFabId); return new RemoveFriendResult(); }, callback);

		public static void GetFriendLeaderboard(GetFriendLeaderboardRequest request, Action<GetLeaderboardResult> callback, Action<PlayFabError> error) =>
			Serve(error, true, () =>
			{
				List<Account> players = session.friends.Select(Find).Concat(new[] { session }).Where(a => a.statistics.ContainsKey(request.StatisticName)).ToList();
				List<PlayerLeaderboardEntry> board = players.OrderByDescending(a => a.statistics[request.StatisticName])
					.Select((a, i) => new PlayerLeaderboardEntry { Position = i, PlayFabId = a.PlayFabId, DisplayName = a.DisplayName, StatValue = a.statistics[request.StatisticName] })
					.Skip(request.StartPosition).Take(request.MaxResultsCount).ToList();
				return new GetLeaderboardResult { Leaderboard = board };
			}, callback);
	}
}

namespace PlayFab.ClientModels
{
	public class LoginWithFacebookRequest { public string TitleId, AccessToken; public bool CreateAccount; }
	public class LoginResult { public string PlayFabId; public bool NewlyCreated; }
	public class LinkFacebookAccountRequest { public string AccessToken; }
	public class LinkFacebookAccountResult { }
	public class UpdateUserTitleDisplayNameRequest { public string DisplayName; }
	public class UpdateUserTitleDisplayNameResult { public string DisplayName; }
	public class GetAccountInfoRequest { public string PlayFabId; }
	public class UserTitleInfo { public string DisplayName; }
	public class UserAccountInfo { public string PlayFabId; public UserTitleInfo TitleInfo; }
	public class GetAccountInfoResult { public UserAccountInfo AccountInfo; }
	public class GetPlayFabIDsFromFacebookIDsRequest { public List<string> FacebookIDs; }
	public class FacebookPlayFabIdPair { public string FacebookId, PlayFabId; }
	public class GetPlayFabIDsFromFacebookIDsResult { public List<FacebookPlayFabIdPair> Data; }
	public class UserDataRecord { public string Value; public DateTime LastUpdated; }
	public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
	public class UpdateUserDataResult { }
	public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
	public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
	public class StatisticUpdate { public string StatisticName; public int Value; }
	public class StatisticValue { public string StatisticName; public int Value; }
	public class UpdatePlayerStatisticsRequest { public List<StatisticUpdate> Statistics; }
	public class UpdatePlayerStatisticsResult { }
	public class GetPlayerStatisticsRequest { }
	public class GetPlayerStatisticsResult { public List<StatisticValue> Statistics; }
	public class GetFriendsListRequest { public bool IncludeSteamFriends, IncludeFacebookFriends; }
	public class FriendInfo { public string FriendPlayFabId, Username; }
	public class GetFriendsListResult { public List<FriendInfo> Friends; }
	public class AddFriendRequest { public string FriendPlayFabId; }
	public class AddFriendResult { public bool Created; }
	public class RemoveFriendRequest { public string FriendPlayFabId; }
	public class RemoveFriendResult { }
	public class GetFriendLeaderboardRequest { public string StatisticName; public int StartPosition, MaxResultsCount; }
	public class PlayerLeaderboardEntry { public int Position, StatValue; public string PlayFabId, DisplayName; }
	public class GetLeaderboardResult { public List<PlayerLeaderboardEntry> Leaderboard; }
}
