/*
 * Disables this object's Animator when called, which stops further animation updates.
 */
using UnityEngine;

public class TutorialHandAnimationUtil : MonoBehaviour {
	public void OnAnimationFinished()
	{
		GetComponent<Animator> ().enabled = false;
	}
}
