/*
 * Asks the Facebook Graph API for a user's profile picture URL and reports the outcome through two
 * static events carrying the user id. FetchUserProfilePicture creates one instance per request and
 * keeps it in a static list while FB.API is pending. The instance's own callback is passed, so the
 * reply knows which id it belongs to. That callback raises the failure or arrival event and then
 * drops every listed instance with that id.
 */
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookProfilePicture
{
	public string id;

	public static event facebookProfilePictureOnUserProfilePictureArrivedHandler facebookProfilePictureOnUserProfilePictureArrived;
	public static event facebookProfilePictureOnFailedToGetUserProfilePictureHandler facebookProfilePictureOnFailedToGetUserProfilePicture;
	/// <summary>
	/// Keeps each pending request object referenced until its callback runs.
	/// </summary>
	private static List< FacebookProfilePicture > instanceTable = new List< FacebookProfilePicture >();

	public static void FetchUserProfilePicture( string userId, UnityEngine.Vector2 profilePictureDimensions )
	{
		// With redirect=false the Graph API answers with JSON whose data.url holds the link,
		// rather than redirecting to the image. A size of (100, 100) gives width=100&height=100.
		string query = userId + @"/picture?width=" + profilePictureDimensions.x + @"&height=" + profilePictureDimensions.y + @"&redirect=false";


		FacebookProfilePicture fpp = new FacebookProfilePicture();
		fpp.id = userId;
		instanceTable.Add( fpp );

		FB.API( query, HttpMethod.GET, fpp.UserProfilePictureCallback, new Dictionary< string, string >() );
	}

	private void UserProfilePictureCallback( IGraphResult result )
	{
		if( result.Error != null )
		{			
			if( facebookProfilePictureOnFailedToGetUserProfilePicture != null )
			{
				facebookProfilePictureOnFailedToGetUserProfilePicture.Invoke( id, result.Error );
			}
		}
		else
		{		
			// The casts assume the reply has a data object containing a url string.
			IDictionary< string, object > data = ( IDictionary< string, object > )( result.ResultDictionary )[ "data" ];
			string pictureURL = (string)data[ "url" ];

			if( facebookProfilePictureOnUserProfilePictureArrived != null )
			{
				facebookProfilePictureOnUserProfilePictureArrived.Invoke( id, pictureURL );
			}
		}

		RemoveInstanceFromTable( id );
	}
	
	/// <summary>
	/// Walks backwards so that RemoveAt does not skip entries. Every entry with the id is removed,
	/// so two pending requests for one user both leave the list when the first answer arrives.
	/// </summary>
	public static void RemoveInstanceFromTable( string aUserId )
	{
		for( int i = instanceTable.Count - 1; i >= 0; i-- )
		{
			if( instanceTable[ i ].id == aUserId )
			{
				instanceTable[ i ] = null;
				instanceTable.RemoveAt( i );
			}
		}
	}
}
