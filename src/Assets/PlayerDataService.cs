using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using System;
using System.Text;
using System.Collections.Generic;

public class PlayerDataService : MonoBehaviour {

	private MainGameManager mainGameManager;

	public float baseSwingPower = -30f;
	private const short maximumLevelOfUpgradeElement = 11;
	
	public bool resetExpAtStart;
	
	//all the attributes that can be updated are hereby passed.
	//Each attribute is an object that is passed through inspector. These attributes
	//have child objects and those child objects stores the details of the attibutes
	//such as level upgrade points and a link to a UI component.
	//This type has been used so that it can be interchanged using the inspector.

	//for example we can have two levels of swing power and its values can be found
	//in the child object.
	private ValueLevelAttributeUtil XP_and_Level;
	private LevelValueAttributeUtil autoTargetAttribute;
	private LevelValueAttributeUtil swingPowerAttribute;
	private LevelValueAttributeUtil maximumEnergyAttribute;
	private LevelValueAttributeUtil restorationRateAttribute;
	private LevelValueAttributeUtil flyEnergyBoostAttribute;

	private ValueLevelAttributeUtil xpRewardLevelPerXPAmount;
	private LevelValueAttributeUtil xpRewardAmountPerLevel;

	private AcceesoryListMasterData avaliableAccessories;
	private AcceesoryListMasterData newAccessories;

	private MilestoneMasterData milestones;

	//values from the attributes are passed to the respective variables. 
	//These variables stores the present value passed based on the level
	//at which the skill has been upgraded.
	//for example if swing upgrade is in level 3. then it's related value would 
	//be stored in the swingPower variable.
	public float autoTarget;
	public float swingPower;
	public float maximumEnergy;
	public float restorationRate;
	public float flyEnergyBoost;
	public float webMaxLength;
	public float webExpansionSpeed;
	public float swingEnergyDrainRatio;
	public float flySpawnQuantity;

	private float recordDistance;
	
	//a flag value to check whether the item is available or not
	public int noAd;
	public int XP_Booster;
	public int XP_Pack;
	public int XP_PackBonus = 900000;
	public int bonusAccessory;
	public int selectedAccessory;

	private const short pointsToSpendPerLevel = 2;
	private int pointsSpent;

	//flag to check whether the player has watched the intro video.
	private int introPlayed;
	//flag to check whether the player has played the tutorial.
	private int tutorialPlayed;
	//flag to check whether the player has checked the spider menu.
	private int spiderMenuChecked;
	
	public float nextRewardVideoInMinutes;
	private float rewardVideoTimer;

	public float nextAdInMinutes;
	private float adTimer;

	private float playStartTime;

	
	//the variable to store the last played time
	private long lastPlayed;
	private int roundsPlayedCount;
	private bool newItemPurchased;
	private bool newPlayer;
	private bool youtubeWatched;
	private int webTutorialType;
	
	private int selectedSpider;

	private int rateUs;

	//intialize from where we are accessing all the components.
	void Awake(){
		
		// Awake runs before OnEnable, so mainGameManager is ready when the IAP events are
		// subscribed. transform.Find returns null when no child has the given name, so these child
		// names must match the hierarchy.
		mainGameManager = MainGameManager.GetMainGameManager ();

		//providing link to the attribute components.
		XP_and_Level = transform.Find ("XP_and_Level").GetComponent <ValueLevelAttributeUtil> ();

		autoTargetAttribute = transform.Find ("AutoTarget").GetComponent <LevelValueAttributeUtil> ();
		swingPowerAttribute = transform.Find ("SwingPower").GetComponent <LevelValueAttributeUtil> ();
		maximumEnergyAttribute = transform.Find ("MaximumEnergy").GetComponent <LevelValueAttributeUtil> ();
		restorationRateAttribute = transform.Find ("RestorationRate").GetComponent <LevelValueAttributeUtil> ();
		flyEnergyBoostAttribute = transform.Find ("FlyEnergyBoost").GetComponent <LevelValueAttributeUtil> ();

		xpRewardLevelPerXPAmount = transform.Find ("xpRewardLevelPerXPAmount").GetComponent <ValueLevelAttributeUtil> ();
		xpRewardAmountPerLevel = transform.Find ("xpRewardAmountPerLevel").GetComponent <LevelValueAttributeUtil> ();

		avaliableAccessories = transform.Find ("Accessories").Find("Available").GetComponent <AcceesoryListMasterData> ();
		newAccessories = transform.Find ("Accessories").Find("New").GetComponent <AcceesoryListMasterData> ();

		milestones = transform.Find ("Milestones").GetComponent<MilestoneMasterData> ();
	}

