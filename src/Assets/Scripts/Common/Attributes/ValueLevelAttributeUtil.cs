/*
 * Works like ValueAttributeUtil's clamped float attribute, and adds a levels array of thresholds
 * that maps values to 1-based levels and back.
 */
using UnityEngine;

public class ValueLevelAttributeUtil : MonoBehaviour
{
	public float[] levels;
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

	/// <summary>
	/// Clamps aLevel into 1..levels.Length, then assigns that level's threshold directly without
	/// the minimumValue/maximumValue clamp. With three levels, 0 becomes level 1 and 7 becomes
	/// level 3.
	/// </summary>
	public void SetValueToLevelValue( int aLevel )
	{
		if( aLevel > levels.Length )
		{
			aLevel = levels.Length;
		}

		if( aLevel < 1 )
		{
			aLevel = 1;
		}
		
		currentValue = levels[ aLevel - 1 ];
	}

	public float GetCurrentValue()
	{
		return currentValue;
	}

	/// <summary>
	/// Counts the leading thresholds the value has reached, which assumes levels ascend. With
	/// levels {10, 20, 30}, a value of 5 gives 0, 15 gives 1, and 30 or more gives 3.
	/// </summary>
	public int GetCurrentLevel()
	{
		for( int i = 0; i < levels.Length; i++ )
		{
			if( currentValue < levels[i] )
			{
				return i;
			}
		}

		return levels.Length;
	}

	/// <summary>
	/// Takes a 1-based level and does not clamp it, unlike SetValueToLevelValue.
	/// </summary>
	public float GetLevelValue( int aLevel )
	{
		return levels[aLevel - 1];
	}
	
	public int GetMaximumLevel()
	{
		return levels.Length;
	}
}
