/*
 * Keeps the selected spider index, spawns that spider's menu model and in-game prefab under a
 * cached scene node, and answers per-spider bonus queries by comparing the index against Spiders
 * values. SetSelectedSpider must run before GetSpider or GetMainMenuSpiderModel return an
 * instance. activeSpiders holds per-index unlock flags that PlayerDataService loads and saves.
 */
using UnityEngine;

public class SpiderService : MonoBehaviour {
	private Transform inGameParentNode;
	
	public int [] activeSpiders;
	
	private int selectedSpider;
	private Spider spider;
	private MainMenuSpiderModel mainMenuSpiderModel;
	
	public int friendlySpiderExtraFlies;
	public float challengeSpiderExtraRestoration;
	public int catchySpiderExtraCatchInPerc;
	
	public Spider GetSpider(){
		return spider;
	}
	
	public MainMenuSpiderModel GetMainMenuSpiderModel(){
		return mainMenuSpiderModel;
	}
	
	
	public void SetSelectedSpider(int aValue){
		selectedSpider = aValue;
		
		//this is optimized to avoid this call as this will be called more than once.
		if(inGameParentNode == null){
			// Looked up once and cached, so later calls reuse the same parent.
			inGameParentNode = GameObjectSelectorUtil.FindGameObjectInHierarchy(SceneManager_InGame.GetSceneManager(), "Global_GameObjects").transform;
		}
		
		mainMenuSpiderModel = DynamicObjectsManager.CreateInstance((GameObject)Resources.Load("Spiders/MainMenu/MainMenuSpider"+selectedSpider, typeof(GameObject)), Vector3.zero, Quaternion.Euler(Vector3.zero)).GetComponent<MainMenuSpiderModel>();
		mainMenuSpiderModel.transform.SetParent(inGameParentNode);
		
		// The earlier in-game spider is destroyed so a repeat call replaces it rather than adding
		// another.
		if(spider != null){
			DynamicObjectsManager.DestroyInstance(spider.gameObject);
		}
		
		// The path is built from the index, e.g. selectedSpider 2 loads "Spiders/InGame/Spider2".
		spider = DynamicObjectsManager.CreateInstance((GameObject)Resources.Load("Spiders/InGame/Spider"+selectedSpider, typeof(GameObject)), Vector3.zero, Quaternion.Euler(Vector3.zero)).GetComponent<Spider>();
		spider.transform.SetParent(inGameParentNode);
	}
	
	public int GetSelectedSpider(){
		return selectedSpider;
	}
	
	public int GetExtraFlies(){
		if(selectedSpider == (int)Spiders.Friendly1){
			return friendlySpiderExtraFlies;
		}
		return 0;
	}
	
	public bool DoExtraCatch(){
		
		if(selectedSpider == (int)Spiders.Catchy){
			// The integer Range excludes 100, so rnd is 0 to 99; a value of 25 succeeds for 25 of
			// 100 outcomes.
			int rnd = Random.Range(0, 100);
			if(rnd < catchySpiderExtraCatchInPerc){
				return true;
			}else{
				return false;
			}
			
		}
		return false;
	}
	
	public float GetExtraRestoration(){
		if(selectedSpider == (int)Spiders.Challenge){
			if(SceneManager_InGame.GetSceneManager().inGameController.MowerCloseToSpider()){
				return challengeSpiderExtraRestoration;
			}else{
				return 0;
			}
			
		}
		return 0;
	}
	
	public bool DoRevive(){
		if(selectedSpider == (int)Spiders.King){
			return true;
		}
		return false;
	}
}
