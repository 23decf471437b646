/*
 * Wraps the PlayFab client API for a Unity scene: each public method builds a request, sends it,
 * and a private success or error callback logs when debug is on and raises the matching public
 * event. Several callbacks also keep results in fields (the player's id, Facebook-to-PlayFab id
 * pairs, friends, the friend leaderboard, per-user data), which the GetXFromCache methods return.
 * Facebook login must come first, because the other calls act for the signed-in player. Per-user
 * data reads go through PlayFabUserMasterData entries held in a table. Their events are routed
 * back here and unsubscribed once each answer arrives.
 */
using System.Collections.Generic;
using UnityEngine;

using PlayFab;
using PlayFab.ClientModels;

using Facebook.Unity;

/// <summary>
/// Error signature for per-user data reads: it carries the PlayFab id whose read failed, so one
/// listener can serve many parallel requests.
/// </summary>
public delegate void playFabGetUserDataErrorCallbackHandler(string aPlayFabId, PlayFab.PlayFabError error);
/// <summary>
/// Success signature for per-user data reads, paired with the id the data belongs to.
/// </summary>
public delegate void playFabGetUserDataCallbackHandler(string aPlayFabId, PlayFab.ClientModels.GetUserDataResult result);

public class PlayFabService : MonoBehaviour {
	/// <summary>
	/// Copied into PlayFabSettings in Awake and also sent with the Facebook login request.
	/// </summary>
	public string titleId;
	public string publisherId;
	/// <summary>
	/// When true, each callback writes progress and error details to the Unity console.
	/// </summary>
	public bool debug;

	/// <summary>
	/// Set only by a successful Facebook login; nothing in this class sets it back to false.
	/// </summary>
	private bool userLoggedIn;
	private string userPlayFabId;
	/// <summary>
	/// Countdown for GetUserListData: it starts at the list length and drops by one on every
	/// success or error, and the list event fires when it reaches zero.
	/// </summary>
	private int activeGetUserDataCallsLeft;
	/// <summary>
	/// Becomes true after the first successful friends-list load and stays true.
	/// </summary>
	private bool friendsAlreadyInCache = false;

	/// <summary>
	/// Replaced wholesale by each successful id lookup, already stripped of pairs without a
	/// PlayFabId.
	/// </summary>
	private List<FacebookPlayFabIdPair> facebookPlayFabIdPairs = new List<FacebookPlayFabIdPair>();
	/// <summary>
	/// One PlayFabUserMasterData per PlayFab id. Lookups scan it linearly by userPlayFabId.
	/// </summary>
	private List<PlayFabUserMasterData> userMasterDataTable = new List<PlayFabUserMasterData>();

	/// <summary>
	/// Maps a PlayFab id to its data records from the list read. Entries are overwritten by id and
	/// never cleared here, so ids from earlier list reads stay.
	/// </summary>
	private Dictionary<string, Dictionary<string, UserDataRecord>> userListData = new Dictionary<string, Dictionary<string, UserDataRecord>>();

	/// <summary>
	/// Filled by GetFriendsList, then changed locally by AddFriend and its error path.
	/// </summary>
	private List<FriendInfo> friends = new List<FriendInfo>();
	/// <summary>
	/// Null until the first successful GetFriendLeaderboard.
	/// </summary>
	private List<PlayerLeaderboardEntry> friendLeaderboard;

	/// <summary>
	/// Each success and error callback checks its event for null before raising it, so having no
	/// subscriber is allowed.
	/// </summary>
	public event playFabLoginWithFacebookCallbackHandler playFabLoginWithFacebookCallback;
	public event playFabLoginWithFacebookErrorCallbackHandler playFabLoginWithFacebookErrorCallback;

	public event playFabLinkFacebookAccountCallbackHandler playFabLinkFacebookAccountCallback;
	public event playFabLinkFacebookAccountErrorCallbackHandler playFabLinkFacebookAccountErrorCallback;

