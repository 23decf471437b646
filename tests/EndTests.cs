/*
 * Drives whole rounds through the Game harness and checks what follows them: milestone messages
 * that unlock accessories, the end screen's XP count and level-up, its buttons, its reward banner
 * and the spider unlocks it reports. Each test starts a game on its own saved prefs, plays or
 * fakes a round, calls EndRound or ToEndScreen, and then reads screen objects, player data and
 * PlayerPrefs through Game's static accessors. A second class covers which rounds bring the web
 * tutorial and how a milestone picks its accessory.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EndTests
{
	static string Text(Transform t, string path) => t.Find(path).GetComponent<Text>().text;

	[Fact]
	public void EachMilestonePassedUnlocksTheAccessoryItShowsThenTheEndScreenFollows()
	{
		// The Upgraded save raises maximum energy, swing power and restoration rate to 11, so
		// autoplay can pass 260 inches and two milestones in one round.
		using (Game g = new Game(Game.Upgraded))
		{
			g.Do("tap Play");
			g.AutoPlay(60f, () => Game.Round.GetDistanceMade() > 260f);
			g.EndRound();
			Transform message = Game.Round.achivementMessage;
			int[] available = Game.Data.GetAvailableAccessories();
			for (int milestone = 0; milestone < 2; milestone++)
			{
				Assert.True(message.gameObject.activeSelf);
				// The shown accessory is found by the name in the message, and Single fails if no
				// accessory or more than one has that name.
				AccessorieMasterData shown = Game.Manager.GetAccessoriesService().accessories.Single(a => a.itemName == Text(message, "Panel/Accessory/PropName"));
				// An accessory's index in the service array is also its index in the saved
				// availability array.
				Assert.Equal(1, available[System.Array.IndexOf(Game.Manager.GetAccessoriesService().accessories, shown)]);
				Assert.Same(shown.picture, message.Find("Panel/Accessory/ImageContainer/PropImage").GetComponent<Image>().sprite);
				// Each milestone is a pair: x is its distance in inches and y is set to 1 once it
				// has been reached.
				Assert.Equal("YOU REACHED " + Game.Data.GetMilestones()[milestone].x + " INCHES", Text(message, "Panel/Accessory/TD_Milestone/1"));
				Assert.Equal(1f, Game.Data.GetMilestones()[milestone].y);
				Assert.False(Game.EndScreenShown);
				// Finishing the message's animation brings the next milestone's message, and after
				// the last one it leads to the end screen, which must not appear while a message
				// is up.
				g.Do("anim AchivementMessage");
			}
			// Two of these three unlocked entries come from the milestones just passed.
			Assert.Equal(3, available.Count(a => a == 1));
			g.Do("wait 1");
			Assert.True(Game.EndScreenShown);
			Assert.Equal(1f, PlayerPrefs.GetFloat("milestones1"));
		}
	}

	[Fact]
	public void TheEndScreenCountsTheRoundsXpLevelsUpAndKeepsTheNewRecord()
	{
		// Saved XP 1900 sits in level 2, just under level 3's 2000, and a record of 5 inches is
		// beaten by any round that moves.
		using (Game g = new Game(Game.Played.Concat(new[] { "playerXP 1900", "recordDistance 5" }).ToArray()))
		{
			g.Do("tap Play", "wait 1");
			Game.Round.IncreaseFliesSnapped();
			Game.Round.IncreaseFliesSnapped();
			g.EndRound();
			float distance = Game.Round.GetDistanceMade();
			// Each inch adds 1 XP and each fly 50, so a 120-inch round gives 1900 + 120 + 100 =
			// 2120; the two flies alone reach 2000, so the round always levels up.
			float expected = 1900f + distance + 2 * 50f;
			Transform end = Game.EndScreen.transform;
			Assert.Equal(expected, Game.Data.GetXP_and_Level().GetCurrentValue(), 2);
			Assert.Equal(distance, PlayerPrefs.GetFloat("recordDistance"), 2);
			Assert.Equal(distance.ToString("F0") + "''", Text(end, "RecordDistance"));
			// Right after the round the XP is already stored, but the screen shows the old level
			// until its count has run.
			Assert.Equal("LEVEL 2", Text(end, "CurrentLevel/1"));

			g.Do("wait 4");
			Assert.Equal(distance.ToString("F0") + "''", Text(end, "DistanceMade"));
			Assert.Equal("2", Text(end, "FliesSnapped"));
			Assert.Equal("LEVEL 3", Text(end, "CurrentLevel/1"));
			Assert.Equal("LEVEL 4", Text(end, "NextLevel/1"));
			Assert.True(g.Printed("sound: LevelUpSound"));
			Assert.True(Game.EndScreen.upgradeLevelUpAnimator.GetBool("LevelUp"));
			Assert.True(Game.EndScreen.upgradeNowSignal.GetBool("Animate"));
			// Level 3 spans 2000 to 4500, so the slider shows the share of those 2500 XP reached;
			// 2120 gives 0.048.
			Assert.Equal((expected - 2000f) / 2500f, Game.EndScreen.XPSlider.value, 2);
			Assert.Equal(expected, PlayerPrefs.GetFloat("playerXP"), 2);
		}
	}

	[Fact]
	public void TheEndScreensButtonsAndEscapeLeadWhereTheySay()
	{
		// A record of 600 keeps the web tutorial, which comes at rounds three and six only under
		// 500, from stopping these rounds.
		using (Game g = new Game(Game.Played.Concat(new[] { "recordDistance 600" }).ToArray()))
		{
			g.Do("tap Play");
			g.EndRound();
			g.Do("tap Restart", "wait 0.5");
			Assert.True(Game.Playing);
			g.EndRound();
			g.Do("tap Upgrade");
			Assert.True(Game.Scene.upgradeMenu.activeSelf && !Game.EndScreenShown);
			g.Do("tap Play");
			g.EndRound();
			g.Do("tap SpiderShop");
			Assert.True(Game.Scene.spiderShop.activeSelf);
			g.Do("tap MainMenu", "tap Play");
			g.EndRound();
			g.Do("tap MainMenu");
			Assert.True(Game.Scene.mainMenu.activeSelf);
			g.Do("tap Play");
			g.EndRound();
			// The end screen's animation is finished first, because Escape is ignored while a
			// screen is still animating, as the menu tests show.
			g.Do("anim " + Game.EndScreen.name, "key Escape");
			Assert.True(Game.Scene.mainMenu.activeSelf && !Game.EndScreenShown);
		}
	}

	[Fact]
	public void TheBannerFollowsTheRewardedVideoAndTheMaximumLevel()
	{
		using (Game g = new Game(Game.Played))
		{
			g.Do("tap Play");
			g.EndRound();
			Assert.True(Game.Scene.endScreenPromo.activeSelf);
			EndScreenController end = Game.EndScreen;
			// While the rewarded video is not ready, the banner counts down the time left, so its
			// text changes within two seconds.
			Assert.True(end.banner_extraXPTimeLeft.activeSelf && !end.banner_extraXP.activeSelf);
			string timer = end.banner_extraXPTimeLeftTimer.text;
			g.Do("wait 2");
			Assert.NotEqual(timer, end.banner_extraXPTimeLeftTimer.text);

			// A zero wait together with a timer reset makes the video ready at once, and the
			// banner switches to the extra XP offer.
			Game.Data.nextRewardVideoInMinutes = 0f;
			Game.Data.ResetRewardVideoTimer();
			g.Do("wait 0.5");
			Assert.True(end.banner_extraXP.activeSelf && !end.banner_extraXPTimeLeft.activeSelf);
			Assert.Equal(new[] { "500" }, end.banner_extraXP.transform.Find("Mask/Container/Panel/Reward").Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));

			// At maximum XP the extra XP offer gives way to the maximum level banner.
			Game.Data.GetXP_and_Level().SetAttributeVaule(Game.Data.GetXP_and_Level().maximumValue);
			g.Do("tap Restart");
			g.EndRound();
			Assert.True(Game.Scene.endScreenPromo.activeSelf);
			Assert.True(Game.EndScreen.banner_maxXP.activeSelf && !Game.EndScreen.banner_extraXP.activeSelf);
		}
		// Both ad networks report no fill before the first frames, so the end screen uses its
		// no-ad variant, which shows none of the three banners.
		using (Game g = new Game(x => ChartboostSDK.Chartboost.hasFill = UnityEngine.Advertisements.Advertisement.hasFill = false, Game.Played))
		{
			g.Do("tap Play");
			g.EndRound();
			Assert.True(Game.Scene.endScreenNoAd.activeSelf);
			Assert.False(Game.EndScreen.banner_extraXP.activeSelf || Game.EndScreen.banner_extraXPTimeLeft.activeSelf || Game.EndScreen.banner_maxXP.activeSelf);
		}
	}

	[Fact]
	public void SpidersUnlockAtFiftyFliesAtFifteenHundredInchesWithoutUpgradesAndAtLevelTwentyFive()
	{
		using (Game g = new Game(Game.Played))
		{
			int[] spiders = Game.Manager.GetSpiderService().activeSpiders;
			// True when the unlock message is up and its first child's i-th child, one per spider,
			// is active.
			System.Func<int, bool> shown = i => Game.EndScreen.spiderUnlockedMessage.activeSelf && Game.EndScreen.spiderUnlockedMessage.transform.GetChild(0).GetChild(i).gameObject.activeSelf;

			g.Do("tap Play", "wait 1");
			for (int i = 0; i < 49; i++) Game.Round.IncreaseFliesSnapped();
			g.ToEndScreen();
			Assert.Equal(0, spiders[(int)Spiders.Catchy]);
			g.Do("tap Restart", "wait 1");
			for (int i = 0; i < 50; i++) Game.Round.IncreaseFliesSnapped();
			g.ToEndScreen();
			Assert.Equal(1, spiders[(int)Spiders.Catchy]);
			Assert.True(shown(1));

			// XP 2000 gives upgrade points, one of which raises swing power, so the 1540-inch
			// round that follows does not count as made without upgrades.
			Game.Data.GetXP_and_Level().SetAttributeVaule(2000f);
			Game.Data.IncreaseSwingPowerLevel();
			g.Do("tap Restart", "wait 1");
			g.Carry(1540f);
			g.ToEndScreen();
			Assert.Equal(0, spiders[(int)Spiders.Challenge]);
			// With every upgrade level reset, the same distance unlocks the spider.
			Game.Data.ResetUpgradeElementLevels();
			g.Do("tap Restart", "wait 1");
			g.Carry(1540f);
			g.ToEndScreen();
			Assert.Equal(1, spiders[(int)Spiders.Challenge]);
			Assert.Equal(0, spiders[(int)Spiders.King]);
			g.Do("wait 4");

			// XP set to level 25's threshold unlocks the last spider at the next end screen.
			Game.Data.GetXP_and_Level().SetAttributeVaule(Game.Data.GetXP_and_Level().GetLevelValue(25));
			g.Do("tap Restart");
			g.ToEndScreen();
			Assert.Equal(1, spiders[(int)Spiders.King]);
			Assert.True(shown(3));
			// The saved string holds one character per activeSpiders flag, in index order.
			Assert.Equal("0111", PlayerPrefs.GetString("activeSpiders"));
		}
	}
}

public class WebTutorialAndMilestoneRuleTests
{
	/// <summary>
	/// True only when the tutorial panel is up and its child for the given variant is active.
	/// </summary>
	static bool Shown(string type) => Game.Scene.webTutorial.activeSelf && Game.Scene.webTutorial.transform.Find(type).gameObject.activeSelf;

	[Fact]
	public void RoundsThreeAndSixUnderARecordOfFiveHundredAndRoundNineShowTheWebTutorial()
	{
		using (Game g = new Game(Game.Played))
		{
			// With two rounds played this round is the third, and with no record saved it is under
			// 500.
			Game.Data.SetRoundsPlayed(2);
			g.Do("tap Play");
			g.EndRound();
			Assert.True(Shown("Type1"));
			g.Do("tap WatchWebTutorial", "wait 1");
			Assert.True(g.Printed("url: https://www.youtube.com/watch?v=spiderswing"));
			Assert.True(Game.EndScreenShown && !Game.Scene.webTutorial.activeSelf);

			Game.Data.SetRoundsPlayed(5);
			g.Do("tap Restart");
			g.EndRound();
			Assert.True(Shown("Type2"));
			// The round-six tutorial also unlocks accessory 26 and saves it.
			Assert.Equal(1, Game.Data.GetAvailableAccessories()[26]);
			Assert.Equal(1, PlayerPrefs.GetInt("avaliableAccessories26"));
			g.Do("tap AccessoryMenu");
			Assert.True(Game.Scene.spiderAccessories.activeSelf && !Game.Scene.webTutorial.activeSelf);

			g.Do("tap MainMenu");
			// Playing round six again now shows Type3 rather than Type2.
			Game.Data.SetRoundsPlayed(5);
			g.Do("tap Play");
			g.EndRound();
			Assert.True(Shown("Type3"));
			g.Do("tap CloseWebTutorial", "wait 1");
			Assert.True(Game.EndScreenShown);

			Game.Data.SetRecordDistance(600f);
			Game.Data.SetRoundsPlayed(2);
			g.Do("tap Restart");
			g.EndRound();
			Assert.False(Game.Scene.webTutorial.activeSelf);
			Assert.True(Game.EndScreenShown);

			// Round nine shows Type3 even with the record above 500.
			Game.Data.SetRoundsPlayed(8);
			g.Do("tap Restart");
			g.EndRound();
			Assert.True(Shown("Type3"));
		}
	}

	[Fact]
	public void AMilestonePrefersALockedAccessoryAndStillGivesOneWhenAllAreUnlocked()
	{
		using (Game g = new Game(Game.Played))
		{
			int[] available = Game.Data.GetAvailableAccessories();
			AccessorieMasterData[] accessories = Game.Manager.GetAccessoriesService().accessories;
			// Accessories whose bonuses sum to 3 are left locked and every other one from index 1
			// is unlocked.
			int[] locked = Enumerable.Range(1, available.Length - 1).Where(i => accessories[i].attributeBonus.Sum() == 3).ToArray();
			for (int i = 1; i < available.Length; i++) available[i] = locked.Contains(i) ? 0 : 1;

			g.Do("tap Play", "wait 0.5");
			// Carrying to 140 inches passes one milestone, which must unlock exactly one locked
			// accessory and show its name.
			g.Carry(140f);
			g.EndRound();
			Assert.Single(locked, i => available[i] == 1);
			string first = Game.Round.achivementMessage.Find("Panel/Accessory/PropName").GetComponent<Text>().text;
			Assert.Contains(first, locked.Select(i => accessories[i].itemName));

			// With nothing left locked, a later milestone must still name a real accessory rather
			// than None.
			for (int i = 1; i < available.Length; i++) available[i] = 1;
			g.ToEndScreen();
			g.Do("tap Restart", "wait 0.5");
			g.Carry(290f);
			g.EndRound();
			Assert.NotEqual("None", Game.Round.achivementMessage.Find("Panel/Accessory/PropName").GetComponent<Text>().text);
			Assert.True(Game.Round.achivementMessage.gameObject.activeSelf);
			Assert.All(available, a => Assert.Equal(1, a));
		}
	}
}
