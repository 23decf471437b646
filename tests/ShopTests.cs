/*
 * Checks purchases against FakeStore. Nothing is owned until a test calls FakeStore.Purchase. Buys
 * made during a run update PlayerDataService and PlayerPrefs. Products bought before a Game starts
 * are reported during its start-up.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	[Fact]
	public void TheStoreAnswersUnpaidUnlessATestBuysAndTheShopOpensAndReturns()
	{
		using (Game g = new Game(Game.Played))
		{
			Assert.False(Game.Data.IsNoAd() || Game.Data.IsXP_Booster() || Game.Data.IsXP_Pack());
			// Keeping only the values equal to 1 and expecting a single 1 means exactly one
			// accessory starts unlocked.
			Assert.Equal(new[] { 1 }, Game.Data.GetAvailableAccessories().Where(a => a == 1));
			g.Do("tap SpiderShop");
			Assert.True(Game.Scene.spiderShop.activeSelf);
			g.Do("wait 5");
			Assert.False(Game.Data.IsNoAd() || Game.Data.IsXP_Booster() || Game.Data.IsXP_Pack());
			g.Do("tap MainMenu");
			Assert.True(Game.Scene.mainMenu.activeSelf && !Game.Scene.spiderShop.activeSelf);
		}
	}

	[Fact]
	public void PurchasesSetNoAdTheXpBoosterTheXpPackOnceAndAccessoriesAndAreSaved()
	{
		using (Game g = new Game(Game.Played))
		{
			FakeStore.Purchase("no_ad");
			FakeStore.Purchase("accessory_7");
			FakeStore.Purchase("xp_pack");
			float xp = Game.Data.GetXP_and_Level().GetCurrentValue();
			FakeStore.Purchase("xp_pack");
			// The first xp_pack raises XP to maximumValue, and the second buy is only allowed to
			// come after that.
			Assert.Equal(Game.Data.GetXP_and_Level().maximumValue, xp);
			Assert.True(Game.Data.IsNoAd() && Game.Data.IsXP_Pack());
			Assert.Equal(1, Game.Data.GetAvailableAccessories()[7]);
			Assert.Equal(new[] { 1, 1, 1 }, new[] { "noAd", "XP_Pack", "avaliableAccessories7" }.Select(k => PlayerPrefs.GetInt(k)));

			Game.Data.GetXP_and_Level().SetAttributeVaule(0f);
			FakeStore.Purchase("xp_pack");
			// After XP is reset to 0, another xp_pack leaves it at 0, so the pack applies only
			// once.
			Assert.Equal(0f, Game.Data.GetXP_and_Level().GetCurrentValue());

			FakeStore.Purchase("xp_booster");
			// With the ad due immediately, the empty "ad: " output at round end comes from noAd.
			Game.Data.nextAdInMinutes = 0f;
			Game.Data.ResetAdTimer();
			g.Do("tap Play", "wait 1");
			float distance = Game.Round.GetDistanceMade();
			g.EndRound();
			Assert.DoesNotContain(g.Host.Output, l => l.StartsWith("ad: "));
			g.Do("wait 4");
			// The booster doubles the XP earned from distance, e.g. 40 units give 80 XP, compared
			// to two decimal places.
			Assert.Equal(2f * Game.Round.GetDistanceMade(), Game.Data.GetXP_and_Level().GetCurrentValue(), 2);
		}
	}

	[Fact]
	public void ProductsTheStoreKnowsAsOwnedAreReportedAtStartUp()
	{
		// These purchases happen before the Game exists, so they can only come in through the
		// store's start-up report.
		FakeStore.Purchase("xp_booster");
		FakeStore.Purchase("accessory_3");
		using (Game g = new Game(Game.Played))
		{
			Assert.True(Game.Data.IsXP_Booster());
			Assert.Equal(1, Game.Data.GetAvailableAccessories()[3]);
			Assert.Equal(1, PlayerPrefs.GetInt("XP_Booster"));
		}
	}
}
