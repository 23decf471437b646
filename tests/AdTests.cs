/*
 * Plays scripted rounds through the Game harness and checks the ad flow at the end of a round. The
 * tests cover which network shows the interstitial, and the fallback from Chartboost to AdMob to
 * the game's own spiderAd promo when the stubs have no fill. They also cover owning noAd, and the
 * XP and accessory reward of a rewarded video. Stub flags such as hasFill, viewerSkips and
 * internetReachability are set in the lambda passed to Game, or between steps, to choose each
 * case.
 */
using System.Linq;
using ChartboostSDK;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class AdTests
{
	// the next ad is due now; after it the next one waits three minutes
	static void AdDue()
	{
		Game.Data.nextAdInMinutes = 0f;
		Game.Data.ResetAdTimer();
		Game.Data.nextAdInMinutes = 3f;
	}

	[Fact]
	public void WhenAnAdIsDueTheFirstLoadedNetworkShowsItAndItsDismissalLeadsToTheEndScreen()
	{
		using (Game g = new Game(Game.Played))
		{
			g.Do("tap Play", "wait 0.2");
			AdDue();
			g.EndRound();
			// Chartboost is tried first, and its stub prints and raises the dismissal within
			// showInterstitial, so the end screen is already up.
			Assert.True(g.Printed("ad: Chartboost interstitial shown"));
			Assert.True(Game.EndScreenShown);
			Assert.Contains("newShowInterstitialChartboost", UnityEngine.Analytics.Analytics.events);
		}
	}

	[Fact]
	public void AdsFallBackFromChartboostToAdMobToTheGamesOwnPromoAndWaitForTheirTimer()
	{
		using (Game g = new Game(x => Chartboost.hasFill = false, Game.Played))
		{
			g.Do("tap Play", "wait 0.2");
			AdDue();
			g.EndRound();
			Assert.True(g.Printed("ad: AdMob interstitial"));
			Assert.True(Game.EndScreenShown);

			g.Do("tap Restart");
			g.EndRound();
			// Assert.Single requires exactly one "ad: " line: the restarted round finds the
			// three-minute wait from AdDue, so no second ad is shown.
			Assert.Single(g.Host.Output, l => l.StartsWith("ad: "));
			Assert.True(Game.EndScreenShown);
		}
		using (Game g = new Game(x => Chartboost.hasFill = InterstitialAd.hasFill = false, Game.Played))
		{
			g.Do("tap Play", "wait 0.2");
			AdDue();
			g.EndRound();
			// With neither network filled, the promo appears in place of the end screen.
			Assert.True(Game.Scene.spiderAd.activeSelf && !Game.EndScreenShown);
			SpiderAdsController promo = Game.Scene.spiderAd.GetComponent<SpiderAdsController>();
			// Exactly one of the promo's two offers is visible.
			Assert.True(promo.no_Ad.activeSelf != promo.xp_Booster.activeSelf);
			g.Do("tap CloseAd", "wait 1");
			Assert.True(Game.EndScreenShown && !Game.Scene.spiderAd.activeSelf);

			AdDue();
			g.Do("tap Restart");
			g.EndRound();
			g.Do("tap ClickAd");
			// Tapping the promo itself leads to the spider shop.
			Assert.True(Game.Scene.spiderShop.activeSelf && !Game.Scene.spiderAd.activeSelf);
		}
		using (Game g = new Game(Game.Played.Concat(new[] { "noAd 1" }).ToArray()))
		{
			g.Do("tap Play", "wait 0.2");
			AdDue();
			g.EndRound();
			// With noAd owned, no network is even asked to show an ad.
			Assert.DoesNotContain(g.Host.Output, l => l.StartsWith("ad: "));
			Assert.True(Game.EndScreenShown);
		}
	}

	[Fact]
	public void ARewardedVideoWatchedToTheEndGivesAnAccessoryAndXpThenTheOfferWaitsForItsTimer()
	{
		using (Game g = new Game(Game.Played))
		{
			Game.Data.nextRewardVideoInMinutes = 0f;
			g.Do("tap Play", "wait 0.2");
			Game.Data.ResetRewardVideoTimer();
			g.EndRound();
			g.Do("wait 3");
			Assert.True(Game.EndScreen.banner_extraXP.activeSelf);
			float xp = Game.Data.GetXP_and_Level().GetCurrentValue();
			int unlocked = Game.Data.GetAvailableAccessories().Count(a => a == 1);

			// Setting a five-minute wait before watching makes the next round show the time-left
			// banner instead of the offer.
			Game.Data.nextRewardVideoInMinutes = 5f;
			g.Do("tap RewardedVideo", "wait 2");
			Assert.True(g.Printed("ad: Chartboost rewarded video shown"));
			Assert.True(Game.Scene.endScreenNoAd.activeSelf && !Game.Scene.endScreenPromo.activeSelf);
			EndScreenController end = Game.EndScreen;
			Assert.True(end.rewardMessagePanel.activeSelf);
			// The reward is 500 XP. It is shown in the panel, added to the current value and saved
			// under "playerXP".
			Assert.Equal("500", end.rewardMessagePanel.transform.Find("Panel/XP/XP").GetComponent<Text>().text);
			Assert.Equal(xp + 500f, Game.Data.GetXP_and_Level().GetCurrentValue());
			// Exactly one more accessory has status 1 after the reward.
			Assert.Equal(unlocked + 1, Game.Data.GetAvailableAccessories().Count(a => a == 1));
			Assert.Equal(xp + 500f, PlayerPrefs.GetFloat("playerXP"));

			g.Do("tap Restart");
			g.EndRound();
			Assert.True(Game.EndScreen.banner_extraXPTimeLeft.activeSelf && !Game.EndScreen.banner_extraXP.activeSelf);
		}
		// after a boosted round on the same end screen, the reward's bar still counts the reward once
		using (Game g = new Game(x => Chartboost.hasFill = Advertisement.hasFill = false, Game.Played))
		{
			UnityEngine.Purchasing.FakeStore.Purchase("xp_booster");
			g.Do("tap Play");
			g.EndRound();
			// With xp_booster bought and both video networks empty, the first round ends on
			// endScreenNoAd.
			Assert.True(Game.Scene.endScreenNoAd.activeSelf);
			Chartboost.hasFill = Advertisement.hasFill = true;
			Game.Data.nextRewardVideoInMinutes = 0f;
			Game.Data.ResetRewardVideoTimer();
			g.Do("wait 4", "tap Restart");
			g.EndRound();
			g.Do("wait 3", "tap RewardedVideo", "wait 3");
			ValueLevelAttributeUtil xp = Game.Data.GetXP_and_Level();
			int level = xp.GetCurrentLevel();
			// The slider must show progress through the current level, to two decimal places: with
			// level values 1000 and 2000 and 1500 XP, it must read 0.5, not a value that counts
			// the reward twice.
			Assert.Equal((xp.GetCurrentValue() - xp.GetLevelValue(level)) / (xp.GetLevelValue(level + 1) - xp.GetLevelValue(level)), Game.EndScreen.XPSlider.value, 2);
		}
	}

	[Fact]
	public void AVideoSkippedOnUnityAdsBringsTheEndScreenBackWithoutReward()
	{
		using (Game g = new Game(x => Chartboost.hasFill = false, Game.Played))
		{
			// The stub reports the video as skipped, so no reward should follow.
			Advertisement.viewerSkips = true;
			Game.Data.nextRewardVideoInMinutes = 0f;
			g.Do("tap Play", "wait 0.2");
			Game.Data.ResetRewardVideoTimer();
			g.EndRound();
			Assert.True(Game.Scene.endScreenPromo.activeSelf);
			// XP is set to its maximum, so the slider must read exactly 1 afterwards.
			Game.Data.GetXP_and_Level().SetAttributeVaule(Game.Data.GetXP_and_Level().maximumValue);
			float xp = Game.Data.GetXP_and_Level().GetCurrentValue();
			g.Do("wait 3");
			Application.internetReachability = NetworkReachability.NotReachable;
			g.Do("tap RewardedVideo");
			// A tap while offline must not start a video, so no analytics event is recorded.
			Assert.DoesNotContain("newShowRewardedVideoAll", UnityEngine.Analytics.Analytics.events);
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			g.Do("tap RewardedVideo", "wait 1");
			Assert.True(g.Printed("ad: Unity Ads rewardedVideo: Skipped"));
			Assert.True(Game.Scene.endScreenNoAd.activeSelf);
			Assert.False(Game.EndScreen.rewardMessagePanel.activeSelf || Game.EndScreen.rewardMessagePanelNoXPBonus.activeSelf);
			// A skipped video leaves the XP unchanged.
			Assert.Equal(xp, Game.Data.GetXP_and_Level().GetCurrentValue());
			Assert.Equal(1f, Game.EndScreen.XPSlider.value);
		}
	}
}
