/*
 * Relays three calls: intro completion goes to the main menu controller, a main-menu request goes
 * to the scene manager fetched in Awake, and the camera animator's MenuAnimation parameter is
 * reset to 0.
 */
using UnityEngine;

public class MainCameraAnimationUtil : MonoBehaviour {
	private SceneManager_InGame sceneManager;
	
	public MainMenuController mainMenuController;
	public Animator mainMenuCameraAnimator;
	
	void Awake () {
		sceneManager =  SceneManager_InGame.GetSceneManager();
	}
	
	public void OnFinishIntro()
	{
		mainMenuController.FinishIntro();
	}
	
	public void OnCallMainMenu()
	{
		sceneManager.CallMainMenu(false);
	}
	
	public void OnStopMenuAnimation()
	{
		mainMenuCameraAnimator.SetInteger ("MenuAnimation", 0);
	}
}
