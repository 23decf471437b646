/// <summary>
/// Plain holder for Facebook user profile fields, all stored as strings.
/// </summary>
public class FacebookUserInfo 
{
	public string id;
	public string name;
	public string first_name;
	public string middle_name;
	public string last_name;
	public string gender;
	public string birthday;
	public string locale;
	public string timezone;
}
