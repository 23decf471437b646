/*
 * Holds one float attribute that starts at initialValue on Awake and then changes through adds,
 * subtracts or direct sets. Increasing clamps only to maximumValue and decreasing only to
 * minimumValue, so a negative amount is not stopped at the other bound. SetAttributeVaule clamps
 * both ends.
 */
using UnityEngine;

public class ValueAttributeUtil : MonoBehaviour
{
	public float minimumValue;
	public float maximumValue;
	public float initialValue;
	private float currentValue;

	private void Awake()
	{
		currentValue = initialValue;
	}
	
	public void IncreaseAttributeByValue( float aValue )
	{
		currentValue += aValue;
		
		if( currentValue > maximumValue )
		{
			currentValue = maximumValue;
		}
	}
	
	public void DecreaseAttributeByValue( float aValue )
	{
		currentValue -= aValue;
		
		if( currentValue < minimumValue )
		{
			currentValue = minimumValue;
		}
	}
	
	public void SetAttributeVaule( float aValue )
	{
		currentValue = aValue;
		
		if( currentValue > maximumValue )
		{
			currentValue = maximumValue;
		}

		if( currentValue < minimumValue )
		{
			currentValue = minimumValue;
		}
	}
	
	public float GetCurrentValue()
	{
		return currentValue;
	}
}
