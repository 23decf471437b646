using UnityEngine;

public class RateUsUtil : MonoBehaviour {
	public string appleID;
	public string playID;
	
	public void RateUs()
	{
#if UNITY_IOS
		string storeURL = "itms-apps://itunes.apple.com/app/id" + appleID;
#else
		string storeURL = "market://details?id=" + playID;
#endif
		Application.OpenURL(storeURL);	
	}
}