	//initialize the even will be called once
	void Start () {

		//checking for the reset flag at the start. This feature is only used while debugging
		//not during deployment. Also used as an option if someone wants to reset the game.
		if (resetExpAtStart) {
			// Setting the language comes before the save, because SavePlayerData stores
			// GetLanguage. The reset path writes the current in-memory values over anything saved
			// before.
			if (!mainGameManager.GetLanguageService ().SetLanguage (Application.systemLanguage.ToString (), mainGameManager.transform)) {
				mainGameManager.GetLanguageService ().SetLanguage (SystemLanguage.English.ToString (), mainGameManager.transform); 
			}
		
			SavePlayerData ();
		} else {

			//if the game is played for the first time then populate the variables
			//with the default values. This value will be stored until the level is reset.
			//This default set of values will not be overwritten and will be replaced when any
			//changes are made.
			int isPlayerDataAvailable = PlayerPrefs.GetInt ("playerDataSaved");
			// GetInt returns 0 when the key is missing, so a first run falls through to the
			// defaults branch.
			if (isPlayerDataAvailable != 0) {
				XP_and_Level.SetAttributeVaule (PlayerPrefs.GetFloat ("playerXP"));

				autoTargetAttribute.SetLevel (PlayerPrefs.GetInt ("autoTarget"));
				swingPowerAttribute.SetLevel (PlayerPrefs.GetInt ("swingPower"));
				maximumEnergyAttribute.SetLevel (PlayerPrefs.GetInt ("maximumEnergy"));
				restorationRateAttribute.SetLevel (PlayerPrefs.GetInt ("restorationRate"));
				flyEnergyBoostAttribute.SetLevel (PlayerPrefs.GetInt ("flyEnergyBoost"));

				pointsSpent = PlayerPrefs.GetInt ("pointsSpent");

				noAd = PlayerPrefs.GetInt ("noAd");
				XP_Booster = PlayerPrefs.GetInt ("XP_Booster");
				XP_Pack = PlayerPrefs.GetInt ("XP_Pack");
				bonusAccessory = PlayerPrefs.GetInt ("bonusAccessory");

				SetTutorialPlayed(PlayerPrefs.GetInt ("tutorialPlayed"));
				SetRecordDistance(PlayerPrefs.GetFloat ("recordDistance"));
				introPlayed = PlayerPrefs.GetInt ("introPlayed");
				// SavePlayerData writes this value in the same save that sets playerDataSaved, as
				// DateTime.Now.Ticks in decimal text.
				lastPlayed = Convert.ToInt64 (PlayerPrefs.GetString ("lastPlayed"));

				// Index 0 is neither saved nor loaded and keeps its inspector value. The key
				// prefixes must match the ones used in SavePlayerData character for character.
				for (int i = 1; i < avaliableAccessories.accessories.Length; i++) {
					avaliableAccessories.accessories [i] = PlayerPrefs.GetInt ("avaliableAccessories" + i);
				}

				for (int i = 1; i < newAccessories.accessories.Length; i++) {
					newAccessories.accessories [i] = PlayerPrefs.GetInt ("newAccessories" + i);
				}

				selectedAccessory = PlayerPrefs.GetInt ("selectedAccessory");

				// Only the y component of each milestone is saved; x comes from the inspector.
				for (int i = 0; i < milestones.milestones.Length; i++) {
					milestones.milestones [i].y = PlayerPrefs.GetFloat ("milestones" + i);
				}

				if (!string.IsNullOrEmpty (PlayerPrefs.GetString ("language"))) {
					mainGameManager.GetLanguageService ().SetLanguage (PlayerPrefs.GetString ("language"), mainGameManager.transform);
				} else {

					if (!mainGameManager.GetLanguageService ().SetLanguage (Application.systemLanguage.ToString (), mainGameManager.transform)) {
						mainGameManager.GetLanguageService ().SetLanguage (SystemLanguage.English.ToString (), mainGameManager.transform); 
					}

				}
					
				spiderMenuChecked = PlayerPrefs.GetInt("spiderMenuChecked", 0);
				// Unlocked spiders are kept as a four-character string of '0' and '1'. Character i
				// maps to activeSpiders[i+1], and only a '1' unlocks a spider; this never clears
				// one. The string must hold at least four characters.
				string spiderString = PlayerPrefs.GetString("activeSpiders", "0000");
				for (int i = 0; i < 4; i++) {
					if (spiderString[i].ToString() == "1") {
						mainGameManager.GetSpiderService().activeSpiders[i+1] = 1;
					}
				}
				selectedSpider = PlayerPrefs.GetInt("selectedSpider", 0);

				rateUs = PlayerPrefs.GetInt ("rateUs", 0);


			} else {
				
				if (!mainGameManager.GetLanguageService ().SetLanguage (Application.systemLanguage.ToString (), mainGameManager.transform)) {
					mainGameManager.GetLanguageService ().SetLanguage (SystemLanguage.English.ToString (), mainGameManager.transform); 
				}
			}
		}
		
		// Spider 0 is always unlocked, whatever the saved data says. Spider 0 is also left out of
		// the saved string.
		mainGameManager.GetSpiderService().activeSpiders[0]=1;
		
		if(lastPlayed > 0){
			//Calculating remaining time to show reward video from the time difference between the last played time and the present time.
			double lastPlayedSeconds = new TimeSpan(lastPlayed).TotalSeconds;
			double nowSeconds = new TimeSpan(DateTime.Now.Ticks).TotalSeconds;
			rewardVideoTimer = nextRewardVideoInMinutes * 60 - (float)(nowSeconds - lastPlayedSeconds);
			// newPlayer is sent with the game-over analytics event.
			newPlayer = false;
		}else{
			// A first launch waits one full interval from now before the first reward video.
			rewardVideoTimer = Time.time + nextRewardVideoInMinutes * 60f;
			newPlayer = true;
		}

		adTimer = Time.time + nextAdInMinutes * 60f;

		playStartTime = Time.time;
		roundsPlayedCount = 0;


	}
	
