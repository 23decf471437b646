/*
 * Runs a leaderboard screen with two boards, a Google Play global ranking and a Facebook friends
 * ranking served through PlayFab, each shown as one of several mutually exclusive panels. OnEnable
 * subscribes to the services' events and starts both requests, and OnDisable removes those
 * handlers and destroys the generated rows. Results come back as events, so each board waits for
 * two things, the screen's intro animation and its data, using a flag that the first arrival sets
 * and the second acts on. Along the way the saved record distance is compared with the remote
 * scores, and the lower side is updated with the higher value.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.Analytics;
using Facebook.Unity;

/// <summary>
/// Each board moves through the same panel states (connection failed, sign in, loading, board, sign
/// out), and the helpers below switch all of them together so only the intended combination is
/// visible.
/// </summary>
public class LeaderBoardController : MonoBehaviour
{
    /// <summary>
    /// Cached in Awake from the singleton getter; every service used here is reached through it, so
    /// Awake must run before OnEnable uses it.
    /// </summary>
    private MainGameManager mainGameManager;
    private SceneManager_InGame sceneManager;
    public Animator mainMenuCameraAnimator;

    private UIAnimationUtil uiAnimationUtil;
    /// <summary>
    /// Becomes true when the intro animation reports it has finished; it gates the Escape key and
    /// is reset in OnEnable and on Escape, so a back action can fire only once per visit.
    /// </summary>
    private bool uiAnimationFinished;

    public GameObject leaderboardConnectionFailedPanel;
    public GameObject leaderboardSignInPanel;
    public GameObject leaderboardLoadingPanel;
    public GameObject leaderboardSignOutPanel;
    public GameObject leaderboardPanel;
    public GameObject incognitoPic;
    /// <summary>
    /// Row prefab whose sizeDelta.y is used as the row height in every layout calculation for the
    /// Google Play board.
    /// </summary>
    public RectTransform leaderboardPlayerRankPanelPrefab;

    /// <summary>
    /// Vertical gap placed above the first row and below each row, in the same units as the prefab
    /// height.
    /// </summary>
    public float leaderboardPadding = 5f;
    /// <summary>
    /// When true and the Google Play user is logged in, OnEnable shows the sign-out panel alongside
    /// the board.
    /// </summary>
    public bool leaderboardSignOutTest;
    /// <summary>
    /// When true and the user is not logged in, OnEnable fills the board with
    /// leaderboardPlayerCount blank rows instead of showing the sign-in panel.
    /// </summary>
    public bool leaderboardTestMode;
    public int leaderboardPlayerCount;
    private Text lbPositionText;
    /// <summary>
    /// Holds the "Panel" content object inside the "ScrollView"; generated rows are parented here
    /// and its height is resized to fit them.
    /// </summary>
    private RectTransform leaderboardScrollablePanel;
    /// <summary>
    /// Height of the scroll view itself, used as the minimum content height so a short list still
    /// fills the visible area.
    /// </summary>
    private float leaderboardScrollViewHeight;

    public GameObject facebookConnectionFailedPanel;
    public GameObject facebookSignInPanel;
    public GameObject facebookLoadingPanel;
    public GameObject facebookSignOutPanel;
    public GameObject facebookLeaderBoardPanel;
    public RectTransform facebookPlayerRankPanelPrefab;

    public float facebookPadding = 5f;
    public bool facebookTestMode;
    public int facebookPlayerCount;
    private RectTransform facebookScrollablePanel;
    private float facebookScrollViewHeight;

    private WWW profilePictureWWW;

    public GameObject leaderboardPositionPanel;
    public Text recordDistanceText;
    private List<string> userDataKeys = new List<string>();

    /// <summary>
    /// Popup shown when the friend spider is unlocked; the children of its first child are
    /// alternative messages, and only index 0 is switched on for this unlock.
    /// </summary>
    public GameObject spiderUnlockedMessage;

    /// <summary>
    /// Rendezvous flag for the Google board: the first display pass that finds a score sets it, and
    /// the next pass acts on it.
    /// </summary>
    bool showGooglePlayLeaderboardWhenAnimFinished;
    /// <summary>
    /// Set after a score submit succeeds or fails, so the next display pass renders the board
    /// directly instead of comparing scores and submitting again.
    /// </summary>
    bool googlePlayScoresAtDataArrival;
    /// <summary>
    /// Raised by event handlers and consumed by Update, which runs HandleGoogleLeaderboardDisplay
    /// in the following frame and clears the flag first.
    /// </summary>
    bool handleGoogleLeaderboardDisplay;

    /// <summary>
    /// Rendezvous flag for the Facebook board: whichever of the animation-finished event or the
    /// friend leaderboard result comes first sets it, and the second one shows the board.
    /// </summary>
    bool showFacebookLeaderboardWhenAnimFinished;

    /// <summary>
    /// Resolves the child references once; the panels must contain children named "ScrollView",
    /// "Panel" and "LeaderBoardPosition", or the lookups return null and the later member accesses
    /// throw.
    /// </summary>
    void Awake()
    {
        mainGameManager = MainGameManager.GetMainGameManager();
        sceneManager = SceneManager_InGame.GetSceneManager();

        leaderboardScrollablePanel = leaderboardPanel.transform.Find("ScrollView") as RectTransform;
        // The viewport height is read from the ScrollView before the variable is reassigned to its
        // inner Panel; swapping these two lines would store the content height instead.
        leaderboardScrollViewHeight = leaderboardScrollablePanel.sizeDelta.y;
        leaderboardScrollablePanel = leaderboardScrollablePanel.transform.Find("Panel") as RectTransform;

        facebookScrollablePanel = facebookLeaderBoardPanel.transform.Find("ScrollView") as RectTransform;
        // Same two-step lookup as the Google board: read the ScrollView height first, then keep
        // the inner Panel.
        facebookScrollViewHeight = facebookScrollablePanel.sizeDelta.y;
        facebookScrollablePanel = facebookScrollablePanel.transform.Find("Panel") as RectTransform;

        Transform LBPositionGO = leaderboardPositionPanel.transform.Find("LeaderBoardPosition");
        lbPositionText = LBPositionGO.GetComponent<Text>();

        // The UIAnimationUtil must sit on this same GameObject, since OnEnable subscribes to its
        // finished event through this reference.
        uiAnimationUtil = GetComponent<UIAnimationUtil>();

        userDataKeys.Add("score");
    }

    /// <summary>
    /// Runs every time the screen is shown: clears the rendezvous flags, subscribes to all service
    /// events, then picks the starting panel state of each board and starts its request.
    /// </summary>
    void OnEnable()
    {
        uiAnimationFinished = false;
                
        // Handlers are attached before LoadLeaderboardScores and CheckInternetConnection are
        // called below, so a result raised during those calls already reaches them.
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLogInFailed += HandlegooglePlayOnLogInFailed;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLeaderboardFailedToLoadScores += HandlegooglePlayOnLeaderboardFailedToLoadScores;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnScoreSubmitted += HandlegooglePlayOnScoreSubmitted;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnScoreSubmitFailed += HandlegooglePlayOnScoreSubmitFailed;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLocaUserScoreLoaded += HandlegooglePlayOnLocaUserScoreLoaded;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLeaderboardFailedToLoadUserProfiles += HandlegooglePlayOnLeaderboardFailedToLoadUserProfiles;
        
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookInitComplete += HandlefacebookInitComplete;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookInternetConnectionOK += HandlefacebookInternetConnectionOK;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookInternetConnectionNOK += HandlefacebookInternetConnectionNOK;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnLoggedin += HandlefacebookOnLoggedin;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnFailedToLogIn += HandlefacebookOnFailedToLogIn;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnLoggedout += HandlefacebookOnLoggedout;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnFailedToGetUserInfo += HandlefacebookOnFailedToGetUserInfo;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnUserProfilePictureDownloaded += HandlefacebookOnUserProfilePictureDownloaded;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnFailedToGetUserFriends += HandlefacebookOnFailedToGetUserFriends;

        // PlayFab callbacks drive the Facebook board after login: statistics, friends list and
        // friend leaderboard results each trigger the next request in that chain.
        mainGameManager.GetPlayFabService().playFabLoginWithFacebookErrorCallback += HandleplayFabLoginWithFacebookErrorCallback;
        mainGameManager.GetPlayFabService().playFabLinkFacebookAccountErrorCallback += HandleplayFabLinkFacebookAccountErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayFabIDsFromFacebookIDsCallback += HandleplayFabGetPlayFabIDsFromFacebookIDsCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayFabIDsFromFacebookIDsErrorCallback += HandleplayFabGetPlayFabIDsFromFacebookIDsErrorCallback;        
        mainGameManager.GetPlayFabService().playFabUpdatePlayerStatisticsCallback += HandleplayFabUpdatePlayerStatisticsCallback;
        mainGameManager.GetPlayFabService().playFabUpdatePlayerStatisticsErrorCallback += HandleplayFabUpdatePlayerStatisticsErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayerStatisticsCallback += HandleplayFabGetPlayerStatisticsCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayerStatisticsErrorCallback += HandleplayFabGetPlayerStatisticsErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendsListCallback += HandleplayFabGetFriendsListCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendsListErrorCallback += HandleplayFabGetFriendsListErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendLeaderboardCallback += HandleplayFabGetFriendLeaderboardCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendLeaderboardErrorCallback += HandleplayFabGetFriendLeaderboardErrorCallback;

        uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;
                        
        // Clearing these flags keeps progress from a previous visit from making the first event of
        // this visit act as the second half of a rendezvous.
        showGooglePlayLeaderboardWhenAnimFinished = false;
        googlePlayScoresAtDataArrival = false;

        showFacebookLeaderboardWhenAnimFinished = false;

        HandleRecordDistanceDisplay();

        leaderboardConnectionFailedPanel.SetActive(false);
        facebookConnectionFailedPanel.SetActive(false);

        // Cleared so Update does not run a display pass left pending from the previous visit.
        handleGoogleLeaderboardDisplay = false;

        leaderboardPositionPanel.SetActive(true);
        // Only the Google Play sign-in button is shown; the Game Center button is hidden.
        leaderboardSignInPanel.transform.Find("GameCenterSignInButton").gameObject.SetActive(false);
        leaderboardSignInPanel.transform.Find("GooglePlaySignInButton").gameObject.SetActive(true);
                
        // Logged in: the loading panel covers the board while scores are requested; the result
        // comes back through the local-score-loaded event or one of the failure events.
        if (mainGameManager.GetLeaderboardService().GetGooglePlayService().IsUserLoggedIn())
        {
            leaderboardSignInPanel.SetActive(false);
            leaderboardLoadingPanel.SetActive(true);
            leaderboardPanel.SetActive(true);

            if (leaderboardSignOutTest)
            {
                leaderboardSignOutPanel.SetActive(true);
            }
            else
            {
                leaderboardSignOutPanel.SetActive(false);
            }

            mainGameManager.GetLeaderboardService().GetGooglePlayService().LoadLeaderboardScores();
        }
        else
        {
            if (leaderboardTestMode)
            {
                // Content height is rows times (row height plus padding) plus one extra padding;
                // for example 10 rows of 50 with padding 5 gives 10 * 55 + 5 = 555, raised to 600
                // if the viewport is 600 tall.
                float panelHeight = leaderboardPlayerCount * (leaderboardPlayerRankPanelPrefab.sizeDelta.y + leaderboardPadding) + leaderboardPadding;

                if (panelHeight < leaderboardScrollViewHeight)
                {
                    panelHeight = leaderboardScrollViewHeight;
                }

                leaderboardScrollablePanel.sizeDelta = new Vector2(leaderboardScrollablePanel.sizeDelta.x, panelHeight);
                // Moves the content down by half its height; with the content's pivot at its
                // centre this puts its top edge at its anchor, so rows laid out from the top start
                // at the top of the view.
                leaderboardScrollablePanel.anchoredPosition = new Vector2(leaderboardScrollablePanel.anchoredPosition.x, -0.5f * panelHeight);

                for (int i = 0; i < leaderboardPlayerCount; i++)
                {
                    RectTransform newProfilePanel = Instantiate(leaderboardPlayerRankPanelPrefab);

                    newProfilePanel.transform.SetParent(leaderboardScrollablePanel);
                    // SetParent keeps the world position by default, so the 3D anchored position
                    // is zeroed first to drop any leftover z offset before the 2D position is set.
                    newProfilePanel.anchoredPosition3D = new Vector3(0, 0, 0);
                    // Row i is centred at -(h/2) - padding - i * (h + padding); with h = 50 and
                    // padding 5, row 0 sits at -30 and row 1 at -85.
                    newProfilePanel.anchoredPosition = new Vector2(0, -0.5f * leaderboardPlayerRankPanelPrefab.sizeDelta.y - leaderboardPadding - i * (leaderboardPlayerRankPanelPrefab.sizeDelta.y + leaderboardPadding));
                }

                leaderboardSignInPanel.SetActive(false);
                leaderboardLoadingPanel.SetActive(false);
                leaderboardPanel.SetActive(true);
            }
            else
            {
                leaderboardSignInPanel.SetActive(true);
                leaderboardLoadingPanel.SetActive(false);
                leaderboardPanel.SetActive(false);
                leaderboardSignOutPanel.SetActive(false);
            }
        }

        // The Facebook board starts in its loading state; CheckInternetConnection answers through
        // the connection OK or not OK events, which choose the next state.
        facebookConnectionFailedPanel.SetActive(false);
        facebookSignInPanel.SetActive(false);
        facebookLoadingPanel.SetActive(true);
        facebookLeaderBoardPanel.SetActive(false);
        facebookSignOutPanel.SetActive(false);

        mainGameManager.GetLeaderboardService().GetFacebookService().CheckInternetConnection();
    }

    /// <summary>
    /// Destroy is deferred until the end of the frame, so childCount does not shrink while these
    /// loops run and index i stays valid for every child.
    /// </summary>
    void OnDisable()
    {
        for (int i = 0; i < leaderboardScrollablePanel.childCount; i++)
        {
            Destroy(leaderboardScrollablePanel.GetChild(i).gameObject);
        }

        for (int i = 0; i < facebookScrollablePanel.childCount; i++)
        {
            Destroy(facebookScrollablePanel.GetChild(i).gameObject);
        }

        // Mirrors each subscription made in OnEnable, so a hidden screen no longer reacts to
        // service events and a later OnEnable does not attach the handlers twice.
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLogInFailed -= HandlegooglePlayOnLogInFailed;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLeaderboardFailedToLoadScores -= HandlegooglePlayOnLeaderboardFailedToLoadScores;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnScoreSubmitted -= HandlegooglePlayOnScoreSubmitted;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnScoreSubmitFailed -= HandlegooglePlayOnScoreSubmitFailed;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLocaUserScoreLoaded -= HandlegooglePlayOnLocaUserScoreLoaded;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLeaderboardFailedToLoadUserProfiles -= HandlegooglePlayOnLeaderboardFailedToLoadUserProfiles;

        mainGameManager.GetLeaderboardService().GetFacebookService().facebookInitComplete -= HandlefacebookInitComplete;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookInternetConnectionOK -= HandlefacebookInternetConnectionOK;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookInternetConnectionNOK -= HandlefacebookInternetConnectionNOK;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnLoggedin -= HandlefacebookOnLoggedin;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnFailedToLogIn -= HandlefacebookOnFailedToLogIn;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnLoggedout -= HandlefacebookOnLoggedout;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnFailedToGetUserInfo -= HandlefacebookOnFailedToGetUserInfo;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnUserProfilePictureDownloaded -= HandlefacebookOnUserProfilePictureDownloaded;
        mainGameManager.GetLeaderboardService().GetFacebookService().facebookOnFailedToGetUserFriends -= HandlefacebookOnFailedToGetUserFriends;
        
        mainGameManager.GetPlayFabService().playFabLoginWithFacebookErrorCallback -= HandleplayFabLoginWithFacebookErrorCallback;
        mainGameManager.GetPlayFabService().playFabLinkFacebookAccountErrorCallback -= HandleplayFabLinkFacebookAccountErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayFabIDsFromFacebookIDsCallback -= HandleplayFabGetPlayFabIDsFromFacebookIDsCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayFabIDsFromFacebookIDsErrorCallback -= HandleplayFabGetPlayFabIDsFromFacebookIDsErrorCallback;
        mainGameManager.GetPlayFabService().playFabUpdatePlayerStatisticsCallback -= HandleplayFabUpdatePlayerStatisticsCallback;
        mainGameManager.GetPlayFabService().playFabUpdatePlayerStatisticsErrorCallback -= HandleplayFabUpdatePlayerStatisticsErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayerStatisticsCallback -= HandleplayFabGetPlayerStatisticsCallback;
        mainGameManager.GetPlayFabService().playFabGetPlayerStatisticsErrorCallback -= HandleplayFabGetPlayerStatisticsErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendsListCallback -= HandleplayFabGetFriendsListCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendsListErrorCallback -= HandleplayFabGetFriendsListErrorCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendLeaderboardCallback -= HandleplayFabGetFriendLeaderboardCallback;
        mainGameManager.GetPlayFabService().playFabGetFriendLeaderboardErrorCallback -= HandleplayFabGetFriendLeaderboardErrorCallback;

        uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;
    }

    void Update()
    {
        // Display work requested by event handlers is run here, one frame after the request.
        if (handleGoogleLeaderboardDisplay)
        {
            HandleGoogleLeaderboardDisplay();
        }

        // Escape works as back only after the intro animation; GetKey stays true while the key is
        // held, so the flag is cleared first to call OnMainMenuClick only once.
        if (uiAnimationFinished == true && Input.GetKey(KeyCode.Escape))
        {
            uiAnimationFinished = false;
            OnMainMenuClick();
        }
    }

    #region AnimationFinish

    /// <summary>
    /// Counts as one of the two arrivals for both boards: it schedules a Google display pass if the
    /// user is logged in, and either shows the Facebook board or marks that the animation is done.
    /// </summary>
    void HandleuiAnimationUtilOnAnimationFinished()
    {
        uiAnimationFinished = true;

        if (mainGameManager.GetLeaderboardService().GetGooglePlayService().IsUserLoggedIn())
        {
            handleGoogleLeaderboardDisplay = true;
        }

        // If the friend leaderboard already arrived it set this flag, so the board is shown now;
        // otherwise the flag tells the leaderboard callback to show it on arrival.
        if (showFacebookLeaderboardWhenAnimFinished)
        {
            ShowFacebookLeaderboard();
        }
        else
        {
            showFacebookLeaderboardWhenAnimFinished = true;
        }
    }
    #endregion

    #region Google

    void HandlegooglePlayOnLogInFailed()
    {
        ShowGooglePlayConnectionFailedPanel();
    }

    void HandlegooglePlayOnLeaderboardFailedToLoadScores()
    {
        ShowGooglePlayConnectionFailedPanel();
    }

    /// <summary>
    /// Schedules a display pass for the next frame instead of doing the work inside the event.
    /// </summary>
    void HandlegooglePlayOnLocaUserScoreLoaded()
    {
        handleGoogleLeaderboardDisplay = true;
    }

    /// <summary>
    /// In the normal flow this runs twice, once after the animation and once after the score loads,
    /// in either order; the first pass that finds a score only sets
    /// showGooglePlayLeaderboardWhenAnimFinished, and the second one acts.
    /// </summary>
    void HandleGoogleLeaderboardDisplay()
    {
        handleGoogleLeaderboardDisplay = false;

        if (mainGameManager.GetLeaderboardService().GetGooglePlayService().GetCurrentPlayerScoreInfo() == null)
        {
            //this can happen if user presses the " sign out' button form the leaderboard and re logs in.
            mainGameManager.GetLeaderboardService().GetGooglePlayService().SubmitScore((long)mainGameManager.GetPlayerDataService().GetRecordDistance());
        }
        else if (showGooglePlayLeaderboardWhenAnimFinished)
        {
            // After a submit, whatever the service now holds is shown without another comparison.
            if (googlePlayScoresAtDataArrival)
            {
                ShowGooglePlayLeaderboard();
            }
            else if ((int)mainGameManager.GetLeaderboardService().GetGooglePlayService().GetCurrentPlayerScoreInfo().value < Mathf.RoundToInt(mainGameManager.GetPlayerDataService().GetRecordDistance()))
            {
                mainGameManager.GetLeaderboardService().GetGooglePlayService().SubmitScore(Mathf.RoundToInt(mainGameManager.GetPlayerDataService().GetRecordDistance()));
            }
            else
            {
                ShowGooglePlayLeaderboard();
            }

            // The position text is refreshed in each of the three branches above, including the
            // one that only submits a score.
            HandleLeaderboardPositionDisplay();
        }
        else
        {
            showGooglePlayLeaderboardWhenAnimFinished = true;
        }
    }

    void HandlegooglePlayOnLeaderboardFailedToLoadUserProfiles()
    {
        ShowGooglePlayConnectionFailedPanel();
    }

    /// <summary>
    /// Success and failure both reload the scores and set googlePlayScoresAtDataArrival, so the
    /// next display pass renders whatever the server returns instead of submitting again.
    /// </summary>
    void HandlegooglePlayOnScoreSubmitted()
    {
        mainGameManager.GetLeaderboardService().GetGooglePlayService().LoadLeaderboardScores();
        googlePlayScoresAtDataArrival = true;
    }

    void HandlegooglePlayOnScoreSubmitFailed()
    {
        mainGameManager.GetLeaderboardService().GetGooglePlayService().LoadLeaderboardScores();
        googlePlayScoresAtDataArrival = true;
    }

    /// <summary>
    /// Switches only the Google panels; the sign-out panel keeps whatever state it had.
    /// </summary>
    void ShowGooglePlayConnectionFailedPanel()
    {
        leaderboardConnectionFailedPanel.SetActive(true);
        leaderboardSignInPanel.SetActive(false);
        leaderboardLoadingPanel.SetActive(false);
        leaderboardPanel.SetActive(false);
    }

    #endregion

    #region Facebook

    /// <summary>
    /// With the SDK initialised and logged in, the PlayFab chain starts with GetPlayerStatistics;
    /// logged out shows sign-in (or the test rows); an uninitialised SDK shows the failure panel.
    /// </summary>
    void HandlefacebookInternetConnectionOK()
    {
        if (FB.IsInitialized)
        {
            if (FB.IsLoggedIn)
            {
                mainGameManager.GetPlayFabService().GetPlayerStatistics();
            }
            else
            {
                HandleFaceboookLoginMask();
            }
        }
        else
        {
            ShowFacebookConnectionFailedPanel();
        }
    }

    void HandlefacebookInternetConnectionNOK()
    {
        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Only the logged-out case is handled here; the logged-in case is left to the other events.
    /// </summary>
    void HandlefacebookInitComplete()
    {
        if (!FB.IsLoggedIn)
        {
            HandleFaceboookLoginMask();
        }
    }

    /// <summary>
    /// In test mode the Facebook board is filled with facebookPlayerCount rows named "TEST" using
    /// the same layout as the real board; otherwise the sign-in panel is shown.
    /// </summary>
    void HandleFaceboookLoginMask()
    {
        if (facebookTestMode)
        {
            // Same height rule as the Google board: rows times (row height plus padding) plus one
            // padding, never less than the scroll view height.
            float panelHeight = facebookPlayerCount * (facebookPlayerRankPanelPrefab.sizeDelta.y + facebookPadding) + facebookPadding;

            if (panelHeight < facebookScrollViewHeight)
            {
                panelHeight = facebookScrollViewHeight;
            }

            facebookScrollablePanel.sizeDelta = new Vector2(facebookScrollablePanel.sizeDelta.x, panelHeight);
            facebookScrollablePanel.anchoredPosition = new Vector2(facebookScrollablePanel.anchoredPosition.x, -0.5f * panelHeight);

            for (int i = 0; i < facebookPlayerCount; i++)
            {
                RectTransform newProfilePanel = Instantiate(facebookPlayerRankPanelPrefab);

                newProfilePanel.transform.localRotation = Quaternion.Euler(Vector3.zero);
                newProfilePanel.transform.localScale = new Vector3(1, 1, 1);

                newProfilePanel.transform.SetParent(facebookScrollablePanel);
                newProfilePanel.anchoredPosition3D = new Vector3(0, 0, 0);
                // Row i is centred at -(h/2) - padding - i * (h + padding), matching
                // CreateFacebookUserPanel with rank = i + 1.
                newProfilePanel.anchoredPosition = new Vector2(0, -0.5f * facebookPlayerRankPanelPrefab.sizeDelta.y - facebookPadding - i * (facebookPlayerRankPanelPrefab.sizeDelta.y + facebookPadding));
                Text name = newProfilePanel.transform.Find("Name").GetComponent<Text>();
                name.text = "TEST";
            }

            facebookConnectionFailedPanel.SetActive(false);
            facebookSignInPanel.SetActive(false);
            facebookLoadingPanel.SetActive(false);
            facebookLeaderBoardPanel.SetActive(true);
            facebookSignOutPanel.SetActive(false);
        }
        else
        {
            ShowFacebookSignIn();
        }
    }

    /// <summary>
    /// The loading panel is shown over the board and sign-out panel; rows are built later by
    /// ShowFacebookLeaderboard once the PlayFab chain delivers the friend leaderboard.
    /// </summary>
    void HandlefacebookOnLoggedin()
    {
        facebookConnectionFailedPanel.SetActive(false);
        facebookSignInPanel.SetActive(false);
        facebookLoadingPanel.SetActive(true);
        facebookLeaderBoardPanel.SetActive(true);
        facebookSignOutPanel.SetActive(true); 
    }

    void HandlefacebookOnFailedToLogIn()
    {
        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Returns to the sign-in state and clears the generated friend rows so a later login rebuilds
    /// them.
    /// </summary>
    void HandlefacebookOnLoggedout()
    {
        facebookConnectionFailedPanel.SetActive(false);
        facebookSignInPanel.SetActive(true);
        facebookLoadingPanel.SetActive(false);
        facebookLeaderBoardPanel.SetActive(false);
        facebookSignOutPanel.SetActive(false);

        for (int i = 0; i < facebookScrollablePanel.childCount; i++)
        {
            Destroy(facebookScrollablePanel.GetChild(i).gameObject);
        }
    }

    void HandlefacebookOnFailedToGetUserInfo()
    {
        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Pictures may download after the rows exist; each row built by CreateFacebookUserPanel stores
    /// its Facebook id in a hidden "ID" text, which is matched against userId here to find the row.
    /// </summary>
    void HandlefacebookOnUserProfilePictureDownloaded(string userId, WWW pictureWWW)
    {
        for (int i = 0; i < facebookScrollablePanel.childCount; i++)
        {
            Transform profilePanelTransform = facebookScrollablePanel.GetChild(i).transform;

            Text id = profilePanelTransform.transform.Find("ID").GetComponent<Text>();

            if (id.text == userId)
            {
                Image profilePicture = profilePanelTransform.transform.Find("ProfilePicture").GetComponent<Image>();

                if (pictureWWW != null)
                {
                    // The sprite is cut from a fixed 64 by 64 rectangle at the texture's origin
                    // with a bottom-left pivot, so the downloaded texture must be at least that
                    // size for Sprite.Create to accept the rectangle.
                    Sprite pictureSprite = Sprite.Create(pictureWWW.texture, new Rect(0, 0, 64, 64), Vector2.zero);
                    profilePicture.sprite = pictureSprite;
                }
            }
        }
    }

    void HandlefacebookOnFailedToGetUserFriends()
    {
        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Shared failure state for the Facebook board, used by every Facebook and PlayFab error
    /// handler below.
    /// </summary>
    void ShowFacebookConnectionFailedPanel()
    {
        facebookConnectionFailedPanel.SetActive(true);
        facebookSignInPanel.SetActive(false);
        facebookLoadingPanel.SetActive(false);
        facebookLeaderBoardPanel.SetActive(false);
        facebookSignOutPanel.SetActive(false);
    }

    /// <summary>
    /// Sign-in state: only the sign-in panel is visible.
    /// </summary>
    void ShowFacebookSignIn()
    {
        facebookConnectionFailedPanel.SetActive(false);
        facebookSignInPanel.SetActive(true);
        facebookLoadingPanel.SetActive(false);
        facebookLeaderBoardPanel.SetActive(false);
        facebookSignOutPanel.SetActive(false);
    }

    #region PlayFab
    
    void HandleplayFabLoginWithFacebookErrorCallback(PlayFab.PlayFabError error)
    {        
        ShowFacebookConnectionFailedPanel();
    }

    void HandleplayFabLinkFacebookAccountErrorCallback(PlayFab.PlayFabError error)
    {
        // The error message is sent to Unity Analytics under a custom event before the failure
        // panel is shown.
        Analytics.CustomEvent("showPlayFabLinkFacebookAccountErrorCallback", new Dictionary<string, object>
        {
            { "1_ErrorCode", error.ErrorMessage}
        });

        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Once PlayFab ids are resolved, the chain continues the same way as a logged-in internet
    /// check, with a statistics request.
    /// </summary>
    void HandleplayFabGetPlayFabIDsFromFacebookIDsCallback(PlayFab.ClientModels.GetPlayFabIDsFromFacebookIDsResult result)
    {
        mainGameManager.GetPlayFabService().GetPlayerStatistics();
    }

    void HandleplayFabGetPlayFabIDsFromFacebookIDsErrorCallback(PlayFab.PlayFabError error)
    {
        Analytics.CustomEvent("showPlayFabGetPlayFabIDsFromFacebookIDsErrorCallback", new Dictionary<string, object>
        {
            { "1_ErrorCode", error.ErrorMessage}
        });

        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Reconciles the record with PlayFab: with no stored statistic or a lower one the rounded
    /// local record is uploaded, and the update callback continues to the friends list. With a
    /// higher remote value the local record adopts it; an equal or higher value then goes straight
    /// to the friend leaderboard.
    /// </summary>
    void HandleplayFabGetPlayerStatisticsCallback(PlayFab.ClientModels.GetPlayerStatisticsResult result)
    {
        Analytics.CustomEvent("showPlayFabGetUserStatisticsCallback", new Dictionary<string, object>
        {
            { "1_OK", 1}
        });

        // The upload request is built up front and used only in the two upload branches; its value
        // is the record rounded to an int, for example 1000.4 becomes 1000.
        List<PlayFab.ClientModels.StatisticUpdate> personalBestStat = new List<PlayFab.ClientModels.StatisticUpdate>();
        PlayFab.ClientModels.StatisticUpdate score = new PlayFab.ClientModels.StatisticUpdate();
        score.StatisticName = "score";
        score.Value = Mathf.RoundToInt(mainGameManager.GetPlayerDataService().GetRecordDistance());
        personalBestStat.Add(score);

        if (result.Statistics.Count > 0)
        {
            // Only the first returned statistic is compared; with remote 900 and local 1000 the
            // upload branch runs, while remote 1000 against local 999.6 rounds equal and skips
            // both the upload and the local overwrite.
            if (result.Statistics[0].Value < Mathf.RoundToInt(mainGameManager.GetPlayerDataService().GetRecordDistance()))
            {
                Analytics.CustomEvent("showPlayFabGetUserStatisticsCallbackBetterScoreUpdate", new Dictionary<string, object>
                {
                    { "1_OK", 1}
                });
                mainGameManager.GetPlayFabService().UpdatePlayerStatistics(personalBestStat);
            }
            else
            {
                if (result.Statistics[0].Value > Mathf.RoundToInt(mainGameManager.GetPlayerDataService().GetRecordDistance()))
                {
                    // A higher PlayFab value replaces the local record and is also submitted to
                    // Google Play when that user is logged in, so the two boards end up with the
                    // same score.
                    mainGameManager.GetPlayerDataService().SetRecordDistance(result.Statistics[0].Value);

                    if (mainGameManager.GetLeaderboardService().GetGooglePlayService().IsUserLoggedIn())
                    {
                        mainGameManager.GetLeaderboardService().GetGooglePlayService().SubmitScore(result.Statistics[0].Value);
                    }

                    HandleRecordDistanceDisplay();
                }

                if (mainGameManager.GetPlayFabService().FriendsAlreadyInCache())
                {
                    // The result count is the cached friend count plus one, leaving room for the
                    // player's own entry next to every friend.
                    mainGameManager.GetPlayFabService().GetFriendLeaderboard("score", 0, mainGameManager.GetPlayFabService().GetFriendsFromCache().Count + 1);
                }
                else
                {
                    mainGameManager.GetPlayFabService().GetFriendsList(false, false);
                }
            }
        }
        else
        {
            Analytics.CustomEvent("showPlayFabGetUserStatisticsCallbackNoScoreUpdate", new Dictionary<string, object>
            {
                { "1_OK", 1}
            });
            mainGameManager.GetPlayFabService().UpdatePlayerStatistics(personalBestStat);
        }
    }

    void HandleplayFabGetPlayerStatisticsErrorCallback(PlayFab.PlayFabError error)
    {
        Analytics.CustomEvent("showPlayFabGetUserStatisticsErrorCallback", new Dictionary<string, object>
        {
            { "1_ErrorCode", error.ErrorMessage}
        });

        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// After a successful upload the friends list is refreshed, and its callback continues to the
    /// friend leaderboard request.
    /// </summary>
    void HandleplayFabUpdatePlayerStatisticsCallback(PlayFab.ClientModels.UpdatePlayerStatisticsResult result)
    {
        mainGameManager.GetPlayFabService().GetFriendsList(false, true);
    }

    void HandleplayFabUpdatePlayerStatisticsErrorCallback(PlayFab.PlayFabError error)
    {
        Analytics.CustomEvent("showPlayFabUpdateUserStatisticsErrorCallback", new Dictionary<string, object>
        {
            { "1_ErrorCode", error.ErrorMessage}
        });

        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// Compares each cached Facebook-to-PlayFab pair with the returned friends and calls AddFriend
    /// for any PlayFab id not already listed, then requests the friend leaderboard.
    /// </summary>
    void HandleplayFabGetFriendsListCallback(PlayFab.ClientModels.GetFriendsListResult result)
    {
        //Add cached Facebook friends that are not yet in the PlayFab friends list
        List<PlayFab.ClientModels.FacebookPlayFabIdPair> pairs = mainGameManager.GetPlayFabService().GetFacebookPlayFabIdPairsFromCache();

        for (int i = 0; i < pairs.Count; i++)
        {
            bool friendPlayFabAccountExists = false;

            for (int j = 0; j < result.Friends.Count; j++)
            {
                if (pairs[i].PlayFabId == result.Friends[j].FriendPlayFabId)
                {
                    friendPlayFabAccountExists = true;
                    break;
                }
            }

            if (!friendPlayFabAccountExists)
            {
                mainGameManager.GetPlayFabService().AddFriend(pairs[i].PlayFabId);
            }
        }

        // Sized like the request in the statistics callback: cached friends plus one for the
        // player.
        mainGameManager.GetPlayFabService().GetFriendLeaderboard("score", 0, mainGameManager.GetPlayFabService().GetFriendsFromCache().Count + 1);
    }

    void HandleplayFabGetFriendsListErrorCallback(PlayFab.PlayFabError error)
    {
        Analytics.CustomEvent("showPlayFabGetFriendsListErrorCallback", new Dictionary<string, object>
        {
            { "1_ErrorCode", error.ErrorMessage}
        });

        ShowFacebookConnectionFailedPanel();
    }

    /// <summary>
    /// The other half of the Facebook rendezvous: shows the board if the animation already
    /// finished, otherwise marks the data as ready for the animation handler.
    /// </summary>
    void HandleplayFabGetFriendLeaderboardCallback(PlayFab.ClientModels.GetLeaderboardResult result)
    {
        if (showFacebookLeaderboardWhenAnimFinished)
        {
            ShowFacebookLeaderboard();
        }
        else
        {
            showFacebookLeaderboardWhenAnimFinished = true;
        }
    }

    void HandleplayFabGetFriendLeaderboardErrorCallback(PlayFab.PlayFabError error)
    {
        ShowFacebookConnectionFailedPanel();
    }

    #endregion

    /// <summary>
    /// Rebuilds the Google rows from the loaded scores and then raises the local record if the
    /// service holds a higher one. Callers reach it only after the null check in
    /// HandleGoogleLeaderboardDisplay, so the current score info is present here.
    /// </summary>
    void ShowGooglePlayLeaderboard()
    {
        // Old rows are removed first; because Destroy is deferred they disappear at the end of the
        // frame, after the new rows are added.
        for (int i = 0; i < leaderboardScrollablePanel.childCount; i++)
        {
            Destroy(leaderboardScrollablePanel.GetChild(i).gameObject);
        }

        leaderboardSignInPanel.SetActive(false);
        leaderboardLoadingPanel.SetActive(false);
        leaderboardPanel.SetActive(true);

        HandleGooglePlayLeaderBoardDisplay();

        if ((int)mainGameManager.GetLeaderboardService().GetGooglePlayService().GetCurrentPlayerScoreInfo().value > Mathf.RoundToInt(mainGameManager.GetPlayerDataService().GetRecordDistance()))
        {
            mainGameManager.GetPlayerDataService().SetRecordDistance(mainGameManager.GetLeaderboardService().GetGooglePlayService().GetCurrentPlayerScoreInfo().value);
        }

        // The record text is refreshed after the possible overwrite, so it shows the higher of the
        // two values.
        HandleRecordDistanceDisplay();
    }

    /// <summary>
    /// Clears and rebuilds the friend rows from the cached PlayFab leaderboard, with the sign-out
    /// panel visible, then refreshes the record text.
    /// </summary>
    void ShowFacebookLeaderboard()
    {
        for (int i = 0; i < facebookScrollablePanel.childCount; i++)
        {
            Destroy(facebookScrollablePanel.GetChild(i).gameObject);
        }

        facebookConnectionFailedPanel.SetActive(false);
        facebookSignInPanel.SetActive(false);
        facebookLoadingPanel.SetActive(false);
        facebookLeaderBoardPanel.SetActive(true);
        facebookSignOutPanel.SetActive(true);

        HandleFacebookLeaderboardDisplay();

        HandleRecordDistanceDisplay();
    }
    #endregion

    #region Helper

    /// <summary>
    /// A null or empty score array leaves the board without rows and the content size unchanged.
    /// Ranks are the array index plus one, so the order returned by the service sets the displayed
    /// ranks.
    /// </summary>
    void HandleGooglePlayLeaderBoardDisplay()
    {
        IScore[] leaderboardUserScores = mainGameManager.GetLeaderboardService().GetGooglePlayService().GetLeaderBoardScores();

        if (leaderboardUserScores != null && leaderboardUserScores.Length > 0)
        {
            float panelHeight = leaderboardUserScores.Length * (leaderboardPlayerRankPanelPrefab.sizeDelta.y + leaderboardPadding) + leaderboardPadding;

            if (panelHeight < leaderboardScrollViewHeight)
            {
                panelHeight = leaderboardScrollViewHeight;
            }

            leaderboardScrollablePanel.sizeDelta = new Vector2(leaderboardScrollablePanel.sizeDelta.x, panelHeight);
            leaderboardScrollablePanel.anchoredPosition = new Vector2(leaderboardScrollablePanel.anchoredPosition.x, -0.5f * panelHeight);

            for (int i = 0; i < leaderboardUserScores.Length; i++)
            {
                CreateGooglePlayUserPanel(i + 1, leaderboardUserScores[i]);
            }
        }
    }

    /// <summary>
    /// Lays out the cached friend leaderboard like the Google board and reports the friend count,
    /// which is the entry count minus one for the player. With at least one friend listed it
    /// unlocks the friendly spider once.
    /// </summary>
    void HandleFacebookLeaderboardDisplay()
    {
        List<PlayFab.ClientModels.PlayerLeaderboardEntry> leaderboardUserScores = mainGameManager.GetPlayFabService().GetFriendLeaderboardFromCache();

        if (leaderboardUserScores != null && leaderboardUserScores.Count > 0)
        {
            float panelHeight = leaderboardUserScores.Count * (facebookPlayerRankPanelPrefab.sizeDelta.y + facebookPadding) + facebookPadding;

            if (panelHeight < facebookScrollViewHeight)
            {
                panelHeight = facebookScrollViewHeight;
            }

            facebookScrollablePanel.sizeDelta = new Vector2(facebookScrollablePanel.sizeDelta.x, panelHeight);
            facebookScrollablePanel.anchoredPosition = new Vector2(facebookScrollablePanel.anchoredPosition.x, -0.5f * panelHeight);

            for (int i = 0; i < leaderboardUserScores.Count; i++)
            {
                CreateFacebookUserPanel(i + 1, leaderboardUserScores[i]);
            }

            Analytics.CustomEvent("showFacebookFriends", new Dictionary<string, object>
            {
                { "1_FB_friendCount", leaderboardUserScores.Count - 1}
            });

            if (leaderboardUserScores.Count > 1)
            {
                // A value of 0 in activeSpiders marks the spider as locked; setting 1 and saving
                // at once keeps the unlock, and the message is shown only the first time.
                if (mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.Friendly1] == 0)
                {
                    mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.Friendly1] = 1;
                    mainGameManager.GetPlayerDataService().SavePlayerData();
                    spiderUnlockedMessage.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);

                    // Hides message variants 1 to 3 so only the variant at index 0 is visible in
                    // the popup.
                    for (int i = 1; i < 4; i++)
                    {
                        spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
                    }

                    Analytics.CustomEvent("spiderUnlockedFriendly", new Dictionary<string, object>
                    {
                        { "1_spiderUnlocked", true}
                    });

                    spiderUnlockedMessage.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// A rank of 0 is treated as unknown: the incognito picture replaces the number and the hidden
    /// text is set to "???".
    /// </summary>
    void HandleLeaderboardPositionDisplay()
    {
        if (mainGameManager.GetLeaderboardService().GetPlayerLeaderBoardRank() != 0)
        {
            lbPositionText.gameObject.SetActive(true);
            lbPositionText.text = mainGameManager.GetLeaderboardService().GetPlayerLeaderBoardRank().ToString();
            incognitoPic.SetActive(false);
        }
        else
        {
            incognitoPic.SetActive(true);
            lbPositionText.gameObject.SetActive(false);
            lbPositionText.text = "???";
        }
    }

    void HandleRecordDistanceDisplay()
    {
        // F0 rounds to a whole number with no decimals and two apostrophes are appended, so a
        // record of 1234.6 shows as 1235''.
        recordDistanceText.text = string.Format("{0}''", mainGameManager.GetPlayerDataService().GetRecordDistance().ToString("F0"));
    }

    /// <summary>
    /// Rows use the same layout formula as the test rows with i = rank - 1. The name comes from
    /// looking up the score's user id, so GetUserProfileByID must return a profile for every scored
    /// user or the userName access throws.
    /// </summary>
    void CreateGooglePlayUserPanel(int rank, IScore aScoreInfo)
    {
        RectTransform newProfilePanel = Instantiate(leaderboardPlayerRankPanelPrefab);

        newProfilePanel.transform.SetParent(leaderboardScrollablePanel);
        newProfilePanel.anchoredPosition3D = new Vector3(0, 0, 0);
        newProfilePanel.anchoredPosition = new Vector2(0, -0.5f * leaderboardPlayerRankPanelPrefab.sizeDelta.y - leaderboardPadding - (rank - 1) * (leaderboardPlayerRankPanelPrefab.sizeDelta.y + leaderboardPadding));
        Text name = newProfilePanel.transform.Find("Name").GetComponent<Text>();
        name.text = mainGameManager.GetLeaderboardService().GetGooglePlayService().GetUserProfileByID(aScoreInfo.userID).userName;

        Text rankText = newProfilePanel.transform.Find("Rank").GetComponent<Text>();
        rankText.text = rank.ToString() + ".";

        Text score = newProfilePanel.transform.Find("Score").GetComponent<Text>();
        // The service's formatted value is shown as given, while the comparisons elsewhere use the
        // raw value.
        score.text = aScoreInfo.formattedValue;

        // The local user is looked up only when present, and the row whose user id matches it gets
        // a changed background colour to mark the player.
        if (mainGameManager.GetLeaderboardService().GetGooglePlayService().GetLocalUser() != null)
        {
            if (aScoreInfo.userID == mainGameManager.GetLeaderboardService().GetGooglePlayService().GetLocalUser().id)
            {
                Image background = newProfilePanel.transform.Find("Background").GetComponent<Image>();
                background.color = new Color(255, 255, 255);
            }
        }
    }

    /// <summary>
    /// Maps the entry's PlayFab id to a Facebook id through the cached pairs and shows that
    /// friend's info. An entry with no pair is treated as the logged-in player, whose own info
    /// fills the row.
    /// </summary>
    void CreateFacebookUserPanel(int rank, PlayFab.ClientModels.PlayerLeaderboardEntry aLeaderboardItem)
    {
        RectTransform newProfilePanel = Instantiate(facebookPlayerRankPanelPrefab);

        newProfilePanel.transform.SetParent(facebookScrollablePanel);
        newProfilePanel.anchoredPosition3D = new Vector3(0, 0, 0);
        newProfilePanel.anchoredPosition = new Vector2(0, -0.5f * facebookPlayerRankPanelPrefab.sizeDelta.y - facebookPadding - (rank - 1) * (facebookPlayerRankPanelPrefab.sizeDelta.y + facebookPadding));

        bool friendPlayFabAccountExists = false;
        FacebookUserInfo userInfo = new FacebookUserInfo();

        List<PlayFab.ClientModels.FacebookPlayFabIdPair> pairs = mainGameManager.GetPlayFabService().GetFacebookPlayFabIdPairsFromCache();

        for (int i = 0; i < pairs.Count; i++)
        {
            if (pairs[i].PlayFabId == aLeaderboardItem.PlayFabId)
            {
                userInfo = mainGameManager.GetLeaderboardService().GetFacebookService().GetUserInfoById(pairs[i].FacebookId);
                friendPlayFabAccountExists = true;
                break;
            }
        }

        if (!friendPlayFabAccountExists)
        {
            userInfo = mainGameManager.GetLeaderboardService().GetFacebookService().GetUserInfo();
        }

        Text id = newProfilePanel.transform.Find("ID").GetComponent<Text>();
        // The Facebook id is kept in the hidden "ID" text so pictures that finish downloading
        // later can find this row.
        id.text = userInfo.id;

        Text name = newProfilePanel.transform.Find("Name").GetComponent<Text>();
        name.text = userInfo.first_name;

        Text rankText = newProfilePanel.transform.Find("Rank").GetComponent<Text>();
        rankText.text = rank.ToString() + ".";

        Text score = newProfilePanel.transform.Find("Score").GetComponent<Text>();
        score.text = aLeaderboardItem.StatValue.ToString();

        Image profilePicture = newProfilePanel.transform.Find("ProfilePicture").GetComponent<Image>();
        // Uses a picture that is already cached; if none is available yet,
        // HandlefacebookOnUserProfilePictureDownloaded fills it in when the download finishes.
        WWW profilePictureWWW = mainGameManager.GetLeaderboardService().GetFacebookService().GetProfilePictureByUserId(userInfo.id);

        if (profilePictureWWW != null)
        {
            Sprite pictureSprite = Sprite.Create(profilePictureWWW.texture, new Rect(0, 0, 64, 64), Vector2.zero);
            profilePicture.sprite = pictureSprite;
        }

        // The player's own row, found by comparing Facebook ids, gets a changed background colour.
        if (userInfo.id == mainGameManager.GetLeaderboardService().GetFacebookService().GetUserInfo().id)
        {
            Image background = newProfilePanel.transform.Find("Background").GetComponent<Image>();
            background.color = new Color(255, 255, 255);
        }
    }
    #endregion 

    #region UI

    /// <summary>
    /// Back to the main menu: plays the click sound, sets the screen's and the camera's animator
    /// parameters for the leaderboard-to-menu transition, then hands over to the scene manager.
    /// </summary>
    public void OnMainMenuClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", (int)UIAnimations.Leaderboard_MainMenu);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", (int)SceneTransitions.LeaderboardToMenu);
        sceneManager.CallMainMenu(false);
    }

    /// <summary>
    /// Hides the sign-in panel and shows the board before Login is called; a failed login comes
    /// back through googlePlayOnLogInFailed and shows the failure panel.
    /// </summary>
    public void OnLeaderboardSignInClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        leaderboardSignInPanel.SetActive(false);
        leaderboardPanel.SetActive(true);

        mainGameManager.GetLeaderboardService().GetGooglePlayService().Login();
    }

    /// <summary>
    /// Only plays the click sound.
    /// </summary>
    public void OnLeaderboardSignOutClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
    }

    /// <summary>
    /// Shows the board area in place of sign-in while login runs; the outcome arrives through
    /// facebookOnLoggedin or facebookOnFailedToLogIn.
    /// </summary>
    public void OnFBSignInClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        facebookSignInPanel.SetActive(false);
        facebookLeaderBoardPanel.SetActive(true);
        mainGameManager.GetLeaderboardService().GetFacebookService().LoginWithReadPermissinos();
    }

    /// <summary>
    /// The logout result comes back through facebookOnLoggedout, which returns the board to its
    /// sign-in state and clears the rows.
    /// </summary>
    public void OnFBSignOutClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        mainGameManager.GetLeaderboardService().GetFacebookService().Logout();
    }

    public void OnOpenGooglePlayServicesUrl()
    {
        mainGameManager.GetLeaderboardService().GetGooglePlayService().OpenPlayServicesUrl();
    }
    #endregion
}
