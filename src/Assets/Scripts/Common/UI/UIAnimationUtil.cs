/*
 * Relays animation start and finish calls to C# events and offers helpers to hide the object or
 * play a sound. Each event is raised only when it has subscribers.
 */
using UnityEngine;

public class UIAnimationUtil : MonoBehaviour
{
	public event uiAnimationUtilOnAnimationStartedHandler uiAnimationUtilOnAnimationStarted;
	public event uiAnimationUtilOnAnimationFinishedHandler uiAnimationUtilOnAnimationFinished;

	/// <summary>
	/// Deactivates this object without raising either event.
	/// </summary>
	public void OnUIClose()
	{
		gameObject.SetActive( false );
	}
	
	public void OnAnimationFinished()
	{
		if( uiAnimationUtilOnAnimationFinished != null )
		{
			uiAnimationUtilOnAnimationFinished.Invoke();
		}
	}

    public void OnCheerSoundPlay()
    {
        // Plays the "Cheering" sound on the main game manager's own object through its audio
        // service.
        MainGameManager mainGameManager = MainGameManager.GetMainGameManager();
        mainGameManager.GetAudioService().PlaySound(mainGameManager.gameObject, "Cheering");
    }

	public void OnAnimationStarted()
	{
		if( uiAnimationUtilOnAnimationStarted != null )
		{
			uiAnimationUtilOnAnimationStarted.Invoke();
		}
	}
}