	void OnEnable(){
		mainGameManager.GetIAPService().IAPOnOwnedItemReported += OnIAPOwnedItemReported;
		mainGameManager.GetIAPService().IAPOnPurchaseCompleted += HandleIAPOnPurchaseCompleted;
		
		
	}

	/// <summary>
	/// The handlers are removed again so that a disabled or destroyed object is no longer called by
	/// the IAP service.
	/// </summary>
	void OnDisable(){
		mainGameManager.GetIAPService().IAPOnOwnedItemReported -= OnIAPOwnedItemReported;
		mainGameManager.GetIAPService().IAPOnPurchaseCompleted -= HandleIAPOnPurchaseCompleted;
		
	}
	
	public void InitDataForInGameScene(){
		
		mainGameManager.GetSpiderService().SetSelectedSpider(selectedSpider);
		
		// The current language is applied again under the in-game scene root so that scene's texts
		// are localized.
		mainGameManager.GetLanguageService().SetLanguage(mainGameManager.GetLanguageService().GetLanguage(), SceneManager_InGame.GetSceneManager().transform);
		
	}

	public void SendAnalyticDataAtGameOver(float distanceMade){
		
		Analytics.CustomEvent("gameOver", new Dictionary<string, object>
		                      {
			{ "1_newPlayer", newPlayer },
			{ "2_roundsPlayed", roundsPlayedCount},
			{ "3_distanceMade", distanceMade },
			{ "4_recordDistance", recordDistance },
			{ "5_timePlayedInMinutes", GetPlayedTimeInMinutes()},					
			{ "6_youtubeWatched", youtubeWatched},
		});

	}

