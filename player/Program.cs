using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

// dotnet run --project player [-- --prefs FILE] [--seed N] [--system-language German] [--offline] [--friend NAME:SCORE]...
//   [--no-fill Chartboost|AdMob|UnityAds]... [--skip-videos] [--record-elsewhere INCHES]
// then commands on standard input, one a line: wait SECONDS, tap BUTTON, click X Y, drag X1 Y1 X2 Y2 [SECONDS],
// key Escape, anim OBJECT [METHOD], show, quit.
static class Program
{
	static int Main(string[] args)
	{
		string prefs = "spider.prefs";
		int seed = 1;
		string language = null;
		bool offline = false, skipVideos = false;
		int recordElsewhere = 0;
		List<string> friends = new List<string>(), noFill = new List<string>();
		for (int i = 0; i < args.Length; i++)
		{
			switch (args[i])
			{
				case "--prefs": prefs = args[++i]; break;
				case "--seed": seed = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
				case "--system-language": language = args[++i]; break;
				case "--offline": offline = true; break;
				case "--friend": friends.Add(args[++i]); break;
				case "--no-fill": noFill.Add(args[++i]); break;
				case "--skip-videos": skipVideos = true; break;
				case "--record-elsewhere": recordElsewhere = int.Parse(args[++i], CultureInfo.InvariantCulture); break;
			}
		}
		// the host starts afresh; nothing reads these before its first frame
		GameHost host = new GameHost(prefs, seed, true);
		if (language != null) Application.systemLanguage = (SystemLanguage)Enum.Parse(typeof(SystemLanguage), language);
		if (offline) Application.internetReachability = NetworkReachability.NotReachable;
		foreach (string friend in friends) GameHost.AddFriend(friend.Split(':')[0], int.Parse(friend.Split(':')[1], CultureInfo.InvariantCulture));
		if (noFill.Contains("Chartboost")) ChartboostSDK.Chartboost.hasFill = false;
		if (noFill.Contains("AdMob")) GoogleMobileAds.Api.InterstitialAd.hasFill = false;
		if (noFill.Contains("UnityAds")) UnityEngine.Advertisements.Advertisement.hasFill = false;
		UnityEngine.Advertisements.Advertisement.viewerSkips = skipVideos;
		if (recordElsewhere > 0) GameHost.HoldRecord(Facebook.Unity.FB.LocalUserId, Social.localUser.id, Social.localUser.userName, recordElsewhere);

		string line;
		while (!host.Quit && (line = Console.ReadLine()) != null)
		{
			host.Flush();
			Console.WriteLine("> " + line);
			host.Execute(line);
		}
		if (!host.Quit) Application.Quit();
		host.Flush();
		return 0;
	}
}
