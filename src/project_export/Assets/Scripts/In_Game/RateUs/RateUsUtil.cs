using UnityEngine;

public class RateUsUtil : MonoBehaviour {
	public string appleID;
	public string playID;
	
	public void RateUs()
	{
		string ourportalProductURL = "market://details?id=" + playID;
		Application.OpenURL(ourportalProductURL);	
	}
}
