/*
 * Builds the InGame scene in code in a single Create call: a root holding SceneManager_InGame, a
 * World subtree with the cameras, click collider, mower, pools, spawners, tutorial and intro
 * objects, and a Canvas holding every screen. Create makes the world objects first, then the
 * round's InGameController, then each menu screen through the private helpers. Each built piece is
 * handed to the scene manager and controllers by setting their public fields. The helpers read the
 * static menuCamera field, so Create assigns it before it builds any screen. Buttons are wired
 * straight to handler methods on the controller of their own screen.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Build;

// The InGame scene: SceneManager_InGame with the world (camera, spider parent, click collider, mower,
// spawners, pools, tutorial objects) and every screen, buttons wired to the handlers the scripts offer.
static class InGameScene
{
	/// <summary>
	/// Shared by every screen controller as its mainMenuCameraAnimator. It is null until Create
	/// sets it, so a screen helper called before that point would hand its controller null.
	/// </summary>
	static Animator menuCamera;

	/// <summary>
	/// Each call makes a new parentless root, so calling it twice gives two scene managers.
	/// Controllers must exist before the buttons that point at their methods, which fixes the order
	/// of the steps below.
	/// </summary>
	public static void Create()
	{
		// A null parent leaves the root at the top level of the scene.
		GameObject root = Obj("SceneManager_InGame", null);
		SceneManager_InGame scene = root.Add<SceneManager_InGame>();

		Transform world = Obj("World", root.transform).transform;
		// The camera sits at z = -550; the controller's mainCameraOffset further down also uses z
		// = -550, so following keeps that depth.
		GameObject camera = Obj("Main Camera", world, new Vector3(0, 0, -550));
		camera.tag = "MainCamera";
		camera.Add<Camera>();
		// As a child of the main camera, the UI camera moves with it.
		Obj("UI Camera", camera.transform).Add<Camera>();
		GameObject menuCameraObject = Obj("MenuCamera", world);
		// Stored in the static field here, before any helper that reads it runs.
		menuCamera = menuCameraObject.Add<Animator>();
		Obj("EventSystem", world).Add<EventSystem>();
		Transform globalObjects = Obj("Global_GameObjects", world).transform;

		GameObject clickCollider = Obj("MouseClickCollider", globalObjects, new Vector3(0, 100, 0));
		// In Unity, trigger events need a Rigidbody on one of the two colliders; kinematic with no
		// gravity keeps physics from moving this one.
		clickCollider.Add<Rigidbody>(r => { r.isKinematic = true; r.useGravity = false; });
		// direction 2 lays the capsule along the Z axis, so its height of 20 spans z from -10 to
		// 10 around the collider's position.
		clickCollider.Add<CapsuleCollider>(c => { c.isTrigger = true; c.direction = 2; c.height = 20f; });
		clickCollider.Add<MouseClickTriggering>();

		// the mower's box reaches from fallDieY to the grass tips: where the spider plays
		GameObject mowerObject = Obj("LawnMower", globalObjects, LayerMask.NameToLayer("LawnMower"));
		mowerObject.Add<Rigidbody>(r => { r.isKinematic = true; r.useGravity = false; });
		// The centre y of -2.5 with a height of 25 gives y from -15 to 10, matching fallDieY = -15
		// set below. The x width is only 0.4, and z runs from -10 to 10.
		mowerObject.Add<BoxCollider>(c => { c.isTrigger = true; c.center = new Vector3(2f, -2.5f, 0); c.size = new Vector3(0.4f, 25f, 20f); });
		// Adds one AudioSource per clip name, three in all, in the order given.
		Sound(mowerObject, "MowerAudio1", "MowerAudio2", "MowerAudio3");
		Mower mower = mowerObject.Add<Mower>(m => { m.mowerMinSpeed = 3f; m.mowerMaxSpeed = 12f; m.mowerSpeedRatio = 0.3f; m.mowerStartDelayTime = 2f; });

		Transform pools = Obj("Pools", globalObjects).transform;
		Obj("FlyPool", pools).Add<DynamicObjectsManager>(p => p.prefab = Prefabs.Fly);
		Obj("GrassPool", pools).Add<DynamicObjectsManager>(p => p.prefab = Prefabs.Grass);
		// One pool per grass layer prefab, named after it, e.g. a prefab "X" gives "XPool". The
		// foreach variable is fresh on each pass, so each lambda keeps its own prefab.
		foreach (GameObject layer in Prefabs.GrassLayers) Obj(layer.name + "Pool", pools).Add<DynamicObjectsManager>(p => p.prefab = layer);

		Transform spawner = Obj("Spawner", globalObjects).transform;
		GameObject grassSpawner = Obj("GrassSpawner", spawner);
		// The same GrassListMasterData instance is given to the mower and to the grass spawner
		// routine, so both work on one list.
		GrassListMasterData grassList = Obj("GrassList", grassSpawner.transform).Add<GrassListMasterData>(g =>
		{
			g.pooledGrassPrefab = Prefabs.Grass;
			g.minGrassSpawnRadius = 4f;
			g.mower = mower;
		});
		// Mower and grass list point at each other; both links are set here, after both objects
		// exist.
		mower.grassListMasterData = grassList;
		grassSpawner.Add<GrasSpawnerRoutine>(g =>
		{
			g.grassListMasterData = grassList;
			g.grassPrefab = Prefabs.Grass.transform;
			// The grass spawner routine gets the same minGrassSpawnRadius of 4 as the grass list.
			g.spawnWindow = 30f; g.spawnIteration = 40; g.minGrassSpawnRadius = 4f;
			g.maxHeight = 1f; g.maxDeptht = -1f; g.spawnZMinCoordinate = -2f; g.spawnZMaxCoordinate = 2f;
			g.minZGrassRotation = -15f; g.maxZGrassRotation = 15f;
			g.minGrassCount = 2; g.maxGrassCount = 3; g.maxTryCount = 30;
			g.checkWindowForward = 60f; g.checkWindowBackward = 40f; g.checkRate = 0.2f;
			// The tutorial grass at (52, 6) lies 10 units below TutorialHand1, which Tutorial
			// places at (52, 16).
			g.firstGrassCoord = new Vector2(38f, 0f); g.tutorialGrassCoord = new Vector2(52f, 6f);
		});
		Obj("FlySpawner", spawner).Add<FlySpawnerRoutine>(f =>
		{
			f.flyPrefab = Prefabs.Fly.transform;
			f.triggerDistance = 40f; f.spawnWindow = 25f; f.minFlySpawnRadius = 3f;
			f.maxHeight = 16f; f.maxDeptht = 7f; f.minFlyCount = 1; f.maxFlyCount = 2; f.maxTryCount = 20;
			f.firstFlyCoord = new Vector2(45f, 13f);
		});
		Obj("GrassLayerSpawner", spawner).Add<GrassLayerSpawnerRoutine>(g =>
		{
			// Reads GrassLayers[0] to [2], so Prefabs.GrassLayers needs at least three entries or
			// this throws IndexOutOfRangeException.
			g.spawnerPrefab1 = Prefabs.GrassLayers[0].transform; g.spawnerPrefab2 = Prefabs.GrassLayers[1].transform; g.spawnerPrefab3 = Prefabs.GrassLayers[2].transform;
			g.triggerDistance = 60f; g.spawnStartXCoordinate = -20f; g.spawnYCoordinate = -1f; g.spawnZCoordinate = 3f;
		});
		Transform tiles = Obj("BGTiles", globalObjects).transform;
		Obj("BGTileSpawner", spawner).Add<BGTileSpawnerRoutine>(b =>
		{
			b.parentGameObject = tiles;
			// A chained assignment: all four tile prefab fields receive the same BGTile transform.
			b.PrefabBGTile1 = b.PrefabBGTile2 = b.PrefabBGTile3 = b.PrefabBGTile4 = Prefabs.BGTile.transform;
			b.triggerDistance = 80f; b.spawnStartXCoordinate = -40f; b.spawnYCoordinate = -5f; b.spawnZCoordinate = 60f; b.spawnedStartBGTileCount = 4;
		});

		// Returned inactive; the controller receives the group as tutorialObjects.
		GameObject tutorial = Tutorial(globalObjects);
		GameObject intro = Obj("IntroAnimation", world);
		GameObject introSpider = Obj("IntroSpider", intro.transform);
		introSpider.Add<Animator>();
		Sound(introSpider, "IntroSound");
		Obj("IntroMower", intro.transform).Add<Animator>();

		// Sized to the screen at the moment Create runs, e.g. 1920×1080, and centred at (960,
		// 540). The float division keeps odd widths exact. UnityEngine.Screen is written out
		// because Build.Screen, brought in by using static, shares the name.
		RectTransform canvas = UI("Canvas", root.transform, new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height));
		canvas.localPosition = new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0);
		canvas.gameObject.Add<Canvas>();
		Transform c = canvas;

		// the round
		GameObject inGame = Panel("InGame", c, false);
		// The music source sits on the InGame panel itself, next to its controller.
		Sound(inGame, "InGame_Music");
		InGameController controller = inGame.Add<InGameController>();
		scene.inGame = inGame;
		scene.inGameController = controller;
		// Added as the first child and then stretched over the whole panel, replacing Btn's 160×60
		// default. Later siblings draw above it and get clicks before it.
		Btn("TouchArea", inGame.transform, controller.OnClick, null, null, null).transform.SetAsStretched();
		GameObject menuButton = Btn("InGameMenuButton", inGame.transform, controller.OnIngameMenuButtonPressed, null, new Vector2(-580, 300), new Vector2(100, 100)).gameObject;
		// The achievement message starts hidden; the controller reaches it through
		// achivementMessage.
		GameObject achievement = Screen("AchivementMessage", inGame.transform, false);
		Transform achievementPanel = Panel("Panel", achievement.transform).transform;
		Variants("TD_CongratMessage", achievementPanel);
		Transform achievementAccessory = Panel("Accessory", achievementPanel).transform;
		Picture("PropImage", UI("ImageContainer", achievementAccessory, new Vector2(100, 100)));
		Label("PropName", achievementAccessory);
		Variants("TD_Milestone", achievementAccessory);

		// Both end screens come from the same helper and differ only in name.
		EndScreenController promo = EndScreen("EndScreenPromo", c, controller);
		EndScreenController noAd = EndScreen("EndScreenNoAd", c, controller);
		// A chained assignment: the endScreenController field on both screens points to the NoAd
		// controller.
		promo.endScreenController = noAd.endScreenController = noAd;
		scene.endScreenPromo = promo.gameObject;
		scene.endScreenNoAd = noAd.gameObject;

		controller.endScreenPromoController = promo;
		controller.endScreenNoAdController = noAd;
		controller.achivementMessage = achievement.transform;
		controller.spawner = spawner;
		controller.mouseClickCollider = clickCollider.transform;
		controller.mower = mower;
		mower.inGameController = controller;
		// Positions and offsets are world units, unlike the pixel values used on the canvas.
		controller.spiderSpawnPosition = new Vector3(30f, 5f, 0);
		controller.mainCamera = camera.transform;
		controller.mainCameraOffset = new Vector3(-8f, -2f, -550f);
		controller.mainCameraFollowingFactor = 0.05f;
		// Three values from this setup sit in one order: fallMinY -8 above fallDieY -15, and -15
		// is also where the mower box's bottom edge sits.
		controller.fallMinY = -8f; controller.fallAudioRepeatTime = 2f; controller.fallDieY = -15f;
		controller.distanceText = Label("Distance", inGame.transform, "", new Vector2(0, 320));
		controller.energyText = Label("Energy", inGame.transform, "", new Vector2(400, 320));
		controller.maximumEnergyText = Label("MaximumEnergy", inGame.transform, "", new Vector2(400, 290));
		controller.inGameMenuButton = menuButton;
		// Trembling starts at a distance of 12 and is strongest at 3, so the start value is the
		// larger one.
		controller.tremblingStartDistance = 12f; controller.tremblingStrongestDistance = 3f;
		controller.scaredTriggerDistance = 10f; controller.scaredAudioRepeatTime = 3f;
		controller.mainMenuCameraAnimator = menuCamera;
		controller.tutorialObjects = tutorial;
		controller.tutorialFlyPrefab = Prefabs.TutorialFly;
		controller.tutorialFlyOffset = new Vector3(5f, 2f, 0);
		controller.tutorialText2Offset = new Vector3(0, 4f, 0);
		controller.tutorialText3Offset = new Vector3(0, 4f, 0);

		// the pause menu
		GameObject pause = Panel("InGameMenu", c, false);
		// The Image gives the pause panel a background for its buttons to sit on.
		pause.Add<Image>();
		InGameMenuController pauseMenu = pause.Add<InGameMenuController>();
		pauseMenu.inGameController = controller;
		pauseMenu.mainMenuCameraAnimator = menuCamera;
		// Each key passed to Btn becomes a child label named by that key.
		Btn("Continue", pause.transform, pauseMenu.OnContinueButtonPressed, "T10");
		Btn("Restart", pause.transform, pauseMenu.OnRestartButtonPressed, "T11");
		Btn("MainMenu", pause.transform, pauseMenu.OnMainMenuButtonPressed, "T9");
		Btn("Tutorial", pause.transform, pauseMenu.OnTutorialButtonPressed, "T14");
		// Mute and unmute buttons are built side by side and share one key. The controller holds
		// each as a GameObject.
		pauseMenu.soundMuteButton = Btn("SoundMute", pause.transform, pauseMenu.OnSoundMute, "T12").gameObject;
		pauseMenu.soundUnMuteButton = Btn("SoundUnMute", pause.transform, pauseMenu.OnSoundUnMute, "T12").gameObject;
		pauseMenu.musicMuteButton = Btn("MusicMute", pause.transform, pauseMenu.OnMusicMute, "T13").gameObject;
		pauseMenu.musicUnMuteButton = Btn("MusicUnMute", pause.transform, pauseMenu.OnMusicUnMute, "T13").gameObject;
		scene.inGameMenu = pause;

		// the main menu
		GameObject main = Screen("MainMenu", c, true);
		// The init lambda runs right after AddComponent, so these fields are set before the
		// buttons below reach mainMenu's methods. MainMenu is the only Canvas screen built active.
		MainMenuController mainMenu = main.Add<MainMenuController>(m =>
		{
			m.inGameController = controller;
			m.introAnimation = intro;
			m.mainMenuCameraAnimator = menuCamera;
			// Link targets for the two social buttons added below, which pass no language key.
			m.facebookUrl = "https://www.facebook.com/spiderswing";
			m.twitterUrl = "https://twitter.com/spiderswing";
		});
		scene.mainMenu = main;
		Key("T50", main.transform);
		Btn("Play", main.transform, mainMenu.OnPlayClick, "T1");
		Btn("WatchTutorial", main.transform, mainMenu.OnWatchTutorial, "T2");
		Btn("Leaderboard", main.transform, mainMenu.OnLeaderBoardClick, "T3");
		Btn("Upgrade", main.transform, mainMenu.OnUpgradeClick, "T4");
		Btn("SpiderShop", main.transform, mainMenu.OnSpiderShopClick, "T5");
		Btn("Accessories", main.transform, mainMenu.OnSpiderAccessoriesClick, "T6");
		// Let adds an "Attention" label showing "!" under the SpiderSelector button and returns
		// that button's transform.
		Btn("SpiderSelector", main.transform, mainMenu.OnSpiderSelectorClick, "T7").transform.Let(t => Label("Attention", t, "!"));
		Btn("Settings", main.transform, mainMenu.OnSettingsClick, "T8");
		Btn("Facebook", main.transform, mainMenu.OnFacebookLinkClicked);
		Btn("Twitter", main.transform, mainMenu.OnTwitterLinkClicked);
		// Animated returns the Animator it adds to the new object, which is what the signal fields
		// hold.
		mainMenu.upgradeNowSignal = Animated(Obj("UpgradeNowSignal", main.transform));
		mainMenu.newAccessorySignal = Animated(Obj("NewAccessorySignal", main.transform));
		GameObject rateUs = Panel("RateUsPanel", main.transform);
		RateUsUtil rater = rateUs.Add<RateUsUtil>(r => r.playID = "com.spiderswing.game");
		Key("T29", rateUs.transform);
		// This button gets two listeners: RateUs from Btn, then OnCloseRateUsPanel, so one click
		// rates and closes the panel.
		Btn("RateUs", rateUs.transform, rater.RateUs, "T29").onClick.AddListener(mainMenu.OnCloseRateUsPanel);
		Btn("CloseRateUs", rateUs.transform, mainMenu.OnCloseRateUsPanel, "T30");
		// Added only now, because it needs the main menu controller made above.
		menuCameraObject.Add<MainCameraAnimationUtil>(u => { u.mainMenuController = mainMenu; u.mainMenuCameraAnimator = menuCamera; });

		// The remaining screens come from helpers that each read menuCamera, already set above.
		scene.upgradeMenu = Upgrades(c, main, controller);
		scene.spiderShop = Shop(c, scene);
		scene.settings = Settings(c);
		scene.leaderBoard = Leaderboards(c);
		scene.spiderAccessories = Accessories(c);
		scene.spiderSelector = Selector(c);

		GameObject web = Panel("WebTutorial", c, false);
		WebTutorialContoller webTutorial = web.Add<WebTutorialContoller>(w => { w.webTutorialUrl = "https://www.youtube.com/watch?v=spiderswing"; w.mainMenuCameraAnimator = menuCamera; });
		// Three variant panels, each holding one language key.
		Key("T43", Panel("Type1", web.transform).transform);
		Key("T44", Panel("Type2", web.transform).transform);
		Key("T43", Panel("Type3", web.transform).transform);
		Btn("WatchWebTutorial", web.transform, webTutorial.OnWebTutorialButtonClicked, "T45");
		Btn("AccessoryMenu", web.transform, webTutorial.OnAccessoryMenuClicked, "T6");
		Btn("CloseWebTutorial", web.transform, webTutorial.OnClosed, "T46");
		scene.webTutorial = web;

		GameObject ad = Panel("SpiderAd", c, false);
		SpiderAdsController spiderAds = ad.Add<SpiderAdsController>(s =>
		{
			// Let adds the key child to each panel and hands the panel itself back to the field.
			s.no_Ad = Panel("No_Ad", ad.transform).Let(p => Key("T47", p.transform));
			s.xp_Booster = Panel("XP_Booster", ad.transform).Let(p => Key("T48", p.transform));
		});
		// Reuses key T5, the same key as the SpiderShop buttons.
		Btn("ClickAd", ad.transform, spiderAds.OnClickAd, "T5");
		Btn("CloseAd", ad.transform, spiderAds.OnCloseAd, "T46");
		scene.spiderAd = ad;
	}

	/// <summary>
	/// Runs the action on the value and returns the same value, so a child can be added in the
	/// middle of an expression.
	/// </summary>
	static T Let<T>(this T value, System.Action<T> action) { action(value); return value; }

	/// <summary>
	/// The cast throws InvalidCastException for a plain Transform; nodes made by Build.UI have a
	/// RectTransform. Zero anchors-to-one with zero size and offset make the rect fill its parent
	/// exactly.
	/// </summary>
	static void SetAsStretched(this Transform t)
	{
		RectTransform rt = (RectTransform)t;
		rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.sizeDelta = Vector2.zero; rt.anchoredPosition = Vector2.zero;
	}

	static GameObject Tutorial(Transform parent)
	{
		// The whole tutorial group is built inactive.
		GameObject tutorial = Obj("TutorialObjects", parent).Hidden();
		// Four trigger walls at x = 40, 58, 64 and 70, named TutorialCollider1 to 4 from i + 1.
		// Each is 200 tall and 50 deep.
		float[] colliderX = { 40f, 58f, 64f, 70f };
		for (int i = 0; i < 4; i++)
		{
			GameObject collider = Obj("TutorialCollider" + (i + 1), tutorial.transform, LayerMask.NameToLayer("TutorialObject"));
			// Sets the world position, so the result does not depend on where the parent sits.
			collider.transform.position = new Vector3(colliderX[i], 0, 0);
			collider.Add<BoxCollider>(b => { b.isTrigger = true; b.size = new Vector3(1f, 200f, 50f); });
			collider.Add<TutorialColliderUtil>();
		}
		string[] texts = { "T39", "T40", "T41", "T42" };
		// All four texts share the point (38, 18, 0) and use keys T39 to T42 in order.
		for (int i = 0; i < 4; i++) WorldText("TutorialText" + (i + 1), tutorial.transform, new Vector3(38f, 18f, 0), texts[i]);
		Hand("TutorialHand1", tutorial.transform, new Vector3(52f, 16f, 0));
		Hand("TutorialHand3", tutorial.transform, Vector3.zero);
		return tutorial;
	}

	/// <summary>
	/// A world-space canvas of 12 by 2, so its size is in world units, not pixels.
	/// </summary>
	static GameObject WorldText(string name, Transform parent, Vector3 position, string key)
	{
		RectTransform t = UI(name, parent, new Vector2(12f, 2f));
		t.position = position;
		t.gameObject.Add<Canvas>(cv => cv.renderMode = RenderMode.WorldSpace);
		Key(key, t);
		return t.gameObject;
	}

	/// <summary>
	/// Like WorldText, a 3 by 3 world-space canvas, with an Animator and TutorialHandAnimationUtil
	/// on the same object.
	/// </summary>
	static void Hand(string name, Transform parent, Vector3 position)
	{
		RectTransform hand = UI(name, parent, new Vector2(3f, 3f));
		hand.position = position;
		hand.gameObject.Add<Canvas>(cv => cv.renderMode = RenderMode.WorldSpace);
		hand.gameObject.Add<Animator>();
		hand.gameObject.Add<TutorialHandAnimationUtil>();
		// UI with no size stretches Circle over the whole hand.
		UI("Circle", hand).gameObject.Add<Image>();
		// Hidden after its children are added; only the hand object itself is switched off.
		hand.gameObject.SetActive(false);
	}

	static EndScreenController EndScreen(string name, Transform parent, InGameController controller)
	{
		GameObject screen = Screen(name, parent, false);
		Transform s = screen.transform;
		EndScreenController end = screen.Add<EndScreenController>();
		end.inGameController = controller;
		end.mainMenuCameraAnimator = menuCamera;
		end.currentLevelText = Variants("CurrentLevel", s);
		end.nextLevelText = Variants("NextLevel", s);
		// 400 by 20; the animated XPHandle object is made a child of the slider.
		end.XPSlider = UI("XPSlider", s, new Vector2(400, 20)).gameObject.Add<Slider>();
		end.XPHandle = Animated(Obj("XPHandle", end.XPSlider.transform));
		Key("T18", s); Key("T19", s); Key("T20", s);
		end.currentDistanceMade = Label("DistanceMade", s);
		end.recordDistance = Label("RecordDistance", s);
		end.fliesSnapped = Label("FliesSnapped", s);
		end.leaderBoardPosition = Label("LeaderBoardPosition", s).gameObject;
		// Passes null, so Btn adds no listener to this button.
		end.gameCenterLeaderboardSignInButton = Btn("GameCenterSignIn", s, null, "T21").gameObject;
		end.googlePlayLeaderboardSignInButton = Btn("GooglePlaySignIn", s, end.OnGooglePlayLeaderboardSignInClick, "T21").gameObject;
		Btn("PlayServices", s, end.OnOpenGooglePlayServicesUrl);
		// Let adds the key child to the loading label, then the label's GameObject is stored.
		end.leaderBoardLoading = Label("LeaderBoardLoading", s).Let(l => Key("T24", l.transform)).gameObject;
		end.upgradeNowSignal = Animated(Obj("UpgradeNowSignal", s));
		end.upgradeLevelUpAnimator = Animated(Obj("UpgradeLevelUp", s));
		end.incognitoPic = Picture("IncognitoPic", s).gameObject;

		end.banner_extraXP = Panel("Banner_ExtraXP", s, false);
		Key("T31", end.banner_extraXP.transform);
		// Evaluated inside out: Mask goes under the banner, then Container, Panel and Reward, so
		// Reward ends up four levels down.
		Transform reward = Panel("Reward", Panel("Panel", Panel("Container", Panel("Mask", end.banner_extraXP.transform).transform).transform).transform).transform;
		// Six labels named by amount, e.g. "500" shows "+500 XP".
		foreach (string amount in new[] { "500", "1000", "2000", "4000", "5000", "10000" }) Label(amount, reward, "+" + amount + " XP");
		Btn("RewardedVideo", end.banner_extraXP.transform, end.OnRewardedVideoAdClick, "T45");
		end.banner_extraXPTimeLeft = Panel("Banner_ExtraXPTimeLeft", s, false);
		Key("T32", end.banner_extraXPTimeLeft.transform);
		end.banner_extraXPTimeLeftTimer = Label("Timer", end.banner_extraXPTimeLeft.transform);
		end.banner_maxXP = Panel("Banner_MaxXP", s, false).Let(b => Key("T33", b.transform));
		end.banner_maxXPReward = Panel("Banner_MaxXPReward", s, false).Let(b => Key("T34", b.transform));

		// The bool decides whether the message gets an XP row.
		end.rewardMessagePanel = RewardMessage("RewardMessagePanel", s, true);
		end.rewardMessagePanelNoXPBonus = RewardMessage("RewardMessagePanelNoXPBonus", s, false);
		end.spiderUnlockedMessage = SpiderUnlockedMessage(s);

		Btn("Restart", s, end.OnRestartClick, "T11");
		Btn("Upgrade", s, end.OnUpgradeClick, "T4");
		Btn("SpiderShop", s, end.OnSpiderShopClick, "T5");
		Btn("MainMenu", s, end.OnMainMenuClick, "T9");
		return end;
	}

	/// <summary>
	/// Builds a hidden message panel whose close button hides it again through the captured message
	/// variable.
	/// </summary>
	static GameObject RewardMessage(string name, Transform parent, bool xp)
	{
		GameObject message = Panel(name, parent, false);
		Transform panel = Panel("Panel", message.transform).transform;
		Key("T35", panel);
		// Only the XP variant gets this nested XP panel and its label.
		if (xp) Label("XP", Panel("XP", panel).transform);
		Transform accessory = Panel("Accessory", panel).transform;
		Picture("PropImage", Panel("Image", accessory).transform);
		Label("PropName", accessory);
		Btn("CloseReward", message.transform, () => message.SetActive(false), "T46");
		return message;
	}

	/// <summary>
	/// Each call makes a new instance; the end screens and the leaderboard each get their own.
	/// </summary>
	static GameObject SpiderUnlockedMessage(Transform parent)
	{
		GameObject message = Panel("SpiderUnlockedMessage", parent, false);
		Transform spiders = Panel("Spiders", message.transform).transform;
		foreach (string spider in new[] { "FRIENDLY SPIDER", "CATCHY SPIDER", "CHALLENGE SPIDER", "KING SPIDER" })
			Panel(spider, spiders).Let(p => { Key("T36", p.transform); Label("Name", p.transform, spider); });
		Btn("CloseSpiderMessage", message.transform, () => message.SetActive(false), "T46");
		return message;
	}

	/// <summary>
	/// Builds the upgrade screen with five upgrade rows and the XP readouts, and wires its buttons.
	/// </summary>
	static GameObject Upgrades(Transform parent, GameObject main, InGameController controller)
	{
		GameObject screen = Screen("UpgradeMenu", parent, false);
		Transform s = screen.transform;
		UpgradeMenuController upgrade = screen.Add<UpgradeMenuController>();
		upgrade.mainMenu = main;
		upgrade.inGameController = controller;
		upgrade.mainMenuCameraAnimator = menuCamera;
		upgrade.upgradeMenu = Panel("Upgrades", s);
		string[] keys = { "T142", "T143", "T144", "T145", "T146" };
		string[] elements = { "MaxEnergy", "SwingPower", "FlyEnergyBoost", "RestorationRate", "AutoTarget" };
		// keys is read at the same index as elements, so the two arrays must stay paired and keys
		// at least as long.
		for (int i = 0; i < elements.Length; i++)
		{
			Transform element = Panel(elements[i], upgrade.upgradeMenu.transform).transform;
			Key(keys[i], element);
			// Thirteen 20 by 20 point images per row, named Point1 to Point13, all built hidden.
			for (int p = 1; p <= 13; p++) Picture("Point" + p, element, new Vector2(20, 20)).gameObject.SetActive(false);
			// The GameObject is copied into a local before the listener is made, so the handler is
			// given the clicked button's own object. Plus and minus both call the same handler
			// this way.
			Btn("Button_Plus", element, null, null).Let(b => { GameObject sender = b.gameObject; b.onClick.AddListener(() => upgrade.OnUpgradeButtonClick(sender)); });
			Btn("Button_Minus", element, null, null).Let(b => { GameObject sender = b.gameObject; b.onClick.AddListener(() => upgrade.OnUpgradeButtonClick(sender)); });
		}
		Key("T16", s); Key("T17", s);
		upgrade.upgradePoints = Label("UpgradePoints", s);
		upgrade.currenctXP = Label("CurrentXP", s);
		upgrade.currentLevelXP = Label("CurrentLevelXP", s);
		upgrade.nextLevelXP = Label("NextLevelXP", s);
		upgrade.currentLevelText = Variants("CurrentLevel", s);
		upgrade.nextLevelText = Variants("NextLevel", s);
		// Same 400 by 20 slider as on the end screens.
		upgrade.XPSlider = UI("XPSlider", s, new Vector2(400, 20)).gameObject.Add<Slider>();
		Btn("Play", s, upgrade.OnPlayClick, "T1");
		Btn("MainMenu", s, upgrade.OnMainMenuClick, "T9");
		Btn("Reset", s, upgrade.OnResetClick, "T15");
		return screen;
	}

	// the spider shop: its products are bought in the store (IAPService); the screen shows them and leads back
	static GameObject Shop(Transform parent, SceneManager_InGame scene)
	{
		// Built with Panel, not Screen, so the shop gets no animation parts and no controller. Its
		// one button does the return work in a lambda.
		GameObject shop = Panel("SpiderShop", parent, false);
		Key("T5", shop.transform);
		Key("T47", shop.transform); Key("T48", shop.transform); Key("T54", shop.transform);
		// Resets the menu camera's MenuAnimation integer to 0 first, then asks the scene manager
		// for the main menu.
		Btn("MainMenu", shop.transform, () => { menuCamera.SetInteger("MenuAnimation", 0); scene.CallMainMenu(false); }, "T9");
		return shop;
	}

	/// <summary>
	/// Builds the settings screen with language buttons, mute and unmute buttons and the policy
	/// link.
	/// </summary>
	static GameObject Settings(Transform parent)
	{
		GameObject screen = Screen("Settings", parent, false);
		Transform s = screen.transform;
		Transform languages = Panel("LanguagesPanel", s).transform;
		Key("T27", s);
		foreach (string language in new[] { "English", "German" })
		{
			// Language buttons get no handler. Each holds two labels, the selected one bracketed,
			// e.g. "[English]".
			Button b = Btn(language, languages, null);
			Label("Background_Selected", b.transform, "[" + language + "]");
			Label("Background", b.transform, language);
		}
		// Added after the language buttons but before the mute buttons, which need its methods.
		SettingsController settings = screen.Add<SettingsController>(x =>
		{
			x.mainMenuCameraAnimator = menuCamera;
			x.ppURL = "https://www.spiderswing.com/privacy";
		});
		settings.soundMuteButton = Btn("SoundMute", s, settings.OnSoundMute, "T12").gameObject;
		settings.soundUnMuteButton = Btn("SoundUnMute", s, settings.OnSoundUnMute, "T12").gameObject;
		settings.musicMuteButton = Btn("MusicMute", s, settings.OnMusicMute, "T13").gameObject;
		settings.musicUnMuteButton = Btn("MusicUnMute", s, settings.OnMusicUnMute, "T13").gameObject;
		Btn("PrivacyPolicy", s, settings.OnPrivacyPolicyPressed, "T28");
		Btn("MainMenu", s, settings.OnMainMenuClick, "T9");
		return screen;
	}

	/// <summary>
	/// Builds the leaderboard screen with its sign-in, loading, failure and list panels, and wires
	/// its buttons.
	/// </summary>
	static GameObject Leaderboards(Transform parent)
	{
		GameObject screen = Screen("LeaderBoard", parent, false);
		Transform s = screen.transform;
		LeaderBoardController board = screen.Add<LeaderBoardController>();
		board.mainMenuCameraAnimator = menuCamera;
		// Each cast throws if the prefab's root lacks a RectTransform.
		board.leaderboardPlayerRankPanelPrefab = (RectTransform)Prefabs.LeaderboardRow.transform;
		board.facebookPlayerRankPanelPrefab = (RectTransform)Prefabs.FacebookRow.transform;
		board.leaderboardConnectionFailedPanel = Panel("LeaderboardConnectionFailedPanel", s).Let(p => Key("T23", p.transform));
		board.leaderboardSignInPanel = Panel("LeaderboardSignInPanel", s);
		Btn("GameCenterSignInButton", board.leaderboardSignInPanel.transform, board.OnLeaderboardSignInClick, "T21");
		// Both platform sign-in buttons call the same handler.
		Btn("GooglePlaySignInButton", board.leaderboardSignInPanel.transform, board.OnLeaderboardSignInClick, "T21");
		board.leaderboardLoadingPanel = Panel("LeaderboardLoadingPanel", s).Let(p => Key("T24", p.transform));
		board.leaderboardSignOutPanel = Panel("LeaderboardSignOutPanel", s);
		Btn("LeaderboardSignOut", board.leaderboardSignOutPanel.transform, board.OnLeaderboardSignOutClick, "T22");
		board.leaderboardPanel = Panel("LeaderboardPanel", s);
		// A 600 by 400 scroll area with a stretched Panel inside.
		Panel("Panel", UI("ScrollView", board.leaderboardPanel.transform, new Vector2(600, 400)));
		board.incognitoPic = Picture("IncognitoPic", s).gameObject;
		board.facebookConnectionFailedPanel = Panel("FacebookConnectionFailedPanel", s).Let(p => Key("T23", p.transform));
		board.facebookSignInPanel = Panel("FacebookSignInPanel", s);
		Btn("FacebookSignIn", board.facebookSignInPanel.transform, board.OnFBSignInClick, "T21");
		board.facebookLoadingPanel = Panel("FacebookLoadingPanel", s).Let(p => Key("T24", p.transform));
		board.facebookSignOutPanel = Panel("FacebookSignOutPanel", s);
		Btn("FacebookSignOut", board.facebookSignOutPanel.transform, board.OnFBSignOutClick, "T22");
		board.facebookLeaderBoardPanel = Panel("FacebookLeaderBoardPanel", s).Let(p => Key("T25", p.transform));
		Panel("Panel", UI("ScrollView", board.facebookLeaderBoardPanel.transform, new Vector2(600, 400)));
		board.leaderboardPositionPanel = Panel("LeaderboardPositionPanel", s);
		Label("LeaderBoardPosition", board.leaderboardPositionPanel.transform);
		Key("T20", s);
		board.recordDistanceText = Label("RecordDistance", s);
		board.spiderUnlockedMessage = SpiderUnlockedMessage(s);
		Btn("PlayServices", s, board.OnOpenGooglePlayServicesUrl);
		Btn("MainMenu", s, board.OnMainMenuClick, "T9");
		return screen;
	}

	/// <summary>
	/// Builds the accessories screen: a swipe reader, the active item view and a horizontally
	/// scrolled item list.
	/// </summary>
	static GameObject Accessories(Transform parent)
	{
		GameObject screen = Screen("SpiderAccessories", parent, false);
		Transform s = screen.transform;
		TouchControlUtil touch = Obj("TouchControl", s).Add<TouchControlUtil>(t =>
		{
			// One touch at most, with swipe thresholds of 100 on each axis and 1 second.
			t.maxTouchesCount = 1; t.checkForSwipe = true; t.minSwipeDistX = 100f; t.minSwipeDistY = 100f; t.maxTimeForSwipe = 1f;
		});
		Transform active = Panel("ActiveItem", s).transform;
		Label("PropName", active);
		Variants("TD_PropInfo", active);
		Picture("PropImage", UI("ImageContainer", active, new Vector2(120, 120)));
		// A list 900 wide centred at (0, -100), so it spans x from -450 to 450.
		RectTransform list = UI("AccessoriesList", s, new Vector2(900, 360), new Vector2(0, -100));
		list.gameObject.Add<Image>();
		RectTransform items = UI("ItemList", list, new Vector2(0, 360));
		items.anchorMin = items.anchorMax = new Vector2(0, 0.5f);
		// The anchor sits on the list's left middle and the pivot on the item list's right edge.
		// With a zero position, the item list starts at width 0, its right edge on the list's left
		// edge.
		items.pivot = new Vector2(1, 0.5f);
		Label("NoItemMessage", s).Let(l => Key("T26", l.transform));
		SpiderAccessoriesController accessories = screen.Add<SpiderAccessoriesController>(a =>
		{
			a.mainMenuCameraAnimator = menuCamera;
			a.touchControlUtil = touch;
			a.activeItem = active;
			a.itemList = items;
			a.accessoryItemPrefab = (RectTransform)Prefabs.AccessoryItem.transform;
			a.accessoriesPadding = new Vector2(10, 10);
			a.blockPadding = 20f;
			a.scrollRate = 10f;
			a.nextArrowImage = Picture("NextArrow", s, new Vector2(60, 60), new Vector2(500, -100));
			// Centred at x = ±500 with a width of 60, each arrow spans 470 to 530, just beyond the
			// list's ends at ±450.
			a.previousArrowImage = Picture("PreviousArrow", s, new Vector2(60, 60), new Vector2(-500, -100));
		});
		// Added after the controller exists, because the scroll listener points at one of its
		// methods.
		list.gameObject.Add<ScrollRect>(r => { r.content = items; r.onValueChanged.AddListener(accessories.OnChangeItemlistScrollView); });
		Btn("MainMenu", s, accessories.OnMainMenuClick, "T9", new Vector2(-560, 320));
		return screen;
	}

	/// <summary>
	/// Builds the spider selector: a shared content area with quest, description and lock states,
	/// plus one entry per spider.
	/// </summary>
	static GameObject Selector(Transform parent)
	{
		GameObject screen = Screen("SpiderSelector", parent, false);
		Transform s = screen.transform;
		Transform selector = Panel("Selector", s).transform;
		Transform content = Panel("Content", selector).transform;
		Variants("TD_Quest", content);
		Variants("TD_Description", content);
		Panel("Locked", content).Let(p => Key("T37", p.transform));
		Panel("Unlocked", content).Let(p => Key("T38", p.transform));
		Label("SpiderName", content);
		// Five entries, Spider0 to Spider4, each with its own Animator.
		for (int i = 0; i < 5; i++)
		{
			GameObject entry = Panel("Spider" + i, selector);
			entry.Add<Animator>();
			Button b = Btn("Button", Panel("Frame", entry.transform).transform, null);
			// ImageContainer gets an Image of its own, and Picture adds a separate PropImage child
			// with another Image.
			Picture("PropImage", UI("ImageContainer", b.transform, new Vector2(80, 80)).gameObject.Add<Image>().transform);
			Panel("Locked", b.transform).Let(p => Key("T37", p.transform));
		}
		SpiderSelectorController selectorController = screen.Add<SpiderSelectorController>(x => x.mainMenuCameraAnimator = menuCamera);
		Btn("MainMenu", s, selectorController.OnMainMenuClick, "T9");
		return screen;
	}
}
