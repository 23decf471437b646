/*
 * Covers start-up and the main menu: when the logo hands over, which music plays, how Escape
 * behaves, which menu signals the saved values turn on, what survives a restart, and which outward
 * requests the buttons emit. Saved state is seeded through Game's settings strings. Results are
 * read from Game.Scene, Game.Data, PlayerPrefs and g.Host.Output.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	/// <summary>
	/// A clip counts as audible only when a source on the manager is playing it and is not muted.
	/// </summary>
	static bool Playing(string clip) => Game.Manager.GetComponents<AudioSource>().Any(a => a.clip.name == clip && a.isPlaying && !a.mute);

	[Fact]
	public void LogoHandsOverToTheMainMenuAfterFiveSecondsWithItsMusicAndEscapeQuits()
	{
		// The start-up callback checks there is no scene at 4.8 s and there is one at 5.2 s, which
		// brackets the five-second hand-over.
		using (Game g = new Game(x =>
		{
			x.Host.Wait(4.8f);
			Assert.Null(Game.Scene);
			x.Host.Wait(0.4f);
			Assert.NotNull(Game.Scene);
		}))
		{
			Assert.True(Game.Scene.mainMenu.activeInHierarchy);
			Assert.True(Playing("MenuMusic"));
			Assert.True(Playing("Audio_Ambient"));

			// The first Escape does not quit. After the MainMenu animation event, the second one
			// does.
			g.Do("key Escape");
			Assert.False(g.Host.Quit);
			g.Do("anim MainMenu", "key Escape");
			Assert.True(g.Host.Quit);
		}
	}

	[Fact]
	public void MainMenuSignalsFollowTheSavedData()
	{
		// 2000 XP, accessory 5 unlocked and a record of 1500 turn on both signals, the Attention
		// marker and the rate panel.
		using (Game g = new Game(Game.Played.Concat(new[] { "playerXP 2000", "avaliableAccessories5 1", "recordDistance 1500" }).ToArray()))
		{
			Transform menu = Game.Scene.mainMenu.transform;
			Assert.True(menu.Find("UpgradeNowSignal").GetComponent<Animator>().GetBool("Animate"));
			Assert.True(menu.Find("NewAccessorySignal").GetComponent<Animator>().GetBool("Animate"));
			Assert.True(GameObjectSelectorUtil.FindGameObjectInHierarchy(menu, "Attention").activeSelf);
			Assert.True(menu.Find("RateUsPanel").gameObject.activeSelf);
			g.Do("tap RateUs");
			Assert.False(menu.Find("RateUsPanel").gameObject.activeSelf);
			// Tapping RateUs hides the panel and saves rateUs as 1.
			Assert.Equal(1, PlayerPrefs.GetInt("rateUs"));
		}
		// With newAccessories5, rateUs and spiderMenuChecked also set, none of the signals or
		// panels show.
		using (new Game(Game.Played.Concat(new[] { "avaliableAccessories5 1", "newAccessories5 1", "recordDistance 1500", "rateUs 1", "spiderMenuChecked 1" }).ToArray()))
		{
			Transform menu = Game.Scene.mainMenu.transform;
			Assert.False(menu.Find("UpgradeNowSignal").GetComponent<Animator>().GetBool("Animate"));
			Assert.False(menu.Find("NewAccessorySignal").GetComponent<Animator>().GetBool("Animate"));
			Assert.False(GameObjectSelectorUtil.FindGameObjectInHierarchy(menu, "Attention").activeSelf);
			Assert.False(menu.Find("RateUsPanel").gameObject.activeSelf);
		}
	}

	[Fact]
	public void WhatOneRunSavesIsThereInTheNext()
	{
		using (Game g = new Game())
		{
			PlayerDataService data = Game.Data;
			data.GetXP_and_Level().SetAttributeVaule(8000f);
			data.IncreaseSwingPowerLevel();
			data.IncreaseAutoTargetLevel();
			data.noAd = data.XP_Booster = data.XP_Pack = 1;
			data.bonusAccessory = 4;
			data.SetTutorialPlayed(1);
			data.SetIntroPlayed(1);
			data.SetRecordDistance(777f);
			data.GetAvailableAccessories()[3] = 1;
			data.GetNewAccessories()[3] = 1;
			data.selectedAccessory = 3;
			data.GetMilestones()[1].y = 1f;
			data.SetSpiderMenuChecked(1);
			data.SetRateUs(1);
			Game.Manager.GetSpiderService().activeSpiders[2] = 1;
			Game.Manager.GetSpiderService().SetSelectedSpider(2);
			Game.Manager.GetLanguageService().SetLanguage("German", Game.Scene.transform);
			// Saves explicitly before Restart, so the second run sees only what was written.
			data.SavePlayerData();

			g.Restart();

			data = Game.Data;
			Assert.Equal(8000f, data.GetXP_and_Level().GetCurrentValue());
			Assert.Equal(2, data.GetSwingPowerAttribute().GetCurrentLevel());
			Assert.Equal(2, data.GetAutoTargetAttribute().GetCurrentLevel());
			Assert.Equal(6, data.UpgradePointsLeft());
			Assert.True(data.IsNoAd() && data.IsXP_Booster() && data.IsXP_Pack());
			Assert.Equal(4, data.bonusAccessory);
			Assert.Equal(1, data.GetTutorialPlayed());
			Assert.Equal(1, data.GetIntroPlayed());
			Assert.Equal(777f, data.GetRecordDistance());
			Assert.Equal(1, data.GetAvailableAccessories()[3]);
			Assert.Equal(1, data.GetNewAccessories()[3]);
			Assert.Equal(3, data.selectedAccessory);
			// Only the second milestone's y was set, so the first three read 0, 1, 0.
			Assert.Equal(new[] { 0f, 1f, 0f }, data.GetMilestones().Take(3).Select(m => m.y));
			Assert.Equal(1, data.GetSpiderMenuChecked());
			Assert.Equal(1, data.GetRateUs());
			// Slot 2 was switched on above and slot 0 was already on, so no other slot changed.
			Assert.Equal(new[] { 1, 0, 1, 0, 0 }, Game.Manager.GetSpiderService().activeSpiders);
			Assert.Equal(2, Game.Manager.GetSpiderService().GetSelectedSpider());
			Assert.StartsWith("MainMenuSpider2", Game.Manager.GetSpiderService().GetMainMenuSpiderModel().name);
			Assert.Equal("German", Game.Manager.GetLanguageService().GetLanguage());
		}
	}

	[Fact]
	public void LinksOpenTheirAddresses()
	{
		using (Game g = new Game(Game.Played.Concat(new[] { "recordDistance 1500" }).ToArray()))
		{
			g.Do("tap Facebook", "tap Twitter", "tap RateUs", "tap Settings", "tap PrivacyPolicy", "tap MainMenu", "tap Leaderboard", "tap PlayServices");
			// Settings, MainMenu and Leaderboard emit no url line, so the eight taps yield five
			// lines in tap order.
			Assert.Equal(new[] { "url: https://www.facebook.com/spiderswing", "url: https://twitter.com/spiderswing", "url: market://details?id=com.spiderswing.game",
				"url: https://www.spiderswing.com/privacy", "url: market://details?id=com.google.android.play.games" },
				g.Host.Output.Where(l => l.StartsWith("url: ")));
		}
	}
}
