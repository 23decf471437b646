/*
 * Component holding an int array of accessories that is filled in the Inspector.
 */
using UnityEngine;

public class AcceesoryListMasterData : MonoBehaviour
{
	public int[] accessories;
}
