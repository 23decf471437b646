/*
 * Runs the main menu. Awake starts menu music and ambience through the shared MainGameManager, and
 * each enable refreshes the upgrade and new-accessory signals, the "Attention" marker and the
 * rate-us panel from saved player data. Button handlers play a click, set the menu's own Animator
 * and the camera Animator to a transition value, then pass the screen change to
 * SceneManager_InGame. Escape quits, but only after UIAnimationUtil reports the menu animation
 * finished; that flag is cleared on every enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainMenuController : MonoBehaviour {

    private MainGameManager mainGameManager;
    private SceneManager_InGame sceneManager;
    public InGameController inGameController;
    private UIAnimationUtil uiAnimationUtil;

    private bool uiAnimationFinished = false;

    public GameObject introAnimation;

    public Animator mainMenuCameraAnimator;

    public string facebookUrl;
    public string twitterUrl;

    public Animator upgradeNowSignal;
    public Animator newAccessorySignal;

    /// <summary>
    /// Found by name on the first enable and cached; OnCloseRateUsPanel hides it without a lookup,
    /// so it relies on OnEnable having run first.
    /// </summary>
    GameObject rateUsPanel;

    // first time all assets are loaded
    private void Awake()
    {
        // Resolved in Awake because OnEnable, which Unity runs right after Awake on first
        // activation, already reads player data through these managers.
        mainGameManager = MainGameManager.GetMainGameManager();
        sceneManager = SceneManager_InGame.GetSceneManager();

        mainGameManager.GetAudioService().PlayMusic(mainGameManager.gameObject, "MenuMusic");
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "Audio_Ambient");

        uiAnimationUtil = GetComponent<UIAnimationUtil>();
    }

    // Use this for initialization
    void Start()
    {
        mainGameManager.GetAccessoriesService().SetAccessoryItem(mainGameManager.GetPlayerDataService().selectedAccessory);
    }

    void OnEnable()
    {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;
        uiAnimationFinished = false;

        upgradeNowSignal.SetBool("Animate", false);
        // Cleared first and set only when upgrade points remain, so the signal matches current
        // data each time the menu reappears.
        if (mainGameManager.GetPlayerDataService().UpgradePointsLeft() > 0)
        {
            upgradeNowSignal.SetBool("Animate", true);
        }
        
        newAccessorySignal.SetBool("Animate", false);
        // Index 0 is skipped. The signal animates if any other accessory is available (1) but
        // still flagged 0 as new; e.g. available [1,1,0,1] with new [1,1,1,0] stops at index 3.
        for (int i = 1; i < mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length; i++)
        {
            if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[i] == 1 && mainGameManager.GetPlayerDataService().GetNewAccessories()[i] == 0)
            {
                newAccessorySignal.SetBool("Animate", true);
                break;
            }
        }

        GameObject spiderSelector = GameObjectSelectorUtil.FindGameObjectInHierarchy(this.transform, "Attention");
        if (mainGameManager.GetPlayerDataService().GetSpiderMenuChecked() == 0)
        {
            spiderSelector.SetActive(true);
        }
        else
        {
            spiderSelector.SetActive(false);
        }

        // The panel shows only when the record distance exceeds 1000 and the rate-us flag is still
        // 0, so a record of exactly 1000 keeps it hidden.
        if(rateUsPanel == null)
        {
            rateUsPanel = GameObjectSelectorUtil.FindGameObjectInHierarchy(this.transform, "RateUsPanel");
        }
        //show rate us UI
        if(mainGameManager.GetPlayerDataService().GetRecordDistance() > 1000f && mainGameManager.GetPlayerDataService().GetRateUs() == 0)
        {
            rateUsPanel.SetActive(true);            
        }
        else
        {
            rateUsPanel.SetActive(false);
        }
    }
    void OnDisable()
    {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;
    }

    void HandleuiAnimationUtilOnAnimationFinished()
    {
        uiAnimationFinished = true;
    }

    // Update is called once per frame
    void Update() {
        if(uiAnimationFinished)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                // Cleared before quitting because GetKey reports a held key on every frame. Both
                // manager objects are deactivated before Application.Quit.
                uiAnimationFinished = false;
                sceneManager.gameObject.SetActive(false);
                mainGameManager.gameObject.SetActive(false);
                Application.Quit();
            }
        }
    }

    public void OnWatchTutorial()
    {
        // Resets the tutorial flag to 0, then takes the normal play path.
        mainGameManager.GetPlayerDataService().SetTutorialPlayed(0);
        OnPlayClick();
    }

    public void OnPlayClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");

        // First play only. Each child of introAnimation starts its AudioSource if it has one, and
        // must carry an Animator, which is set to MenuAnimation 1. The intro flag is then stored
        // as 1, so later clicks go straight to StartGame.
        if (mainGameManager.GetPlayerDataService().GetIntroPlayed() == 0)
        {
            for (int i = 0; i < introAnimation.transform.childCount; i++)
            {
                AudioSource introObjectAudio = introAnimation.transform.GetChild(i).GetComponent<AudioSource>();
                if (introObjectAudio != null)
                {
                    mainGameManager.GetAudioService().PlaySound(introObjectAudio.gameObject, string.Empty);
                }
                Animator introObject = introAnimation.transform.GetChild(i).GetComponent<Animator>();
                introObject.SetInteger("MenuAnimation", 1);
            }
            GetComponent<Animator>().SetInteger("UIAnimation", 1);
            mainMenuCameraAnimator.SetInteger("MenuAnimation", 1);
            mainGameManager.GetPlayerDataService().SetIntroPlayed(1);
        }
        else
        {
            StartGame();
        }
    }

    public void FinishIntro()
    {
        for (int i = 0; i < introAnimation.transform.childCount; i++)
        {
            AudioSource introObjectAudio = introAnimation.transform.GetChild(i).GetComponent<AudioSource>();
            if (introObjectAudio != null)
            {
                mainGameManager.GetAudioService().StopSound(introObjectAudio.gameObject, string.Empty);
            }
        }
        StartGame();
    }

    public void OnLeaderBoardClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        // Menu value 2 is shared by leaderboard, upgrade, spider shop and settings. The camera
        // value is 2 here and 3 for the other three.
        GetComponent<Animator>().SetInteger("UIAnimation", 2);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 2);
        sceneManager.CallLeaderBoard(true);
    }

    public void OnUpgradeClick()
    {

        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", 2);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 3);
        sceneManager.CallUpgradeMenu(true);

    }

    public void OnSpiderShopClick()
    {

        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", 2);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 3);
        sceneManager.CallSpiderShop(true); 

    }

    public void OnSpiderAccessoriesClick()
    {

        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        // Accessories and spider selector use menu value 5 with camera values 11 and 12, and their
        // scene-manager calls take no argument.
        GetComponent<Animator>().SetInteger("UIAnimation", 5);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 11);
        sceneManager.CallSpiderAccessories();

    }

    public void OnSpiderSelectorClick()
    {

        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", 5);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 12);
        sceneManager.CallSpiderSelector();

    }

    public void OnSettingsClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", 2);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", 3);
        sceneManager.CallSettings(true);
    }

    public void OnFacebookLinkClicked()
    {
        Application.OpenURL(facebookUrl);
    }

    public void OnTwitterLinkClicked()
    {
        Application.OpenURL(twitterUrl);
    }

    /// <summary>
    /// Stores the flag as 1 and saves at once, so the OnEnable check keeps the panel hidden on
    /// later visits.
    /// </summary>
    public void OnCloseRateUsPanel()
    {
        mainGameManager.GetPlayerDataService().SetRateUs(1);
        mainGameManager.GetPlayerDataService().SavePlayerData();

        rateUsPanel.SetActive(false);
    }

    void StartGame()
    {
        sceneManager.CallInGameAndStart();
    }
}
