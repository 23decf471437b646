// Stand-ins for Unity's service APIs the game calls: Social (UnityEngine.SocialPlatforms, the in-memory
// local platform Unity itself uses in the editor), Analytics (UnityEngine.Analytics, events recorded and
// printed), Unity Ads (UnityEngine.Advertisements) and Unity IAP (UnityEngine.Purchasing, a store that
// answers unpaid: nothing is owned or bought unless a test's own call buys it through FakeStore.Purchase).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SocialPlatforms
{
	public interface IUserProfile { string userName { get; } string id { get; } }
	public interface ILocalUser : IUserProfile { void Authenticate(Action<bool> callback); bool authenticated { get; } }
	public interface IScore { string leaderboardID { get; } long value { get; } string formattedValue { get; } string userID { get; } int rank { get; } }
	public interface ILeaderboard { string id { get; set; } void LoadScores(Action<bool> callback); IScore localUserScore { get; } IScore[] scores { get; } }

	// The editor's local platform: one local user, the scores reported to it and the users a test adds.
	// Without a network connection sign-in and loading fail.
	public class Local
	{
		internal class User : ILocalUser
		{
			public string userName { get; set; }
			public string id { get; set; }
			public bool authenticated { get; set; }
			public void Authenticate(Action<bool> callback) { authenticated = Online; callback(authenticated); }
		}

		internal class Score : IScore
		{
			public string leaderboardID { get; set; }
			public long value { get; set; }
			public string formattedValue => value.ToString();
			public string userID { get; set; }
			public int rank { get; set; }
		}

		internal class Leaderboard : ILeaderboard
		{
			public string id { get; set; }
			public IScore localUserScore { get; private set; }
			public IScore[] scores { get; private set; }
			public void LoadScores(Action<bool> callback)
			{
				if (!Online) { callback(false); return; }
				scores = Ranked(id);
				localUserScore = scores.FirstOrDefault(s => s.userID == localUser.id);
				callback(true);
			}
		}

		internal static User localUser = new User { id = "1000", userName = "Lerpz" };
		static readonly List<User> users = new List<User>();
		static readonly Dictionary<string, Dictionary<string, long>> boards = new Dictionary<string, Dictionary<string, long>>();

		static bool Online => Application.internetReachability != NetworkReachability.NotReachable;

		public static void AddScore(string board, string userId, string userName, long value)
		{
			if (userId != localUser.id && !users.Any(u => u.id == userId)) users.Add(new User { id = userId, userName = userName });
			if (!boards.ContainsKey(board)) boards[board] = new Dictionary<string, long>();
			long old;
			if (!boards[board].TryGetValue(userId, out old) || value > old) boards[board][userId] = value;
		}

		static IScore[] Ranked(string board)
		{
			if (!boards.ContainsKey(board)) return new IScore[0];
			int rank = 0;
			return boards[board].OrderByDescending(s => s.Value).Select(s => (IScore)new Score { leaderboardID = board, userID = s.Key, value = s.Value, rank = ++rank }).ToArray();
		}

		internal static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (!Online || !localUser.authenticated) { callback(false); return; }
			AddScore(board, localUser.id, localUser.userName, score);
			callback(true);
		}

		internal static void LoadUsers(string[] ids, Action<IUserProfile[]> callback)
		{
			if (!Online) { callback(new IUserProfile[0]); return; }
			callback(ids.Select(i => i == localUser.id ? localUser : (IUserProfile)users.FirstOrDefault(u => u.id == i)).Where(u => u != null).ToArray());
		}

		internal static void Reset() { localUser = new User { id = "1000", userName = "Lerpz" }; users.Clear(); boards.Clear(); }
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ILocalUser localUser => Local.localUser;
		public static void ReportScore(long score, string board, Action<bool> callback) => Local.ReportScore(score, board, callback);
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) => Local.LoadUsers(userIDs, callback);
		public static ILeaderboard CreateLeaderboard() => new Local.Leaderboard();
	}
}

