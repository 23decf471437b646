using UnityEngine;
using UnityEngine.SceneManagement;

public class LogoController : MonoBehaviour
{

    AsyncOperation asyncLoad;


    // Use this for initialization
    void Start()
    {
        asyncLoad = SceneManager.LoadSceneAsync("InGame");
        asyncLoad.allowSceneActivation = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Async loads stop reporting progress at 0.9 until activation is allowed, so this waits
        // for both the finished load and five seconds since startup.
        if (asyncLoad.progress >= 0.9f && Time.time > 5f)
            asyncLoad.allowSceneActivation = true;
    }
}
