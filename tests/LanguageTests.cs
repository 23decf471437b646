/*
 * Checks translation through the game's screens: choosing a language retranslates each menu and is
 * kept across a restart, the first start follows the system language when a table exists for it,
 * and a table file is parsed into static and dynamic text entries.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LanguageTests
{
	static string Text(Transform t, string path) => t.Find(path).GetComponent<Text>().text;

	[Fact]
	public void ChoosingGermanRetranslatesEveryScreenAndIsRestoredAtTheNextStart()
	{
		// XP 600 gives level 2 and accessory 1 is worn, so the upgrade and accessory screens have
		// level and bonus texts to check.
		using (Game g = new Game(Game.Played.Concat(new[] { "playerXP 600", "avaliableAccessories1 1", "selectedAccessory 1" }).ToArray()))
		{
			g.Do("tap Settings", "tap German");
			Assert.Equal("German", Game.Manager.GetLanguageService().GetLanguage());
			Assert.Equal("HAUPTMENÜ", Text(Game.Scene.settings.transform, "MainMenu/T9"));
			Assert.True(Game.Scene.settings.transform.Find("LanguagesPanel/German/Background_Selected").gameObject.activeSelf);
			g.Do("tap MainMenu");
			Assert.Equal("SPIELEN", Text(Game.Scene.mainMenu.transform, "Play/T1"));
			g.Do("tap Upgrade");
			Assert.Equal("STUFE 2", Text(Game.Scene.upgradeMenu.transform, "CurrentLevel/1"));
			Assert.Equal("SCHWUNGKRAFT", Text(Game.Scene.upgradeMenu.transform, "Upgrades/SwingPower/T143"));
			g.Do("tap MainMenu", "tap Accessories");
			Assert.Equal("+2 SCHWUNGKRAFT", Text(Game.Scene.spiderAccessories.transform, "ActiveItem/TD_PropInfo/1"));
			Assert.Equal("German", PlayerPrefs.GetString("language"));

			// Restart reuses the same prefs file, so the language must be read back from it.
			g.Restart();
			Assert.Equal("German", Game.Manager.GetLanguageService().GetLanguage());
			Assert.Equal("SPIELEN", Text(Game.Scene.mainMenu.transform, "Play/T1"));
		}
	}

	[Fact]
	public void AtTheFirstStartTheSystemLanguageIsUsedWhenThereIsATableForItAndEnglishOtherwise()
	{
		// The system language is set before the first frames and no prefs are saved, so the first
		// start picks by it; French has no table and falls back to English.
		using (new Game(g => Application.systemLanguage = SystemLanguage.German))
			Assert.Equal("SPIELEN", Text(Game.Scene.mainMenu.transform, "Play/T1"));
		using (new Game(g => Application.systemLanguage = SystemLanguage.French))
			Assert.Equal("PLAY", Text(Game.Scene.mainMenu.transform, "Play/T1"));
	}

	[Fact]
	public void ATableIsReadIntoTextsAndDynamicTextsWithItsLinksResolved()
	{
		PlayerLoop.Reset();
		string file = Path.GetTempFileName();
		File.WriteAllText(file,
			"\"T10\"\t\"NO\"\t\"PLAY\"\t1\t0\t0\t0\n" +
			"\"T2\"\t\"YES\"\t\"LEVEL\"\t2\t1,5\t2\t-3\n" +
			"\"T3\"\t\"NO\"\t\"T10\"\t1\t0\t0\t0\n" +
			"\"TD1\"\t\"NO\"\t\"YOU RAN\"\t3\t0\t0\t0\n" +
			"\"TD2\"\t\"NO\"\t\"T10\"\t1\t0\t0\t0\n");
		GameObject node = new GameObject("English");
		// The node stays inactive while the component is added, so the file path is set before
		// activation makes the table load.
		node.SetActive(false);
		UITextLoaderMasterData table = node.AddComponent<UITextLoaderMasterData>();
		table.importFilePath = file;
		node.SetActive(true);
		Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions));

		// Keys sort by their number, T2 before T10; T3 and TD2 hold a key as their text and get
		// that key's text, and 1,5 is read with the comma as a decimal point.
		Assert.Equal(new[] { "T2", "T3", "T10" }, table.textObjectArray.Select(t => t.translationIndex));
		Assert.Equal(new[] { "LEVEL", "PLAY", "PLAY" }, table.textObjectArray.Select(t => t.text));
		Assert.Equal(new[] { true, false, false }, table.textObjectArray.Select(t => t.storeAsDynamic));
		Assert.Equal(new Vector3(1.5f, 2f, -3f), table.textObjectArray[0].position);
		Assert.Equal(2, table.textObjectArray[0].length);
		Assert.Equal(new[] { ("TD1", "YOU RAN", 3), ("TD2", "PLAY", 1) }, table.dynamicTextObjectArray.Select(d => (d.translationIndex, d.text, d.length)));
		File.Delete(file);
		PlayerLoop.Reset();
	}
}
