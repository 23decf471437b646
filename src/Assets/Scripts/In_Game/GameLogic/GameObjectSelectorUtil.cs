/*
 * Static lookups that search a component's whole hierarchy for GameObjects by exact name,
 * including inactive objects and the component's own transform. Each method collects the
 * Transforms once and then scans them for each name, so matches come in the order
 * GetComponentsInChildren returns them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectSelectorUtil {
	#region Methods
	/// <summary>
	/// Returns the first match, or null when there is none; later objects with the same name are
	/// ignored.
	/// </summary>
	public static GameObject FindGameObjectInHierarchy(Component aComponent, string aGameObjectName)
	{
		Transform[] transforms = aComponent.GetComponentsInChildren<Transform>(true);
		foreach (Transform transform in transforms)
		{
			if(transform.name == aGameObjectName)
			{
				return transform.gameObject;
			}
		}

		return null;
	}
	
	/// <summary>
	/// The result lines up with gameObjectNames index for index, holding the first match per name
	/// or null. Names {"A","B"} with A missing give [null, B].
	/// </summary>
	public static List<GameObject> FindGameObjectsInHierarchy(Component aComponent, string[] gameObjectNames)
	{
		List<GameObject> gameObjectList = new List<GameObject>();
		
		Transform[] transforms = aComponent.GetComponentsInChildren<Transform>(true);
		for(int i = 0; i < gameObjectNames.Length; i++)
		{
			bool foundIt = false;
			foreach (Transform transform in transforms)
			{
				if(transform.name == gameObjectNames[i])
				{
					foundIt = true;
					gameObjectList.Add(transform.gameObject);
					break;
				}
			}
			if(!foundIt)
			{
				gameObjectList.Add(null);
			}
		}

		return gameObjectList;
	}
	
	/// <summary>
	/// Unlike FindGameObjectsInHierarchy, this keeps every match and gives an empty list rather
	/// than null for a missing name. With B present twice and A missing, names {"A","B"} give [[],
	/// [B1, B2]].
	/// </summary>
	public static List<List<GameObject>> FindMultipleGameObjectsInHierarchy(Component aComponent, string[] gameObjectNames)
	{
		List<List<GameObject>> multipleGameObjectList = new List<List<GameObject>>();
		
		Transform[] transforms = aComponent.GetComponentsInChildren<Transform>(true);
		for(int i = 0; i < gameObjectNames.Length; i++)
		{
			List<GameObject> gameObjectList = new List<GameObject>();
			foreach (Transform transform in transforms)
			{
				if(transform.name == gameObjectNames[i])
				{
					gameObjectList.Add(transform.gameObject);
				}
			}
			multipleGameObjectList.Add(gameObjectList);
		}

		return multipleGameObjectList;
	}
	#endregion
}
