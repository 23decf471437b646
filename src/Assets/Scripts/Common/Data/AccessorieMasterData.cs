/*
 * Inspector data for one accessory: its name, int bonuses, menu and in-game models, picture and
 * IapName.
 */
using UnityEngine;

public class AccessorieMasterData : MonoBehaviour
{
	public string itemName;
	public int[] attributeBonus;
	public GameObject menuModel;
	public GameObject inGameModel;
	public Sprite picture;
	public string IapName;
}
