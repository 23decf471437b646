/*
 * Inspector list of milestones, each stored as a Vector2.
 */
using UnityEngine;

public class MilestoneMasterData : MonoBehaviour
{
	public Vector2[] milestones;
}
