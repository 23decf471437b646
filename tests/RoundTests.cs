/*
 * Drives rounds through the Game class with scripted commands (taps, waits, clicks, animation
 * events, key presses), then reads scene, spider, round and saved data back through public fields
 * and getters. Each Game is built from settings strings and disposed by its using block. A test
 * that needs a fresh run opens a new Game rather than reusing one. Saved builds on Game.Played, so
 * most tests start past the first-run state. The tutorial and intro tests pass their own settings
 * instead. TutorialAndPauseTests covers the paused tutorial steps and the in-game menu.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RoundTests
{
	/// <summary>
	/// Appends the given settings to Game.Played, so callers list only what they change. With no
	/// arguments it returns Game.Played as an array.
	/// </summary>
	static string[] Saved(params string[] more) => Game.Played.Concat(more).ToArray();

	[Fact]
	public void FirstPlayRunsTheIntroThenLaterPlaysStartAtOnceAndWatchTutorialReplaysIt()
	{
		// No saved settings, so the first Play does not activate the in-game scene until the
		// camera's OnFinishIntro animation event fires.
		using (Game g = new Game())
		{
			g.Do("tap Play", "wait 1");
			Assert.False(Game.Scene.inGame.activeSelf);
			// The camera and the intro spider are both checked for the same MenuAnimation value,
			// so the intro has to drive both animators together.
			Assert.Equal(1, Game.Round.mainMenuCameraAnimator.GetInteger("MenuAnimation"));
			Assert.Equal(1, GameHost.Find("IntroSpider")[0].GetComponent<Animator>().GetInteger("MenuAnimation"));

			// Fires the animation event directly instead of waiting for the clip to end. The round
			// that follows runs in tutorial mode.
			g.Do("anim MenuCamera OnFinishIntro", "wait 0.5");
			Assert.True(Game.Scene.inGame.activeSelf && Game.Playing);
			Assert.True(Game.Manager.GetGameService().GetTutorialMode());

			// A later Play from the main menu skips both the intro and the tutorial.
			// WatchTutorial, below, turns tutorial mode back on.
			g.Do("tap InGameMenuButton", "tap MainMenu", "tap Play", "wait 0.5");
			Assert.True(Game.Playing);
			Assert.False(Game.Manager.GetGameService().GetTutorialMode());

			g.Do("tap InGameMenuButton", "tap MainMenu", "tap WatchTutorial", "wait 0.5");
			Assert.True(Game.Manager.GetGameService().GetTutorialMode());
		}
	}

	[Fact]
	public void AClickOnGrassConnectsTheWebAndTheSpiderSwingsOnWhileEnergyDrains()
	{
		using (Game g = new Game(Saved()))
		{
			g.Do("tap Play", "wait 1");
			// The same call with a first argument past webMaxLength is used further down to get an
			// unreachable tip. Here the tip must be one the web can reach.
			Transform tip = Game.GrassTipAhead(0f, 15f);
			g.ClickAt(tip.position);
			// WaitUntil gives up after one second. Asserting on its result fails the test if the
			// web never connects.
			Assert.True(g.WaitUntil(() => Game.Spider.GetMouseClickCollider().SpiderIsSwinging(), 1f));
			// The web must attach to the collider of the clicked tip itself, not to some other
			// grass.
			Assert.Same(tip.GetComponent<Collider>(), Game.Spider.GetMouseClickCollider().GetWebConnectionCollider());
			// Snapshots taken at connection time, so the checks below measure only what 1.5 s of
			// swinging changes.
			float distance = Game.Round.GetDistanceMade(), energy = Game.Spider.GetRemainingSwingEnergy();

			g.Do("wait 1.5");
			Assert.True(Game.Spider.GetMouseClickCollider().SpiderIsSwinging());
			Assert.True(Game.Round.GetDistanceMade() > distance + 5f);
			Assert.True(Game.Spider.GetRemainingSwingEnergy() < energy - 0.5f);
			// The distance is shown rounded to a whole number plus two apostrophes, e.g. 12.6
			// shows as 13''.
			Assert.Equal(Game.Round.GetDistanceMade().ToString("F0") + "''", Game.Round.distanceText.text);
			Assert.Equal(new string('I', Mathf.RoundToInt(Game.Spider.GetRemainingSwingEnergy())), Game.Round.energyText.text);

			// a second click lets go
			g.Do("wait 0.5", "click 640 700", "wait 0.2");
			Assert.False(Game.Spider.GetMouseClickCollider().SpiderIsSwinging());
		}
	}

	[Fact]
	public void AClickOnAFlyEatsItForItsEnergyAndTheCatchySpiderSometimesCatchesOneMore()
	{
		// Runs once with spider 0 and once with spider 2. Only spider 2 is expected to catch the
		// extra fly.
		foreach (int spider in new[] { 0, 2 })
		{
			using (Game g = new Game(Saved("activeSpiders 0100", "selectedSpider " + spider)))
			{
				// Setting the extra-catch chance to 100 percent after construction makes the extra
				// catch certain, so spider 2 must snap exactly two flies.
				Game.Manager.GetSpiderService().catchySpiderExtraCatchInPerc = 100;
				g.Do("tap Play", "wait 0.5");
				// Energy is pinned to 1 so the fly's boost can be measured. Afterwards energy must
				// lie between 1 + flyEnergyBoost and 0.2 above that.
				Game.Spider.SetRemainingSwingEnergy(1f);
				// Flies are found by layer rather than by name, and the one with the lowest x is
				// clicked.
				Transform fly = UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.layer == LayerMask.NameToLayer("Fly")).OrderBy(t => t.position.x).First();
				g.ClickAt(fly.position);
				Assert.True(g.WaitUntil(() => Game.Round.GetFliesSnapped() > 0, 2f));
				Assert.Equal(spider == 2 ? 2 : 1, Game.Round.GetFliesSnapped());
				Assert.InRange(Game.Spider.GetRemainingSwingEnergy(), 1f + Game.Data.flyEnergyBoost, 1.2f + Game.Data.flyEnergyBoost);
				Assert.True(g.Printed("sound: AudioEat"));
				g.Do("wait 1");
				// The eaten fly is deactivated, not destroyed, so its transform can still be read
				// here.
				Assert.False(fly.gameObject.activeSelf);
			}
		}
	}

	[Fact]
	public void WithoutAClickTheSpiderFallsAndTheRoundEnds()
	{
		using (Game g = new Game(Saved()))
		{
			// Ten seconds without input is enough to fall below fallDieY and end the round. The
			// end screen has two variants, so either one passes.
			g.Do("tap Play", "wait 10");
			Assert.False(Game.Playing);
			Assert.True(Game.Spider.GetPosition().y < Game.Round.fallDieY);
			g.Do("wait 1");
			Assert.True(Game.Scene.endScreenPromo.activeSelf || Game.Scene.endScreenNoAd.activeSelf);
		}
	}

	[Fact]
	public void TheKingRevivesOnceButNotWhenTheMowerCaughtIt()
	{
		using (Game g = new Game(Saved("activeSpiders 0001", "selectedSpider 4")))
		{
			g.Do("tap Play");
			// With spider 4 selected, the first fall plays AudioKingReturn and the round goes on.
			Assert.True(g.WaitUntil(() => g.Printed("sound: AudioKingReturn on SpiderPhysicalBody"), 10f));
			Assert.True(Game.Playing);
			g.ToEndScreen();
			// The sound appears once across the whole output, so the revival is not repeated
			// before the end screen.
			Assert.Single(g.Host.Output, l => l.Contains("AudioKingReturn"));

			// the mower on the ground reaches the spider fallen near it
			Assert.True(g.Host.Tap("Restart"));
			Assert.True(g.WaitUntil(() => Game.Spider.GetPosition().y < -2f));
			// Places the mower on the ground 2 units behind the fallen spider. The sound count
			// staying at one shows this death skips the revival.
			Game.Round.mower.SetPosition(new Vector3(Game.Spider.GetPosition().x - 2f, 0, 0));
			Assert.True(g.WaitUntil(() => !Game.Playing, 10f));
			Assert.Single(g.Host.Output, l => l.Contains("AudioKingReturn"));
		}
	}

	[Fact]
	public void TheFriendlySpiderHasMoreFliesAndTheChallengeSpiderRestoresNearTheMower()
	{
		// Index 0 holds spider 0's result and index 1 holds the compared spider's.
		int[] flies = new int[2];
		float[] restored = new float[2];
		for (int i = 0; i < 2; i++)
		{
			// This Game compares fly pool sizes of spiders 0 and 1. The next Game compares energy
			// restored near the mower for spiders 0 and 3.
			using (Game g = new Game(Saved("activeSpiders 1010", "selectedSpider " + (i == 0 ? 0 : 1))))
			{
				g.Do("tap Play", "wait 0.2");
				flies[i] = Game.Round.spawner.Find("FlySpawner").GetComponent<FlySpawnerRoutine>().GetFliesPool().Count;
			}
			using (Game g = new Game(Saved("activeSpiders 1010", "selectedSpider " + (i == 0 ? 0 : 3))))
			{
				g.Do("tap Play", "wait 0.5");
				// Puts the mower 30 units ahead and empties energy, so the energy held one second
				// later is what was restored in that second.
				Game.Round.mower.SetPosition(Game.Spider.GetPosition() + new Vector3(30f, 0, 0));
				Game.Spider.SetRemainingSwingEnergy(0f);
				g.Do("wait 1");
				restored[i] = Game.Spider.GetRemainingSwingEnergy();
			}
		}
		Assert.True(flies[1] > flies[0]);
		// Spider 0 regains about 0.1 in that second and spider 3 about 0.4.
		Assert.InRange(restored[0], 0.09f, 0.11f);
		Assert.InRange(restored[1], 0.39f, 0.41f);
	}

	[Fact]
	public void EnergyStaysWithinItsMaximumAndZero()
	{
		using (Game g = new Game(Saved()))
		{
			g.Do("tap Play", "wait 1");
			// A new round starts at exactly maximumEnergy.
			Assert.Equal(Game.Data.maximumEnergy, Game.Spider.GetRemainingSwingEnergy());
			g.ClickAt(Game.GrassTipAhead(0f, 15f).position);
			g.Do("wait 0.5");
			// With 0.5 energy left mid-swing, two seconds of draining must stop at zero, and the
			// spider still swings with none left.
			Game.Spider.SetRemainingSwingEnergy(0.5f);
			g.Do("wait 2");
			Assert.True(Game.Spider.GetMouseClickCollider().SpiderIsSwinging());
			Assert.InRange(Game.Spider.GetRemainingSwingEnergy(), 0f, 0.01f);
		}
	}

	[Fact]
	public void AfterARestartTheWebMissesTheGrassItHungOnThatIsNowElsewhere()
	{
		using (Game g = new Game(Saved()))
		{
			g.Do("tap Play", "wait 1");
			g.ClickAt(Game.GrassTipAhead(0f, 15f).position);
			// After Restart, a click at the point where the earlier tip was must not connect the
			// web.
			g.Do("wait 0.5", "tap InGameMenuButton", "tap Restart", "wait 1", "click 600 650", "wait 0.3");
			Assert.False(Game.Spider.GetMouseClickCollider().SpiderIsSwinging());
		}
	}

	[Fact]
	public void TheWebDoesNotReachGrassBeyondItsMaximumLength()
	{
		using (Game g = new Game(Saved()))
		{
			g.Do("tap Play", "wait 1");
			// Passing webMaxLength + 2 puts the tip out of reach. A miss leaves the web's start
			// and end at the same point.
			Transform far = Game.GrassTipAhead(Game.Data.webMaxLength + 2f, 60f);
			g.ClickAt(far.position);
			g.Do("wait 1");
			Assert.False(Game.Spider.GetMouseClickCollider().SpiderIsSwinging());
			Assert.Equal(Game.Spider.GetWebStartPosition(), Game.Spider.GetWebEndPosition());
		}
	}

	[Fact]
	public void TheLawnGoesOnAheadAndWhatFallsBehindGoesBackToItsPools()
	{
		// Raising all three upgrades to 11 lets AutoPlay cover 200 units within its 60 s.
		using (Game g = new Game(Saved("maximumEnergy 11", "swingPower 11", "restorationRate 11")))
		{
			// The second pass runs after Restart, so pooled objects must be laid out ahead and
			// recycled again after a reset.
			for (int round = 0; round < 2; round++)
			{
				g.Do(round == 0 ? "tap Play" : "tap Restart");
				g.AutoPlay(60f, () => Game.Round.GetDistanceMade() > 200f);
				Assert.True(Game.Round.GetDistanceMade() > 200f);
				float x = Game.Spider.GetPosition().x;
				Transform[] all = UnityEngine.Object.FindObjectsOfType<Transform>();
				// Only grass parented to GrassPool counts, so other objects named Grass are
				// ignored.
				Transform[] grass = all.Where(t => t.name.StartsWith("Grass") && t.parent.name == "GrassPool").ToArray();
				// Grass, flies, grass layers and background tiles must exist ahead of the spider.
				// No pooled grass may be more than 60 units behind it, and no fly more than 90.
				Assert.Contains(grass, t => t.position.x > x + 20f);
				Assert.DoesNotContain(grass, t => t.position.x < x - 60f);
				Assert.Contains(all, t => t.gameObject.layer == LayerMask.NameToLayer("Fly") && t.position.x > x);
				Assert.DoesNotContain(all, t => t.gameObject.layer == LayerMask.NameToLayer("Fly") && t.position.x < x - 90f);
				Assert.Contains(all, t => t.name.StartsWith("GrassLayer") && t.position.x > x + 20f);
				Assert.Contains(all, t => t.name.StartsWith("BGTile") && t.position.x > x + 20f);
				// Moving the mower onto the spider ends the round. The achievement message is then
				// stepped through before the next pass.
				Game.Round.mower.SetPosition(Game.Spider.GetPosition());
				Assert.True(g.WaitUntil(() => !Game.Playing));
				g.Do("wait 1");
				while (Game.Round.achivementMessage.gameObject.activeSelf) g.Do("anim AchivementMessage");
				g.Do("wait 1");
			}
		}
		// Random.InitState(2) runs before start-up so the generated lawn is the same every run.
		using (Game g = new Game(x => Random.InitState(2), Saved()))
		{
			GrassListMasterData lawn = Object.FindObjectOfType<GrassListMasterData>();
			Assert.All(Enumerable.Range(0, lawn.GetListsCount()), i =>
			{
				// Each stored tip must equal the grass position plus its rotation applied to a
				// 10-unit up vector, checked in x and y within 0.01. With no rotation, grass at
				// (3,0) has its tip at (3,10).
				Vector3 tip = lawn.GetGrassPosition(i) + lawn.GetGrassRotation(i) * new Vector3(0, 10f, 0);
				Assert.True(Vector2.Distance(new Vector2(tip.x, tip.y), lawn.GetGrassTipPosition(i)) < 0.01f);
			});
		}
	}
}

/// <summary>
/// Walks through every pausing tutorial step, then through each pause-menu action within one run.
/// </summary>
public class TutorialAndPauseTests
{
	[Fact]
	public void TheTutorialPausesAtEachColliderUntilThePlayerTapsWhereItShows()
	{
		// The intro is marked played but the tutorial is not, so Play goes straight into the
		// tutorial. All upgrades are set to 1.
		using (Game g = new Game("playerDataSaved 1", "introPlayed 1", "lastPlayed 0", "autoTarget 1", "swingPower 1", "maximumEnergy 1", "restorationRate 1", "flyEnergyBoost 1"))
		{
			GameService game = Game.Manager.GetGameService();
			Transform tutorial = Game.Round.tutorialObjects.transform;
			System.Func<string, bool> shown = name => tutorial.Find(name).gameObject.activeSelf;
			System.Func<bool> swinging = () => Game.Spider.GetMouseClickCollider().SpiderIsSwinging();

			g.Do("tap Play");
			// Each tutorial step pauses by setting timeScale to 0 and then waits for input.
			Assert.True(g.WaitUntil(() => Time.timeScale == 0f));
			Assert.True(shown("TutorialHand1") && shown("TutorialText1") && game.GetTutorialWaitForCircleHit());
			// A click away from the shown circle keeps the game paused. Only a click on the circle
			// resumes it.
			g.Do("click 100 100");
			Assert.Equal(0f, Time.timeScale);
			g.ClickAt(tutorial.Find("TutorialHand1/Circle").position);
			Assert.Equal(1f, Time.timeScale);
			Assert.False(shown("TutorialHand1"));
			Assert.True(g.WaitUntil(swinging, 1f));

			// The second step pauses mid-swing, and any click then releases the web.
			Assert.True(g.WaitUntil(() => Time.timeScale == 0f));
			Assert.True(shown("TutorialText2"));
			Assert.False(shown("TutorialText1"));
			g.Do("click 640 700");
			Assert.True(g.WaitUntil(() => !swinging(), 1f));

			Assert.True(g.WaitUntil(() => Time.timeScale == 0f));
			Assert.True(shown("TutorialHand3") && shown("TutorialText3"));
			g.ClickAt(tutorial.Find("TutorialHand3/Circle").position);
			Assert.True(g.WaitUntil(() => Game.Round.GetFliesSnapped() == 1, 2f));

			Assert.True(g.WaitUntil(() => Time.timeScale == 0f));
			Assert.True(shown("TutorialText4"));
			// Tutorial mode is already off when the last text shows. The final click resumes play
			// and records the tutorial as played.
			Assert.False(game.GetTutorialMode());
			g.Do("click 640 700");
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(1, Game.Data.GetTutorialPlayed());
		}
	}

	[Fact]
	public void ThePauseMenuContinuesRestartsReplaysTheTutorialSwitchesAudioAndLeaves()
	{
		using (Game g = new Game(Game.Played))
		{
			AudioService audio = Game.Manager.GetAudioService();
			AudioSource music = Game.Scene.inGame.GetComponent<AudioSource>();
			g.Do("tap Play", "wait 1", "tap InGameMenuButton");
			Assert.True(Game.Scene.inGameMenu.activeSelf);
			Assert.False(Game.Playing);
			Vector3 at = Game.Spider.GetPosition();
			// While the menu is open, a click neither moves the spider nor shoots a web.
			g.Do("click 640 100", "wait 1");
			Assert.Equal(at, Game.Spider.GetPosition());
			Assert.False(g.Printed("sound: AudioWebShoot"));
			g.Do("tap Continue", "wait 0.2");
			Assert.True(Game.Playing && !Game.Scene.inGameMenu.activeSelf);
			Assert.NotEqual(at, Game.Spider.GetPosition());

			g.Do("tap InGameMenuButton", "tap SoundMute", "tap MusicMute");
			Assert.False(audio.GetSoundOnOffStatus() || audio.GetMusicOnOffStatus());
			Assert.True(music.mute);
			InGameMenuController pause = Game.Scene.inGameMenu.GetComponent<InGameMenuController>();
			// Muting swaps each mute button for its unmute counterpart.
			Assert.True(pause.soundUnMuteButton.activeSelf && !pause.soundMuteButton.activeSelf);
			g.Do("tap SoundUnMute", "tap MusicUnMute");
			Assert.True(audio.GetSoundOnOffStatus() && audio.GetMusicOnOffStatus());
			Assert.False(music.mute);

			g.Do("tap Restart", "wait 0.5");
			Assert.True(Game.Playing);
			// Restart counts as a second round played and puts the distance back near zero.
			Assert.Equal(2, Game.Data.GetRoundsPlayed());
			Assert.True(Game.Round.GetDistanceMade() < 5f);

			g.Do("tap InGameMenuButton", "tap Tutorial", "wait 0.5");
			Assert.True(Game.Manager.GetGameService().GetTutorialMode());

			g.Do("tap InGameMenuButton", "tap MainMenu");
			Assert.True(Game.Scene.mainMenu.activeSelf && !Game.Scene.inGame.activeSelf && !Game.Playing);
			// Leaving for the main menu starts MenuMusic playing again.
			Assert.True(Game.Manager.GetComponents<AudioSource>().First(a => a.clip.name == "MenuMusic").isPlaying);
		}
	}
}
