/*
 * Runs the spider selection menu. On the first enable it looks up its child nodes by name and adds
 * one button listener per entry in activeSpiders. Each enable marks the spider menu as checked and
 * saves. It then syncs the highlighted and displayed spider to the saved selection and redraws. A
 * button press moves the highlight to any entry, but the menu model is swapped and the choice
 * persisted only for a USED spider. Escape returns to the main menu, but only after the UI
 * animation has reported that it finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class SpiderSelectorController : MonoBehaviour {

    public Animator mainMenuCameraAnimator;

    //Ui Animation
    private UIAnimationUtil uiAnimationUtil;
    /// <summary>
    /// Set by the animation-finished event and cleared on each enable and when Escape is handled,
    /// so Update ignores Escape while the UI is still animating in.
    /// </summary>
    private bool uiAnimationFinished;

    //Objects
    private bool initialized;
    private Transform questNode;
    private Transform descriptionNode;
    private GameObject locked;
    private GameObject unlocked;
    private Text spiderName;

    /// <summary>
    /// The entry highlighted in the menu, which may be locked; it drives the name, texts and lock
    /// panel in UpdateUI.
    /// </summary>
    private int selectedSpider;
    /// <summary>
    /// The spider whose model is shown and saved as selected; it differs from selectedSpider after
    /// a locked entry is picked.
    /// </summary>
    private int displayedSpider;

    
    //Unity Functions
    private void Awake(){
        uiAnimationUtil = GetComponent<UIAnimationUtil>();
    }
    
    /// <summary>
    /// Also reached from Update when Escape is pressed, so both paths play the same exit animations
    /// and scene change.
    /// </summary>
    public void OnMainMenuClick(){
        MainGameManager.GetMainGameManager().GetAudioService().PlaySound(MainGameManager.GetMainGameManager().gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", (int)UI_ANIMATIONS.ONCLICK_MAIN_MENU);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", (int)MENU_ANIMATION.ENTER_MAIN_MENU);
        SceneManager_InGame.GetSceneManager().CallMainMenuFromAccessories();
        // Spider Animation
        MainGameManager.GetMainGameManager().GetSpiderService().GetMainMenuSpiderModel().gameObject.transform.GetChild(0).GetComponent<Animator>().SetTrigger("SpiderRotateOut");
    }

    /// <summary>
    /// Each path expects child 0 to hold a "Content" child with these names. Transform.Find returns
    /// null for a missing name, so reading .gameObject or GetComponent on it throws.
    /// </summary>
    private void InitObjects(){

        if (questNode == null){
            questNode = transform.GetChild(0).Find("Content").Find("TD_Quest");
        }
        if (descriptionNode == null){
            descriptionNode = transform.GetChild(0).Find("Content").Find("TD_Description");
        }
        if (locked == null){
            locked = transform.GetChild(0).Find("Content").Find("Locked").gameObject;
        }
        if (unlocked == null){
            unlocked = transform.GetChild(0).Find("Content").Find("Unlocked").gameObject;
        }
        if (spiderName == null){
            spiderName = transform.GetChild(0).Find("Content").Find("SpiderName").GetComponent<Text>();
        }

        //Assign first 'selection' buttons
        for (int i = 0; i < MainGameManager.GetMainGameManager().GetSpiderService().activeSpiders.Length; i++){
            // A for loop shares one i across iterations, so a lambda capturing i would see its
            // final value; the per-iteration copy gives each button its own index.
            int tempInt = i;
            // Spider i's button sits under child i + 1 of the first child, the same offset used in
            // UpdateUI and OnSpiderButtonPressed.
            Button tempButton = transform.GetChild(0).GetChild(i + 1).GetChild(0).GetChild(0).GetComponent<Button>();
            tempButton.onClick.AddListener(delegate { OnSpiderButtonPressed(tempInt); });
        }
            
        initialized = true;
    }

    private void OnEnable(){
        // Paired with the unsubscribe in OnDisable so the handler is attached once per enabled
        // period.
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;
        uiAnimationFinished = false;
        //initialize scene objects
        if (!initialized){
            InitObjects();
        }
        MainGameManager.GetMainGameManager().GetPlayerDataService().SetSpiderMenuChecked(1);
        MainGameManager.GetMainGameManager().GetPlayerDataService().SavePlayerData();
        // On opening, the highlight and the displayed model both start from the saved selection.
        selectedSpider = MainGameManager.GetMainGameManager().GetSpiderService().GetSelectedSpider();
        displayedSpider = selectedSpider;
        UpdateUI();
    }

    private void OnDisable(){
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;
    }
    private void HandleuiAnimationUtilOnAnimationFinished(){
        uiAnimationFinished = true;
    }

    private void UpdateUI(){

        //sets up selection graphix for un/used spiders
        Transform tempTrans = transform.GetChild(0);
        // A USED spider gets white tints and a hidden lock icon on its button; any other status
        // gets the two other tints and a visible lock icon.
        for(int i = 0; i < MainGameManager.GetMainGameManager().GetSpiderService().activeSpiders.Length; i++){
            if (MainGameManager.GetMainGameManager().GetSpiderService().activeSpiders[i] == (int)ITEM_STATUS.USED){
                Color tempColor;
                ColorUtility.TryParseHtmlString("#FFFFFFFF", out tempColor);
                tempTrans.GetChild(i + 1).GetChild(0).GetChild(0).Find( "ImageContainer").GetComponent<Image>().color = tempColor;
                ColorUtility.TryParseHtmlString("#FFFFFFFF", out tempColor);
                tempTrans.GetChild(i + 1).GetChild(0).GetChild(0).Find("ImageContainer").Find("PropImage").GetComponent<Image>().color = tempColor;
                tempTrans.GetChild(i + 1).GetChild(0).GetChild(0).Find("Locked").gameObject.SetActive(false);
            }else{
                Color tempColor;
                ColorUtility.TryParseHtmlString("#FFF690FF", out tempColor);
                tempTrans.GetChild(i + 1).GetChild(0).GetChild(0).Find("ImageContainer").GetComponent<Image>().color = tempColor;
                ColorUtility.TryParseHtmlString("#FFED00FF", out tempColor);
                tempTrans.GetChild(i + 1).GetChild(0).GetChild(0).Find("ImageContainer").Find("PropImage").GetComponent<Image>().color = tempColor;
                tempTrans.GetChild(i + 1).GetChild(0).GetChild(0).Find("Locked").gameObject.SetActive(true);
            }
        }

        // Spider 0 hides the quest node and sets only its description; 1 to 4 show the quest node
        // with their own text keys. Any other value leaves the previous texts in place. The names
        // are fixed strings, not translation keys.
        switch(selectedSpider){
            case 0:
                spiderName.text = "VANILLA SPIDER";
                questNode.gameObject.SetActive(false);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(descriptionNode, "T119", true);
                break;
            case 1:
                spiderName.text = "FRIENDLY SPIDER";
                questNode.gameObject.SetActive(true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(questNode, "T125", true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(descriptionNode, "T128", true);
                break;
            case 2:
                spiderName.text = "CATCHY SPIDER";
                questNode.gameObject.SetActive(true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(questNode, "T122", true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(descriptionNode, "T124", true);
                break;
            case 3:
                spiderName.text = "CHALLENGE SPIDER";
                questNode.gameObject.SetActive(true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(questNode, "T132", true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(descriptionNode, "T133", true);
                break;
            case 4:
                spiderName.text = "KING SPIDER";
                questNode.gameObject.SetActive(true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(questNode, "T137", true);
                MainGameManager.GetMainGameManager().GetLanguageService().SetDynamicTranslateObjectToNode(descriptionNode, "T138", true);
                break;
        }

        // Fires "In" only on the highlighted entry; the count is fixed at 5 rather than taken from
        // activeSpiders.
        for (int i = 0; i < 5; i++){
            if (i == selectedSpider){
                transform.GetChild(0).GetChild(i + 1).GetComponent<Animator>().SetTrigger("In");
            }
        }

        // activeSpiders is indexed by selectedSpider here, so the highlight must stay within its
        // length.
        if (MainGameManager.GetMainGameManager().GetSpiderService().activeSpiders[selectedSpider] == (int)ITEM_STATUS.USED){
            locked.SetActive(false);
            unlocked.SetActive(true);
        }else{
            locked.SetActive(true);
            unlocked.SetActive(false);
        }
    }

    /// <summary>
    /// Example: displayed is 0 and 2 is locked. Pressing 2 moves only the highlight, and the lock
    /// panel shows. Pressing 0 then finds displayedSpider already 0, so the model is not swapped
    /// and only the highlight returns.
    /// </summary>
    public void OnSpiderButtonPressed(int spiderSelection){
        MainGameManager.GetMainGameManager().GetAudioService().PlaySound(MainGameManager.GetMainGameManager().gameObject, "ClickAudio2");
        // Pressing the entry that is already highlighted only plays the click sound.
        if (selectedSpider != spiderSelection){
            if (MainGameManager.GetMainGameManager().GetSpiderService().activeSpiders[spiderSelection] == (int)ITEM_STATUS.USED){
                MainMenuSpiderModel tempSpiderModel = MainGameManager.GetMainGameManager().GetSpiderService().GetMainMenuSpiderModel();
                // Prevents replaying the model swap when returning to the spider that is already
                // shown.
                if (displayedSpider != spiderSelection){
                    if (tempSpiderModel != null){
                        // The model read before SetSelectedSpider gets "SpiderOut"; the model read
                        // after it on the next lines gets "SpiderRotateIn".
                        tempSpiderModel.GetComponent<Animator>().SetTrigger("SpiderOut");
                    }
                    MainGameManager.GetMainGameManager().GetSpiderService().SetSelectedSpider(spiderSelection);
                    MainGameManager.GetMainGameManager().GetPlayerDataService().SavePlayerData();
                    MainGameManager.GetMainGameManager().GetSpiderService().GetMainMenuSpiderModel().gameObject.transform.GetChild(0).GetComponent<Animator>().SetTrigger("SpiderRotateIn");
                    // Reapplies the saved accessory after the spider change.
                    MainGameManager.GetMainGameManager().GetAccessoriesService().SetAccessoryItem(MainGameManager.GetMainGameManager().GetPlayerDataService().selectedAccessory);
                    MainGameManager.GetMainGameManager().GetAudioService().PlaySound(MainGameManager.GetMainGameManager().gameObject, "Swoosh");
                    displayedSpider = spiderSelection;
                }

            }
            // Runs before selectedSpider is overwritten, so "Out" goes to the old entry and "In"
            // to the new one.
            transform.GetChild(0).GetChild(selectedSpider + 1).GetComponent<Animator>().SetTrigger("Out");
            transform.GetChild(0).GetChild(spiderSelection + 1).GetComponent<Animator>().SetTrigger("In");
            selectedSpider = spiderSelection;
            UpdateUI();
        }
    }

    //Update
    private void Update(){
        if (uiAnimationFinished){
            if (Input.GetKey(KeyCode.Escape)){
                // GetKey stays true on every frame the key is held, so the flag is cleared first
                // to keep OnMainMenuClick from running again before the next enable.
                uiAnimationFinished = false;
                OnMainMenuClick();
            }
        }
    }
}
