/*
 * Declares the delegate types the scripts use for their events, grouped by the class that raises
 * them; the types contain no logic. The animation, close and direction-swipe handlers take no
 * arguments, the tutorial handlers take the object involved, and the touch handlers take lists.
 * Most PlayFab calls come as a pair: a success handler that receives the request's result, and an
 * error handler that receives a PlayFabError.
 */
using System.Collections.Generic;
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;

// Handler types of the events the scripts raise, with the arguments their raisers pass.

// UIAnimationUtil
public delegate void uiAnimationUtilOnAnimationStartedHandler();
/// <summary>
/// Neither animation handler has arguments, so a listener cannot tell from the call alone which
/// object raised it.
/// </summary>
public delegate void uiAnimationUtilOnAnimationFinishedHandler();

// TutorialColliderUtil, WebTutorialContoller
public delegate void TutorialColliderUtilEnterHandler( GameObject aTutorialGameObject );
/// <summary>
/// Enter and exit both pass the tutorial GameObject that was entered or left.
/// </summary>
public delegate void TutorialColliderUtilExitHandler( GameObject aTutorialGameObject );
/// <summary>
/// A plain close notification with no arguments.
/// </summary>
public delegate void OnClosedDelegate();

// SwipeUtil
public delegate void swipeUpActionHandler();
public delegate void swipeDownActionHandler();
public delegate void swipeLeftActionHandler();
public delegate void swipeRightActionHandler();

// TouchControlUtil
public delegate void TouchControlUtilTapActionHandler( List< Vector2 > aStartPositionList );
/// <summary>
/// Drag, drag-end and swipe pass four lists, one entry per touch at matching indices. A tap passes
/// only the start positions.
/// </summary>
public delegate void TouchControlUtilDragMoveActionHandler( List< Vector2 > aStartPositionList, List< Vector2 > aCurrentPositionList, List< Vector2 > aVectorList, List< float > aDistanceList );
public delegate void TouchControlUtilDragEndActionHandler( List< Vector2 > aStartPositionList, List< Vector2 > aCurrentPositionList, List< Vector2 > aVectorList, List< float > aDistanceList );
public delegate void TouchControlUtilSwipeActionHandler( List< Vector2 > aStartPositionList, List< Vector2 > aCurrentPositionList, List< Vector2 > aVectorList, List< float > aDistanceList );
/// <summary>
/// The four direction swipes carry no data; the direction is given by which event fires.
/// </summary>
public delegate void TouchControlUtilSwipeUpActionHandler();
public delegate void TouchControlUtilSwipeDownActionHandler();
public delegate void TouchControlUtilSwipeLeftActionHandler();
public delegate void TouchControlUtilSwipeRightActionHandler();

// FacebookProfilePicture
public delegate void facebookProfilePictureOnUserProfilePictureArrivedHandler( string aUserId, string aPictureURL );
/// <summary>
/// Success passes the user id and the picture URL. Failure passes the user id and an error text, so
/// replies can be matched to requests by id.
/// </summary>
public delegate void facebookProfilePictureOnFailedToGetUserProfilePictureHandler( string aUserId, string anError );

// PlayFabUserMasterData, PlayFabService
public delegate void playFabMasterDataGetUserDataCallbackHandler( string aPlayFabId, GetUserDataResult result );
/// <summary>
/// This pair also passes the PlayFab id that was asked about, unlike the other PlayFab handlers.
/// </summary>
public delegate void playFabMasterDataGetUserDataErrorCallbackHandler( string aPlayFabId, PlayFabError error );
public delegate void playFabLoginWithFacebookCallbackHandler( LoginResult result );
public delegate void playFabLoginWithFacebookErrorCallbackHandler( PlayFabError error );
public delegate void playFabLinkFacebookAccountCallbackHandler( LinkFacebookAccountResult result );
public delegate void playFabLinkFacebookAccountErrorCallbackHandler( PlayFabError error );
public delegate void playFabGetAccountInfoCallbackHandler( GetAccountInfoResult result );
public delegate void playFabGetAccountInfoErrorCallbackHandler( PlayFabError error );
public delegate void playFabGetPlayFabIDsFromFacebookIDsCallbackHandler( GetPlayFabIDsFromFacebookIDsResult result );
public delegate void playFabGetPlayFabIDsFromFacebookIDsErrorCallbackHandler( PlayFabError error );
public delegate void playFabUpdateUserDataCallbackHandler( UpdateUserDataResult result );
public delegate void playFabUpdateUserDataErrorCallbackHandler( PlayFabError error );
/// <summary>
/// Takes a nested dictionary of UserDataRecord. Unlike its neighbours, it has no error handler
/// declared with it.
/// </summary>
public delegate void playFabGetUserDataListCallbackHandler( Dictionary< string, Dictionary< string, UserDataRecord > > aUserListData );
public delegate void playFabUpdatePlayerStatisticsCallbackHandler( UpdatePlayerStatisticsResult result );
public delegate void playFabUpdatePlayerStatisticsErrorCallbackHandler( PlayFabError error );
public delegate void playFabGetPlayerStatisticsCallbackHandler( GetPlayerStatisticsResult result );
public delegate void playFabGetPlayerStatisticsErrorCallbackHandler( PlayFabError error );
public delegate void playFabGetFriendsListCallbackHandler( GetFriendsListResult result );
public delegate void playFabGetFriendsListErrorCallbackHandler( PlayFabError error );
public delegate void playFabAddFriendCallbackHandler( AddFriendResult result );
public delegate void playFabAddFriendErrorCallbackHandler( PlayFabError error );
public delegate void playFabRemoveFriendCallbackHandler( RemoveFriendResult result );
public delegate void playFabRemoveFriendErrorCallbackHandler( PlayFabError error );
public delegate void playFabGetFriendLeaderboardCallbackHandler( GetLeaderboardResult result );
public delegate void playFabGetFriendLeaderboardErrorCallbackHandler( PlayFabError error );
