using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the game through the player's scenes, as a phone would, with saved data in a file of its own.
public class Game : IDisposable
{
	public readonly string Prefs = Path.Combine(Path.GetTempPath(), "spider-test-" + Guid.NewGuid().ToString("N") + ".prefs");
	public GameHost Host;

	public Game(Action<Game> beforeStart = null) { Start(beforeStart); }

	public void Start(Action<Game> beforeStart = null)
	{
		Host = new GameHost(Prefs);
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

	public bool Printed(string text) => Host.Output.Any(l => l.Contains(text));

	public void Dispose()
	{
		Assert.Empty(PlayerLoop.exceptions);
		PlayerLoop.Reset();
		File.Delete(Prefs);
	}
}
