/*
 * Runs the web tutorial popup. The tutorial button logs analytics events, marks the video as
 * watched in player data, opens webTutorialUrl, and closes the popup, which raises the static
 * onClosed event.
 */
using UnityEngine;
using System.Collections.Generic;

using UnityEngine.Analytics; 

public class WebTutorialContoller : MonoBehaviour {
	private MainGameManager mainGameManager;
	private SceneManager_InGame sceneManager_InGame;
	
	public string webTutorialUrl;
	public Animator mainMenuCameraAnimator;
	
	/// <summary>
	/// Static, so all instances share one set of listeners, and each listener stays attached until
	/// it removes itself.
	/// </summary>
	public static event OnClosedDelegate onClosed;
	
	void Awake()
	{
		mainGameManager = MainGameManager.GetMainGameManager();
		sceneManager_InGame = SceneManager_InGame.GetSceneManager();
	}
	
	public void OnClosed()
	{
		gameObject.SetActive(false);
		
		if (onClosed != null) {
			onClosed();
		}
	}
	
	public void OnWebTutorialButtonClicked()
	{
		Analytics.CustomEvent("newShowWebTutorialClickedAll", new Dictionary<string, object>
		{
			{"1_webTutorialClicked", true}, 
		});
					
		// Types 1 and 3 log one extra event each; any other type logs only the general event
		// above.
		switch(mainGameManager.GetPlayerDataService().GetWebTutorialType())
		{
			case(1):
			{
				Analytics.CustomEvent("newShowWebTutorialClicked1", new Dictionary<string, object>
				{
					{"1_webTutorialClicked", true}, 
				});
				
				break;
			}
			case(3):
			{
				Analytics.CustomEvent("newShowWebTutorialClicked2", new Dictionary<string, object>
				{
					{"1_webTutorialClicked", true}, 
				});
				break;
			}
		}
		
		mainGameManager.GetPlayerDataService().SetYoutubeWatched();
		
		Application.OpenURL (webTutorialUrl);
		OnClosed();
	}
	
	public void OnAccessoryMenuClicked()
	{
		// Hides the popup without raising onClosed, then opens the accessories scene and sets the
		// camera's MenuAnimation parameter.
		gameObject.SetActive(false);
		
		sceneManager_InGame.CallSpiderAccessories();
		mainMenuCameraAnimator.SetInteger ("MenuAnimation", 11);
	}
}
