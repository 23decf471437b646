/*
 * Holds the accessory master data and uses it for two jobs. One builds a localized bonus label for
 * one accessory; the other swaps the accessory model on both the main-menu spider and the in-game
 * spider. Both index the array directly with the number given and reach the language and spider
 * services through MainGameManager.
 */
using UnityEngine;
using System;

public class AccessoriesService : MonoBehaviour
{
	public AccessorieMasterData[] accessories;

	public void SetAccessoryBonusTextDataToNode(Transform node, int accessoryIndex)
	{
        AccessorieMasterData accessory = accessories[accessoryIndex];
        languageData langData = new languageData();

        string text = String.Empty;

        // Indices 0 to 4 of attributeBonus map to translation keys T142 to T146. The text is
        // reassigned for every positive entry, so it ends up describing the last one: bonuses {0,
        // 2, 0, 3, 0} give "+3 " followed by the T145 text. With no positive entry, the text stays
        // empty and langData stays the newly built object.
        for(int i = 0; i < accessory.attributeBonus.Length; i++)
        {
        	if(accessory.attributeBonus[i] > 0)
        	{
			    switch(i)
			    {
			    	case 0:
			    		langData = MainGameManager.GetMainGameManager().GetLanguageService().GetDynamicTranslateObject("T142");
			    		break;
			    	case 1:
						langData = MainGameManager.GetMainGameManager().GetLanguageService().GetDynamicTranslateObject("T143");
			    		break;
			    	case 2:
						langData = MainGameManager.GetMainGameManager().GetLanguageService().GetDynamicTranslateObject("T144");
			    		break;
			    	case 3:
						langData = MainGameManager.GetMainGameManager().GetLanguageService().GetDynamicTranslateObject("T145");
			    		break;
			    	case 4:
						langData = MainGameManager.GetMainGameManager().GetLanguageService().GetDynamicTranslateObject("T146");
			    		break;
			    }
        		text = "+" + accessory.attributeBonus[i] + " " + langData.text;
        	}
        }

        MainGameManager.GetMainGameManager().GetLanguageService().UpdateChildTextAndActiveStatus(node, langData.length, text);
	}

	public void SetAccessoryItem(int itemNumber)
    {
         // clear current accessory nodes first
         if(MainGameManager.GetMainGameManager().GetSpiderService().GetMainMenuSpiderModel().accessoryNode.childCount > 0)
         {
             // Only the first child of each node is removed, and Unity's Destroy takes effect at
             // the end of the frame, so the old model is still a child while the new one is added.
             Destroy(MainGameManager.GetMainGameManager().GetSpiderService().GetMainMenuSpiderModel().accessoryNode.GetChild(0).gameObject);
         }
         if(MainGameManager.GetMainGameManager().GetSpiderService().GetSpider().accessoryNode.childCount > 0)
         {
			Destroy(MainGameManager.GetMainGameManager().GetSpiderService().GetSpider().accessoryNode.GetChild(0).gameObject);
         }

         // create new accessory model in node
         if(accessories[itemNumber].menuModel != null)
         {
			// Whether menuModel is set decides if either model is created; inGameModel is
			// instantiated in the same branch.
			GameObject menuInstance = Instantiate(accessories[itemNumber].menuModel);
			// Instantiate places the copy at the prefab's own world pose. That pose is saved and,
			// after SetParent keeps the world position, reapplied as local values, so the prefab's
			// authored position, rotation and scale become an offset from the accessory node.
			Vector3 develop_location = menuInstance.transform.position;
			Quaternion develop_rotation = menuInstance.transform.rotation;
			Vector3 develop_scale = menuInstance.transform.localScale;
			menuInstance.transform.SetParent(MainGameManager.GetMainGameManager().GetSpiderService().GetMainMenuSpiderModel().accessoryNode);
			menuInstance.transform.localPosition = develop_location;
			menuInstance.transform.localRotation = develop_rotation;
			menuInstance.transform.localScale = develop_scale;

			GameObject gameInstance = Instantiate(accessories[itemNumber].inGameModel);
			Vector3 develop_location2 = gameInstance.transform.position;
			Quaternion develop_rotation2 = gameInstance.transform.rotation;
			Vector3 develop_scale2 = gameInstance.transform.localScale;
			gameInstance.transform.SetParent(MainGameManager.GetMainGameManager().GetSpiderService().GetSpider().accessoryNode);
			gameInstance.transform.localPosition = develop_location2;
			gameInstance.transform.localRotation = develop_rotation2;
			gameInstance.transform.localScale = develop_scale2;
			
			// The head and fur subtrees take the layer of this accessory entry's own GameObject.
			// The LayerMask cast holds the layer number and converts back to it when assigned.
			SetLayer(MainGameManager.GetMainGameManager().GetSpiderService().GetSpider().transform.Find("SpiderModel").Find("SpiderHead"), (LayerMask)accessories[itemNumber].gameObject.layer);
			SetLayer(MainGameManager.GetMainGameManager().GetSpiderService().GetSpider().transform.Find("SpiderFur"), (LayerMask)accessories[itemNumber].gameObject.layer);
         }
    }

	/// <summary>
	/// Recurses depth-first, so the transform and every descendant end up on the same layer.
	/// </summary>
	void SetLayer(Transform aTransform, LayerMask aLayer) {
	    aTransform.gameObject.layer = aLayer;
	    for(int i = 0; i < aTransform.childCount; i++) {
            SetLayer(aTransform.GetChild(i), aLayer);
        }
	}
}
