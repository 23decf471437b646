/*
 * Tests the main menu's side screens through taps and drags: spending upgrade points, the upgrade
 * menu's exits, the paged accessory list and its selection, the spider selector, and the sound and
 * music switches. Each test starts on saved prefs, acts through the Game harness, and checks both
 * the screen objects and what was written to PlayerPrefs.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests
{
	static string[] Saved(params string[] more) => Game.Played.Concat(more).ToArray();
	static Transform Element(string name) => Game.Scene.upgradeMenu.transform.Find("Upgrades/" + name);
	/// <summary>
	/// Counts how many of the element's Point1 to Point13 markers are active.
	/// </summary>
	static int PointsShown(string name) => Enumerable.Range(1, 13).Count(i => Element(name).Find("Point" + i).gameObject.activeSelf);
	static string Text(Transform t, string path) => t.Find(path).GetComponent<Text>().text;

	[Fact]
	public void UpgradesSpendThePointsOfTheXpLevelsWithinOneToElevenAndChangeTheNextRound()
	{
		// XP 8000 is exactly level 5's threshold, so level 5 gives (5 - 1) * 2 = 8 points and the
		// slider towards 12500 stands at 0.
		using (Game g = new Game(Saved("playerXP 8000", "avaliableAccessories1 1", "selectedAccessory 1")))
		{
			Transform menu = Game.Scene.upgradeMenu.transform;
			g.Do("tap Upgrade");
			Assert.Equal("8", Text(menu, "UpgradePoints"));
			Assert.Equal("LEVEL 5", Text(menu, "CurrentLevel/1"));
			Assert.Equal("LEVEL 6", Text(menu, "NextLevel/1"));
			Assert.Equal(new[] { "8000", "8000", "12500" }, new[] { "CurrentXP", "CurrentLevelXP", "NextLevelXP" }.Select(t => Text(menu, t)));
			Assert.Equal(0f, menu.GetComponent<UpgradeMenuController>().XPSlider.value);

			// Three pluses and one minus leave max energy at level 3, spending 2 of the 8 points
			// and showing 2 markers, one per level above 1.
			g.Do("tap MaxEnergy/Button_Plus", "tap MaxEnergy/Button_Plus", "tap MaxEnergy/Button_Plus", "tap MaxEnergy/Button_Minus");
			Assert.Equal(3, Game.Data.GetMaximumEnergyAttribute().GetCurrentLevel());
			Assert.Equal("6", Text(menu, "UpgradePoints"));
			Assert.Equal(2, PointsShown("MaxEnergy"));
			// Minus at level 1 has no effect, since levels stay within 1 to 11.
			g.Do("tap AutoTarget/Button_Minus");
			Assert.Equal(1, Game.Data.GetAutoTargetAttribute().GetCurrentLevel());

			// accessory 1 gives two swing power points: they are drawn in the bonus colour
			Assert.Equal(2, PointsShown("SwingPower"));
			Color bonus;
			ColorUtility.TryParseHtmlString("#FF8018FF", out bonus);
			Assert.Equal(bonus, Element("SwingPower").Find("Point1").GetComponent<Image>().color);

			// Only the 6 points left are spent, taking fly energy boost from 1 to 7, and the other
			// six taps are refused.
			for (int i = 0; i < 12; i++) g.Do("tap FlyEnergyBoost/Button_Plus");
			Assert.Equal(0, Game.Data.UpgradePointsLeft());
			Assert.Equal(7, Game.Data.GetFlyEnergyBoostAttribute().GetCurrentLevel());
			// At maximum XP there are points enough, yet 8 more taps stop at the cap of 11.
			Game.Data.GetXP_and_Level().SetAttributeVaule(Game.Data.GetXP_and_Level().maximumValue);
			for (int i = 0; i < 8; i++) g.Do("tap FlyEnergyBoost/Button_Plus");
			Assert.Equal(11, Game.Data.GetFlyEnergyBoostAttribute().GetCurrentLevel());

			g.Do("tap Reset");
			// Reset returns every spent point and puts each element back to level 1.
			Assert.Equal((Game.Data.GetXP_and_Level().GetCurrentLevel() - 1) * 2, Game.Data.UpgradePointsLeft());
			Assert.Equal(1, Game.Data.GetFlyEnergyBoostAttribute().GetCurrentLevel());
			g.Do("tap MaxEnergy/Button_Plus", "tap MaxEnergy/Button_Plus", "tap MaxEnergy/Button_Plus");
			Assert.Equal(4, PlayerPrefs.HasKey("maximumEnergy") ? Game.Data.GetMaximumEnergyAttribute().GetCurrentLevel() : 0);

			g.Do("tap Play", "wait 0.5");
			Assert.True(Game.Playing);
			Assert.Equal(6f, Game.Data.maximumEnergy);
			Assert.Equal("IIIIII", Game.Round.maximumEnergyText.text);
			Assert.Equal(4, PlayerPrefs.GetInt("maximumEnergy"));
		}
	}

	[Fact]
	public void TheUpgradeMenuReturnsToTheMainMenuByButtonAndByEscape()
	{
		using (Game g = new Game(Saved()))
		{
			g.Do("tap Upgrade", "tap MainMenu");
			Assert.True(Game.Scene.mainMenu.activeSelf && !Game.Scene.upgradeMenu.activeSelf);
			g.Do("tap Upgrade", "key Escape");
			Assert.True(Game.Scene.upgradeMenu.activeSelf);
			// The first Escape comes while the menu is still animating and is ignored; after the
			// animation it leads back.
			g.Do("anim UpgradeMenu", "key Escape");
			Assert.True(Game.Scene.mainMenu.activeSelf && !Game.Scene.upgradeMenu.activeSelf);
		}
	}

	[Fact]
	public void AccessoriesShowInPagesNewOnesFirstAndTheSelectedOneIsWornAndSaved()
	{
		// Accessories 1 to 15 are unlocked and 1 to 12 are marked as seen, which leaves 13 to 15
		// new.
		string[] unlocked = Enumerable.Range(1, 15).Select(i => "avaliableAccessories" + i + " 1").ToArray();
		string[] seen = Enumerable.Range(1, 12).Select(i => "newAccessories" + i + " 1").ToArray();
		using (Game g = new Game(Saved(unlocked.Concat(seen).ToArray())))
		{
			SpiderAccessoriesController controller = Game.Scene.spiderAccessories.GetComponent<SpiderAccessoriesController>();
			g.Do("tap Accessories");
			Transform[] items = controller.itemList.Cast<Transform>().ToArray();
			Assert.Equal(16, items.Length);
			Assert.Equal(new[] { "15", "14", "13" }, items.Take(3).Select(t => t.name));
			Assert.Equal(new[] { "15", "14", "13" }, items.Where(t => t.Find("New").gameObject.activeSelf).Select(t => t.name));
			Assert.False(GameObjectSelectorUtil.FindGameObjectInHierarchy(controller, "NoItemMessage").activeSelf);

			// Selecting 14 saves it, marks it seen, clears its New badge and puts its model on
			// both the menu spider and the in-game spider.
			g.Do("tap ItemList/14");
			Assert.Equal(14, Game.Data.selectedAccessory);
			Assert.Equal(14, PlayerPrefs.GetInt("selectedAccessory"));
			Assert.Equal(1, PlayerPrefs.GetInt("newAccessories14"));
			Assert.False(items[1].Find("New").gameObject.activeSelf);
			Assert.Equal(new[] { "14" }, items.Where(t => t.Find("Active").gameObject.activeSelf).Select(t => t.name));
			Assert.Equal("Helmet", Text(controller.activeItem, "PropName"));
			Assert.Equal("+3 AUTO TARGET", Text(controller.activeItem, "TD_PropInfo/1"));
			Assert.StartsWith("Helmet (menu)", Game.Manager.GetSpiderService().GetMainMenuSpiderModel().accessoryNode.GetChild(0).name);
			Assert.StartsWith("Helmet (in game)", Game.Spider.accessoryNode.GetChild(0).name);

			Color bright, dim;
			ColorUtility.TryParseHtmlString("#FFEE5FFF", out bright);
			ColorUtility.TryParseHtmlString("#FFFFFF1D", out dim);
			// On the first page the next arrow is bright and the previous one dim, and a leftward
			// drag across the list pages forward and swaps them.
			Assert.Equal(new[] { bright, dim }, new[] { controller.nextArrowImage.color, controller.previousArrowImage.color });
			g.Do("drag 700 260 300 260", "wait 1");
			Assert.Equal(new[] { dim, bright }, new[] { controller.nextArrowImage.color, controller.previousArrowImage.color });
			// Taps item 13 where it now sits on the second page, which selects it.
			g.Host.Click(items[13].position.x, items[13].position.y);
			Assert.Equal(int.Parse(items[13].name), PlayerPrefs.GetInt("selectedAccessory"));
			g.Do("drag 300 260 700 260", "wait 1", "tap ItemList/14");
			Assert.Equal(new[] { bright, dim }, new[] { controller.nextArrowImage.color, controller.previousArrowImage.color });
			// A drag outside the list, at height 600, does not page.
			g.Do("drag 700 600 300 600", "wait 1");
			Assert.Equal(new[] { bright, dim }, new[] { controller.nextArrowImage.color, controller.previousArrowImage.color });
			// The same drag with the extra 0.03 argument still pages forward.
			g.Do("drag 700 260 300 260 0.03", "wait 1");
			Assert.Equal(new[] { dim, bright }, new[] { controller.nextArrowImage.color, controller.previousArrowImage.color });

			g.Do("tap MainMenu", "tap Play", "wait 0.5");
			// The worn helmet's auto target is used in the round and also sets the click
			// collider's radius.
			Assert.Equal(Game.Data.GetAutoTargetAttribute().GetLevelValue(3), Game.Data.autoTarget);
			Assert.Equal(Game.Data.autoTarget, Game.Round.mouseClickCollider.GetComponent<CapsuleCollider>().radius);
		}
		using (Game g = new Game(Saved()))
		{
			g.Do("tap Accessories");
			// With no accessory unlocked, the list shows its empty message.
			Assert.True(GameObjectSelectorUtil.FindGameObjectInHierarchy(Game.Scene.spiderAccessories.transform, "NoItemMessage").activeSelf);
		}
	}

	[Fact]
	public void TheSpiderSelectorShowsEachSpiderAndAnUnlockedOneIsChosenKeptAndPlayed()
	{
		// With 0100 saved only the second flag is set; selector spider n, at child n + 1, reads
		// flag n - 1, and the vanilla spider 0 is never locked.
		using (Game g = new Game(Saved("activeSpiders 0100", "avaliableAccessories3 1", "selectedAccessory 3")))
		{
			Transform selector = Game.Scene.spiderSelector.transform.GetChild(0);
			Transform content = selector.Find("Content");
			g.Do("tap SpiderSelector");
			Assert.Equal(new[] { false, true, false, true, true }, Enumerable.Range(0, 5).Select(i => selector.GetChild(i + 1).Find("Frame/Button/Locked").gameObject.activeSelf));
			Assert.Equal("VANILLA SPIDER", Text(content, "SpiderName"));
			Assert.False(content.Find("TD_Quest").gameObject.activeSelf);
			Assert.Equal("THE VANILLA SPIDER: NO TRICKS, JUST SWING", Text(content, "TD_Description/2"));
			Assert.Equal(1, Game.Data.GetSpiderMenuChecked());

			// A locked spider's details are shown, but the selection stays on spider 0.
			g.Do("tap Spider1/Frame/Button");
			Assert.Equal("FRIENDLY SPIDER", Text(content, "SpiderName"));
			Assert.True(content.Find("Locked").gameObject.activeSelf);
			Assert.Equal(0, Game.Manager.GetSpiderService().GetSelectedSpider());

			// An unlocked spider is selected and saved, and the menu model is swapped while
			// keeping the worn accessory 3.
			g.Do("tap Spider2/Frame/Button");
			Assert.Equal("EAT 50 FLIES IN ONE ROUND", Text(content, "TD_Quest/1"));
			Assert.True(content.Find("Unlocked").gameObject.activeSelf);
			Assert.Equal(2, Game.Manager.GetSpiderService().GetSelectedSpider());
			Assert.Equal(2, PlayerPrefs.GetInt("selectedSpider"));
			Assert.StartsWith("MainMenuSpider2", Game.Manager.GetSpiderService().GetMainMenuSpiderModel().name);
			Assert.StartsWith("Sunglasses (menu)", Game.Manager.GetSpiderService().GetMainMenuSpiderModel().accessoryNode.GetChild(0).name);

			g.Do("tap SpiderSelector/MainMenu", "tap Play", "wait 0.5");
			Assert.StartsWith("Spider2", Game.Spider.name);
			Assert.StartsWith("Sunglasses (in game)", Game.Spider.accessoryNode.GetChild(0).name);
			// Only the chosen spider is spawned for the round.
			Assert.Single(Object.FindObjectsOfType<Spider>());
		}
	}

	[Fact]
	public void SoundAndMusicSwitchesSilenceWhatTheySwitchOffAndAreSaved()
	{
		using (Game g = new Game(Saved()))
		{
			AudioSource ambient = Game.Manager.GetComponents<AudioSource>().First(a => a.clip.name == "Audio_Ambient");
			AudioSource music = Game.Manager.GetComponents<AudioSource>().First(a => a.clip.name == "MenuMusic");
			SettingsController settings = Game.Scene.settings.GetComponent<SettingsController>();
			// Muting sound also mutes the ambient source, and clicks are still reported, marked as
			// muted.
			g.Do("tap Settings", "tap SoundMute", "tap MusicMute");
			Assert.True(ambient.mute && music.mute);
			Assert.True(settings.soundUnMuteButton.activeSelf && !settings.soundMuteButton.activeSelf);
			Assert.True(g.Printed("sound: ClickAudio2 on MainGameManager (muted)"));

			// Restart builds new objects, so the sources and the settings controller are fetched
			// again before the saved states are checked.
			g.Restart();
			ambient = Game.Manager.GetComponents<AudioSource>().First(a => a.clip.name == "Audio_Ambient");
			Assert.True(ambient.mute);
			Assert.False(Game.Manager.GetAudioService().GetMusicOnOffStatus());
			settings = Game.Scene.settings.GetComponent<SettingsController>();
			g.Do("tap Settings");
			Assert.True(settings.musicUnMuteButton.activeSelf && !settings.musicMuteButton.activeSelf);
			g.Do("tap SoundUnMute", "tap MusicUnMute");
			Assert.False(ambient.mute);
			Assert.False(Game.Manager.GetComponents<AudioSource>().First(a => a.clip.name == "MenuMusic").mute);
		}
	}
}