namespace UnityEngine.Analytics
{
	/// <summary>
	/// Ok is the only value here, and CustomEvent always returns it, unlike Unity Analytics, whose
	/// AnalyticsResult also has failure values such as NotInitialized or TooManyItems.
	/// </summary>
	public enum AnalyticsResult { Ok }

	public static class Analytics
	{
		public static readonly List<string> events = new List<string>();
		public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			events.Add(customEventName);
			PlayerLoop.Print("analytics", customEventName + " {" + string.Join(", ", eventData.Select(d => d.Key + ": " + d.Value)) + "}");
			return AnalyticsResult.Ok;
		}
		internal static void Reset() => events.Clear();
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }
	public class ShowOptions { public Action<ShowResult> resultCallback; }

	// Unity Ads: a placement is ready while the network, reached, has an ad to fill it; the viewer watches it
	// to the end unless viewerSkips is set.
	public static class Advertisement
	{
		public static bool hasFill = true;
		public static bool viewerSkips;
		/// <summary>
		/// placementId is ignored, so every placement is ready or not ready together, unlike Unity
		/// Ads, where readiness is per placement.
		/// </summary>
		public static bool IsReady(string placementId) => hasFill && Application.internetReachability != NetworkReachability.NotReachable;
		public static void Show(string placementId, ShowOptions options)
		{
			ShowResult result = !IsReady(placementId) ? ShowResult.Failed : viewerSkips ? ShowResult.Skipped : ShowResult.Finished;
			PlayerLoop.Print("ad", "Unity Ads " + placementId + ": " + result);
			// The callback runs before Show returns, unlike Unity Ads, which reports the result
			// only after the ad has been shown.
			if (options != null && options.resultCallback != null) options.resultCallback(result);
		}
		internal static void Reset() { hasFill = true; viewerSkips = false; }
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { Consumable, NonConsumable, Subscription }
	public enum PurchaseProcessingResult { Complete, Pending }

	public class ProductDefinition { public string id { get; internal set; } public ProductType type { get; internal set; } }
	public class Product { public ProductDefinition definition { get; internal set; } public bool hasReceipt { get; internal set; } }
	public class ProductCollection { public Product[] all { get; internal set; } }
	public class PurchaseEventArgs { public Product purchasedProduct { get; internal set; } }

	public interface IStoreController { ProductCollection products { get; } }
	/// <summary>
	/// Initialization always succeeds and OnInitialized is called before Initialize returns, so
	/// this listener has no failure callbacks, unlike Unity IAP, whose IStoreListener also has
	/// OnInitializeFailed and OnPurchaseFailed.
	/// </summary>
	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
	}

	public class StandardPurchasingModule { public static StandardPurchasingModule Instance() => new StandardPurchasingModule(); }

	public class ConfigurationBuilder
	{
		internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();
		public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition { id = id, type = type }); return this; }
	}

	public static class UnityPurchasing
	{
		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) => FakeStore.Initialize(listener, builder);
	}

	// The store this machine has: it answers unpaid. Only Purchase, called by a test, buys a product.
	public static class FakeStore
	{
		class Controller : IStoreController { public ProductCollection products { get; set; } }
		static readonly HashSet<string> receipts = new HashSet<string>();
		static IStoreListener listener;
		static Controller controller;

		internal static void Initialize(IStoreListener storeListener, ConfigurationBuilder builder)
		{
			listener = storeListener;
			controller = new Controller { products = new ProductCollection { all = builder.products.Select(d => new Product { definition = d, hasReceipt = receipts.Contains(d.id) }).ToArray() } };
			listener.OnInitialized(controller);
		}

		public static void Purchase(string productId)
		{
			receipts.Add(productId);
			if (controller == null) return;
			Product product = controller.products.all.FirstOrDefault(p => p.definition.id == productId);
			if (product == null) return;
			product.hasReceipt = true;
			// The returned PurchaseProcessingResult is ignored, so Pending leaves nothing
			// unconfirmed, unlike Unity IAP.
			listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
		}

		internal static void Reset() { listener = null; controller = null; }
		public static void ForgetPurchases() => receipts.Clear();
	}
}
