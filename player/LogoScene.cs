/*
 * Builds the Logo scene: a LogoController object and a root MainGameManager whose children each
 * carry one service, set up the way inspector values would be. Accessories, the IAP product list
 * and the Available and New accessory lists are all sized from AccessoryNames, so adding a name
 * adds an accessory, a product "accessory_N" and a slot in both lists. PlayerData computes the XP
 * and attribute tables instead of storing them.
 */
using System;
using System.IO;
using UnityEngine;
using static Build;

// The Logo scene: LogoController, and MainGameManager with its services, kept alive across the load of InGame.
static class LogoScene
{
	/// <summary>
	/// The array index is the accessory id. Index 0, "None", is the free entry with no models and
	/// an empty IAP name; the 27 names give ids 0 to 26.
	/// </summary>
	public static readonly string[] AccessoryNames = { "None", "Cap", "Bow Tie", "Sunglasses", "Top Hat", "Crown", "Scarf", "Headphones", "Bandana",
		"Monocle", "Party Hat", "Flower", "Mustache", "Pirate Hat", "Helmet", "Beanie", "Cowboy Hat", "Tiara", "Goggles", "Bow", "Viking Helmet",
		"Chef Hat", "Wizard Hat", "Halo", "Antenna", "Propeller Cap", "Web Star" };

	// attribute bonus per accessory: [0] maximum energy, [1] swing power, [2] fly energy boost, [3] restoration rate, [4] auto target
	static int[] Bonus(int i)
	{
		int[] bonus = new int[5];
		// Each accessory raises exactly one attribute by 1 to 3 levels. The slot is i % 5 and the
		// amount is 1 + i % 3. For example, Crown (5) gives bonus[0] = 1 + 2 = 3, which is +3
		// maximum energy, while None (0) stays all zeros.
		if (i > 0) bonus[i % 5] = 1 + i % 3;
		return bonus;
	}

	public static void Create()
	{
		Obj("Logo", null).Add<LogoController>();

		GameObject manager = Obj("MainGameManager", null);
		manager.Add<MainGameManager>();
		Sound(manager, "MenuMusic", "Audio_Ambient", "ClickAudio1", "ClickAudio2", "Swoosh", "Cheering", "Bleep_Fly", "Bleep_XP", "LevelUpSound");
		Transform m = manager.transform;

		Obj("GameService", m).Add<GameService>();
		Obj("AudioService", m).Add<AudioService>();
		Obj("SpiderService", m).Add<SpiderService>(s =>
		{
			// Only spider 0 starts unlocked, holding 1, the ITEM_STATUS.USED value. There is one
			// slot per spider prefab, 0 to 4.
			s.activeSpiders = new[] { 1, 0, 0, 0, 0 };
			s.friendlySpiderExtraFlies = 2;
			s.challengeSpiderExtraRestoration = 30f;
			s.catchySpiderExtraCatchInPerc = 30;
		});

		Transform languages = Obj("LanguageService", m).Add<LanguageService>().transform;
		foreach (string language in new[] { "English", "German" })
			Obj(language, languages).Add<UITextLoaderMasterData>(t => t.importFilePath = Path.Combine(AppContext.BaseDirectory, "Languages", language + ".txt"));

		AccessoriesService accessoriesService = Obj("AccessoriesService", m).Add<AccessoriesService>();
		accessoriesService.accessories = new AccessorieMasterData[AccessoryNames.Length];
		for (int i = 0; i < AccessoryNames.Length; i++)
		{
			int index = i;
			// Accessory objects sit on the Spider layer. Every accessory except None gets blank
			// menu and in-game models built as assets.
			accessoriesService.accessories[i] = Obj("Accessory" + i, accessoriesService.transform, LayerMask.NameToLayer("Spider")).Add<AccessorieMasterData>(a =>
			{
				a.itemName = AccessoryNames[index];
				a.attributeBonus = Bonus(index);
				a.picture = Art(AccessoryNames[index]);
				a.IapName = index == 0 ? "" : "accessory_" + index;
				if (index > 0)
				{
					a.menuModel = Prefabs.Model(AccessoryNames[index] + " (menu)");
					a.inGameModel = Prefabs.Model(AccessoryNames[index] + " (in game)");
				}
			});
		}

		PlayerData(Obj("PlayerDataService", m));

		Obj("IAPService", m).Add<IAPService>(s =>
		{
			// Three fixed products come first, followed by one per paid accessory: 3 + 27 − 1 = 29
			// entries. accessory_i sits at index 2 + i, so accessory_1 is at 3 and accessory_26 is
			// at 28.
			string[] products = new string[3 + AccessoryNames.Length - 1];
			products[0] = "no_ad"; products[1] = "xp_booster"; products[2] = "xp_pack";
			for (int i = 1; i < AccessoryNames.Length; i++) products[2 + i] = "accessory_" + i;
			s.nonconsProducts = products;
		});

		Transform ads = Obj("AdService", m).Add<AdService>(a =>
		{
			a.chartboostInterstitialAd = a.chartboostRewaredVideoAd = a.admobInterstitialAd = a.unityVideoInterstitials = true;
		}).transform;
		Obj("ChartboostService", ads).Add<ChartboostService>();
		Obj("AdMobService", ads).Add<AdMobService>(a => a.interstitialAdUnitId = "ca-app-pub-3940256099942544/1033173712");
		Obj("UnityAdsService", ads).Add<UnityAdsService>();
		Obj("SpiderAdsService", ads).Add<SpiderAdsService>();

		Obj("PlayFabService", m).Add<PlayFabService>(p => p.titleId = "5P1D");
		Transform leaderboards = Obj("LeaderboardService", m).Add<LeaderboardService>().transform;
		Obj("GooglePlayService", leaderboards).Add<GooglePlayService>(g =>
		{
			g.leaderboardId = "CgkIspider_distance";
			g.playServicesUrl = "market://details?id=com.google.android.play.games";
		});
		Obj("FacebookService", leaderboards).Add<FacebookService>();
	}

