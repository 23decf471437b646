using UnityEngine;

// The switches of a round: playing, tutorial, tutorial waiting for a tap, tutorial waiting for the circle.
public class GameService : MonoBehaviour
{
	private bool playMode;
	private bool tutorialMode;
	private bool tutorialActiveMode;
	private bool tutorialWaitForCircleHit;

	public bool GetPlayMode()
	{
		return playMode;
	}

	public void SetPlayMode( bool aValue )
	{
		playMode = aValue;
	}

	public bool GetTutorialMode()
	{
		return tutorialMode;
	}

	public void SetTutorialMode( bool aValue )
	{
		tutorialMode = aValue;
	}

	public bool GetTutorialActiveMode()
	{
		return tutorialActiveMode;
	}

	public void SetTutorialActiveMode( bool aValue )
	{
		tutorialActiveMode = aValue;
	}

	public bool GetTutorialWaitForCircleHit()
	{
		return tutorialWaitForCircleHit;
	}

	public void SetTutorialWaitForCircleHit( bool aValue )
	{
		tutorialWaitForCircleHit = aValue;
	}
}
