/*
 * Scales this UI element uniformly to fit a reference resolution, or applies fixScale when either
 * reference dimension is zero.
 */
using UnityEngine;

public class GUIScalerUtil : MonoBehaviour {
	public float referenceWidth;
	public float referenceHeight;
	
	public Vector3 fixScale;
	
	private float scaleFactor;
	public float maxScaleFactor = 1.6f;
	
	void Start () {
		if(referenceWidth != 0 && referenceHeight != 0)
		{
			// Takes the smaller of the width and height ratios, capped at maxScaleFactor.
			// Reference 1280x720 on a 2048x1536 screen gives min(1.6, 2.13) = 1.6.
			scaleFactor = (Screen.width / referenceWidth);

			if ((Screen.height / referenceHeight) < scaleFactor)
			{
				scaleFactor = (Screen.height / referenceHeight);
			}

			// Effective for Tablet
			if (scaleFactor > maxScaleFactor)
			{
				scaleFactor = maxScaleFactor;
			}
	
			GetComponent<RectTransform>().localScale = new Vector3(scaleFactor, scaleFactor, scaleFactor);
		}
		else
		{
			GetComponent<RectTransform>().localScale = fixScale;
		}
	}
}
