using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the player's scenes, as a phone would, with saved data in a file of its own.
public class Game : IDisposable
{
	/// <summary>
	/// Each game gets its own prefs file, deleted in Dispose, so tests share no saved data.
	/// </summary>
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "spider-test-" + Guid.NewGuid().ToString("N") + ".prefs");
	public GameHost Host;

	// saved: PlayerPrefs the game finds at its first start, as "key value" pairs
	public Game(params string[] saved) : this(null, saved) { }

	public Game(Action<Game> beforeStart, params string[] saved)
	{
		// Pairs are written tab-separated; with none given no file is written and the game starts
		// fresh.
		if (saved.Length > 0) File.WriteAllLines(Prefs, saved.Select(s => s.Replace(' ', '\t')));
		Start(beforeStart);
	}

	// a player who has saved once, played the tutorial and seen the intro
	public static readonly string[] Played = { "playerDataSaved 1", "tutorialPlayed 1", "introPlayed 1", "lastPlayed 0",
		"autoTarget 1", "swingPower 1", "maximumEnergy 1", "restorationRate 1", "flyEnergyBoost 1", "language English" };

	public void Start(Action<Game> beforeStart = null)
	{
		Host = new GameHost(Prefs);
		// beforeStart runs after the host is made but before the six seconds of start-up, so fill
		// flags and scores it sets are in place when the game starts.
		if (beforeStart != null) beforeStart(this);
		Host.Wait(6f);
	}

	// quits and starts again on the same saved data
	public void Restart(Action<Game> beforeStart = null)
	{
		Host.Execute("quit");
		Start(beforeStart);
	}

	public void Do(params string[] commands) { foreach (string c in commands) Host.Execute(c); }

	public static MainGameManager Manager => MainGameManager.GetMainGameManager();
	public static SceneManager_InGame Scene => SceneManager_InGame.GetSceneManager();
	public static PlayerDataService Data => Manager.GetPlayerDataService();

	public static Spider Spider => Manager.GetSpiderService().GetSpider();

	static Vector3 OnScreen(Vector3 world) => Camera.main.WorldToScreenPoint(world);

	public void ClickAt(Vector3 world)
	{
		Vector3 p = OnScreen(world);
		Host.Click(p.x, p.y);
	}

	// plays like a player: shoots at a grass tip ahead when falling and lets go past the grass; until the round
	// ends, the condition holds or the time is up
	public void AutoPlay(float seconds, Func<bool> until = null)
	{
		for (float t = 0; t < seconds && (until == null || !until()); t += 0.2f)
		{
			Host.Wait(0.2f);
			if (!Manager.GetGameService().GetPlayMode()) break;
			MouseClickTriggering web = Spider.GetMouseClickCollider();
			Vector3 at = Spider.GetPosition();
			if (web.SpiderIsSwinging())
			{
				Vector3 anchor = web.GetWebConnectionCollider().transform.position, velocity = Spider.GetSpiderPhysicalBody().GetComponent<Rigidbody>().velocity;
				// The web is let go only while moving up and forward past the anchor, once far
				// enough out or when the mower is within 20 units.
				if (at.x > anchor.x && velocity.y > 0 && velocity.x > velocity.y && (at.x - anchor.x > 0.5f * Vector3.Distance(at, anchor) || at.x - Round.mower.GetPosition().x < 20f)) Host.Click(640, 700);
				continue;
			}
			if (web.ShootingWeb() || web.ScoopingFly()) continue;
			Transform tip = GrassTipAhead(3f, 20f);
			if (tip != null && tip.position.y > at.y && (web.SpiderIsFalling() || at.y < 0)) ClickAt(tip.position);
		}
	}

	public bool WaitUntil(Func<bool> condition, float seconds = 20f)
	{
		// Checks before each frame, then once more after the time is up.
		for (float t = 0; t < seconds; t += PlayerLoop.FrameTime)
		{
			if (condition()) return true;
			Host.Frames(1);
		}
		return condition();
	}

	public static InGameController Round => Scene.inGameController;
	public static bool Playing => Manager.GetGameService().GetPlayMode();

	public static Transform GrassTipAhead(float from, float to) => UnityEngine.Object.FindObjectsOfType<Transform>()
		.Where(t => t.name == "Web Connection Point" && t.position.x > Spider.GetPosition().x + from && t.position.x < Spider.GetPosition().x + to)
		.OrderBy(t => t.position.x).FirstOrDefault();

	public static readonly string[] Upgraded = Played.Concat(new[] { "maximumEnergy 11", "swingPower 11", "restorationRate 11" }).ToArray();

	// lets the spider fall, then waits for what ends the round: a milestone message, the web tutorial, an ad
	// or the end screen
	public void EndRound()
	{
		// The round may not have started yet; the first wait is allowed to time out, the second
		// must not.
		WaitUntil(() => Playing, 1f);
		Assert.True(WaitUntil(() => !Playing, 30f));
		// The extra second lets whatever follows the round's end appear.
		Host.Wait(1f);
	}

	// ends the round and goes through its milestone messages and web tutorial to the end screen
	public void ToEndScreen()
	{
		EndRound();
		// At most 12 steps of 0.6 seconds before the end screen must be up.
		for (int i = 0; i < 12 && !EndScreenShown; i++)
		{
			if (Round.achivementMessage.gameObject.activeSelf) Host.Execute("anim AchivementMessage");
			else if (Scene.webTutorial.activeSelf) Host.Execute("tap CloseWebTutorial");
			Host.Wait(0.6f);
		}
		Assert.True(EndScreenShown);
	}

	// carries the spider forward through the lawn, as fast as the spawners keep up
	public void Carry(float toX, float height = 20f)
	{
		for (float x = Spider.GetPosition().x; x < toX; x += 10f)
		{
			// The last step lands on toX: from 0 to 25 the spider is set at 10, 20 and 25.
			Spider.SetPosition(new Vector3(Mathf.Min(x + 10f, toX), height, 0));
			Host.Frames(1);
		}
	}

	public static bool EndScreenShown => Scene.endScreenPromo.activeSelf || Scene.endScreenNoAd.activeSelf;
	public static EndScreenController EndScreen => (Scene.endScreenPromo.activeSelf ? Scene.endScreenPromo : Scene.endScreenNoAd).GetComponent<EndScreenController>();

	public bool Printed(string text) => Host.Output.Any(l => l.Contains(text));

	public void Dispose()
	{
		// Exceptions are checked both before and after Reset, since tearing the scene down can
		// raise its own.
		Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions));
		PlayerLoop.Reset();
		Assert.True(PlayerLoop.exceptions.Count == 0, string.Join("\n", PlayerLoop.exceptions));
		UnityEngine.Purchasing.FakeStore.ForgetPurchases();
		File.Delete(Prefs);
	}
}
