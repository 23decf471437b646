/*
 * Raises static enter and exit events when a collider tagged SpiderPhysicalBody crosses this
 * object's trigger. It passes this GameObject so listeners can tell which trigger fired; colliders
 * with other tags are ignored.
 */
using UnityEngine;

public class TutorialColliderUtil : MonoBehaviour {
	public static event TutorialColliderUtilEnterHandler tutorialColliderUtilEnter;
	public static event TutorialColliderUtilExitHandler tutorialColliderUtilExit;
	
	void OnTriggerEnter(Collider other) {     
        if(other.tag == "SpiderPhysicalBody")
        {	
        	if(tutorialColliderUtilEnter != null)
        	{
        		tutorialColliderUtilEnter (gameObject);	
        	}
        }
    }
    
	void OnTriggerExit(Collider other) {      
        if(other.tag == "SpiderPhysicalBody")
        {	
        	if(tutorialColliderUtilExit != null)
        	{
        		tutorialColliderUtilExit (gameObject);	
        	}
        }
    }
}
