using UnityEngine;

// The InGame scene's root: it shows one screen at a time and starts the round.
public class SceneManager_InGame : MonoBehaviour
{
	private static SceneManager_InGame sceneManager;
	private MainGameManager mainGameManager;

	public GameObject inGame;
	public InGameController inGameController;

	public GameObject inGameMenu;
	public GameObject mainMenu;
	public GameObject upgradeMenu;
	public GameObject spiderShop;
	public GameObject settings;
	public GameObject leaderBoard;
	public GameObject spiderAccessories;
	public GameObject spiderSelector;
	public GameObject endScreenPromo;
	public GameObject endScreenNoAd;
	public GameObject webTutorial;
	public GameObject spiderAd;

	/// <summary>
	/// Falls back to a scene search when called before this object's Awake has run, for example
	/// from another object's Awake.
	/// </summary>
	public static SceneManager_InGame GetSceneManager()
	{
		if( sceneManager == null )
		{
			sceneManager = FindObjectOfType< SceneManager_InGame >();
		}
		return sceneManager;
	}

	void Awake()
	{
		// Awake overwrites any earlier reference, so the most recently woken manager is the one
		// returned.
		sceneManager = this;
		mainGameManager = MainGameManager.GetMainGameManager();

		// the spiders have to exist before any screen starts
		mainGameManager.GetPlayerDataService().InitDataForInGameScene();
	}

	void OnEnable()
	{
		// Awake runs before OnEnable on the same object, so mainGameManager is already set here.
		mainGameManager.GetAdService().GetSpiderAdsService().SpiderAdsInterstitialAdShow += ShowSpiderAd;
	}

	void OnDisable()
	{
		// Unsubscribing here keeps the ad service from calling into a disabled or destroyed screen
		// manager.
		mainGameManager.GetAdService().GetSpiderAdsService().SpiderAdsInterstitialAdShow -= ShowSpiderAd;
	}

	// shows a screen and hides the screens it replaces
	private void ShowScreen( GameObject aScreen )
	{
		// Every field listed here must be assigned in the Inspector; one null entry throws before
		// the target is shown.
		GameObject[] screens = { inGame, inGameMenu, mainMenu, upgradeMenu, spiderShop, settings, leaderBoard, spiderAccessories,
			spiderSelector, endScreenPromo, endScreenNoAd, webTutorial, spiderAd };

		foreach( GameObject screen in screens )
		{
			// The target is skipped rather than switched off and on, so its OnDisable and OnEnable
			// do not fire when it is already showing.
			if( screen != aScreen )
			{
				screen.SetActive( false );
			}
		}
		aScreen.SetActive( true );
	}

	// back to a paused round
	public void CallInGame()
	{
		// Only these two change; every other screen keeps its state.
		inGameMenu.SetActive( false );
		inGame.SetActive( true );
	}

	public void CallInGameAndStart()
	{
		// Every other screen, the pause menu included, is hidden before the round starts.
		ShowScreen( inGame );
		inGameController.StartGame();
	}

	// the pause menu over the round
	public void CallInGameMenu()
	{
		// inGame stays active underneath.
		inGameMenu.SetActive( true );
	}

	// aAnimated: the screen that is left plays its own closing animation (its controller sets it)
	public void CallMainMenu( bool aAnimated )
	{
		ShowScreen( mainMenu );
	}

	public void CallMainMenuFromAccessories()
	{
		ShowScreen( mainMenu );
	}

	public void CallUpgradeMenu( bool aAnimated )
	{
		ShowScreen( upgradeMenu );
	}

	public void CallSpiderShop( bool aAnimated )
	{
		ShowScreen( spiderShop );
	}

	public void CallSettings( bool aAnimated )
	{
		ShowScreen( settings );
	}

	public void CallLeaderBoard( bool aAnimated )
	{
		ShowScreen( leaderBoard );
	}

	public void CallSpiderAccessories()
	{
		ShowScreen( spiderAccessories );
	}

	public void CallSpiderSelector()
	{
		ShowScreen( spiderSelector );
	}

	public void CallEndScreenPromo()
	{
		ShowScreen( endScreenPromo );
	}

	public void CallEndScreenNoAd()
	{
		ShowScreen( endScreenNoAd );
	}

	// the web tutorial over the finished round; its panel has one child per type (Type1..Type3)
	public void ShowWebTutorial( int aType )
	{
		webTutorial.SetActive( true );
		// Type1 to Type3 must all exist or Find returns null; an aType outside 1..3 hides all
		// three.
		for( int i = 1; i <= 3; i++ )
		{
			webTutorial.transform.Find( "Type" + i ).gameObject.SetActive( i == aType );
		}
	}

	void ShowSpiderAd()
	{
		// Unlike ShowScreen, this leaves the current screen visible beneath the ad.
		spiderAd.SetActive( true );
	}

	public void HideSpiderAd()
	{
		spiderAd.SetActive( false );
	}
}
