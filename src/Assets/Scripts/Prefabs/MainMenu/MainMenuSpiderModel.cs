/*
 * Destroys this menu spider model through DynamicObjectsManager once the UIAnimationUtil on the
 * same object reports that its animation finished. The handler is added on enable and removed on
 * disable, so a disabled model does not react.
 */
using UnityEngine;

public class MainMenuSpiderModel : MonoBehaviour
{
	public Transform accessoryNode;
	
	void OnEnable()
	{
		GetComponent< UIAnimationUtil >().uiAnimationUtilOnAnimationFinished += HandleuiAnimationUtilOnAnimationFinished;
	}
	
	void OnDisable()
	{
		GetComponent< UIAnimationUtil >().uiAnimationUtilOnAnimationFinished -= HandleuiAnimationUtilOnAnimationFinished;
	}
	
	void HandleuiAnimationUtilOnAnimationFinished()
	{
		DynamicObjectsManager.DestroyInstance( gameObject );
	}
}
