/*
 * Turns mouse button 0 and touches into tap, drag-move, drag-end and swipe events. Each Update
 * clears the per-frame lists, passes begins and ends through TouchBegan and TouchEnded, and
 * records drag moves inline. It then raises one batched event per non-empty list, carrying
 * parallel lists of start points, end points, vectors and distances. Start positions and times
 * live in arrays indexed by touch slot, and the mouse shares slot 0 with the first touch. Simple
 * swipes are raised directly during the scan instead of being batched.
 */
using UnityEngine;
using System.Collections.Generic;

public class TouchControlUtil : MonoBehaviour {
    /// <summary>
    /// Size of the slot arrays created in Awake. Touch indexes and the mouse's slot 0 index them
    /// directly, so it must cover every simultaneous touch.
    /// </summary>
    public int maxTouchesCount;
    private Vector2[] startPositions;
    
    public bool checkForDrag;
    public float minimumDragDistance;
    
    public bool checkForSwipe;
    public bool complexSwipe;
    public float minSwipeDistX;
    public float minSwipeDistY;
    
    /// <summary>
    /// Age limit in seconds. With checkForSwipe on, a touch that ends inside it is handled as a
    /// swipe, and drag moves are reported only while a touch is younger than it.
    /// </summary>
    public float maxTimeForSwipe;
    private float[] startTimes;
    
    public event TouchControlUtilTapActionHandler touchControlUtilTapAction;
    public event TouchControlUtilDragMoveActionHandler touchControlUtilDragMoveAction;
    public event TouchControlUtilDragEndActionHandler touchControlUtilDragEndAction;
    
    public event TouchControlUtilSwipeUpActionHandler touchControlUtilSwipeUpAction;
    public event TouchControlUtilSwipeDownActionHandler touchControlUtilSwipeDownAction;
    public event TouchControlUtilSwipeLeftActionHandler touchControlUtilSwipeLeftAction;
    public event TouchControlUtilSwipeRightActionHandler touchControlUtilSwipeRightAction;
    
    public event TouchControlUtilSwipeActionHandler touchControlUtilSwipeAction;
    
    /// <summary>
    /// Minimum seconds between drag-move entries. dragCheckTime holds the next allowed time and is
    /// shared by every touch.
    /// </summary>
    public float dragCheckFrequency;
    private float dragCheckTime;
    
    //List for tap items
    private List<Vector2> tapStartPositionList = new List<Vector2>();
    
    //List for drag items
    private List<Vector2> dragMoveStartPositionList = new List<Vector2>();
    /// <summary>
    /// The drag lists run in parallel: entry k of each list belongs to the same touch.
    /// </summary>
    private List<Vector2> dragMoveCurrentPositionList = new List<Vector2>();
    private List<Vector2> dragMoveVectorList = new List<Vector2>();
    private List<float> dragMoveDistanceList = new List<float>();

    private List<Vector2> dragEndStartPositionList = new List<Vector2>();
    private List<Vector2> dragEndCurrentPositionList = new List<Vector2>();
    private List<Vector2> dragEndVectorList = new List<Vector2>();
    private List<float> dragEndDistanceList = new List<float>();
    
    //List for swipe items
    private List<Vector2> swipeStartPositionList = new List<Vector2>();
    private List<Vector2> swipeCurrentPositionList = new List<Vector2>();
    private List<Vector2> swipeVectorList = new List<Vector2>();
    private List<float> swipeDistanceList = new List<float>();
    
    void Awake()
    {    
        startTimes = new float[maxTouchesCount];
        startPositions = new Vector2[maxTouchesCount];
    }

    void Update () {
        // Handlers receive these same List instances, which are cleared here the next frame, so a
        // handler that keeps the data must copy it.
        tapStartPositionList.Clear();

        dragMoveStartPositionList.Clear();
        dragMoveCurrentPositionList.Clear();
        dragMoveVectorList.Clear();
        dragMoveDistanceList.Clear();

        dragEndStartPositionList.Clear();
        dragEndCurrentPositionList.Clear();
        dragEndVectorList.Clear();
        dragEndDistanceList.Clear();
        
        swipeStartPositionList.Clear();
        swipeCurrentPositionList.Clear();
        swipeVectorList.Clear();
        swipeDistanceList.Clear();
        
        if(Input.GetMouseButtonDown(0))
        {
        	// The mouse goes through the same slot logic as touch 0.
        	TouchBegan(0,new Vector2(Input.mousePosition.x,Input.mousePosition.y));
        }
        
        if(Input.GetMouseButtonUp(0))
        {
        	TouchEnded(0,new Vector2(Input.mousePosition.x,Input.mousePosition.y));
        }

        //Check for touches on screen        
        for (int i = 0; i < Input.touchCount; i++) {
            // The position in Input.touches serves as the slot index for the start arrays.
            Touch touch = Input.touches[i];
            
            switch (touch.phase)
            {
                case TouchPhase.Began:
                    TouchBegan(i,touch.position);
                    break;
                
                case TouchPhase.Moved:
                    //Check for touch down and move (drag move item)                    
                    if(checkForDrag == true)
                    {
                        //Create a drag event on every fixed time period(dragCheckFrequency)
                        //Also, do not create a drag event if this touch is already older than maxTimeForSwipe
                        //Also, do not create a drag even unless some minimum distance is travelled by the finger
                        
                        if(Time.time > dragCheckTime && startTimes[i] + maxTimeForSwipe > Time.time && Vector2.Distance(startPositions[i],touch.position) > minimumDragDistance)
                        {
                            // Moving dragCheckTime ahead blocks drag-move entries from every
                            // touch, including later touches in this same frame, until
                            // dragCheckFrequency has passed.
                            dragCheckTime = Time.time + dragCheckFrequency;
                            
                            dragMoveStartPositionList.Add(startPositions[i]);
                            dragMoveCurrentPositionList.Add(touch.position);
                            dragMoveVectorList.Add(touch.position - startPositions[i]);
                            dragMoveDistanceList.Add(Vector2.Distance(startPositions[i],touch.position));
                        }
                    }
                    
                    break;
                    
                case TouchPhase.Ended:
                    TouchEnded(i,touch.position);
                    break;
            }
        }

        // Events are raised only after all touches are processed, at most once per frame for each
        // kind.
        if(tapStartPositionList.Count > 0)
        {
        	if(touchControlUtilTapAction != null)
        	{
        		touchControlUtilTapAction(tapStartPositionList);
        	}
        }        
        
        if(dragMoveStartPositionList.Count > 0)
        {
        	if(touchControlUtilDragMoveAction != null)
        	{
        		touchControlUtilDragMoveAction(dragMoveStartPositionList,dragMoveCurrentPositionList,dragMoveVectorList,dragMoveDistanceList);
        	}
        }
        
        if(dragEndStartPositionList.Count > 0)
        {
        	if(touchControlUtilDragEndAction != null)
        	{
        		touchControlUtilDragEndAction(dragEndStartPositionList,dragEndCurrentPositionList,dragEndVectorList,dragEndDistanceList);
        	}
        }

        if(swipeStartPositionList.Count > 0)
        {
        	if(touchControlUtilSwipeAction != null)
        	{
        		touchControlUtilSwipeAction(swipeStartPositionList,swipeCurrentPositionList,swipeVectorList,swipeDistanceList);
        	}
		}
    }
    
