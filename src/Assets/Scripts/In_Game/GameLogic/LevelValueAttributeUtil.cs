/*
 * Holds a table of values and a one-based current level, which the setters keep between 1 and
 * levels.Length; when linearLevels is set, Awake can fill the table evenly.
 */
using UnityEngine;

public class LevelValueAttributeUtil : MonoBehaviour {
	public float[] levels;
	
	public bool linearLevels;
	public float minimumValue;
	public float maximumValue;
	public int initialLevel;
	
	private int currentlevel;
	
	void Awake()
	{
		// Copied without clamping, so GetCurrentLevelValue reads levels[initialLevel-1] until a
		// setter clamps the level.
		currentlevel = initialLevel;
		
		if(linearLevels)
		{
			for(int i = 0; i < levels.Length; i++)
			{
				// Even spacing from minimumValue to maximumValue: min 0, max 10 and three slots
				// give 0, 5, 10.
				levels[i] = minimumValue + ((maximumValue - minimumValue) / (levels.Length-1)) * i;
			}
		}
	}
	
	public void IncreaseLevelByValue(ushort aValue)
	{
		currentlevel = currentlevel + aValue;
		
		if(currentlevel > levels.Length)
		{
			currentlevel = levels.Length;
		}
	}
	
	public void DecreaseLevelByValue(ushort aValue)
	{
		currentlevel = currentlevel - aValue;
		
		if(currentlevel < 1)
		{
			currentlevel = 1;
		}
	}
	
	public void SetLevel(int aLevel)
	{
		currentlevel = aLevel;
		
		if(currentlevel > levels.Length)
		{
			currentlevel = levels.Length;
		}
		
		if(currentlevel < 1)
		{
			currentlevel = 1;
		}
	}
	
	public float GetCurrentLevelValue()
	{
		return levels[currentlevel-1];
	}
	
	public float GetLevelValue(int aLevel)
	{
		// aLevel is used here directly as a zero-based array index.
		return levels[aLevel];
	}
	
	public int GetCurrentLevel()
	{
		return currentlevel;
	}
}