	//Set and Get methods for the variables defined above.
	//All other values are calculated from the below data.
	public ValueLevelAttributeUtil GetXP_and_Level(){
		return XP_and_Level;
	}
	
	public LevelValueAttributeUtil GetAutoTargetAttribute(){
		return autoTargetAttribute;
	}

	public LevelValueAttributeUtil GetSwingPowerAttribute(){
		return swingPowerAttribute;
	}

	public LevelValueAttributeUtil GetMaximumEnergyAttribute(){
		return maximumEnergyAttribute;
	}

	public LevelValueAttributeUtil GetRestorationRateAttribute(){
		return restorationRateAttribute;
	}

	public LevelValueAttributeUtil GetFlyEnergyBoostAttribute(){
		return flyEnergyBoostAttribute;
	}

	public ValueLevelAttributeUtil GetXpRewardLevelPerXPAmount(){
		return xpRewardLevelPerXPAmount;
	}

	public LevelValueAttributeUtil GetXpRewardAmountPerLevel(){
		return xpRewardAmountPerLevel;
	}

	//this methd is used to initialize the attributes with level chain
	//such that they are obtained in-game with the bonus from the  equipped accessory.
	public void InitializeUpgrades(){
		// Levels are 1-based, so level - 1 is the index, plus the accessory bonus. Level 3 with a
		// bonus of 1 reads GetLevelValue(3). The bonus slots are 0 energy, 1 swing, 2 fly boost, 3
		// restoration and 4 auto target, the same order the Get*Level methods use.
		maximumEnergy = maximumEnergyAttribute.GetLevelValue (maximumEnergyAttribute.GetCurrentLevel () - 1 + mainGameManager.GetAccessoriesService ().accessories [selectedAccessory].attributeBonus [0]);
		swingPower = swingPowerAttribute.GetLevelValue (swingPowerAttribute.GetCurrentLevel () - 1 + mainGameManager.GetAccessoriesService ().accessories [selectedAccessory].attributeBonus [1]);
		flyEnergyBoost = flyEnergyBoostAttribute.GetLevelValue (flyEnergyBoostAttribute.GetCurrentLevel () - 1 + mainGameManager.GetAccessoriesService ().accessories [selectedAccessory].attributeBonus [2]);
		restorationRate = restorationRateAttribute.GetLevelValue (restorationRateAttribute.GetCurrentLevel () - 1 + mainGameManager.GetAccessoriesService ().accessories [selectedAccessory].attributeBonus [3]);
		autoTarget = autoTargetAttribute.GetLevelValue (autoTargetAttribute.GetCurrentLevel () - 1 + mainGameManager.GetAccessoriesService ().accessories [selectedAccessory].attributeBonus [4]);
	}
	
