/*
 * Runs the in-game pause menu: its buttons resume, restart, return to the main menu, replay the
 * tutorial, and toggle sound and music. Each handler first plays a click sound through the audio
 * service held by the main game manager. It then works through the scene manager and the in-game
 * controller. Sound and music each have a mute and an unmute button, and only one of each pair is
 * shown. Awake caches the two managers that OnEnable and the handlers use.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameMenuController : MonoBehaviour 
{ 
	private MainGameManager mainGameManager;
	private SceneManager_InGame sceneManager;

	public InGameController inGameController;

	public GameObject soundMuteButton;
	public GameObject soundUnMuteButton;
	public GameObject musicMuteButton;
	public GameObject musicUnMuteButton;

	public Animator mainMenuCameraAnimator;

	/// <summary>
	/// In Unity, Awake runs before the first OnEnable, so the cached managers already exist when
	/// OnEnable reads the audio status.
	/// </summary>
	void Awake()
	{
		mainGameManager = MainGameManager.GetMainGameManager();
		sceneManager = SceneManager_InGame.GetSceneManager();
	}

	/// <summary>
	/// Re-syncs the buttons each time the menu opens. When sound is on, only the mute button shows,
	/// and when it is off, only the unmute button shows. Music follows the same rule.
	/// </summary>
	void OnEnable()
	{
		soundMuteButton.SetActive (mainGameManager.GetAudioService ().GetSoundOnOffStatus ());
		soundUnMuteButton.SetActive (!mainGameManager.GetAudioService ().GetSoundOnOffStatus ());
		musicMuteButton.SetActive (mainGameManager.GetAudioService ().GetMusicOnOffStatus ());
		musicUnMuteButton.SetActive (!mainGameManager.GetAudioService ().GetMusicOnOffStatus ());
	}

	public void OnContinueButtonPressed()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio1");
		sceneManager.CallInGame ();
		inGameController.ResumeGame ();
	}

	public void OnRestartButtonPressed()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio1");
		// The current game is ended before the scene manager restarts play.
		inGameController.EndGame ();
		sceneManager.CallInGameAndStart ();
	}

	public void OnMainMenuButtonPressed()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio1");
		inGameController.EndGame ();
		sceneManager.CallMainMenu (false);
		// Sets the camera animator's integer parameter to the main menu entry value.
		mainMenuCameraAnimator.SetInteger ("MenuAnimation", (int)MENU_ANIMATION.ENTER_MAIN_MENU);
	}

	public void OnSoundMute()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio2");
		// The toggle takes no argument, and the buttons below are set directly rather than read
		// back from the audio service.
		mainGameManager.GetAudioService ().OnSetSoundOnOff ();
		soundMuteButton.SetActive (false);
		soundUnMuteButton.SetActive (true);
	}

	public void OnSoundUnMute()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio2");
		mainGameManager.GetAudioService ().OnSetSoundOnOff ();
		soundMuteButton.SetActive (true);
		soundUnMuteButton.SetActive (false);
	}

	public void OnMusicMute()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio2");
		mainGameManager.GetAudioService ().OnSetMusicOnOff ();
		musicMuteButton.SetActive (false);
		musicUnMuteButton.SetActive (true);
	}

	public void OnMusicUnMute()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio2");
		mainGameManager.GetAudioService ().OnSetMusicOnOff ();
		musicMuteButton.SetActive (true);
		musicUnMuteButton.SetActive (false);
	}

	public void OnTutorialButtonPressed()
	{
		mainGameManager.GetAudioService ().PlaySound (mainGameManager.gameObject, "ClickAudio2");
		// Passes 0 to the player data service, then ends and restarts the game the same way the
		// restart button does.
		mainGameManager.GetPlayerDataService ().SetTutorialPlayed (0);
		inGameController.EndGame ();
		sceneManager.CallInGameAndStart ();
	}
}
