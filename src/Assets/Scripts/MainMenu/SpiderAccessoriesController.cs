/*
 * Builds and runs the accessories screen. On enable it shows the saved accessory in the preview
 * panel and instantiates one prefab per available accessory into itemList. Items are laid out in
 * horizontal blocks of 12 (3 rows of 4), unseen ones first, and the list starts on its last block.
 * A tap on "AccessoriesList" arms swipe handling; a swipe changes activeBlock when the drag passed
 * a threshold, and Update eases the list to that block. Selecting an item updates the preview, the
 * accessory service and saved data; disabling destroys the items so the next enable rebuilds them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class SpiderAccessoriesController : MonoBehaviour {

    MainGameManager mainGameManager;
    SceneManager_InGame sceneManager;
    private UIAnimationUtil uiAnimationUtil;
    private bool uiAnimationFinished = false;

    public Animator mainMenuCameraAnimator;
    /// <summary>
    /// Fraction of one block width the list must be dragged past its resting point before a swipe
    /// changes block.
    /// </summary>
    public float swipeSensititity = 0.3f;
    public TouchControlUtil touchControlUtil;
    public Transform activeItem, itemList;
    public RectTransform accessoryItemPrefab;
    public Vector2 accessoriesPadding;
    public float blockPadding;
    /// <summary>
    /// blockCount ends as the index of the last block, 0 when every item fits in one block;
    /// activeBlock is the block being shown.
    /// </summary>
    int blockCount, activeBlock;
    float itemListPanelWidth, lastScrollBarVector;
    bool checkForSwipe;
    Vector2 aPositionToScroll;
    bool scrollNow;
    public float scrollRate;
    public Image nextArrowImage;
    public Image previousArrowImage;
    GameObject noItemMessage;

    float itemListLastAnchoredPosition;

    private void Awake()
    {
        mainGameManager = MainGameManager.GetMainGameManager();
        sceneManager = SceneManager_InGame.GetSceneManager();
        noItemMessage = GameObjectSelectorUtil.FindGameObjectInHierarchy(this.transform, "NoItemMessage");
        uiAnimationUtil = GetComponent<UIAnimationUtil>();
    }

    void OnEnable()
    {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;
        uiAnimationFinished = false;

        touchControlUtil.touchControlUtilSwipeLeftAction += HandletouchControlUtilSwipeLeftAction;
        touchControlUtil.touchControlUtilSwipeRightAction += HandletouchControlUtilSwipeRightAction;
        touchControlUtil.touchControlUtilTapAction += HandletouchControlUtilTapAction;

        SetActiveAccessorieItem(mainGameManager.GetPlayerDataService().selectedAccessory);

        // construccion de itemList
        List<int> allItems = new List<int>();
        List<int> newItems = new List<int>();

        float panelPosI = 0f;

        int itemCount = 0, columnIndex = 0, blockItemIndex = 0;
        blockCount = 0;
        // get all available accessories
        for (int i = 0; i < mainGameManager.GetPlayerDataService().GetAvailableAccessories().Length; i++)
        {
            if (mainGameManager.GetPlayerDataService().GetAvailableAccessories()[i] == 1)
            {
                allItems.Add(i);
            }
        }
        // Walking backwards lets RemoveAt run without skipping entries. Unseen items (new flag 0)
        // come first in descending index order, then seen ones ascending; e.g. available 0, 2, 5
        // with 2 and 5 unseen gives 5, 2, 0.
        for (int i = allItems.Count - 1; i > -1; i-- )
        {
            if (mainGameManager.GetPlayerDataService().GetNewAccessories()[allItems[i]] == 0)
            {
                newItems.Add(allItems[i]);
                allItems.RemoveAt(i);
            }
        }
        for (int i = 0; i < allItems.Count; i++)
        {
            newItems.Add(allItems[i]);
        }

        // The message shows when exactly one accessory is available.
        if(newItems.Count == 1)
        {
            noItemMessage.SetActive(true);
        }
        else
        {
            noItemMessage.SetActive(false);
        }

        // generamos la lista
        for (int i = 0; i < newItems.Count; i++)
        {
            itemCount++;
            RectTransform accessorieItemPanel = Instantiate(accessoryItemPrefab);
            accessorieItemPanel.name = newItems[i].ToString();

            accessorieItemPanel.SetParent(itemList);

            accessorieItemPanel.anchorMin = new Vector2(0f, 1f);
            accessorieItemPanel.anchorMax = new Vector2(0f, 1f);
            accessorieItemPanel.anchoredPosition3D = new Vector3(0f, 0f, 0f);

            // With w the prefab width times its scale, x =
            // blockCount*(4*(w+padding.x)+blockPadding) + 0.5*w + padding.x +
            // column*(w+padding.x). With w 100, padding.x 10 and blockPadding 20, block 1 column 2
            // gives 440+20+60+220 = 740. y moves down by panelPosI for each finished row.
            accessorieItemPanel.anchoredPosition = new Vector2(
                (accessoryItemPrefab.sizeDelta.x * accessoryItemPrefab.transform.localScale.x + accessoriesPadding.x) * 4f * blockCount + (blockCount * blockPadding) + ((0.5f * accessoryItemPrefab.sizeDelta.x * accessoryItemPrefab.transform.localScale.x + accessoriesPadding.x) + columnIndex * (accessoryItemPrefab.sizeDelta.x * accessoryItemPrefab.transform.localScale.x + accessoriesPadding.x)),
                -0.5f * accessoryItemPrefab.sizeDelta.y * accessoryItemPrefab.transform.localScale.y - (panelPosI + accessoriesPadding.y)
                );
            // columnIndex runs 0 to 3. After the fourth item of a row it resets, and panelPosI
            // adds one row height plus padding.
            if (columnIndex > 0 && columnIndex % 3 == 0)
            {
                panelPosI += accessoryItemPrefab.sizeDelta.y + accessoriesPadding.y;
                columnIndex = 0;
            }
            else
            {
                columnIndex++;
            }

            // The modulus is 11, so blockItemIndex runs 0 to 11 and the 12th item closes the
            // block: rows restart at the top and blockCount advances. The 13th item starts block 1
            // at column 0.
            if (blockItemIndex > 0 && blockItemIndex % ((3 * 4) - 1) == 0)
            {
                panelPosI = 0f;
                blockItemIndex = 0;
                blockCount++;
            }
            else
            {
                blockItemIndex++;
            }

            accessorieItemPanel.name = newItems[i].ToString();
            accessorieItemPanel.transform.Find("ImageContainer").Find("PropImage").GetComponent<Image>().sprite = mainGameManager.GetAccessoriesService().accessories[newItems[i]].picture;

            Button btn = accessorieItemPanel.GetComponent<Button>();
            // The listener captures this iteration's panel; OnItemSelectClick reads the accessory
            // index back from its name.
            btn.onClick.AddListener(delegate { OnItemSelectClick(accessorieItemPanel.gameObject); });

            if (mainGameManager.GetPlayerDataService().GetNewAccessories()[newItems[i]] == 0)
            {
                accessorieItemPanel.transform.Find("New").gameObject.SetActive(true);
            }

            if (newItems[i] == mainGameManager.GetPlayerDataService().selectedAccessory)
            {

                accessorieItemPanel.transform.Find("Active").gameObject.SetActive(true);
            }
            
        }
        // If the last item exactly filled a block, the loop already advanced to an empty block, so
        // that step is taken back. 12 items leave 1 and end at 0; 13 items keep 1.
        if (itemCount % 12 == 0)
        {
            blockCount--;
        }
        // Covers blockCount+1 blocks of four columns, the gaps between blocks and one trailing
        // padding. With the numbers above and two blocks: 880+20+10 = 910.
        itemListPanelWidth = (accessoryItemPrefab.sizeDelta.x * accessoryItemPrefab.transform.localScale.x + accessoriesPadding.x) * 4f * (blockCount + 1) + blockCount * blockPadding + accessoriesPadding.x;
        itemList.GetComponent<RectTransform>().sizeDelta = new Vector2(itemListPanelWidth, itemList.GetComponent<RectTransform>().sizeDelta.y);

        // This equals the swipe target formula for activeBlock = blockCount, so the list opens
        // resting on the last block and the first swipe measures from zero offset.
        itemList.GetComponent<RectTransform>().anchoredPosition = new Vector2(itemListPanelWidth, itemList.GetComponent<RectTransform>().anchoredPosition.y);

        aPositionToScroll = itemList.GetComponent<RectTransform>().anchoredPosition;
        activeBlock = blockCount;

        SetSwipeArrows();
    }

    /// <summary>
    /// Re-runs only after the list moved more than 50 units since the last pass. viewableArea is
    /// the list width minus its x position, in unscaled units. Children from one item width before
    /// it to six widths past it stay active; the others are hidden.
    /// </summary>
    public void OnChangeItemlistScrollView(Vector2 velocity)
    {
        if(Mathf.Abs(itemList.GetComponent<RectTransform>().anchoredPosition.x - itemListLastAnchoredPosition) > 50)
        {
            float prefabItemWidth = accessoryItemPrefab.rect.width + accessoriesPadding.x;

            float viewableArea = (itemList.GetComponent<RectTransform>().rect.width - itemList.GetComponent<RectTransform>().anchoredPosition.x) / itemList.transform.localScale.x;

            for (int i = 0; i < itemList.childCount; i++)
            {
                if (itemList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.x > viewableArea - 1 * prefabItemWidth && itemList.GetChild(i).GetComponent<RectTransform>().anchoredPosition.x < viewableArea + 6 * prefabItemWidth)
                {
                    itemList.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    itemList.GetChild(i).gameObject.SetActive(false);
                }
            }
            itemListLastAnchoredPosition = itemList.GetComponent<RectTransform>().anchoredPosition.x;
        }
    }

    void OnDisable()
    {
        uiAnimationUtil.uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;

        touchControlUtil.touchControlUtilSwipeLeftAction -= HandletouchControlUtilSwipeLeftAction;
        touchControlUtil.touchControlUtilSwipeRightAction -= HandletouchControlUtilSwipeRightAction;
        touchControlUtil.touchControlUtilTapAction -= HandletouchControlUtilTapAction;

        // Removes every generated item so OnEnable rebuilds from current data. The handler
        // removals match the subscriptions made in OnEnable.
        for (int i = 0; i < itemList.childCount; i++ )
        {
            Destroy(itemList.GetChild(i).gameObject);
        }
    }

    void HandleuiAnimationUtilOnAnimationFinished()
    {
        uiAnimationFinished = true;
    }

    // Update is called once per frame
    void Update()
    {
        ScrollToPosition();
        if (uiAnimationFinished)
        {
            if (Input.GetKey(KeyCode.Escape))
            {
                uiAnimationFinished = false;
                OnMainMenuClick();
            }
        }
    }

    public void OnItemSelectClick(GameObject sender)
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        // reset all the active backgrounds
        for (int i = 0; i < itemList.childCount; i++ )
        {
            // Every item needs an Active child. All are cleared before the sender's is set, so one
            // item stays marked.
            itemList.GetChild(i).Find("Active").gameObject.SetActive(false);
        }
        // set the new active background
        sender.transform.Find("Active").gameObject.SetActive(true);

        // The sender's name is the accessory index given when the list was built. A first
        // selection also flips its new flag to 1 and hides its badge before saving.
        SetActiveAccessorieItem(int.Parse(sender.name));

        mainGameManager.GetPlayerDataService().selectedAccessory = int.Parse(sender.name);

        if (mainGameManager.GetPlayerDataService().GetNewAccessories()[int.Parse(sender.name)] == 0)
        {
            mainGameManager.GetPlayerDataService().GetNewAccessories()[int.Parse(sender.name)] = 1;
            sender.transform.Find("New").gameObject.SetActive(false);
        }

        mainGameManager.GetPlayerDataService().SavePlayerData();
    }

    public void OnMainMenuClick()
    {
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        GetComponent<Animator>().SetInteger("UIAnimation", (int)UI_ANIMATIONS.ONCLICK_MAIN_MENU);
        mainMenuCameraAnimator.SetInteger("MenuAnimation", (int)MENU_ANIMATION.ENTER_MAIN_MENU);
        sceneManager.CallMainMenuFromAccessories();
    }

    void SetActiveAccessorieItem(int itemNumber)
    {
        // Fills the preview's name, bonus text and picture for the index, then applies that
        // accessory through the service. The index must lie within the accessories array.
        activeItem.Find("PropName").GetComponent<Text>().text = mainGameManager.GetAccessoriesService().accessories[itemNumber].itemName;

        Transform activeItemData = activeItem.Find("TD_PropInfo");
        mainGameManager.GetAccessoriesService().SetAccessoryBonusTextDataToNode(activeItemData, itemNumber);

        activeItem.Find("ImageContainer").Find("PropImage").GetComponent<Image>().sprite = mainGameManager.GetAccessoriesService().accessories[itemNumber].picture;

        mainGameManager.GetAccessoriesService().SetAccessoryItem(itemNumber);
    }

    void HandletouchControlUtilSwipeRightAction()
    {
        if(checkForSwipe)
        {
            float currentAccessorieItemWidth = (accessoryItemPrefab.sizeDelta.x * accessoryItemPrefab.transform.localScale.x + accessoriesPadding.x) * 4f;

            // At rest on activeBlock, x equals (activeBlock+1)*blockWidth +
            // blockPadding*activeBlock + padding.x, so this is the drag distance past that point.
            // With blockWidth 440 and sensitivity 0.3, a move needs more than 132; shorter drags
            // keep the block and snap back.
            float remainingPrev = (itemList.GetComponent<RectTransform>().anchoredPosition.x - accessoriesPadding.x - blockPadding * activeBlock) - (currentAccessorieItemWidth * (activeBlock + 1));
            if (remainingPrev > swipeSensititity * currentAccessorieItemWidth)
            {
                activeBlock++;
            }

            aPositionToScroll = new Vector2(((activeBlock + 1) * currentAccessorieItemWidth + (blockPadding * activeBlock) + accessoriesPadding.x), itemList.GetComponent<RectTransform>().anchoredPosition.y);
            scrollNow = true;
            SetSwipeArrows();
        }
    }

    void HandletouchControlUtilSwipeLeftAction(){
        if(checkForSwipe)
        {
            float currentAccessorieItemWidth = (accessoryItemPrefab.sizeDelta.x * accessoryItemPrefab.transform.localScale.x + accessoriesPadding.x) * 4f;

            float remainingPrev = (itemList.GetComponent<RectTransform>().anchoredPosition.x - accessoriesPadding.x - blockPadding * activeBlock) - (currentAccessorieItemWidth * (activeBlock + 1));
            // Mirror of the right swipe: the offset must fall below minus sensitivity times the
            // block width to step back one block.
            if (remainingPrev < -1f * swipeSensititity * currentAccessorieItemWidth)
            {
                activeBlock--;
            }

            aPositionToScroll = new Vector2(((activeBlock + 1) * currentAccessorieItemWidth + (blockPadding * activeBlock) + accessoriesPadding.x), itemList.GetComponent<RectTransform>().anchoredPosition.y);
            scrollNow = true;
            SetSwipeArrows();
        }
    }

    void HandletouchControlUtilTapAction(List<Vector2> aPositionList)
    {
        // Raycasts the first touch position through the current EventSystem. A hit on an object
        // named AccessoriesList arms swipe handling and stops any snap in progress.
        PointerEventData pEventData = new PointerEventData(EventSystem.current);
        pEventData.position = aPositionList[0];
        List<RaycastResult> results = new List<RaycastResult>();
        EventSystem.current.RaycastAll(pEventData, results);
        for (int i = 0; i < results.Count; i++ )
        {
            if (results[i].gameObject.name == "AccessoriesList")
            {
                checkForSwipe = true;
                scrollNow = false;
            }
        }
    }

    void ScrollToPosition()
    {
        if (scrollNow)
        {
            // Each frame the Lerp closes the fraction scrollRate*deltaTime of the remaining gap,
            // easing out. Within 0.3 units it sets the exact target and stops.
            itemList.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(itemList.GetComponent<RectTransform>().anchoredPosition, aPositionToScroll, scrollRate * Time.deltaTime);
            if(Vector2.Distance(itemList.GetComponent<RectTransform>().anchoredPosition, aPositionToScroll) < 0.3f)
            {
                itemList.GetComponent<RectTransform>().anchoredPosition = aPositionToScroll;
                scrollNow = false;
            }
        }
    }

    void SetSwipeArrows()
    {
        Color arrowColor;

        // A single block gives both arrows the same color. Otherwise the colors depend on whether
        // activeBlock is at blockCount, at 0, or between, where both arrows share one color.
        if (blockCount == 0)
        {
            ColorUtility.TryParseHtmlString("#FFFFFF1D", out arrowColor);
            nextArrowImage.color = arrowColor;

            ColorUtility.TryParseHtmlString("#FFFFFF1D", out arrowColor);
            previousArrowImage.color = arrowColor;
        }
        else
        {
            if(activeBlock == blockCount)
            {
                ColorUtility.TryParseHtmlString("#FFEE5FFF", out arrowColor);
                nextArrowImage.color = arrowColor;

                ColorUtility.TryParseHtmlString("#FFFFFF1D", out arrowColor);
                previousArrowImage.color = arrowColor;
            }
            else if(activeBlock == 0)
            {
                ColorUtility.TryParseHtmlString("#FFFFFF1D", out arrowColor);
                nextArrowImage.color = arrowColor;

                ColorUtility.TryParseHtmlString("#FFEE5FFF", out arrowColor);
                previousArrowImage.color = arrowColor;
            }
            else
            {
                ColorUtility.TryParseHtmlString("#FFEE5FFF", out arrowColor);
                nextArrowImage.color = arrowColor;

                ColorUtility.TryParseHtmlString("#FFEE5FFF", out arrowColor);
                previousArrowImage.color = arrowColor;
            }
        }
    }
}