	//Method to save all the player data.
	public void SavePlayerData(){
		// This flag tells Start to load the saved values instead of keeping the defaults.
		PlayerPrefs.SetInt ("playerDataSaved", 1);
		PlayerPrefs.SetFloat ("playerXP", XP_and_Level.GetCurrentValue ());

		PlayerPrefs.SetInt ("autoTarget", autoTargetAttribute.GetCurrentLevel());
		PlayerPrefs.SetInt ("swingPower", swingPowerAttribute.GetCurrentLevel());
		PlayerPrefs.SetInt ("maximumEnergy", maximumEnergyAttribute.GetCurrentLevel());
		PlayerPrefs.SetInt ("restorationRate", restorationRateAttribute.GetCurrentLevel());
		PlayerPrefs.SetInt ("flyEnergyBoost", flyEnergyBoostAttribute.GetCurrentLevel());

		PlayerPrefs.SetInt ("pointsSpent", pointsSpent);

		PlayerPrefs.SetInt ("noAd", noAd);
		PlayerPrefs.SetInt ("XP_Booster", XP_Booster);
		PlayerPrefs.SetInt ("XP_Pack", XP_Pack);
		PlayerPrefs.SetInt ("bonusAccessory", bonusAccessory);
		
		PlayerPrefs.SetInt ("tutorialPlayed", GetTutorialPlayed());
		PlayerPrefs.SetFloat ("recordDistance", recordDistance);
		PlayerPrefs.SetInt ("introPlayed", introPlayed);
		// This is the time of the last save, not the time of quitting. The offline time in Start
		// is measured from here.
		PlayerPrefs.SetString ("lastPlayed", DateTime.Now.Ticks.ToString ());

		for (int i = 1; i < avaliableAccessories.accessories.Length; i++) {
			PlayerPrefs.SetInt ("avaliableAccessories" + i, avaliableAccessories.accessories [i]);
		}

		for (int i = 1; i < newAccessories.accessories.Length; i++) {
			PlayerPrefs.SetInt ("newAccessories" + i, newAccessories.accessories [i]);
		}

		PlayerPrefs.SetInt ("selectedAccessory", selectedAccessory);

		for (int i = 0; i < milestones.milestones.Length; i++) {
			PlayerPrefs.SetFloat ("milestones" + i, milestones.milestones [i].y);
		}

		PlayerPrefs.SetString ("language", mainGameManager.GetLanguageService().GetLanguage ());
		
		PlayerPrefs.SetInt("spiderMenuChecked", spiderMenuChecked);
		// Each flag is written as the first character of its number. A value of 1 writes '1',
		// which is the only character the loader treats as unlocked.
		string spiderString = "0000";
		StringBuilder sb = new StringBuilder(spiderString);
		for (int i = 0; i < 4; i++) {
			sb[i] = mainGameManager.GetSpiderService().activeSpiders[i+1].ToString()[0];
		}
		spiderString = sb.ToString();
		PlayerPrefs.SetString("activeSpiders", spiderString);
		PlayerPrefs.SetInt("selectedSpider", mainGameManager.GetSpiderService().GetSelectedSpider());

		PlayerPrefs.SetInt ("rateUs", rateUs);

		// This writes the prefs to storage now instead of waiting for the application to quit.
		PlayerPrefs.Save ();
	}
	
	public float GetRecordDistance(){
		return recordDistance;
	}
	
	public void SetRecordDistance(float aRecordDistance){
		recordDistance = aRecordDistance;
	}
	
	//methods to check and retrieve the status of nonConsumable products.
	public bool IsNoAd(){
		// Ownership is stored as an int because PlayerPrefs has no bool type; only 1 counts as
		// owned.
		return noAd == 1 ? true : false;
	}
	
	public bool IsXP_Booster(){
		return XP_Booster == 1 ? true : false;
	}
	
	public bool IsXP_Pack(){
		return XP_Pack == 1 ? true : false;
	}
	
	//method to check and return whether the maximum level of the player upgrade has been reached.
	public bool MaximumLevelReached(){
		return XP_and_Level.GetCurrentLevel() == XP_and_Level.GetMaximumLevel () ? true : false;
	}

	
	//method to get the maximum level of player upgrade.
	public int GetMaximumLevel(){
		return XP_and_Level.GetMaximumLevel ();
	}

	//method to get the maximum level of an element in player upgrade.
	public short GetMaximumLevelOfUpgradeElement(){
		return maximumLevelOfUpgradeElement;
	}
	
