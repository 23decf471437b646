/*
 * Sets the Eat bool on this object's Animator to false when called.
 */
using UnityEngine;

public class SpiderFurAnimationUtil : MonoBehaviour {
	public void StopEating()
	{
		Animator animator = GetComponent<Animator>();
		animator.SetBool ("Eat", false);
	}
}
