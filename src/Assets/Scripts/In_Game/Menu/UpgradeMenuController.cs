/*
 * Drives the upgrade menu. While the menu object is active, each frame redraws five attribute
 * bars, the points left, and the XP readout and slider from the player data service. Button
 * handlers change levels, save player data and switch scenes. The Escape shortcut waits on a flag
 * that OnEnable clears and the UIAnimationUtil finished event sets, so it only works once the menu
 * animation has ended since the last enable. Every handler plays the same click sound first.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeMenuController : MonoBehaviour {
	private MainGameManager mainGameManager;
	private SceneManager_InGame sceneManager;
	
	private UIAnimationUtil uiAnimationUtil;
	
	/// <summary>
	/// Cleared on enable and after each Escape and set by the animation-finished event, so holding
	/// Escape calls OnMainMenuClick only once.
	/// </summary>
	private bool uiAnimationFinished;
	
	public GameObject mainMenu;
	public GameObject upgradeMenu;
	
	public InGameController inGameController;
	
	public Animator mainMenuCameraAnimator;
	
	public Text upgradePoints;
	public Text currenctXP;
	public Text currentLevelXP;
	public Text nextLevelXP;
	public Transform currentLevelText;
	public Transform nextLevelText;
	public Slider XPSlider;
	
	void Awake()
	{
		mainGameManager = MainGameManager.GetMainGameManager ();
		sceneManager = SceneManager_InGame.GetSceneManager ();
		
		uiAnimationUtil = GetComponent<UIAnimationUtil> ();		
	}

	void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so the handler is attached only while this
		// object is enabled.
		uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;		
		uiAnimationFinished = false;
	}

	void OnDisable()
	{
		uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;
	}
	
	void HandleuiAnimationUtilOnAnimationFinished ()
	{		
		uiAnimationFinished = true;
	}

	void Update () {
		if(upgradeMenu.activeSelf)
		{						
			// Each bar gets the stored level plus the selected accessory's bonus. attributeBonus
			// indices 0 to 4 map in order to MaxEnergy, SwingPower, FlyEnergyBoost,
			// RestorationRate and AutoTarget, the child names looked up under upgradeMenu.
			UpdateUpgradeElementBar ("MaxEnergy", mainGameManager.GetPlayerDataService ().GetMaximumEnergyLevel (), mainGameManager.GetAccessoriesService ().accessories [mainGameManager.GetPlayerDataService ().selectedAccessory].attributeBonus [0]);
			UpdateUpgradeElementBar ("SwingPower", mainGameManager.GetPlayerDataService ().GetSwingPowerLevel (), mainGameManager.GetAccessoriesService ().accessories [mainGameManager.GetPlayerDataService ().selectedAccessory].attributeBonus [1]);
			UpdateUpgradeElementBar ("FlyEnergyBoost", mainGameManager.GetPlayerDataService ().GetFlyEnergyBoostLevel (), mainGameManager.GetAccessoriesService ().accessories [mainGameManager.GetPlayerDataService ().selectedAccessory].attributeBonus [2]);
			UpdateUpgradeElementBar ("RestorationRate", mainGameManager.GetPlayerDataService ().GetRestorationRateLevel (), mainGameManager.GetAccessoriesService ().accessories [mainGameManager.GetPlayerDataService ().selectedAccessory].attributeBonus [3]);
			UpdateUpgradeElementBar ("AutoTarget", mainGameManager.GetPlayerDataService ().GetAutoTargetLevel (), mainGameManager.GetAccessoriesService ().accessories [mainGameManager.GetPlayerDataService ().selectedAccessory].attributeBonus [4]);
			
			upgradePoints.text = mainGameManager.GetPlayerDataService ().UpgradePointsLeft ().ToString ();
								
			// F0 formats the value with no decimal places.
			currenctXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentValue().ToString("F0");
	
			currentLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()).ToString("F0");
			// At the top level there is no next threshold, so the current level's value fills both
			// fields. The MaximumLevelReached branch below then sets both fields again.
			if(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel() == mainGameManager.GetPlayerDataService().GetMaximumLevel())
			{
				nextLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()).ToString("F0");
			}
			else
			{
				nextLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1).ToString("F0");
			}
			
			// Below the maximum, the labels read the translated text plus N and N+1, and the
			// slider shows progress between those two XP thresholds.
			if(!mainGameManager.GetPlayerDataService().MaximumLevelReached())
			{
				currentLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()).ToString("F0");
				nextLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1).ToString("F0");
				
				languageData languageDataObject= new languageData();
				string aTextString = string.Empty;
			
				languageDataObject = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T141");
				aTextString = languageDataObject.text + " " + mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel().ToString();
				mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(currentLevelText, languageDataObject.length, aTextString);
				
				aTextString = languageDataObject.text + " " + (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1).ToString();
				mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, languageDataObject.length, aTextString);
				
				// One hundredth of the XP span between the current level's threshold and the next
				// one.
				float sliderHandleUnit = (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()+1) - mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel())) / 100.0f;
				
				// The share of the span covered so far, 0 to 1 for XP inside the span. Thresholds
				// 100 and 200 with 150 XP give unit 1, then (150-100)/1 = 50, then 50/100 = 0.5.
				XPSlider.value = ((mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentValue() - mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel())) / sliderHandleUnit) / 100.0f;
			}
			else
			{
				// At the maximum, the readout shifts back one level to show N-1 to N, and the
				// slider is pinned full.
				currentLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()-1).ToString("F0");
				nextLevelXP.text = mainGameManager.GetPlayerDataService().GetXP_and_Level().GetLevelValue(mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()).ToString("F0");
				
				languageData languageDataObject= new languageData();
				string aTextString = string.Empty;
			
				languageDataObject = mainGameManager.GetLanguageService().GetDynamicTranslateObject("T141");
				aTextString = languageDataObject.text + " " + (mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel()-1).ToString();
				mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(currentLevelText, languageDataObject.length, aTextString);
				
				aTextString = languageDataObject.text + " " + mainGameManager.GetPlayerDataService().GetXP_and_Level().GetCurrentLevel().ToString();
				mainGameManager.GetLanguageService().UpdateChildTextAndActiveStatus(nextLevelText, languageDataObject.length, aTextString);
				
				XPSlider.value = 1.0f;
			}
		}
        
		// GetKey is true on every frame the key is held, so the flag is cleared before calling to
		// keep this to one call.
		if (uiAnimationFinished && Input.GetKey(KeyCode.Escape)) {
			uiAnimationFinished = false;

			OnMainMenuClick();
		}
	}
	
	public void OnPlayClick()
	{
		mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject,"ClickAudio1");
		
		// Player data is saved before the menu is hidden and the game is started.
		mainGameManager.GetPlayerDataService().SavePlayerData();
		
		gameObject.SetActive (false);
		
		sceneManager.CallInGameAndStart();
	}
	
	public void OnMainMenuClick()
	{
		mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject,"ClickAudio1");
		
		mainGameManager.GetPlayerDataService().SavePlayerData();
		
		// Sets this menu's own UIAnimation parameter and the camera's menu animation before asking
		// the scene manager for the main menu.
		GetComponent<Animator> ().SetInteger ("UIAnimation", 1);
		
		mainMenuCameraAnimator.SetInteger ("MenuAnimation", (int)MENU_ANIMATION.ENTER_MAIN_MENU);
		sceneManager.CallMainMenu (false);
	}
	
	/// <summary>
	/// The sender's parent name picks the attribute, and the sender's own name picks the direction:
	/// Button_Plus raises the level and any other name lowers it. A parent name outside the five
	/// cases only plays the sound.
	/// </summary>
	public void OnUpgradeButtonClick(GameObject sender)
	{
		mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject,"ClickAudio1");
		
		Transform parent_of_sender = sender.transform.parent;
		
		switch((parent_of_sender.name))
		{
			case("AutoTarget"):
			{
				if(sender.name == "Button_Plus")
				{
					mainGameManager.GetPlayerDataService().IncreaseAutoTargetLevel();
				}
				else
				{
					mainGameManager.GetPlayerDataService().DecreaseAutoTargetLevel();
				}
				break;
			}
			
			case("SwingPower"):
			{
				if(sender.name == "Button_Plus")
				{
					mainGameManager.GetPlayerDataService().IncreaseSwingPowerLevel();
				}
				else
				{
					mainGameManager.GetPlayerDataService().DecreaseSwingPowerLevel();
				}
				break;
			}
			
			case("MaxEnergy"):
			{
				if(sender.name == "Button_Plus")
				{
					mainGameManager.GetPlayerDataService().IncreaseMaximumEnergyLevel();
				}
				else
				{
					mainGameManager.GetPlayerDataService().DecreaseMaximumEnergyLevel();
				}
				break;
			}
			
			case("RestorationRate"):
			{
				if(sender.name == "Button_Plus")
				{
					mainGameManager.GetPlayerDataService().IncreaseRestorationRate();
				}
				else
				{
					mainGameManager.GetPlayerDataService().DecreaseRestorationRate();
				}
				break;
			}
			
			case("FlyEnergyBoost"):
			{
				if(sender.name == "Button_Plus")
				{
					mainGameManager.GetPlayerDataService().IncreaseFlyEnergyBoostLevel();
				}
				else
				{
					mainGameManager.GetPlayerDataService().DecreaseFlyEnergyBoostLevel();
				}
				break;
			}
		}
	}
	
	public void OnResetClick()
	{
		mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject,"ClickAudio1");
		
		// Levels are reset and saved at once, without waiting for Play or the main menu.
		mainGameManager.GetPlayerDataService().ResetUpgradeElementLevels();
		mainGameManager.GetPlayerDataService().SavePlayerData();
	}
	
	/// <summary>
	/// Points are children named Point1, Point2 and so on under the element. Point i is shown for
	/// every i below aLevel, and points from aLevel up to the upgrade maximum plus two are hidden.
	/// With aLevel 5 and aBonus 1, Points 1 to 3 take the first color, Point 4 the second, and
	/// Point 5 upward are hidden. Every named point must exist, because Find results are used
	/// without a null check.
	/// </summary>
	private void UpdateUpgradeElementBar(string anUpgradeElementName, int aLevel, int aBonus)
	{
		Transform upgradeElement = upgradeMenu.transform.Find(anUpgradeElementName);

		
		for(int i = 1; i <= aLevel - 1; i++)
		{
			string pointName = "Point" + i;
			
			Transform point = upgradeElement.Find(pointName);
			
			// Only Points 1 to 10 are recolored; higher points are shown with the color they
			// already have.
			if(i < 11)
			{
				Color color;
				// The last aBonus visible points take the second color, so the accessory bonus
				// shows apart from the stored level.
				if(i<=aLevel-1-aBonus) 
				{
					ColorUtility.TryParseHtmlString("#65C1EDFF", out color);
				}
				else
				{
					ColorUtility.TryParseHtmlString("#FF8018FF", out color);
				}
				point.GetComponent<Image>().color = color;
			}
			

			// Checking activeSelf first means SetActive is called only when the state changes.
			if (point.gameObject.activeSelf == false) {
					point.gameObject.SetActive (true);
			}
		}
		
		for(int i = aLevel; i <= mainGameManager.GetPlayerDataService().GetMaximumLevelOfUpgradeElement() + 2; i++)
		{
			string pointName = "Point" + i;
			Transform point = upgradeElement.Find(pointName);
			
			if (point.gameObject.activeSelf == true) {
					point.gameObject.SetActive (false);
			}
		}		
	}
}