	static void PlayerData(GameObject g)
	{
		Transform t = g.transform;
		float[] xpLevels = new float[30];
		// Level i needs 500·i² XP. Index 1 is 500, index 2 is 2000, and index 29 is 420500, which
		// also becomes the maximum value.
		for (int i = 0; i < xpLevels.Length; i++) xpLevels[i] = 500f * i * i;
		Obj("XP_and_Level", t).Add<ValueLevelAttributeUtil>(v => { v.levels = xpLevels; v.maximumValue = xpLevels[xpLevels.Length - 1]; });

		Attribute(t, "AutoTarget", 1f, 3.6f);
		Attribute(t, "SwingPower", 40f, 105f);
		Attribute(t, "MaximumEnergy", 3f, 16f);
		Attribute(t, "RestorationRate", 10f, 75f);
		Attribute(t, "FlyEnergyBoost", 1f, 4.25f);

		// Four XP thresholds here and four reward amounts on the next line, kept in matching
		// order.
		Obj("xpRewardLevelPerXPAmount", t).Add<ValueLevelAttributeUtil>(v => { v.levels = new[] { 0f, 8000f, 50000f, 200000f }; v.maximumValue = 10000000f; });
		Obj("xpRewardAmountPerLevel", t).Add<LevelValueAttributeUtil>(v => { v.levels = new[] { 500f, 1000f, 2000f, 5000f }; v.initialLevel = 1; });

		Transform accessories = Obj("Accessories", t).transform;
		// Both lists hold one int per accessory id, and only accessory 0 is marked at the start.
		Obj("Available", accessories).Add<AcceesoryListMasterData>(a => { a.accessories = new int[AccessoryNames.Length]; a.accessories[0] = 1; });
		Obj("New", accessories).Add<AcceesoryListMasterData>(a => { a.accessories = new int[AccessoryNames.Length]; a.accessories[0] = 1; });

		float[] milestones = { 100, 250, 500, 1000, 1500, 2000, 3000, 5000 };
		// Each milestone distance goes into x, with y left at 0.
		Obj("Milestones", t).Add<MilestoneMasterData>(d => d.milestones = Array.ConvertAll(milestones, x => new Vector2(x, 0)));

		g.Add<PlayerDataService>(p =>
		{
			p.webMaxLength = 25f;
			p.webExpansionSpeed = 100f;
			p.swingEnergyDrainRatio = 0.5f;
			p.flySpawnQuantity = 1f;
			p.nextRewardVideoInMinutes = 10f;
			p.nextAdInMinutes = 3f;
		});
	}

	// an upgrade attribute: levels 1..11 plus up to 3 accessory bonus levels
	static void Attribute(Transform parent, string name, float minimum, float maximum)
	{
		Obj(name, parent).Add<LevelValueAttributeUtil>(a =>
		{
			// The 14 slots are the 11 upgrade levels plus 3 extra, 3 being the largest bonus that
			// Bonus assigns.
			a.levels = new float[14];
			a.linearLevels = true;
			a.minimumValue = minimum;
			a.maximumValue = maximum;
			a.initialLevel = 1;
		});
	}
}
