/*
 * Runs the screen shown after a run ends. PrepareEndScreen resets the labels, settles the
 * leaderboard display, sets the XP slider and banner, may grant a random accessory, and can hand
 * off to PrepareXPCollection. When the player is below the maximum level, PrepareXPCollection
 * saves the earned XP to player data at once. It then arms an animated collection that Update
 * advances one tick at a time: distance then flies, or a single reward-XP run. Each tick advances
 * a temporary copy of the XP object, so the slider catches up to the saved value. Ad and Google
 * Play events subscribed in OnEnable call back into PrepareEndScreen or the rank display.
 */
using System.Collections.Generic; 
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class EndScreenController : MonoBehaviour  {
    MainGameManager mainGameManager;
    SceneManager_InGame sceneManager;

    /// <summary>
    /// XP for each snapped fly, used both in the saved total and as the per-tick amount of the fly
    /// phase.
    /// </summary>
    public float flyXPAward = 50;
    /// <summary>
    /// Target length of the distance phase; divided by collectionSpeedForDistance it gives the tick
    /// count, e.g. 0.7 / 0.010 = 70 ticks.
    /// </summary>
    public float XPcollectInSec = 0.7f;
    /// <summary>
    /// Seconds between ticks in the distance phase and the reward-XP phase.
    /// </summary>
    public float collectionSpeedForDistance = 0.010f;
    /// <summary>
    /// Seconds between ticks in the fly phase, one fly per tick.
    /// </summary>
    public float collectionSpeedForFly = 0.200f;
    /// <summary>
    /// Set to 2 only when the booster is active and run XP (not a fixed bonus) is collected. It
    /// multiplies both the saved XP and every animation tick so the two stay equal.
    /// </summary>
    private int XP_multiplier = 1;
    /// <summary>
    /// Delay after PrepareXPCollection before any tick runs.
    /// </summary>
    public float collectionStartDelay = 0.3f;
    /// <summary>
    /// Extra pause between the end of the distance phase and the first fly tick.
    /// </summary>
    public float flyCollectionDelay = 0.2f;
    /// <summary>
    /// Seconds a loaded rank counts as current; 300 means a fresh load at most every five minutes
    /// unless a record or an unknown rank forces one.
    /// </summary>
    public float leaderboardRefreshRate = 300f;

    public InGameController inGameController;
    /// <summary>
    /// The ad callbacks route their PrepareEndScreen and animator calls through this reference
    /// rather than through this instance.
    /// </summary>
    public EndScreenController endScreenController;
    private UIAnimationUtil uiAnimationUtil;
    /// <summary>
    /// Set by the UIAnimationUtil finished event; the Escape key does nothing until it is true.
    /// </summary>
    private bool uiAnimationFinished = false;

    public Transform currentLevelText;
    public Transform nextLevelText;

    public Slider XPSlider;
    public Animator XPHandle;
    public Text currentDistanceMade;
    public Text recordDistance;
    public Text fliesSnapped;
    
    public GameObject leaderBoardPosition;
    public GameObject gameCenterLeaderboardSignInButton;
    public GameObject googlePlayLeaderboardSignInButton;
    public GameObject leaderBoardLoading;
    /// <summary>
    /// Set by the score-loaded event. While true, Update rewrites the rank every frame until
    /// PrepareEndScreen or OnEnable clears it.
    /// </summary>
    private bool writeAndShowLeaderboardPosition = false;

    public Animator upgradeNowSignal;
    public GameObject incognitoPic;

    /// <summary>
    /// Temporary instantiated copy of the player's XP object holding the pre-run value. The
    /// animation advances this copy while the real object already holds the final value. It is
    /// destroyed when collection ends or the screen is left.
    /// </summary>
    ValueLevelAttributeUtil xP_and_Level;
    /// <summary>
    /// Phase flags. Each tick clears its flag first and sets it again only while loops remain, so a
    /// phase stops by not re-arming itself.
    /// </summary>
    private bool collectXPReward = false, collectXPforDistance = false, collectXPforFlies = false;
    /// <summary>
    /// XPCollectSpeed is seconds per tick, XPcollectLoops the ticks left, XPCollectAtOnce the XP
    /// (and shown inches) per tick, XPNextCollectTime the earliest next tick, and sliderHandleUnit
    /// one hundredth of the current level's XP span.
    /// </summary>
    private float XPCollectSpeed,  XPcollectLoops, XPCollectAtOnce, XPNextCollectTime, sliderHandleUnit;
    private float collectionStartTimer, flyCollectionDelayTimer;
    /// <summary>
    /// When non-zero, this replaces the real distance in the animation only; the saved XP still
    /// uses the real distance.
    /// </summary>
    public float distanceMadeTest; // for debug
    /// <summary>
    /// When non-zero, this replaces the real fly count in the animation only.
    /// </summary>
    public int fliesSnappedTest;
    /// <summary>
    /// Computed when a banner is shown, and passed later as the XP bonus once a rewarded video
    /// completes.
    /// </summary>
    private int rewardBonus = 0;
    private bool rewardedVideoAdCompleted = false;
    /// <summary>
    /// True when collection starts at the maximum level. CollectXP then only schedules ticks, and
    /// no XP copy exists to destroy.
    /// </summary>
    private bool maxedOut = false;
    /// <summary>
    /// Static, so it is shared across instances and kept across screen activations; it holds the
    /// Time.time after which a new rank load is allowed.
    /// </summary>
    static float leaderboardRefreshTimer = 0;


    /// <summary>
    /// Running totals written to the distance and fly labels as ticks count them up from zero.
    /// </summary>
    float collectedInches = 0.0f;
    ushort collectedFlies = 0;
    /// <summary>
    /// Last rank read from the leaderboard, kept statically for the offline display. A value of 0
    /// forces a reload and shows the incognito picture.
    /// </summary>
    static int leaderboardLastPosition = 0;

    public GameObject banner_extraXP;
    public GameObject banner_extraXPTimeLeft;
    public Text banner_extraXPTimeLeftTimer;
    public GameObject banner_maxXP;
    public GameObject banner_maxXPReward;
    public GameObject rewardMessagePanel;
    public GameObject rewardMessagePanelNoXPBonus;
    /// <summary>
    /// Banner code last passed to PrepareEndScreen; while it is 3, Update keeps refreshing the
    /// countdown.
    /// </summary>
    private int activeBanner = 0;

    public bool debug = false;

    public Animator mainMenuCameraAnimator;
    public Animator upgradeLevelUpAnimator;
    public GameObject spiderUnlockedMessage;


    /// <summary>
    /// Caches the singletons and the animation helper. OnEnable uses them, and Unity runs Awake
    /// before the first OnEnable.
    /// </summary>
    void Awake () {
        mainGameManager = MainGameManager.GetMainGameManager();
        sceneManager = SceneManager_InGame.GetSceneManager();
        uiAnimationUtil = GetComponent<UIAnimationUtil>();
    }

    /// <summary>
    /// Subscribes on every enable. Each subscription is paired with a removal in OnDisable, so
    /// re-enabling the screen never stacks duplicate handlers.
    /// </summary>
    void OnEnable () {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;
        uiAnimationFinished = false;
 
        mainGameManager.GetAdService().rewardedVideoAdCompleted += OnRewardedVideoAdCompleted;
        mainGameManager.GetAdService().rewardedVideoAdDismissed += OnRewardedVideoAdDismissed;
        mainGameManager.GetAdService().videoInterstitialAdCompleted += OnVideoInterstitialAdCompleted;

        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLoggedin += HandlegooglePlayOnLoggedin;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnScoreSubmitted += HandlegooglePlayOnScoreSubmitted;
        mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLocaUserScoreLoaded += HandlegooglePlayOnLocaUserScoreLoaded;

        // Clears a true left from a previous showing so no stale rank is written before a new load
        // finishes.
        writeAndShowLeaderboardPosition = false;      
    }

    void OnDisable () {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;

        // Service unsubscriptions are skipped when the manager reference is null.
        if (mainGameManager != null) {
            mainGameManager.GetAdService().rewardedVideoAdCompleted -= OnRewardedVideoAdCompleted;
            mainGameManager.GetAdService().rewardedVideoAdDismissed -= OnRewardedVideoAdDismissed;
            mainGameManager.GetAdService().videoInterstitialAdCompleted -= OnVideoInterstitialAdCompleted;

            mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLoggedin -= HandlegooglePlayOnLoggedin;
            mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnScoreSubmitted -= HandlegooglePlayOnScoreSubmitted;
            mainGameManager.GetLeaderboardService().GetGooglePlayService().googlePlayOnLocaUserScoreLoaded -= HandlegooglePlayOnLocaUserScoreLoaded;
        }  
    }

    void HandleuiAnimationUtilOnAnimationFinished () {
        uiAnimationFinished = true;
    }

    /// <summary>
    /// First step of the login chain: login, then submit score, then load scores, then local score
    /// loaded, then the flag. It shows the loading indicator and submits the record cast to int, so
    /// 1234.9 inches is submitted as 1234.
    /// </summary>
    private void HandlegooglePlayOnLoggedin () {
        leaderBoardPosition.SetActive(false);
        googlePlayLeaderboardSignInButton.SetActive(false);
        leaderBoardLoading.SetActive(true);

        mainGameManager.GetLeaderboardService().GetGooglePlayService().SubmitScore((int)mainGameManager.GetPlayerDataService().GetRecordDistance());
    }

    /// <summary>
    /// Loads scores only after the submit is confirmed, so the loaded rank reflects the submitted
    /// record.
    /// </summary>
    private void HandlegooglePlayOnScoreSubmitted () {
        mainGameManager.GetLeaderboardService().GetGooglePlayService().LoadLeaderboardScores();
    }

    /// <summary>
    /// Only sets the flag; the UI write happens in Update on the main loop.
    /// </summary>
    private void HandlegooglePlayOnLocaUserScoreLoaded () {
        writeAndShowLeaderboardPosition = true;
    }
		
	// Update is called once per frame
	void Update () {
        // The reward and distance phases are armed by PrepareXPCollection, while the fly phase is
        // armed only when the distance phase ends. Calling all three every frame lets whichever is
        // armed advance.
        CollectRewardXP();
        CollectXPforDistance();
        CollectXPforFlies();
        UpdateTimeLeftForRewardVideo();
        WriteAndShowLeaderboardPosition();

        // The flag is cleared before leaving so a held Escape key triggers OnMainMenuClick only
        // once.
        if (uiAnimationFinished && Input.GetKey(KeyCode.Escape)) {
            uiAnimationFinished = false;
            OnMainMenuClick();
        }
	}

    /// <summary>
    /// Shows the rank from the current player score info and stores it in the static cache, so
    /// later screens within the refresh window can show it without a load.
    /// </summary>
    private void WriteAndShowLeaderboardPosition () {
        if (writeAndShowLeaderboardPosition) {
            leaderBoardPosition.SetActive(true);
            leaderBoardLoading.SetActive(false);
            Text leaderboardPositionText = leaderBoardPosition.GetComponent<Text>();
            googlePlayLeaderboardSignInButton.SetActive(false);
            leaderboardPositionText.text = mainGameManager.GetLeaderboardService().GetGooglePlayService().GetCurrentPlayerScoreInfo().rank.ToString();
            leaderboardLastPosition = mainGameManager.GetLeaderboardService().GetGooglePlayService().GetCurrentPlayerScoreInfo().rank;

            // Rank 0 is treated as no rank: the number is hidden and the incognito picture is
            // shown instead.
            if (leaderboardLastPosition == 0) {
                leaderboardPositionText.gameObject.SetActive(false);
                incognitoPic.SetActive(true);
            } else {
                leaderboardPositionText.gameObject.SetActive(true);
                incognitoPic.SetActive(false);

            }
        } 
    }

    /// <summary>
    /// collect starts the XP animation, reward grants an accessory and shows the reward panel,
    /// XPBonus 0 means run XP while any other value is a fixed bonus, and banner selects the banner
    /// layout (0 leaves it unchanged). The method is called for the first display and again by the
    /// ad callbacks.
    /// </summary>
    public void PrepareEndScreen (bool collect, bool reward, int XPBonus, int banner) {

        // Runs on every call, including the repeat call made after an ad closes.
        mainGameManager.GetPlayerDataService().SendAnalyticDataAtGameOver(inGameController.GetDistanceMade());

        // Hides every rank element first; the branches below decide which one to show.
        leaderBoardPosition.SetActive(false);
        writeAndShowLeaderboardPosition = false;
        gameCenterLeaderboardSignInButton.SetActive(false);
        googlePlayLeaderboardSignInButton.SetActive(false);

        // Labels start at zero because the collection ticks count them up.
        currentDistanceMade.text = "0''";
        fliesSnapped.text = "0";

        // When logged in, a load is pending, so the loading indicator is shown; otherwise only the
        // sign-in button is shown.
        if (mainGameManager.GetLeaderboardService().GetGooglePlayService().IsUserLoggedIn()) {
            leaderBoardLoading.SetActive(true);
        } else {
            leaderBoardPosition.SetActive(false);
            googlePlayLeaderboardSignInButton.SetActive(true);
            leaderBoardLoading.SetActive(false);
        }

        // A new record is stored before posting, so the posted and later-displayed values use the
        // new record.
        if (inGameController.GetDistanceMade() > mainGameManager.GetPlayerDataService().GetRecordDistance() ) {
            mainGameManager.GetPlayerDataService().SetRecordDistance(inGameController.GetDistanceMade());

            mainGameManager.GetLeaderboardService().PostRecordDistanceToLeaderboard();

            if (debug)
                Debug.Log("Leaderboard position - new record - post and load");
        } else if (leaderboardRefreshTimer < Time.time || leaderboardLastPosition == 0) { // only load new leaderboard position every 5 mins (editable)
            leaderboardRefreshTimer = Time.time + leaderboardRefreshRate;
            mainGameManager.GetLeaderboardService().LoadScores();

            if (debug)
                Debug.Log("Leaderboard position - current value loading");
        } else { // show offline position
            // Shows the cached rank without a network call; the number appears only when the user
            // is logged in.
            Text leaderboardPositionText = leaderBoardPosition.GetComponent<Text>();
            leaderboardPositionText.text = leaderboardLastPosition.ToString();

            if (mainGameManager.GetLeaderboardService().GetGooglePlayService().IsUserLoggedIn()) {
                leaderBoardPosition.SetActive(true);
            }
            leaderBoardLoading.SetActive(false);

            if (debug)
                Debug.Log("Leaderboard position - offline value shown");
        }


        // go to record distance
        recordDistance.text = mainGameManager.GetPlayerDataService().GetRecordDistance().ToString("F0") + "''";



        // go to level
        languageData myLanguageData;
        myLanguageData = new languageData();
       
        string buttonText = string.Empty;
        // The label is the translated T141 text followed by the level number; the translation's
        // length is passed so the language service can lay out the text.
        myLanguageData = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T141");
        buttonText = myLanguageData.text + " " + mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel().ToString();
        mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(currentLevelText, myLanguageData.length, buttonText); // to update if necessary linebreak ect., intanciate parent

        // At the maximum level there is no next level, so both labels show the same level. The
        // slider unit uses the span from the previous level to the current one.
        if (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel() == mainGameManager.GetPlayerDataService().GetMaximumLevel()) {
            // level
            mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, myLanguageData.length, buttonText);

            // slider
            sliderHandleUnit = (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()) - mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()-1))/100.0f;        
        } else {
            buttonText = myLanguageData.text + " " + (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1).ToString();
            mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, myLanguageData.length, buttonText);

            // Example: level values 1000 and 1500 give a unit of 5; with XP 1200 the slider reads
            // (200 / 5) / 100 = 0.4.
            sliderHandleUnit = (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1) - mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()))/100.0f;        
        }

        XPSlider.value = ((mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentValue() - mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel())) / sliderHandleUnit) / 100.0f;
        // At the maximum level the slider is forced full whatever the formula gave.
        if (mainGameManager.GetPlayerDataService().MaximumLevelReached()) {
            XPSlider.value = 1.0f;
        }

        // The reward bonus is found by mapping total XP to a reward level and reading that level's
        // amount; the booster doubles it.
        if (banner != 0) {
            mainGameManager.GetPlayerDataService().GetXpRewardLevelPerXPAmount().SetAttributeVaule(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentValue());
            int level = mainGameManager.GetPlayerDataService().GetXpRewardLevelPerXPAmount().GetCurrentLevel();
            mainGameManager.GetPlayerDataService().GetXpRewardAmountPerLevel().SetLevel(level);
            rewardBonus = (int)mainGameManager.GetPlayerDataService().GetXpRewardAmountPerLevel().GetCurrentLevelValue();

            // XP Booster
            if (mainGameManager.GetPlayerDataService().IsXP_Booster()) {
                rewardBonus = rewardBonus * 2;
            }

            // Each child under Reward must be named with an integer, or int.Parse throws. Only the
            // child whose number equals rewardBonus stays active.
            Transform rewardDisplayRoot = banner_extraXP.transform.Find("Mask");
            rewardDisplayRoot = rewardDisplayRoot.transform.Find("Container");
            rewardDisplayRoot = rewardDisplayRoot.transform.Find("Panel");
            rewardDisplayRoot = rewardDisplayRoot.transform.Find("Reward");
            for (int i = 0; i < rewardDisplayRoot.childCount; i++) {
                // name numbers to compare
                if (int.Parse(rewardDisplayRoot.GetChild(i).name) == rewardBonus) {
                    rewardDisplayRoot.GetChild(i).gameObject.SetActive(true);
                } else {
                    rewardDisplayRoot.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        // Codes outside 1 to 4 match no case, so the banner objects keep their previous states.
        activeBanner = banner;
        switch(banner) {
            case 1: // maxed out
                    banner_extraXP.SetActive(false);
                    banner_extraXPTimeLeft.SetActive(false);
                    banner_maxXP.SetActive(true);
                    banner_maxXPReward.SetActive(false);
                break;
            case 2: // promotion: extra XP
                    banner_extraXP.SetActive(true);
                    banner_extraXPTimeLeft.SetActive(false);
                    banner_maxXP.SetActive(false);
                    banner_maxXPReward.SetActive(false);
                break;
            case 3: // extra XP: time left
                    banner_extraXP.SetActive(false);
                    banner_extraXPTimeLeft.SetActive(true);
                    banner_maxXP.SetActive(false);
                    banner_maxXPReward.SetActive(false);
                break;
            case 4: // max reward reached
                    banner_extraXP.SetActive(false);
                    banner_extraXPTimeLeft.SetActive(false);
                    banner_maxXP.SetActive(false);
                    banner_maxXPReward.SetActive(true);
                break;
        }

        // show reward when video ad completed
        if (reward) {

            // write reward texts
            if (XPBonus != 0) {
                Transform rewardMessagePanelXP = rewardMessagePanel.transform.Find("Panel");
                Text XPrewardDisplay = rewardMessagePanelXP.transform.Find("XP").Find("XP").GetComponent<Text>();
                XPrewardDisplay.text = XPBonus.ToString();
            }

            // Accessories
            bool allUnlocked = true;
            for (int i = 1; i < mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length; i++) {
                if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[i] == 0) {
                    allUnlocked = false;
                    break;
                }
            }


            int randomAccessory = 0;

            // With everything unlocked, the draw picks any index from 1 to Length-1 (the int
            // Random.Range excludes its maximum), so an owned accessory is granted again.
            if (allUnlocked) {
                randomAccessory = Random.Range(1, mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length);
            } else {
                // Locked accessories are bucketed by the sum of their attribute bonuses; sums
                // other than 1, 2 or 3 go into no bucket and are never drawn.
                List<int> attributePlus1 = new List<int>();
                List<int> attributePlus2 = new List<int>();
                List<int> attributePlus3 = new List<int>();

                // find all accessories which are not unlocked and their attribute bonus
                for (int i = 1; i < mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length; i++) {
                    if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[i] == 0) {
                        int bonusCalc = 0;
                        for (int j = 0; j < mainGameManager.GetAccessoriesService().accessories[i].attributeBonus.Length; j++) {
                            bonusCalc += mainGameManager.GetAccessoriesService().accessories[i].attributeBonus[j];
                        }

                        switch (bonusCalc) {
                            case 1: attributePlus1.Add(i);
                                break;
                            case 2: attributePlus2.Add(i);
                                break;
                            case 3: attributePlus3.Add(i);
                                break;
                        }
                    }
                }

                int randomIndex;
                // Random.Range(1, 11) yields 1 to 10. Values 1-6 (60%) prefer +1, 7-9 (30%) prefer
                // +2, and 10 (10%) prefers +3, each falling back to the other buckets when its own
                // is empty.
                int random = Random.Range(1, 11);
                if (random <= 6) {
                    if (attributePlus1.Count > 0) {
                        randomIndex = Random.Range(0, attributePlus1.Count);
                        randomAccessory = attributePlus1[randomIndex];
                    } else if (attributePlus2.Count > 0) {
                        randomIndex = Random.Range(0, attributePlus2.Count);
                        randomAccessory = attributePlus2[randomIndex];
                    } else {
                        randomIndex = Random.Range(0, attributePlus3.Count);
                        randomAccessory = attributePlus3[randomIndex];
                    }
                } else if (random <= 9 ) {
                    if (attributePlus2.Count > 0) {
                        randomIndex = Random.Range(0, attributePlus2.Count);
                        randomAccessory = attributePlus2[randomIndex];
                    } else if (attributePlus1.Count > 0) {
                        randomIndex = Random.Range(0, attributePlus1.Count);
                        randomAccessory = attributePlus1[randomIndex];
                    } else {
                        randomIndex = Random.Range(0, attributePlus3.Count);
                        randomAccessory = attributePlus3[randomIndex];
                    }
                } else {
                    if (attributePlus3.Count > 0) {
                        randomIndex = Random.Range(0, attributePlus3.Count);
                        randomAccessory = attributePlus3[randomIndex];
                    } else if (attributePlus1.Count > 0) {
                        randomIndex = Random.Range(0, attributePlus1.Count);
                        randomAccessory = attributePlus1[randomIndex];
                    } else {
                        randomIndex = Random.Range(0, attributePlus2.Count);
                        randomAccessory = attributePlus2[randomIndex];
                    }
                }
             }




            // The unlock is saved before the panel is filled, so it persists even if the screen is
            // left at once.
            mainGameManager.GetPlayerDataService().GetAvailableAccessories()[randomAccessory] = 1;
            mainGameManager.GetPlayerDataService().SavePlayerData();

            // The accessory is written into whichever panel will be shown, matching the choice
            // made for the XP text.
            Transform rewardTransform;
            if (XPBonus != 0) {
                rewardTransform = rewardMessagePanel.transform.Find("Panel").Find("Accessory");
            } else {
                rewardTransform = rewardMessagePanelNoXPBonus.transform.Find("Panel").Find("Accessory");
            }

            rewardTransform.Find("Image").Find("PropImage").GetComponent<Image>().sprite = mainGameManager.GetAccessoriesService().accessories[randomAccessory].picture;
            rewardTransform.Find("PropName").GetComponent<Text>().text = mainGameManager.GetAccessoriesService().accessories[randomAccessory].itemName;


            if (XPBonus != 0) {
                rewardMessagePanel.SetActive(true);
            } else {
                rewardMessagePanelNoXPBonus.SetActive(true);
            }
        }



        // Collection starts last so the labels and slider set above are in place before the first
        // tick.
        if (collect) {
            PrepareXPCollection(XPBonus);
        }
    }

    private void UpdateTimeLeftForRewardVideo () {
        if (activeBanner == 3) {
            if (mainGameManager.GetPlayerDataService().GetRemainingTimeToRewardVideo() > 0 ) {
                banner_extraXPTimeLeftTimer.text = mainGameManager.GetPlayerDataService().GetFormattedRemainingTimeToRewardVideo();
            } else {
                banner_extraXP.SetActive(true);
                banner_extraXPTimeLeft.SetActive(false);
                banner_maxXP.SetActive(false);
                activeBanner = 2;
            }
        }
    }

    /// <summary>
    /// Sets up one collection run. Real XP is saved immediately, and a copy holding the old value
    /// is animated toward it by the tick methods.
    /// </summary>
    void PrepareXPCollection (int XPBonus) {
        collectionStartTimer = Time.time + collectionStartDelay;
        // The handle animation runs for the whole collection and is switched off by the final
        // tick.
        if (XPHandle.gameObject.activeSelf) {
            XPHandle.SetBool("Animation", true);
        }

        XPCollectSpeed = collectionSpeedForDistance;

        XP_multiplier = 1;
        if ((XPBonus == 0) && (mainGameManager.GetPlayerDataService().IsXP_Booster())) {
            XP_multiplier = 2;
        }

        // For run XP, e.g. 70 ticks and 350 inches give 5 inches and 5 XP per tick. A fixed bonus
        // always uses 20 ticks, so 300 XP gives 15 per tick.
        if (XPBonus == 0) {
            collectXPforDistance = true;
            XPcollectLoops = Mathf.Round(XPcollectInSec / XPCollectSpeed);
            if (distanceMadeTest != 0) {
                XPCollectAtOnce = distanceMadeTest / XPcollectLoops;
            } else {
                XPCollectAtOnce = inGameController.GetDistanceMade() / XPcollectLoops;
            }
        } else {
            collectXPReward = true;
            XPcollectLoops = 20;
            XPCollectAtOnce = XPBonus / 20f;
        }


        // Resets the display counters so a repeat call after an ad counts up from zero again.
        collectedInches = 0.0f;
        collectedFlies = 0;

        if (!mainGameManager.GetPlayerDataService().MaximumLevelReached()) {

            languageData myLanguageData;
            myLanguageData = new languageData();

            string buttonText = string.Empty;
            myLanguageData = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T141");
            buttonText = myLanguageData.text + " " + mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel().ToString();
            mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(currentLevelText, myLanguageData.length, buttonText);

            buttonText = myLanguageData.text + " " + (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1).ToString();
            mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, myLanguageData.length, buttonText);


            // Instantiating the component clones its GameObject. The value is then set explicitly
            // so the copy holds the pre-run XP before the real object is increased below.
            xP_and_Level = Instantiate(mainGameManager.GetPlayerDataService().GetXP_and_Level(), Vector3.zero, Quaternion.identity);
            xP_and_Level.SetAttributeVaule(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentValue());

            // Example: 400 inches and 3 flies with the booster give 400*2 + 3*50*2 = 1100 XP. A
            // fixed bonus is added as is, without the multiplier.
            if (XPBonus == 0) {
                mainGameManager.GetPlayerDataService().GetXP_and_Level().IncreaseAttributeByValue(inGameController.GetDistanceMade() * XP_multiplier);
                mainGameManager.GetPlayerDataService().GetXP_and_Level().IncreaseAttributeByValue(inGameController.GetFliesSnapped() * flyXPAward * XP_multiplier);
            } else {
                mainGameManager.GetPlayerDataService().GetXP_and_Level().IncreaseAttributeByValue(XPBonus);
            }

            // prevent breaking maximum
            if (mainGameManager.GetPlayerDataService().MaximumLevelReached()) {
                mainGameManager.GetPlayerDataService().GetXP_and_Level().SetAttributeVaule(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetMaximumLevel()));
            }
            // Saved before the animation, so leaving mid-collection keeps the full award.
            mainGameManager.GetPlayerDataService().SavePlayerData();

            maxedOut = false;  
            // The slider starts from the copy's old value and level, not the saved final one.
            sliderHandleUnit = (xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel()+1) - xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel()))/100.0f;        
            XPSlider.value = ((xP_and_Level.GetCurrentValue() - xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel())) / sliderHandleUnit) / 100.0f;


        } else {
            // Already at the maximum level: the slider is full, no copy is created, and the labels
            // show the previous and current level.
            maxedOut = true;
            XPSlider.value = 1.0f;
            languageData myLanguageData;
            myLanguageData = new languageData();

            string buttonText = string.Empty;
            myLanguageData = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T141");
            buttonText = myLanguageData.text + " " + (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()-1).ToString();
            mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(currentLevelText, myLanguageData.length, buttonText);

            buttonText = myLanguageData.text + " " + mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel().ToString();
            mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, myLanguageData.length, buttonText);
        }


        // unlock spiders
        if (inGameController.GetFliesSnapped() >= 50 && mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.Catchy] == 0) {
            mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.Catchy] = 1;
            mainGameManager.GetPlayerDataService().SavePlayerData();

            for (int i = 0; i < 4; i++) {
                if (i == (int)Spiders.Catchy - 1) {
                    spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.SetActive(true);
                } else {
                    spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
                }
            }

            Analytics.CustomEvent("spiderUnlockedCatchy", new Dictionary<string, object>
                   {
               { "1_spiderUnlocked", true }
                   });

            spiderUnlockedMessage.SetActive(true);
        }

        // Challenge unlocks at 1500 inches or more while all five upgrades are still at level 1.
        if (inGameController.GetDistanceMade() >= 1500 && mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.Challenge] == 0
           && mainGameManager.GetPlayerDataService().GetMaximumEnergyLevel() == 1
           && mainGameManager.GetPlayerDataService().GetSwingPowerLevel() == 1
           && mainGameManager.GetPlayerDataService().GetFlyEnergyBoostLevel() == 1
           && mainGameManager.GetPlayerDataService().GetRestorationRateLevel() == 1
           && mainGameManager.GetPlayerDataService().GetAutoTargetLevel() == 1 ) {
            mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.Challenge] = 1;
            mainGameManager.GetPlayerDataService().SavePlayerData();

            for (int i = 0; i < 4; i++) {
                if (i == (int)Spiders.Challenge - 1) { 
                    spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.SetActive(true);
                } else {
                    spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
                }
            }

            Analytics.CustomEvent("spiderUnlockedChallenge", new Dictionary<string, object>
                   {
               { "1_spiderUnlocked", true }
                   });

            spiderUnlockedMessage.SetActive(true);
        }

        // Checked after the XP was saved, so a level reached in this run counts. King uses child 3
        // directly and hides children 0 to 2.
        if (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel() >= 25 && mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.King] == 0) {
            mainGameManager.GetSpiderService().activeSpiders[(int)Spiders.King] = 1;
            mainGameManager.GetPlayerDataService().SavePlayerData();

            spiderUnlockedMessage.transform.GetChild(0).GetChild(3).gameObject.SetActive(true);
            for (int i = 0; i < 3; i++) {
                spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }

            Analytics.CustomEvent("spiderUnlockedKing", new Dictionary<string, object>
                   {
               { "1_spiderUnlocked", true }
                   });

            spiderUnlockedMessage.SetActive(true);
        }
    }

    /// <summary>
    /// A tick for the fixed bonus. With 20 loops, ticks 1 to 20 each add a share and count down.
    /// Tick 21 sees 0 loops, so CollectXP only syncs the slider before this method finishes.
    /// </summary>
    private void CollectRewardXP () {
        if (collectXPReward && Time.time > collectionStartTimer && Time.time > XPNextCollectTime) {
            collectXPReward = false;
            CollectXP();

            if (XPcollectLoops > 0) {
                mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "Bleep_Fly");
                XPcollectLoops --;
                collectXPReward = true;
            } else {
                // Last tick: stops the handle, destroys the copy (none exists when maxed out) and
                // signals when upgrade points are left.
                if (XPHandle.gameObject.activeSelf) {
                    XPHandle.SetBool("Animation", false);
                }
                if (!maxedOut) {
                    Destroy(xP_and_Level.gameObject);
                }
                if (mainGameManager.GetPlayerDataService().UpgradePointsLeft() > 0) {
                    upgradeNowSignal.SetBool("Animate", true);
                }
            }
        }
    }

    /// <summary>
    /// With 70 loops, 70 ticks add inches and XP. The tick that finds 0 loops switches to the fly
    /// phase with the fly count as loops, flyXPAward per tick and the slower fly speed.
    /// </summary>
    private void CollectXPforDistance () {
        if (collectXPforDistance && Time.time > collectionStartTimer && Time.time > XPNextCollectTime) {
            collectXPforDistance = false;
            CollectXP();

            if (XPcollectLoops > 0) {
                collectedInches += XPCollectAtOnce;
                currentDistanceMade.text = collectedInches.ToString("F0") + "''";
                mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "Bleep_XP");
                XPcollectLoops --;
                collectXPforDistance = true;
            } else {
                collectXPforFlies = true;
                flyCollectionDelayTimer = Time.time + flyCollectionDelay;
                // Test fly count replaces the real one only for the animation, matching
                // distanceMadeTest.
                if (fliesSnappedTest != 0) {
                    XPcollectLoops = fliesSnappedTest;
                } else {
                    XPcollectLoops = inGameController.GetFliesSnapped();
                }
                XPCollectAtOnce = flyXPAward;
                XPCollectSpeed = collectionSpeedForFly;
            }
        }
    }

    /// <summary>
    /// Also waits for the pause set when the distance phase ended. With zero flies the first tick
    /// goes straight to the finishing branch.
    /// </summary>
    private void CollectXPforFlies () {
        if (collectXPforFlies && Time.time > collectionStartTimer && Time.time > XPNextCollectTime && Time.time > flyCollectionDelayTimer) {
            collectXPforFlies = false;
            CollectXP();

            if (XPcollectLoops > 0) {
                collectedFlies ++;
                fliesSnapped.text = collectedFlies.ToString();
                mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "Bleep_Fly");
                XPcollectLoops --;
                collectXPforFlies = true;
            } else {
                if (XPHandle.gameObject.activeSelf) {
                    XPHandle.SetBool("Animation", false);
                }
                if (!maxedOut) {
                    Destroy(xP_and_Level.gameObject);
                }
                if (mainGameManager.GetPlayerDataService().UpgradePointsLeft() > 0) {
                    upgradeNowSignal.SetBool("Animate", true);
                }
            }
        }
    }

    /// <summary>
    /// Schedules the next tick, then advances the copy by one share. Comparing the copy's level
    /// before and after detects a level-up, which recomputes the slider unit for the new level.
    /// </summary>
    void CollectXP () {
        XPNextCollectTime = Time.time + XPCollectSpeed;

        if (!maxedOut) {
            if (XPcollectLoops > 0) {
                int levelGeting = xP_and_Level.GetCurrentLevel();
                xP_and_Level.IncreaseAttributeByValue(XPCollectAtOnce * XP_multiplier);

                // No level change: the slider moves within the copy's current level, or fills when
                // the player is at the maximum level, pinning the saved XP to that level's value.
                if (levelGeting == xP_and_Level.GetCurrentLevel()) {

                    if (mainGameManager.GetPlayerDataService().MaximumLevelReached()) {
                        mainGameManager.GetPlayerDataService().GetXP_and_Level().SetAttributeVaule(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()));
                        XPSlider.value = 1.0f;
                    } else {
                        XPSlider.value = ((xP_and_Level.GetCurrentValue() - xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel())) / sliderHandleUnit) / 100.0f;
                    }

                } else {
                    // Level-up: plays the level-up animation and sound before the labels and
                    // slider unit are rebuilt for the new level.
                    upgradeLevelUpAnimator.SetBool("LevelUp", true);
                    mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "LevelUpSound");

                    if (mainGameManager.GetPlayerDataService().MaximumLevelReached()) {
                        mainGameManager.GetPlayerDataService().GetXP_and_Level().SetAttributeVaule(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()));
                        XPSlider.value = 1.0f;
                    } else {
                        languageData myLanguageData;
                        myLanguageData = new languageData();

                        string buttonText = string.Empty;
                        myLanguageData = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T141");
                        buttonText = myLanguageData.text + " " + mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel().ToString();
                        mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(currentLevelText, myLanguageData.length, buttonText);

                        buttonText = myLanguageData.text + " " + (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1).ToString();
                        mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, myLanguageData.length, buttonText);

                        sliderHandleUnit = (xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel()+1) - xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel()))/100.0f;
                        XPSlider.value = ((xP_and_Level.GetCurrentValue() - xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel())) / sliderHandleUnit) / 100.0f;
                    }
                }
            } else {
                // With no loops left no XP is added; this final call only syncs the slider to the
                // copy's value.
                if (mainGameManager.GetPlayerDataService().MaximumLevelReached()) {
                    XPSlider.value = 1.0f;
                } else {
                    XPSlider.value = ((xP_and_Level.GetCurrentValue() - xP_and_Level.GetLevelValue(xP_and_Level.GetCurrentLevel())) / sliderHandleUnit) / 100.0f;
                }             
            }
        }
    }

    /// <summary>
    /// Each exit destroys the copy first so it does not stay in the scene after leaving
    /// mid-collection; Unity treats a destroyed object as null on later checks.
    /// </summary>
    public void OnRestartClick () {
        if (xP_and_Level != null) {
            Destroy(xP_and_Level.gameObject);
        }
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        sceneManager.CallInGameAndStart();
    }

    public void OnUpgradeClick () {
        if (xP_and_Level != null) {
            Destroy(xP_and_Level.gameObject);
        }
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        inGameController.EndGame();
        // The upgrade and spider-shop exits share UIAnimation 2 and camera state 3 and differ only
        // in the scene call.
        GetComponent<Animator>().SetInteger("UIAnimation", 2);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 3);
        sceneManager.CallUpgradeMenu(true);
    }

    public void OnSpiderShopClick () {
        if (xP_and_Level != null) {
            Destroy(xP_and_Level.gameObject);
        }
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        inGameController.EndGame();
        GetComponent<Animator>().SetInteger("UIAnimation", 2);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 3);
        sceneManager.CallSpiderShop(true);
    }

    public void OnMainMenuClick () {
        if (xP_and_Level != null) {
            Destroy(xP_and_Level.gameObject);
        }
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        inGameController.EndGame();
        GetComponent<Animator>().SetInteger("UIAnimation", 1);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", (int)MENU_ANIMATION.ENTER_MAIN_MENU);
        sceneManager.CallMainMenu(false);
    }

    public void OnRewardedVideoAdClick () {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        mainGameManager.GetAdService().ShowRewardedVideoAd();      
    }

    /// <summary>
    /// Both completion events set the flag, so the dismiss path below takes its reward branch for
    /// either kind of ad.
    /// </summary>
    void OnRewardedVideoAdCompleted () {
        rewardedVideoAdCompleted = true;
        OnRewardedVideoAdDismissed();
    }

    void OnVideoInterstitialAdCompleted () {
        rewardedVideoAdCompleted = true;
        OnRewardedVideoAdDismissed();
    }

    /// <summary>
    /// Every ad close reopens the end screen without an ad and resets the reward-video timer. A
    /// completed ad also resets the ad timer and grants the reward, with the stored bonus only
    /// below the maximum level. Banner 0 keeps the current banner and leaves rewardBonus unchanged.
    /// </summary>
    void OnRewardedVideoAdDismissed () {
        sceneManager.CallEndScreenNoAd();
        endScreenController.GetComponent<Animator>().SetInteger("UIAnimation", 4);
        mainGameManager.GetPlayerDataService().ResetRewardVideoTimer();

        if (rewardedVideoAdCompleted) {
            rewardedVideoAdCompleted = false;
            mainGameManager.GetPlayerDataService().ResetAdTimer();
            if (!mainGameManager.GetPlayerDataService().MaximumLevelReached()) {
                endScreenController.PrepareEndScreen(true, true, rewardBonus, 0);
            } else {
                endScreenController.PrepareEndScreen(true, true, 0, 0);
            }
        } else {
            // An ad closed before completion redisplays the screen with no collection and no
            // reward.
            endScreenController.PrepareEndScreen(false, false, 0, 0);
        }
    }

    public void OnGooglePlayLeaderboardSignInClick () {
        // Login success arrives through the googlePlayOnLoggedin event, which starts the
        // submit-and-load chain.
        mainGameManager.GetLeaderboardService().GetGooglePlayService().Login();
    }

    public void OnOpenGooglePlayServicesUrl () {
        mainGameManager.GetLeaderboardService().GetGooglePlayService().OpenPlayServicesUrl();
    }


}
