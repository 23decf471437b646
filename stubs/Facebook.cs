// Stand-in for the Facebook SDK for Unity (Facebook.Unity): one local user who can sign in, and the friends a
// test or the host adds, served by FB.API for "me", "me/friends" and "<id>/picture". Without a network
// connection sign-in and queries fail.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void FacebookDelegate<T>(T result) where T : IResult;
	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult { string Error { get; } IDictionary<string, object> ResultDictionary { get; } bool Cancelled { get; } }
	public interface IGraphResult : IResult { }
	public interface ILoginResult : IResult { AccessToken AccessToken { get; } }

	class Result : IGraphResult, ILoginResult
	{
		public string Error { get; set; }
		public IDictionary<string, object> ResultDictionary { get; set; }
		/// <summary>
		/// Always false here, whereas the SDK sets it when the user cancels the login dialog.
		/// </summary>
		public bool Cancelled => false;
		public AccessToken AccessToken { get; set; }
	}

	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }
		public string TokenString { get; internal set; }
		public string UserId { get; internal set; }
	}

	public static class FB
	{
		class Person { public string id, first_name, last_name; }
		static Person user = new Person { id = "100001", first_name = "Lerpz", last_name = "Local" };
		static readonly List<Person> friends = new List<Person>();

		public static bool IsInitialized { get; private set; }
		public static bool IsLoggedIn => AccessToken.CurrentAccessToken != null;

		public static void AddFriend(string id, string firstName, string lastName) => friends.Add(new Person { id = id, first_name = firstName, last_name = lastName });
		public static string TokenFor(string userId) => "token-" + userId;
		public static string LocalUserId => user.id;

		// Which user a token was given to (the PlayFab stand-in asks, as PlayFab asks Facebook).
		internal static string UserOfToken(string token)
		{
			foreach (Person p in friends.Concat(new[] { user })) if (TokenFor(p.id) == token) return p.id;
			return null;
		}

		static bool Online => Application.internetReachability != NetworkReachability.NotReachable;

		public static void Init(InitDelegate onInitComplete = null)
		{
			IsInitialized = true;
			// The callback runs at once inside Init, whereas the SDK calls it later, when
			// initialization has finished.
			if (onInitComplete != null) onInitComplete();
		}

		public static void LogInWithReadPermissions(IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
		{
			// The permissions are ignored and sign-in needs no user action, whereas the SDK shows
			// a login dialog asking for them.
			Result result = new Result();
			if (!IsInitialized || !Online) result.Error = "Could not connect to Facebook";
			else result.AccessToken = AccessToken.CurrentAccessToken = new AccessToken { TokenString = TokenFor(user.id), UserId = user.id };
			if (callback != null) callback(result);
		}

		public static void LogOut() { AccessToken.CurrentAccessToken = null; }

		static Dictionary<string, object> Describe(Person p) => new Dictionary<string, object>
		{
			{ "id", p.id }, { "name", p.first_name + " " + p.last_name }, { "first_name", p.first_name }, { "last_name", p.last_name }
		};

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, IDictionary<string, string> formData = null)
		{
			Result result = new Result();
			string path = query.Split('?')[0];
			if (!IsLoggedIn || !Online) result.Error = "An active access token must be used to query information about the current user.";
			else if (path == "me") result.ResultDictionary = Describe(user);
			else if (path == "me/friends") result.ResultDictionary = new Dictionary<string, object> { { "data", friends.Select(f => (object)Describe(f)).ToList() } };
			else if (path.EndsWith("/picture")) result.ResultDictionary = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", "https://graph.facebook.com/" + query } } } };
			else result.Error = "Unknown path components: /" + path;
			if (callback != null) callback(result);
		}

		internal static void Reset()
		{
			IsInitialized = false;
			AccessToken.CurrentAccessToken = null;
			user = new Person { id = "100001", first_name = "Lerpz", last_name = "Local" };
			friends.Clear();
		}
	}
}