	public event playFabGetAccountInfoCallbackHandler playFabGetAccountInfoCallback;
	public event playFabGetAccountInfoErrorCallbackHandler playFabGetAccountInfoErrorCallback;

	public event playFabGetPlayFabIDsFromFacebookIDsCallbackHandler playFabGetPlayFabIDsFromFacebookIDsCallback;
	public event playFabGetPlayFabIDsFromFacebookIDsErrorCallbackHandler playFabGetPlayFabIDsFromFacebookIDsErrorCallback;

	public event playFabUpdateUserDataCallbackHandler playFabUpdateUserDataCallback;
	public event playFabUpdateUserDataErrorCallbackHandler playFabUpdateUserDataErrorCallback;

	public event playFabGetUserDataCallbackHandler playFabGetUserDataCallback;
	public event playFabGetUserDataErrorCallbackHandler playFabGetUserDataErrorCallback;
	public event playFabGetUserDataListCallbackHandler playFabGetUserDataListCallback;

	public event playFabUpdatePlayerStatisticsCallbackHandler playFabUpdatePlayerStatisticsCallback;
	public event playFabUpdatePlayerStatisticsErrorCallbackHandler playFabUpdatePlayerStatisticsErrorCallback;

	public event playFabGetPlayerStatisticsCallbackHandler playFabGetPlayerStatisticsCallback;
	public event playFabGetPlayerStatisticsErrorCallbackHandler playFabGetPlayerStatisticsErrorCallback;

	public event playFabGetFriendsListCallbackHandler playFabGetFriendsListCallback;
	public event playFabGetFriendsListErrorCallbackHandler playFabGetFriendsListErrorCallback;

	public event playFabAddFriendCallbackHandler playFabAddFriendCallback;
	public event playFabAddFriendErrorCallbackHandler playFabAddFriendErrorCallback;

	public event playFabRemoveFriendCallbackHandler playFabRemoveFriendCallback;
	public event playFabRemoveFriendErrorCallbackHandler playFabRemoveFriendErrorCallback;

	public event playFabGetFriendLeaderboardCallbackHandler playFabGetFriendLeaderboardCallback;
	public event playFabGetFriendLeaderboardErrorCallbackHandler playFabGetFriendLeaderboardErrorCallback;

	/// <summary>
	/// Runs before any Start or public call on this component, so the title id is set before the
	/// first request goes out.
	/// </summary>
	private void Awake() {
		PlayFabSettings.TitleId = titleId;
	}

	/// <summary>
	/// Precondition: the Facebook SDK must hold a current access token. If CurrentAccessToken is
	/// null, reading TokenString throws before any request is sent.
	/// </summary>
	public void LoginWithFacebook() {
		LoginWithFacebookRequest request = new LoginWithFacebookRequest();
		request.TitleId = titleId;
		request.AccessToken = AccessToken.CurrentAccessToken.TokenString;
		// With CreateAccount set, a Facebook user with no PlayFab account gets one;
		// result.NewlyCreated then tells the two cases apart.
		request.CreateAccount = true;
		if (debug) {
			Debug.Log ("Facebook user access token for playfab:");
		}
		PlayFabClientAPI.LoginWithFacebook (request, LoginWithFacebookCallback, LoginWithFacebookErrorCallback);
	}

	private void LoginWithFacebookCallback(LoginResult result) {
		if (debug) {
			Debug.Log ("Login was successful");
			Debug.Log ("PlayFabId:");
			Debug.Log (result.PlayFabId);
			Debug.Log ("NewlyCreated:");
			Debug.Log (result.NewlyCreated);
		}

		// The id is kept before listeners run, so a handler of the login event can already call
		// GetUserPlayFabIdFromCache.
		userPlayFabId = result.PlayFabId;
		userLoggedIn = true;

		if (playFabLoginWithFacebookCallback != null) {
			playFabLoginWithFacebookCallback (result);
		}
	}