    /// <summary>
    /// Every begin is reported as a tap on its first frame, whatever the touch later turns into.
    /// </summary>
    private void TouchBegan(int index, Vector2 aPosition)
    {
        startPositions[index] = aPosition;
        startTimes[index] = Time.time;

        tapStartPositionList.Add(startPositions[index]);
    }
    
    private void TouchEnded(int index, Vector2 aPosition)
    {
                    // With swipes checked, a touch ending within maxTimeForSwipe always goes to
                    // swipe handling, even after travelling past minimumDragDistance. Only slower
                    // touches, or any touch when swipes are off, can become drag ends.
                    if(checkForSwipe == true && startTimes[index] + maxTimeForSwipe > Time.time)
                    {
                        if(!complexSwipe)
                        {
                            SimpleSwipe(startPositions[index],aPosition);
                        }
                        else
                        {
                            ComplexSwipe(startPositions[index],aPosition);
                        }
                    }
                    else if(checkForDrag == true && Vector2.Distance(startPositions[index],aPosition) > minimumDragDistance)
                    {
                            // Records the touch's start, end, vector and straight-line distance as
                            // one drag-end entry.
                            dragEndStartPositionList.Add(startPositions[index]);
                            dragEndCurrentPositionList.Add(aPosition);
                            dragEndVectorList.Add(aPosition - startPositions[index]);
                            dragEndDistanceList.Add(Vector2.Distance(startPositions[index],aPosition));
                    }
    }
    
    /// <summary>
    /// Horizontal travel wins: start (0,0) and end (60,80) with both minimums at 50 raise only
    /// right. The vertical test runs only when horizontal travel is within minSwipeDistX.
    /// </summary>
    private void SimpleSwipe(Vector2 aStartPosition, Vector2 anEndPosition)
    {
        float swipeDistHorizontal = (new Vector3(anEndPosition.x, 0, 0) - new Vector3(aStartPosition.x, 0, 0)).magnitude;
        float swipeDistVertical = (new Vector3(0, anEndPosition.y, 0) - new Vector3(0, aStartPosition.y, 0)).magnitude;
        
        if (swipeDistHorizontal > minSwipeDistX)
        {
            float swipeValue = Mathf.Sign(anEndPosition.x - aStartPosition.x);
            if (swipeValue > 0)//right swipe
            {
            	if(touchControlUtilSwipeRightAction != null)
            	{
            		touchControlUtilSwipeRightAction();
            	}
            }
            else if (swipeValue < 0)//left swipe
            {
            	if(touchControlUtilSwipeLeftAction != null)
            	{
            		touchControlUtilSwipeLeftAction();
            	}
            }
        }
        else if (swipeDistVertical > minSwipeDistY)
        {
            float swipeValue = Mathf.Sign(anEndPosition.y - aStartPosition.y);
            if (swipeValue > 0)//up swipe
            {
            	if(touchControlUtilSwipeUpAction != null)
            	{
            		touchControlUtilSwipeUpAction();
            	}
            }
            else if (swipeValue < 0)//down swipe
            {
            	if(touchControlUtilSwipeDownAction != null)
            	{
            		touchControlUtilSwipeDownAction();
            	}
            }
        }
        else
        {
        	// A touch too short on both axes counts as a tap at its start point. A short quick
        	// touch therefore adds a tap on its begin frame and another on its end frame.
        	tapStartPositionList.Add(aStartPosition);
        }
    }
    
    /// <summary>
    /// Complex swipes are collected for the batched swipe event rather than sorted by direction
    /// here.
    /// </summary>
    private void ComplexSwipe(Vector2 aStartPosition, Vector2 anEndPosition)
    {
        swipeStartPositionList.Add(aStartPosition);
        swipeCurrentPositionList.Add(anEndPosition);
        swipeVectorList.Add(anEndPosition - aStartPosition);
        swipeDistanceList.Add(Vector2.Distance(aStartPosition,anEndPosition));
    }
}
