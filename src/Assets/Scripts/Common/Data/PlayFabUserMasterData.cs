/*
 * Fetches PlayFab user data for the stored userPlayFabId. It re-raises the success or error result
 * as instance events tagged with that id, so one handler can serve several users. Set
 * userPlayFabId and subscribe before calling GetUserData.
 */
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;

public class PlayFabUserMasterData
{
	public string userPlayFabId;

	public event playFabMasterDataGetUserDataCallbackHandler playFabMasterDataGetUserDataCallback;
	public event playFabMasterDataGetUserDataErrorCallbackHandler playFabMasterDataGetUserDataErrorCallback;
	
	public void GetUserData( List< string > aKeyList )
	{
		PlayFabClientAPI.GetUserData(
			new GetUserDataRequest()
			{
				PlayFabId = userPlayFabId,
				Keys = aKeyList
			},
			GetUserDataCallback,
			GetUserDataErrorCallback );
	}
	
	private void GetUserDataCallback( GetUserDataResult result )
	{
		if( playFabMasterDataGetUserDataCallback != null )
		{
			playFabMasterDataGetUserDataCallback.Invoke( userPlayFabId, result );
		}
	}
	
	private void GetUserDataErrorCallback( PlayFabError error )
	{
		if( playFabMasterDataGetUserDataErrorCallback != null )
		{
			playFabMasterDataGetUserDataErrorCallback.Invoke( userPlayFabId, error );
		}
	}
}