	private void LoginWithFacebookErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab login error:");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabLoginWithFacebookErrorCallback != null) {
			playFabLoginWithFacebookErrorCallback (error);
		}
	}

	public bool IsUserLoggedIn() {
		return this.userLoggedIn;
	}

	/// <summary>
	/// Links the given Facebook token to the signed-in PlayFab account; the outcome is reported
	/// only through the link events.
	/// </summary>
	public void LinkFacebookAccount(string anAccesToken) {
		LinkFacebookAccountRequest request = new LinkFacebookAccountRequest ();
		request.AccessToken = anAccesToken;	

		PlayFabClientAPI.LinkFacebookAccount (request, LinkFacebookAccountCallback, LinkFacebookAccountErrorCallback);
	}

	private void LinkFacebookAccountCallback(LinkFacebookAccountResult result) {
		if (debug) {
			Debug.Log ("PlayFab link facebook account successful");
		}

		if (playFabLinkFacebookAccountCallback != null) {
			playFabLinkFacebookAccountCallback (result);
		}
	}

	private void LinkFacebookAccountErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab link facebook account failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabLinkFacebookAccountErrorCallback != null) {
			playFabLinkFacebookAccountErrorCallback (error);
		}
	}

	/// <summary>
	/// Raises no events: success and failure are visible only in debug logs.
	/// </summary>
	public void UpdateUserTitleDisplayName(string aName) {
		UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest();
		request.DisplayName = aName;

		if (debug) {
			Debug.Log ("PlayFab UpdateUserTitleDisplayName");
			string str = "DisplayName:" + aName;
			Debug.Log (str);
		}

		PlayFabClientAPI.UpdateUserTitleDisplayName (request, UpdateUserTitleDisplayNameCallback, UpdateUserTitleDisplayNameErrorCallback);
	}

	private void UpdateUserTitleDisplayNameCallback(UpdateUserTitleDisplayNameResult result) {
		if (debug) {
			Debug.Log ("PlayFab update user display title name successful");
			string str = "DisplayName:" + result.DisplayName;
			Debug.Log (str);
		}
	}

	private void UpdateUserTitleDisplayNameErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab update user display title name failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}
	}

	/// <summary>
	/// Null until a Facebook login has succeeded.
	/// </summary>
	public string GetUserPlayFabIdFromCache() {
		return this.userPlayFabId;
	}

	public void GetAccountInfo(string aPlayFabId) {
		GetAccountInfoRequest request = new GetAccountInfoRequest ();
		// A null id leaves the request's PlayFabId unset rather than sending null explicitly.
		if (aPlayFabId != null) {
			request.PlayFabId = aPlayFabId;
		}
		PlayFabClientAPI.GetAccountInfo (request, GetAccountInfoCallback, GetAccountInfoErrorCallback);
	}

	private void GetAccountInfoCallback(GetAccountInfoResult result) {
		if (debug) {
			Debug.Log ("PlayFab get account info was successful");
			// Dereferences TitleInfo, so this debug line assumes the account info includes title
			// data.
			Debug.Log (result.AccountInfo.TitleInfo.DisplayName);
		}

		if (playFabGetAccountInfoCallback != null) {
			playFabGetAccountInfoCallback (result);
		}
	}

	private void GetAccountInfoErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab get account info failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabGetAccountInfoErrorCallback != null) {
			playFabGetAccountInfoErrorCallback (error);
		}
	}

	/// <summary>
	/// Results arrive through GetPlayFabIDsFromFacebookIDsCallback, which also refreshes the pair
	/// cache.
	/// </summary>
	public void GetPlayFabIDsFromFacebookIDs(List<string> facebookIds) {
		GetPlayFabIDsFromFacebookIDsRequest request = new GetPlayFabIDsFromFacebookIDsRequest();
		request.FacebookIDs = facebookIds;

		PlayFabClientAPI.GetPlayFabIDsFromFacebookIDs (request, GetPlayFabIDsFromFacebookIDsCallback, GetPlayFabIDsFromFacebookIDsErrorCallback);
	}

	private void GetPlayFabIDsFromFacebookIDsCallback(GetPlayFabIDsFromFacebookIDsResult result) {
		if (debug) {
			Debug.Log ("Playfab facebook ids get was successful");
		}

		//In case facebook account linking is not done or it failed and there exists empty playFabIds -- remove them from list
		for (int i = result.Data.Count - 1; i >= 0; i--) {
			if (result.Data [i].PlayFabId == null) {
				result.Data.RemoveAt (i);
				if (debug) {
					Debug.Log ("Empty playFabId removed");
				}
			} else if (debug) {
				Debug.Log (result.Data [i].PlayFabId); 
			}
		}

		// The filtered list is both cached and passed to listeners, so both see the same pairs
		// with null ids removed.
		facebookPlayFabIdPairs = result.Data;

		if(playFabGetPlayFabIDsFromFacebookIDsCallback != null) {
			playFabGetPlayFabIDsFromFacebookIDsCallback (result);
		}
	}

	private void GetPlayFabIDsFromFacebookIDsErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("Playfab facebook ids get failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabGetPlayFabIDsFromFacebookIDsErrorCallback != null) {
			playFabGetPlayFabIDsFromFacebookIDsErrorCallback (error);
		}
	}

	public List<FacebookPlayFabIdPair> GetFacebookPlayFabIdPairsFromCache() {
		return this.facebookPlayFabIdPairs;
	}

	/// <summary>
	/// Empties only the entry table; cached list data in userListData is left as is.
	/// </summary>
	public void ClearUserMasterDataTable() {
		this.userMasterDataTable.Clear ();
	}

	/// <summary>
	/// Removes the first entry with that id, if any. A missing id is a no-op.
	/// </summary>
	public void RemoveUserFromUserMasterDataTable(string aUserPlayFabId) {
		for (int i = 0; i < userMasterDataTable.Count; i++) {
			if (userMasterDataTable [i].userPlayFabId == aUserPlayFabId) {
				userMasterDataTable.RemoveAt (i);
				break;
			}
		}
	}

	public void UpdateUserData(Dictionary<string, string> aData) {
		UpdateUserDataRequest request = new UpdateUserDataRequest();
		request.Data = aData;

		PlayFabClientAPI.UpdateUserData (request, UpdateUserDataCallback, UpdateUserDataErrorCallback);
	}

	private void UpdateUserDataCallback(UpdateUserDataResult result) {
		if (debug) {
			Debug.Log ("Playfab user data update was successful");
		}

		if(playFabUpdateUserDataCallback != null) {
			playFabUpdateUserDataCallback (result);
		}
	}

	private void UpdateUserDataErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("Playfab user data update failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabUpdateUserDataErrorCallback != null) {
			playFabUpdateUserDataErrorCallback (error);
		}
	}

	/// <summary>
	/// Reuses the table entry for this id, or adds a new one, then subscribes this class's
	/// single-read handlers before starting the read. The table is not cleared here, so entries add
	/// up across calls.
	/// </summary>
	public void GetUserData(string aPlayFabId, List<string> aKeyList) {
		//Get UserMasterData or create new one
		PlayFabUserMasterData playFabMasterData = new PlayFabUserMasterData();
		bool userExists = false;
		for (int i = 0; i < userMasterDataTable.Count; i++) {
			if (userMasterDataTable [i].userPlayFabId == aPlayFabId) {
				playFabMasterData = userMasterDataTable [i];
				userExists = true;
				break;
			}
		}

		if (!userExists) {
			playFabMasterData.userPlayFabId = aPlayFabId;
			userMasterDataTable.Add (playFabMasterData);
		}

		// Subscribing happens on every call, even for an existing entry. Each answer later
		// unsubscribes once through RemoveUserMasterDataEventHandling.
		AddUserMasterDataEventHandling (playFabMasterData);

		playFabMasterData.GetUserData (aKeyList);
	}

	/// <summary>
	/// Unsubscribes before raising the public event, so a listener that starts another read for the
	/// same id does not get this handler twice.
	/// </summary>
	private void HandleplayFabMasterDataGetUserDataCallback(string aPlayFabId, GetUserDataResult result) {
		if (debug) {
			Debug.Log ("PlayFab user data get was successful");
			Debug.Log ("PlayFab User Id:");
			Debug.Log (aPlayFabId);
		}

		RemoveUserMasterDataEventHandling (aPlayFabId);

		if(playFabGetUserDataCallback != null) {
			playFabGetUserDataCallback (aPlayFabId, result);
		}
	}

	private void HandleplayFabMasterDataGetUserDataErrorCallback(string aPlayFabId, PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab user data get failed");
			Debug.Log ("PlayFab User Id:");
			Debug.Log (aPlayFabId);
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		RemoveUserMasterDataEventHandling (aPlayFabId);

		if (playFabGetUserDataErrorCallback != null) {
			playFabGetUserDataErrorCallback (aPlayFabId, error);
		}
	}

	private void AddUserMasterDataEventHandling(PlayFabUserMasterData aUserMasterData) {
		aUserMasterData.playFabMasterDataGetUserDataCallback += HandleplayFabMasterDataGetUserDataCallback;
		aUserMasterData.playFabMasterDataGetUserDataErrorCallback += HandleplayFabMasterDataGetUserDataErrorCallback;
	}

	/// <summary>
	/// Finds the entry by id and detaches the single-read handlers. If the id is not in the table,
	/// the removal runs on a fresh throwaway instance and nothing in the table changes.
	/// </summary>
	private void RemoveUserMasterDataEventHandling(string aPlayFabId) {
		//Get UserMasterData or create new one
		PlayFabUserMasterData playFabMasterData = new PlayFabUserMasterData();
		for (int i = 0; i < userMasterDataTable.Count; i++) {
			if (userMasterDataTable [i].userPlayFabId == aPlayFabId) {
				playFabMasterData = userMasterDataTable [i];
				break;
			}
		}
		playFabMasterData.playFabMasterDataGetUserDataCallback -= HandleplayFabMasterDataGetUserDataCallback;
		playFabMasterData.playFabMasterDataGetUserDataErrorCallback -= HandleplayFabMasterDataGetUserDataErrorCallback;
	}

	// This is to be used when you want to call to get user data from a list of playfabIds
	public void GetUserListData(List<string> aUserList, List<string> aKeyList) {
		//Make sure the userMasterDataTable is empty to begin with
		this.userMasterDataTable.Clear();
		//Count how many active calls there are to get user data
		activeGetUserDataCallsLeft = aUserList.Count;
		// With an empty list, the list event fires at once with the current userListData, and the
		// loop below does not run.
		if (activeGetUserDataCallsLeft == 0 && playFabGetUserDataListCallback != null) {
			playFabGetUserDataListCallback (userListData);
		}

		// The table was cleared above, so the inner search only finds ids repeated within
		// aUserList. A repeat reuses that entry and subscribes the list handlers to it again.
		for (int i = 0; i < aUserList.Count; i++) {
			//Get UserMasterData or create new one
			PlayFabUserMasterData playFabMasterData = new PlayFabUserMasterData();
			bool userExists = false;
			for (int j = 0; j < userMasterDataTable.Count; j++) {
				if (userMasterDataTable [j].userPlayFabId == aUserList [i]) {
					playFabMasterData = userMasterDataTable [j];
					userExists = true;
					break;
				}
			}

			if (!userExists) {
				playFabMasterData.userPlayFabId = aUserList [i];
				userMasterDataTable.Add (playFabMasterData);
			}

			AddUserMasterDataListEventHandling (playFabMasterData);

			// Every read is started before any answer is counted. The countdown set above already
			// covers the whole list, so an early answer cannot bring it to zero too soon.
			playFabMasterData.GetUserData (aKeyList);
		}
	}

	/// <summary>
	/// Stores this user's records, detaches the list handlers from its entry, and raises the list
	/// event once the countdown hits zero. Example: for three ids, the third answer to arrive drops
	/// the count from 1 to 0 and triggers the event.
	/// </summary>
	private void HandleplayFabMasterDataListGetUserDataCallback(string aPlayFabId, GetUserDataResult result) {
		if (debug) {
			Debug.Log ("PlayFab user data get was successful");
			Debug.Log ("PlayFab User Id:");
			Debug.Log (aPlayFabId);
		}

		// The indexer overwrites any earlier data for the same id instead of throwing on a
		// duplicate key.
		userListData [aPlayFabId] = result.Data;

		RemoveUserMasterDataListEventHandling (aPlayFabId);

		activeGetUserDataCallsLeft--;
		if (activeGetUserDataCallsLeft == 0) {
			if(playFabGetUserDataListCallback != null) {
				playFabGetUserDataListCallback (userListData);
			}
		}

	}

	/// <summary>
	/// A failed read stores nothing for this id but still counts down, so one failure does not stop
	/// the list event. The map then simply lacks that user, or keeps older data for them.
	/// </summary>
	private void HandleplayFabMasterDataListGetUserDataErrorCallback(string aPlayFabId, PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab user data get failed");
			Debug.Log ("PlayFab User Id:");
			Debug.Log (aPlayFabId);
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		RemoveUserMasterDataListEventHandling (aPlayFabId);

		activeGetUserDataCallsLeft--;
		if (activeGetUserDataCallsLeft == 0) {
			if(playFabGetUserDataListCallback != null) {
				playFabGetUserDataListCallback (userListData);
			}
		}
	}

	/// <summary>
	/// Uses separate handlers from single reads, so list answers update userListData and the
	/// countdown rather than the single-read events.
	/// </summary>
	private void AddUserMasterDataListEventHandling(PlayFabUserMasterData aUserMasterData) {
		aUserMasterData.playFabMasterDataGetUserDataCallback += HandleplayFabMasterDataListGetUserDataCallback;
		aUserMasterData.playFabMasterDataGetUserDataErrorCallback += HandleplayFabMasterDataListGetUserDataErrorCallback;
	}

	/// <summary>
	/// Mirrors RemoveUserMasterDataEventHandling but detaches the list handlers; an unknown id
	/// again acts on a throwaway instance.
	/// </summary>
	private void RemoveUserMasterDataListEventHandling(string aPlayFabId) {
		//Get UserMasterData or create new one
		PlayFabUserMasterData playFabMasterData = new PlayFabUserMasterData();
		for (int i = 0; i < userMasterDataTable.Count; i++) {
			if (userMasterDataTable [i].userPlayFabId == aPlayFabId) {
				playFabMasterData = userMasterDataTable [i];
				break;
			}
		}
		playFabMasterData.playFabMasterDataGetUserDataCallback -= HandleplayFabMasterDataListGetUserDataCallback;
		playFabMasterData.playFabMasterDataGetUserDataErrorCallback -= HandleplayFabMasterDataListGetUserDataErrorCallback;
	}

	/// <summary>
	/// Returns the live dictionary, not a copy, so callers see later list reads too.
	/// </summary>
	public Dictionary<string, Dictionary<string, UserDataRecord>> GetUserListDataFromCache() {
		return this.userListData;
	}

	/// <summary>
	/// The statistics list is sent as given; results come back only through the statistics events.
	/// </summary>
	public void UpdatePlayerStatistics(List<StatisticUpdate> aPlayerStatistic) {
		UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest ();
		request.Statistics = aPlayerStatistic;

		PlayFabClientAPI.UpdatePlayerStatistics (request, UpdatePlayerStatisticsCallback, UpdatePlayerStatisticsErrorCallback);
	}

	private void UpdatePlayerStatisticsCallback(UpdatePlayerStatisticsResult result){
		if (debug) {
			Debug.Log ("PlayFab update player statistic was successful");
		}

		if(playFabUpdatePlayerStatisticsCallback != null) {
			playFabUpdatePlayerStatisticsCallback (result);
		}
	}

	private void UpdatePlayerStatisticsErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab update user statistic failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabUpdatePlayerStatisticsErrorCallback != null) {
			playFabUpdatePlayerStatisticsErrorCallback (error);
		}
	}

	/// <summary>
	/// Sends an empty request, asking for the signed-in player's statistics with no filter set
	/// here.
	/// </summary>
	public void GetPlayerStatistics() {
		GetPlayerStatisticsRequest request = new GetPlayerStatisticsRequest ();

		PlayFabClientAPI.GetPlayerStatistics (request, GetPlayerStatisticsCallback, GetPlayerStatisticsErrorCallback);
	}
		
	private void GetPlayerStatisticsCallback(GetPlayerStatisticsResult result){
		if (debug) {
			Debug.Log ("PlayFab get user statistic was successful");
		}

		if (playFabGetPlayerStatisticsCallback != null) {
			playFabGetPlayerStatisticsCallback (result);
		}
	}

	private void GetPlayerStatisticsErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab get user statistic failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabGetPlayerStatisticsErrorCallback != null) {
			playFabGetPlayerStatisticsErrorCallback (error);
		}
	}

	/// <summary>
	/// The two flags decide whether Steam and Facebook friends are included alongside PlayFab
	/// friends.
	/// </summary>
	public void GetFriendsList(bool includeSteamFriends, bool includeFacebookFriends) {
		GetFriendsListRequest request = new GetFriendsListRequest ();
		request.IncludeSteamFriends = includeSteamFriends;
		request.IncludeFacebookFriends = includeFacebookFriends;

		PlayFabClientAPI.GetFriendsList (request, GetFriendsListCallback, GetFriendsListErrorCallback);
	}

	private void GetFriendsListCallback(GetFriendsListResult result){
		if (debug) {
			Debug.Log ("PlayFab friends load was successful");
			for (int i = 0; i < result.Friends.Count; i++) {
				Debug.Log (result.Friends [i].FriendPlayFabId);
				Debug.Log (result.Friends [i].Username);
			}
		}
		
		// The cache is replaced by the server list, which drops any locally added friends not yet
		// confirmed.
		friends = result.Friends;
		friendsAlreadyInCache = true;

		if(playFabGetFriendsListCallback != null) {
			playFabGetFriendsListCallback (result);
		}
	}

	private void GetFriendsListErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab friends load failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabGetFriendsListErrorCallback != null) {
			playFabGetFriendsListErrorCallback (error);
		}
	}

	public bool FriendsAlreadyInCache() {
		return friendsAlreadyInCache;
	}

	/// <summary>
	/// Adds the friend to the cache before the server answers, so GetFriendByIdFromCache finds them
	/// at once. The entry holds only FriendPlayFabId until the next GetFriendsList.
	/// </summary>
	public void AddFriend(string aPlayFabId) {
		AddFriendRequest request = new AddFriendRequest ();
		request.FriendPlayFabId = aPlayFabId;

		FriendInfo friend = new FriendInfo();
		friend.FriendPlayFabId = aPlayFabId;
		friends.Add (friend);

		// The lambda captures this exact FriendInfo, so the error path can take out the same
		// object it added.
		PlayFabClientAPI.AddFriend (request, AddFriendCallback, error => AddFriendErrorCallback (error, friend));
	}

	private void AddFriendCallback(AddFriendResult result){
		if (debug) {
			Debug.Log ("PlayFab add friend was successful");
			Debug.Log (result.Created);
		}

		if (playFabAddFriendCallback != null) {
			playFabAddFriendCallback (result);
		}
	}

	private void AddFriendErrorCallback(PlayFabError error, FriendInfo friend) {
		if (debug) {
			Debug.Log ("PlayFab friends load failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		// Rolls back the local add from AddFriend by removing the captured instance.
		friends.Remove (friend);

		if (playFabAddFriendErrorCallback != null) {
			playFabAddFriendErrorCallback (error);
		}
	}

	/// <summary>
	/// Only the server is asked; the cache entry is kept, as RemoveFriendCallback notes.
	/// </summary>
	public void RemoveFriend(string aPlayFabId) {
		RemoveFriendRequest request = new RemoveFriendRequest ();
		request.FriendPlayFabId = aPlayFabId;

		PlayFabClientAPI.RemoveFriend (request, RemoveFriendCallback, RemoveFriendErrorCallback);
	}

	private void RemoveFriendCallback(RemoveFriendResult result){
		if (debug) {
			Debug.Log ("PlayFab remove friend was successful");
		}

		//Do not remove the friend from the list -- can be used as a map containing all playfab ids of people who have been friends

		if (playFabRemoveFriendCallback != null) {
			playFabRemoveFriendCallback (result);
		}
	}

	private void RemoveFriendErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("PlayFab remove friend failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabRemoveFriendErrorCallback != null) {
			playFabRemoveFriendErrorCallback (error);
		}
	}

	/// <summary>
	/// Linear scan that returns the first entry with a matching id, or null when none matches or
	/// the list is null.
	/// </summary>
	public FriendInfo GetFriendByIdFromCache(string aPlayFabId) {
		if (friends != null) {
			for (int i = 0; i < friends.Count; i++) {
				if (friends [i].FriendPlayFabId == aPlayFabId) {
					if (debug) {
						Debug.Log ("PlayFab friend found");
						Debug.Log(friends [i].FriendPlayFabId);
					}
					return friends [i];
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Returns the live list, so later adds, rollbacks and reloads show through to callers.
	/// </summary>
	public List<FriendInfo> GetFriendsFromCache() {
		return this.friends;
	}
		
	/// <summary>
	/// Start position and result count go straight into the request; any range checks are left to
	/// the server.
	/// </summary>
	public void GetFriendLeaderboard(string aStatisticName, int aStartPosition, int aMaxResultCount) {
		GetFriendLeaderboardRequest request = new GetFriendLeaderboardRequest ();
		request.StatisticName = aStatisticName;
		request.StartPosition = aStartPosition;
		request.MaxResultsCount = aMaxResultCount;

		PlayFabClientAPI.GetFriendLeaderboard (request, GetFriendLeaderboardCallback, GetFriendLeaderboardErrorCallback);
	}

	private void GetFriendLeaderboardCallback(GetLeaderboardResult result) {
		if (debug) {
			Debug.Log ("GetFriendLeaderboard was successful");
			for (int i = 0; i < result.Leaderboard.Count; i++) {
				Debug.Log (result.Leaderboard [i].Position);
				Debug.Log (result.Leaderboard [i].PlayFabId);
				Debug.Log (result.Leaderboard [i].DisplayName);
				Debug.Log (result.Leaderboard [i].StatValue);
			}
		}

		// Replaces the cached leaderboard with this page only, so a later call with another start
		// position overwrites the earlier page.
		friendLeaderboard = result.Leaderboard;

		if(playFabGetFriendLeaderboardCallback != null) {
			playFabGetFriendLeaderboardCallback (result);
		}
	}

	private void GetFriendLeaderboardErrorCallback(PlayFabError error) {
		if (debug) {
			Debug.Log ("GetFriendLeaderboard failed");
			Debug.Log (error.Error);
			Debug.Log (error.ErrorMessage);
		}

		if (playFabGetFriendLeaderboardErrorCallback != null) {
			playFabGetFriendLeaderboardErrorCallback (error);
		}
	}

	/// <summary>
	/// Returns null until GetFriendLeaderboard has succeeded once.
	/// </summary>
	public List<PlayerLeaderboardEntry> GetFriendLeaderboardFromCache() {
		return this.friendLeaderboard;
	}
}
