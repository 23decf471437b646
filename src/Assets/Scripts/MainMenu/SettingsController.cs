/*
 * Runs the settings screen. For sound and for music it shows either the mute or the unmute button,
 * based on the audio service's current status, and it highlights the button of the active
 * language. Language buttons are the children of "LanguagesPanel", wired once in Awake, and a
 * language change saves player data. Returning to the main menu plays a click, sets both Animators
 * and asks SceneManager_InGame for the menu; this happens from its button, or from Escape once the
 * UI animation has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsController : MonoBehaviour {

    MainGameManager mainGameManager;
    private UIAnimationUtil uiAnimationUtil;

    private bool uiAnimationFinished = false;

    public Animator mainMenuCameraAnimator;
    public GameObject soundMuteButton, soundUnMuteButton;
    public GameObject musicMuteButton, musicUnMuteButton;
    public string ppURL;

    private void Awake()
    {
        mainGameManager = MainGameManager.GetMainGameManager();

        uiAnimationUtil = GetComponent<UIAnimationUtil>();

        // Each child needs a Button. Its GameObject name is the language value passed to
        // SetLanguage and compared in SetLanguagesUI. btn is declared inside the loop, so each
        // listener captures its own button.
        Transform tf = GameObjectSelectorUtil.FindGameObjectInHierarchy(this, "LanguagesPanel").transform;
        for (int i = 0; i < tf.childCount; i++)
        {
            Button btn = tf.GetChild(i).GetComponent<Button>();
            btn.onClick.AddListener(delegate { OnLanguageSelected(btn); });
        }
    }

    void OnEnable()
    {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;

        // The mute button shows while the status is true, the unmute button while it is false.
        soundMuteButton.SetActive(mainGameManager.GetAudioService().GetSoundOnOffStatus());
        soundUnMuteButton.SetActive(!mainGameManager.GetAudioService().GetSoundOnOffStatus());

        musicMuteButton.SetActive(mainGameManager.GetAudioService().GetMusicOnOffStatus());
        musicUnMuteButton.SetActive(!mainGameManager.GetAudioService().GetMusicOnOffStatus());

        SetLanguagesUI();
    }

    void OnDisable()
    {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;
    }

    void Update()
    {
        if (uiAnimationFinished)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                // Cleared first so a held Escape, reported on every frame, returns only once.
                uiAnimationFinished = false;
                OnMainMenuClick();
            }
        }
    }

    void HandleuiAnimationUtilOnAnimationFinished()
    {
        uiAnimationFinished = true;
    }

    void SetLanguagesUI()
    {
        Transform tf = GameObjectSelectorUtil.FindGameObjectInHierarchy(this, "LanguagesPanel").transform;
        for (int i = 0; i < tf.childCount; i++)
        {
            // Any child whose name equals the current language gets Background_Selected and the
            // rest get Background, so one pass moves the highlight.
            if (tf.GetChild(i).name == mainGameManager.GetLanguageService().GetLanguage())
            {
                tf.GetChild(i).Find("Background_Selected").gameObject.SetActive(true);
                tf.GetChild(i).Find("Background").gameObject.SetActive(false);
            }
            else
            {
                tf.GetChild(i).Find("Background").gameObject.SetActive(true);
                tf.GetChild(i).Find("Background_Selected").gameObject.SetActive(false);
            }
        }
    }

    public void OnMainMenuClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", 1);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", (int)MENU_ANIMATION.ENTER_MAIN_MENU);
        SceneManager_InGame.GetSceneManager().CallMainMenu(false);
    }

    public void OnSoundMute()
    {
        soundMuteButton.SetActive(false);
        soundUnMuteButton.SetActive(true);
        // Mute and unmute call the same service method, and the button pair is swapped here to
        // match. Correct display depends on the visible button reflecting the current status.
        mainGameManager.GetAudioService().OnSetSoundOnOff();
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio2");
    }

    public void OnSoundUnMute()
    {
        soundMuteButton.SetActive(true);
        soundUnMuteButton.SetActive(false);
        mainGameManager.GetAudioService().OnSetSoundOnOff();
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio2");
    }

    public void OnMusicMute()
    {
        musicMuteButton.SetActive(false);
        musicUnMuteButton.SetActive(true);
        mainGameManager.GetAudioService().OnSetMusicOnOff();
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio2");
    }

    public void OnMusicUnMute()
    {
        musicMuteButton.SetActive(true);
        musicUnMuteButton.SetActive(false);
        mainGameManager.GetAudioService().OnSetMusicOnOff();
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio2");
    }

    public void OnLanguageSelected(Button sender)
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");

        // The scene manager's transform is passed along with the new language. Data is saved
        // before the highlight is refreshed from GetLanguage.
        mainGameManager.GetLanguageService().SetLanguage(sender.name, SceneManager_InGame.GetSceneManager().transform);
        mainGameManager.GetPlayerDataService().SavePlayerData();
        SetLanguagesUI();
    }

    public void OnPrivacyPolicyPressed()
    {
        Application.OpenURL(ppURL);
    }
}