	//method to check the number of upgrade points left to spend.
	//the total points to spend is equal to the product of (current player upgrade level - 1) and points to spend per level.
	//from this we deduct the points spent in upgrading the skils to get the upgrade points left to spend.
	public int UpgradePointsLeft(){
		// At level 4, (4-1)*2 = 6 points are earned; with 2 spent, 4 are left. At level 1 nothing
		// is earned.
		return (XP_and_Level.GetCurrentLevel()-1)*pointsToSpendPerLevel - pointsSpent;
	}
	
	
	//actual methods to update player attributes based on the upgrade points and levels of attributes.
	public void IncreaseAutoTargetLevel(){
		
		// Each level above 1 costs one point and is capped at maximumLevelOfUpgradeElement.
		// Decrease stops at 1 and refunds the point, so pointsSpent stays equal to the sum of
		// (level - 1) over the five attributes.
		if (UpgradePointsLeft () > 0) {
			
			if(autoTargetAttribute.GetCurrentLevel() < maximumLevelOfUpgradeElement){
				autoTargetAttribute.IncreaseLevelByValue (1);
				pointsSpent++;
			}
		}
	}
	
	public void DecreaseAutoTargetLevel(){
		if (autoTargetAttribute.GetCurrentLevel() > 1) {
			autoTargetAttribute.DecreaseLevelByValue (1);
			pointsSpent--;
		}
	}
	
	public int GetAutoTargetLevel (){
		// The displayed level includes the accessory bonus, so it can be higher than
		// maximumLevelOfUpgradeElement.
		return autoTargetAttribute.GetCurrentLevel () + mainGameManager.GetAccessoriesService().accessories [selectedAccessory].attributeBonus [4];
	}


	public void IncreaseSwingPowerLevel(){
		if (UpgradePointsLeft () > 0) {
			if(swingPowerAttribute.GetCurrentLevel() < maximumLevelOfUpgradeElement){
				swingPowerAttribute.IncreaseLevelByValue (1);
				pointsSpent++;
			}
		}
	}
	
	public void DecreaseSwingPowerLevel(){
		if (swingPowerAttribute.GetCurrentLevel() > 1) {
			swingPowerAttribute.DecreaseLevelByValue (1);
			pointsSpent--;
		}
	}
	public int GetSwingPowerLevel(){
		return swingPowerAttribute.GetCurrentLevel () + mainGameManager.GetAccessoriesService().accessories [selectedAccessory].attributeBonus [1];
	}

	public float GetBaseSwingPower(){
		return baseSwingPower;
	}

	public void IncreaseMaximumEnergyLevel(){
		if (UpgradePointsLeft () > 0) {
			if(maximumEnergyAttribute.GetCurrentLevel() < maximumLevelOfUpgradeElement){
				maximumEnergyAttribute.IncreaseLevelByValue (1);
				pointsSpent++;
			}
		}			
	}
	
	public void DecreaseMaximumEnergyLevel(){
		if (maximumEnergyAttribute.GetCurrentLevel() > 1) {
			maximumEnergyAttribute.DecreaseLevelByValue (1);
			pointsSpent--;
		}
	}
	public int GetMaximumEnergyLevel(){
		return maximumEnergyAttribute.GetCurrentLevel () + mainGameManager.GetAccessoriesService().accessories [selectedAccessory].attributeBonus [0];
	}


	public void IncreaseRestorationRate(){
		if (UpgradePointsLeft () > 0) {
			if(restorationRateAttribute.GetCurrentLevel() < maximumLevelOfUpgradeElement){
				restorationRateAttribute.IncreaseLevelByValue (1);
				pointsSpent++;
			}
		}
	}
	
	public void DecreaseRestorationRate(){
		if (restorationRateAttribute.GetCurrentLevel() > 1) {
			restorationRateAttribute.DecreaseLevelByValue (1);
			pointsSpent--;
		}
	}
	public int GetRestorationRateLevel(){
		return restorationRateAttribute.GetCurrentLevel () + mainGameManager.GetAccessoriesService().accessories [selectedAccessory].attributeBonus [3];
	}


	public void IncreaseFlyEnergyBoostLevel(){
		if (UpgradePointsLeft () > 0) {
			if(flyEnergyBoostAttribute.GetCurrentLevel() < maximumLevelOfUpgradeElement){
				flyEnergyBoostAttribute.IncreaseLevelByValue (1);
				pointsSpent++;
			}
		}
	}
	
