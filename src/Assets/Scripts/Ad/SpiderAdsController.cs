/*
 * Randomly shows one of two promo panels each time the spider ad is enabled, and handles its two
 * buttons. Clicking the ad hides it and opens the spider shop. Closing it hides it and tells the
 * spider ads service that it was closed. Both buttons play a click sound first.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;

public class SpiderAdsController : MonoBehaviour
{
    private MainGameManager mainGameManager;
    private SceneManager_InGame sceneManager;

    // NO AD or XP BOOSTER
    public GameObject no_Ad;
    public GameObject xp_Booster;

    private void Awake(){
        mainGameManager = MainGameManager.GetMainGameManager();
        sceneManager = SceneManager_InGame.GetSceneManager();
    }

    private void OnEnable(){
        // The integer overload of Random.Range excludes its upper bound, so rng is 1 or 2 with
        // equal odds, and the switch covers both values.
        int rng = Random.Range(1, 3);

        switch (rng){
            case 1:
                no_Ad.SetActive(true);
                xp_Booster.SetActive(false);
                break;
            case 2:
                no_Ad.SetActive(false);
                xp_Booster.SetActive(true);
                break;
        }
    }

    public void OnClickAd(){
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        sceneManager.HideSpiderAd();
        sceneManager.CallSpiderShop(true);
    }

    public void OnCloseAd(){
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "ClickAudio1");
        sceneManager.HideSpiderAd();
        mainGameManager.GetAdService().GetSpiderAdsService().CloseAd();
    }
}
