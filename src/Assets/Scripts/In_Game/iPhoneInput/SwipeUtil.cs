/*
 * Detects one-finger swipes from the first touch only. Began stores the start position, and Ended
 * compares the end position with it, raising a direction event for each axis whose travel exceeds
 * that axis's minimum.
 */
using UnityEngine;

public class SwipeUtil : MonoBehaviour {
    public float minSwipeDistX;
    public float minSwipeDistY;
	
    /// <summary>
    /// Updated only on Began, so the Ended check measures from the most recent begin of touch 0.
    /// </summary>
    private Vector2 startPos;
	
	public event swipeUpActionHandler swipeUpAction;
	public event swipeDownActionHandler swipeDownAction;
	public event swipeLeftActionHandler swipeLeftAction;
	public event swipeRightActionHandler swipeRightAction;
	
	void Update () {
        if(Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];

	        switch (touch.phase)
	       {
		        case TouchPhase.Began:
		            startPos = touch.position;
		            break;
				
		       case TouchPhase.Ended:
		            // The magnitude of a vector with only an x part equals the absolute x
		            // difference.
		            float swipeDistHorizontal = (new Vector3(touch.position.x, 0, 0) - new Vector3(startPos.x, 0, 0)).magnitude;
		            if (swipeDistHorizontal > minSwipeDistX)
		            {
		                float swipeValue = Mathf.Sign(touch.position.x - startPos.x);
		                if (swipeValue > 0)//right swipe
		                {
							if(swipeRightAction != null)
							{
								swipeRightAction();
							}
		                }
		                else if (swipeValue < 0)//left swipe
		                {
							if(swipeLeftAction != null)
							{
								swipeLeftAction();
							}
		                }
		            }
	 
		            // Tested independently of the horizontal check, so a diagonal swipe can raise
		            // two events. Start (100,100) and end (300,300) with both minimums at 50 raise
		            // right and then up.
		            float swipeDistVertical = (new Vector3(0, touch.position.y, 0) - new Vector3(0, startPos.y, 0)).magnitude;
		            if (swipeDistVertical > minSwipeDistY)
		            {
		                float swipeValue = Mathf.Sign(touch.position.y - startPos.y);
		                if (swipeValue > 0)//up swipe
		                {
							if(swipeUpAction != null)
							{
								swipeUpAction();
							}
		                }
		                else if (swipeValue < 0)//down swipe
		                {
							if(swipeDownAction != null)
							{
								swipeDownAction();
							}
		                }
		            }
		                break;
		            }
        }
	}
}
