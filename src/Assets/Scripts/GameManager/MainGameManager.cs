/*
 * Keeps the single MainGameManager in a static field. Awake sets that field, and
 * GetMainGameManager falls back to a scene search when it is called before that Awake has run.
 * Each GetXService getter passes its own cache field to GetService by reference. The first call
 * searches this object and its children, inactive ones included, and stores the component it
 * finds. Later calls return the stored component.
 */
using UnityEngine;

// Made in the Logo scene and kept across the load; its children hold the game's services.
public class MainGameManager : MonoBehaviour
{
	private static MainGameManager mainGameManager;

	private AudioService audioService;
	private GameService gameService;
	private SpiderService spiderService;
	private PlayerDataService playerDataService;
	private AdService adService;
	private LeaderboardService leaderboardService;
	private LanguageService languageService;
	private AccessoriesService accessoriesService;
	private IAPService iapService;
	private PlayFabService playFabService;

	public static MainGameManager GetMainGameManager()
	{
		if( mainGameManager == null )
		{
			// This runs when another object's Awake asks before this one's Awake has run.
			// FindObjectOfType only sees active objects and returns null if there is none.
			mainGameManager = FindObjectOfType< MainGameManager >();
		}
		return mainGameManager;
	}

	void Awake()
	{
		mainGameManager = this;
		DontDestroyOnLoad( gameObject );
	}

	// services are found on first use, so any order of waking answers
	private T GetService< T >( ref T aService ) where T : Component
	{
		if( aService == null )
		{
			// The true argument also finds services on inactive children. If nothing is found, the
			// field stays null and the search repeats on the next call.
			aService = GetComponentInChildren< T >( true );
		}
		return aService;
	}

	public AudioService GetAudioService() { return GetService( ref audioService ); }
	public GameService GetGameService() { return GetService( ref gameService ); }
	public SpiderService GetSpiderService() { return GetService( ref spiderService ); }
	public PlayerDataService GetPlayerDataService() { return GetService( ref playerDataService ); }
	public AdService GetAdService() { return GetService( ref adService ); }
	public LeaderboardService GetLeaderboardService() { return GetService( ref leaderboardService ); }
	public LanguageService GetLanguageService() { return GetService( ref languageService ); }
	public AccessoriesService GetAccessoriesService() { return GetService( ref accessoriesService ); }
	public IAPService GetIAPService() { return GetService( ref iapService ); }
	public PlayFabService GetPlayFabService() { return GetService( ref playFabService ); }
}