	public void DecreaseFlyEnergyBoostLevel(){
		if (flyEnergyBoostAttribute.GetCurrentLevel() > 1) {
			flyEnergyBoostAttribute.DecreaseLevelByValue (1);
			pointsSpent--;
		}			
	}
	
	public int GetFlyEnergyBoostLevel(){
		return flyEnergyBoostAttribute.GetCurrentLevel () + mainGameManager.GetAccessoriesService().accessories [selectedAccessory].attributeBonus [2];
	}

	//method to reset the player upgrade attribute levels.
	//undoing of all the individual skill upgrades will cause discrepanacy.
	//hence a batch operation is added to reset the levels.
	public void ResetUpgradeElementLevels(){
		// The levels and pointsSpent are reset together so the points-spent sum still matches the
		// levels.
		autoTargetAttribute.SetLevel (1);
		swingPowerAttribute.SetLevel (1);
		maximumEnergyAttribute.SetLevel (1);
		restorationRateAttribute.SetLevel (1);
		flyEnergyBoostAttribute.SetLevel (1);

		pointsSpent = 0;
	}

	public int [] GetAvailableAccessories (){
		return avaliableAccessories.accessories;
	}

	public int [] GetNewAccessories (){
		return newAccessories.accessories;
	}

	public Vector2[] GetMilestones (){
		return milestones.milestones;
	}
	
	//method to save to check whether the player viewed the intro video.
	public void SetIntroPlayed(int anIntroPlayed){
		introPlayed = anIntroPlayed;
	}
	
	public int GetIntroPlayed(){
		return introPlayed;
	}
	
	//method to save to check whether the player viewed the tutorial.
	public void SetTutorialPlayed(int aTutorialPlayed){
		tutorialPlayed = aTutorialPlayed;
	}
	
	public int GetTutorialPlayed(){
		return tutorialPlayed;
	}

	//method to save the flag to check whether the player has checked the spider menu.
	public void SetSpiderMenuChecked(int aValue){
		spiderMenuChecked = aValue;
	}

	public int GetSpiderMenuChecked(){
		return spiderMenuChecked;
	}

	//for debugging.
	//set an existing nonconsumable to purchased state.
	//will work only if the non consumable is not purchased.
	public void ActivateItem(string anItem){
		OnIAPOwnedItemReported (anItem);
	}
	
	//event method called when an owned item is reported.
	//sets the in-application purchase items to item owned criteria.
	private void OnIAPOwnedItemReported(string anItem){
		// nonconsProducts slots 0, 1 and 2 are no-ads, XP booster and XP pack. The "!= 1" checks
		// let an item that is reported again grant nothing and leave newItemPurchased unset. They
		// also keep XP_PackBonus from being added a second time.
		if (noAd != 1 && anItem == mainGameManager.GetIAPService().nonconsProducts [0]) {
			noAd = 1;
			SetNewItemPurchased (true);
		} else if (XP_Booster != 1 && anItem == mainGameManager.GetIAPService().nonconsProducts [1]) {
			XP_Booster = 1;
			SetNewItemPurchased (true);
		} else if (XP_Pack != 1 && anItem == mainGameManager.GetIAPService().nonconsProducts [2]) {
			XP_Pack = 1;
			SetNewItemPurchased (true);
			mainGameManager.GetPlayerDataService ().XP_and_Level.IncreaseAttributeByValue (XP_PackBonus);
		} else {
			// Accessories are matched by IapName starting at index 1, the same range the save
			// loops use. The new-item flag is raised only when the accessory was not yet
			// available.
			for (int i = 1; i < mainGameManager.GetAccessoriesService ().accessories.Length; i++) {
				if (anItem == mainGameManager.GetAccessoriesService ().accessories [i].IapName) {
					if (avaliableAccessories.accessories [i] != 1) {
						SetNewItemPurchased (true);
					}
					avaliableAccessories.accessories [i] = 1;
					break;
				}
			}
		}
		SavePlayerData();
	}
	
	//same logic as above except that instead of initial call it is from an active purchase method.
	//hence it sets the purchased flag.
	private void HandleIAPOnPurchaseCompleted(string product){
		if (product == mainGameManager.GetIAPService().nonconsProducts [0]) {
			noAd = 1;
		} else if (product == mainGameManager.GetIAPService().nonconsProducts [1]) {
			XP_Booster = 1;

		} else if (product == mainGameManager.GetIAPService().nonconsProducts [2] && XP_Pack != 1) {
			XP_Pack = 1;
			mainGameManager.GetPlayerDataService().XP_and_Level.IncreaseAttributeByValue(XP_PackBonus);
		} else {
			bool accessoryFound = false;
			for (int i = 3; i < mainGameManager.GetIAPService().nonconsProducts.Length; i++) {
				for (int j = 1; j < mainGameManager.GetAccessoriesService ().accessories.Length; j++) {
					if (product == mainGameManager.GetAccessoriesService ().accessories [j].IapName) {
						avaliableAccessories.accessories [j] = 1;
						accessoryFound = true;
						break;
					}
				}
				// The found flag carries the inner break out to the outer loop, so the search
				// stops at the first match.
				if(accessoryFound){break;}
			}
		}
		// The save comes before the flag is set. newItemPurchased itself is not written to
		// PlayerPrefs.
		SavePlayerData ();
		SetNewItemPurchased (true);
	}
	
	//method checks whether the time to show reward video has been reach.
	public bool IsRewardVideoToDisplay(){
		// The video is due once realtimeSinceStartup passes the timer.
		if(rewardVideoTimer < Time.realtimeSinceStartup) {return true;}
		return false;
	}
	
	//method to set the next interval in seconds for the availability of Reward video.
	public void ResetRewardVideoTimer(){
		rewardVideoTimer = Time.realtimeSinceStartup + (nextRewardVideoInMinutes*60);
	}
	
	public float GetRemainingTimeToRewardVideo(){
		float rewardDelay = rewardVideoTimer - Time.realtimeSinceStartup;
		if(rewardDelay <= 0) {
			return 0;
		}else{
			return rewardDelay;
		}
	}
	
	public string GetFormattedRemainingTimeToRewardVideo(){
		float rewardDelay = rewardVideoTimer - Time.realtimeSinceStartup;
		// The casts truncate, so 125.7 s shows as "2 : 05".
		int minutes = (int)(rewardDelay/60);
		int seconds = (int)(rewardDelay%60);
		
		string time;
		if(seconds < 10){
			time = minutes + " : 0" +seconds;
		}else{
			time = minutes + " : " +seconds;
		}
		
		return time;
	}

	
	//method to check the availability of next ad.
	public bool NextAdToPlay(){
		// This rearms the timer itself, so it returns true at most once per interval.
		if(adTimer < Time.time) {
			adTimer = Time.time + nextAdInMinutes*60;
			return true;
		}
		return false;
	}

	public void ResetAdTimer(){
		adTimer = Time.time + nextAdInMinutes*60;
	}
	
	public float GetPlayedTimeInMinutes(){
		// Time.time is scaled time, so time spent with timeScale at 0 is not counted.
		return (Time.time - playStartTime)/60;
	}
	
	public void SetRoundsPlayed(int aValue){
		roundsPlayedCount = aValue;
	}
	
	public int GetRoundsPlayed(){
		return roundsPlayedCount;
	}

	public void SetNewItemPurchased(bool aValue){
		newItemPurchased = aValue;
	}
	
	public bool GetNewItemPurchased(){
		return newItemPurchased;
	}

	public void SetYoutubeWatched(){
		youtubeWatched = true;
	}
	
	public void SetWebTutorialType(int aValue){
		webTutorialType = aValue;
	}
	
	public int GetWebTutorialType(){
		return webTutorialType;
	}

	public void SetRateUs (int aValue){
		rateUs = aValue;
	}

	public int GetRateUs (){
		return rateUs;
	}
}
