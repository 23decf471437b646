/*
 * Drives the game without a device. The constructor resets the shared PlayerLoop, sends its output
 * to this host, points PlayerPrefs at a file, seeds Random, builds the prefabs, registers both
 * scenes and loads Logo. Execute splits a command line into words and hands it to Wait, Tap,
 * Click, Drag, Key, Anim or Show. Every command except show and quit ends by running frames
 * through PlayerLoop.Frame, so the scripts react before the next command is read. Find and PathOf
 * locate objects by their hierarchy path. Show turns the active canvas screens and, during play,
 * the spider, flies and grass tips into text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

// The Unity player stand-in: builds the scenes, starts Logo and runs frames at 30 a second of game time while
// it takes commands: wait, tap, click, drag, key, anim, show, quit.
public class GameHost
{
	/// <summary>
	/// Holds every printed line in order, including PlayerLoop output written as "kind: text".
	/// Lines are kept whether or not echo is on.
	/// </summary>
	public readonly List<string> Output = new List<string>();
	readonly bool echo;

	/// <summary>
	/// The steps run in a fixed order. The loop is reset before the output handler is attached, and
	/// the prefabs and scene builders exist before Logo is asked for. The seed makes Random
	/// repeatable, so the same seed and the same commands replay the same run.
	/// </summary>
	public GameHost(string prefsFile, int seed = 1, bool echo = false)
	{
		this.echo = echo;
		PlayerLoop.Reset();
		PlayerLoop.output += (kind, text) => Print(kind + ": " + text);
		PlayerPrefs.UseFile(prefsFile);
		UnityEngine.Random.InitState(seed);
		Prefabs.Create();
		PlayerLoop.RegisterScene("Logo", LogoScene.Create);
		PlayerLoop.RegisterScene("InGame", InGameScene.Create);
		PlayerLoop.LoadScene("Logo");
	}

	/// <summary>
	/// Becomes true once the game asks to quit. Frames and Drag stop stepping at that point, and
	/// Program stops reading commands.
	/// </summary>
	public bool Quit => PlayerLoop.quitRequested;

	// a friend who plays too: a Facebook friend with a PlayFab score, and a player on the Google Play leaderboard
	public static void AddFriend(string name, int score)
	{
		// One id serves as both the Facebook id and the Google Play id, so a single name ties both
		// records together.
		string id = "friend-" + name;
		Facebook.Unity.FB.AddFriend(id, name, "");
		HoldRecord(id, id, name, score);
	}

	// a record already held by the PlayFab account of a Facebook user and by a Google Play user
	public static void HoldRecord(string facebookId, string googleId, string name, int score)
	{
		// Logs in as that Facebook user first, creating the account when needed, and then sets its
		// "score" statistic. Both callbacks discard the result and any error.
		PlayFab.PlayFabClientAPI.LoginWithFacebook(new PlayFab.ClientModels.LoginWithFacebookRequest { AccessToken = Facebook.Unity.FB.TokenFor(facebookId), CreateAccount = true }, r => { }, e => { });
		PlayFab.PlayFabClientAPI.UpdatePlayerStatistics(new PlayFab.ClientModels.UpdatePlayerStatisticsRequest
		{
			Statistics = new List<PlayFab.ClientModels.StatisticUpdate> { new PlayFab.ClientModels.StatisticUpdate { StatisticName = "score", Value = score } }
		}, r => { }, e => { });
		// Adds the same score to the local social platform, under the leaderboard id that
		// LogoScene gives GooglePlayService.
		UnityEngine.SocialPlatforms.Local.AddScore("CgkIspider_distance", googleId, name, score);
	}

	/// <summary>
	/// State for folding repeated console lines: the last line written, and how many identical
	/// lines have followed it since.
	/// </summary>
	string lastLine;
	int repeats;

	// the console shows a line repeated at once as one line with a count
	void Print(string line)
	{
		Output.Add(line);
		if (!echo) return;
		// A repeated line is still added to Output, but it only raises the count. For example,
		// three equal lines in a row write the first one, and Flush later adds "(2 more times)".
		if (line == lastLine) { repeats++; return; }
		Flush();
		Console.WriteLine(line);
		lastLine = line;
	}

	/// <summary>
	/// Writes any pending count and then forgets the last line, so the next line prints even if it
	/// is equal. Program calls this before echoing each command, which places the count above that
	/// command.
	/// </summary>
	public void Flush()
	{
		if (repeats > 0) Console.WriteLine("  (" + repeats + " more times)");
		repeats = 0;
		lastLine = null;
	}

	public string Execute(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// Blank lines and lines starting with # do nothing and return an empty string, so a
		// command script can hold comments.
		if (words.Length == 0 || words[0].StartsWith("#")) return "";
		// Numbers are parsed with the invariant culture, so "0.5" reads the same on any system
		// locale. A missing or malformed word throws here.
		Func<int, float> number = i => float.Parse(words[i], CultureInfo.InvariantCulture);
		switch (words[0])
		{
			case "wait": Wait(number(1)); break;
			// The remaining words are joined back together, so button names that contain spaces
			// still match.
			case "tap": Tap(string.Join(" ", words.Skip(1))); break;
			case "click": Click(number(1), number(2)); break;
			// The optional fifth word is the drag duration, with 0.5 seconds as the default.
			case "drag": Drag(number(1), number(2), number(3), number(4), words.Length > 5 ? number(5) : 0.5f); break;
			case "key": Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
			// When no method word is given, OnAnimationFinished is sent, the usual end-of-clip
			// event.
			case "anim": Anim(words[1], words.Length > 2 ? words[2] : "OnAnimationFinished"); break;
			case "show": Print(Show()); break;
			case "quit": Application.Quit(); break;
			default: Print("unknown command: " + words[0] + " (wait SECONDS, tap BUTTON, click X Y, drag X1 Y1 X2 Y2 [SECONDS], key Escape, anim OBJECT [METHOD], show, quit)"); break;
		}
		return line;
	}

	public void Frames(int count)
	{
		for (int i = 0; i < count && !Quit; i++) PlayerLoop.Frame();
	}

	/// <summary>
	/// For example, if FrameTime is 1/30 s, "wait 2" runs round(2 / (1/30)) = 60 frames. A wait
	/// shorter than half a frame runs none.
	/// </summary>
	public void Wait(float seconds) => Frames(Mathf.RoundToInt(seconds / PlayerLoop.FrameTime));

	static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;

	// active objects whose name, or whose path's end, is the given name ("MaxEnergy/Button_Plus"); the last is on top
	public static List<GameObject> Find(string name)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			string path = PathOf(t);
			// The "/" prefix makes only whole trailing path segments match, so "Plus" does not
			// match ".../Button_Plus".
			if (path == name || path.EndsWith("/" + name)) found.Add(t.gameObject);
		}
		return found;
	}

	public bool Tap(string name)
	{
		// Only the last match whose Button is active, enabled and interactable is chosen. When a
		// name matches several buttons, the one on top is pressed.
		Button button = Find(name).Select(g => g.GetComponent<Button>()).LastOrDefault(b => b != null && b.isActiveAndEnabled && b.interactable);
		if (button == null) { Print("no active button " + name); return false; }
		// The click is invoked directly, with no raycast, so a button covered by another panel is
		// still pressed. The single frame afterwards lets the scripts respond.
		button.onClick.Invoke();
		Frames(1);
		return true;
	}

	/// <summary>
	/// Returns null when there is no EventSystem, when the ray hits nothing, or when the hit's
	/// Button is inactive or not interactable. The hit object's parents are searched as well, so an
	/// image inside a button resolves to that button.
	/// </summary>
	static Button ButtonAt(Vector2 point)
	{
		if (EventSystem.current == null) return null;
		List<RaycastResult> hits = new List<RaycastResult>();
		EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) { position = point }, hits);
		// as in Unity's event system, the topmost hit takes the click
		Button b = hits.Count > 0 ? hits[0].gameObject.GetComponentInParent<Button>() : null;
		return b != null && b.isActiveAndEnabled && b.interactable ? b : null;
	}

	// a tap: the mouse goes down and up at the point in one frame; the button under it (if any) is clicked
	public void Click(float x, float y)
	{
		Vector2 point = new Vector2(x, y);
		// The button under the point is taken before the press, so it is clicked even if the press
		// changes what is shown there.
		Button pressed = ButtonAt(point);
		Input.PressMouse(point);
		Input.ReleaseMouse(point);
		if (pressed != null) pressed.onClick.Invoke();
		Frames(1);
	}

	public void Drag(float x1, float y1, float x2, float y2, float seconds)
	{
		Vector2 from = new Vector2(x1, y1), to = new Vector2(x2, y2);
		Button pressed = ButtonAt(from);
		Input.PressMouse(from);
		Frames(1);
		int steps = Mathf.RoundToInt(seconds / PlayerLoop.FrameTime);
		// The path is split into equal steps of one frame each, and the last step lands exactly on
		// "to". For example, 0.5 s at 30 frames a second gives 15 moves. If the step count rounds
		// to zero, the mouse is released at "to" without moving first.
		for (int i = 1; i <= steps && !Quit; i++) { Input.MoveMouse(Vector2.Lerp(from, to, i / (float)steps)); Frames(1); }
		Input.ReleaseMouse(to);
		// as in Unity's event system, a press that became a drag (10 pixels) is no click
		if (pressed != null && Vector2.Distance(from, to) < 10f && ButtonAt(to) == pressed) pressed.onClick.Invoke();
		Frames(1);
	}

	public void Key(KeyCode key)
	{
		Input.PressKey(key);
		Frames(1);
	}

	// an animation event: the stand-in has no clips, so the host fires their events
	public bool Anim(string name, string method)
	{
		// The last match, the one on top, receives the message, and SendMessage reaches every
		// component on that object that has the method.
		GameObject target = Find(name).LastOrDefault();
		if (target == null) { Print("no active object " + name); return false; }
		target.SendMessage(method);
		Frames(1);
		return true;
	}

	/// <summary>
	/// Screen points are rounded to whole pixels with the invariant culture, for example "(320,
	/// 480)".
	/// </summary>
	static string Point(Vector3 p) => string.Format(CultureInfo.InvariantCulture, "({0:F0}, {1:F0})", p.x, p.y);

	static string Screen(Vector3 world) => Point(Camera.main.WorldToScreenPoint(world));

	/// <summary>
	/// Returns a fixed logo line until the InGame scene manager exists. For each active child of
	/// the Canvas it lists non-empty texts, animators with Animate or LevelUp set, slider values,
	/// point bars, textured pictures, and interactable buttons with their positions.
	/// </summary>
	public string Show()
	{
		StringBuilder s = new StringBuilder();
		SceneManager_InGame scene = SceneManager_InGame.GetSceneManager();
		if (scene == null) return "logo (the game loads)";
		Transform canvas = scene.transform.Find("Canvas");
		foreach (Transform screen in canvas)
		{
			if (!screen.gameObject.activeInHierarchy) continue;
			s.AppendLine("[" + screen.name + "]");
			// Cuts the screen's own path and the following "/" from each path, so entries read
			// relative to the screen.
			Func<Transform, string> inScreen = t => PathOf(t).Substring(PathOf(screen).Length + 1);
			foreach (Text text in screen.GetComponentsInChildren<Text>())
				if (text.text != "") s.AppendLine("  " + inScreen(text.transform) + ": " + text.text);
			foreach (Animator signal in screen.GetComponentsInChildren<Animator>().Where(a => a.GetBool("Animate") || a.GetBool("LevelUp")))
				s.AppendLine("  " + signal.name + ": animating");
			foreach (Slider slider in screen.GetComponentsInChildren<Slider>())
				s.AppendLine("  " + slider.name + ": " + slider.value.ToString("F2", CultureInfo.InvariantCulture));
			// A bar is any object that has a Point1 child. Its Point images are grouped and
			// counted by colour written as hex, for example "3 #FFFFFF, 2 #808080", and "none" is
			// shown when it has no Point images.
			foreach (Transform bar in screen.GetComponentsInChildren<Transform>().Where(t => t.Find("Point1") != null))
				s.AppendLine("  " + bar.name + " points lit: " + string.Join(", ", bar.GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("Point"))
					.GroupBy(i => string.Format("#{0:X2}{1:X2}{2:X2}", Mathf.RoundToInt(i.color.r * 255), Mathf.RoundToInt(i.color.g * 255), Mathf.RoundToInt(i.color.b * 255))).Select(c => c.Count() + " " + c.Key).DefaultIfEmpty("none")));
			foreach (Image picture in screen.GetComponentsInChildren<Image>().Where(i => i.sprite != null && i.sprite.texture != null))
				s.AppendLine("  " + inScreen(picture.transform) + ": picture from " + picture.sprite.texture.name);
			string[] buttons = screen.GetComponentsInChildren<Button>().Where(b => b.interactable).Select(b => inScreen(b.transform) + " " + Point(b.transform.position)).ToArray();
			if (buttons.Length > 0) s.AppendLine("  buttons: " + string.Join(", ", buttons));
		}
		MainGameManager manager = MainGameManager.GetMainGameManager();
		MainMenuSpiderModel model = manager.GetSpiderService().GetMainMenuSpiderModel();
		// Outside play, shows the menu spider model with its first accessory child. During play,
		// shows the live spider instead.
		if (!scene.inGame.activeSelf && model != null)
			s.AppendLine("  menu spider: " + model.name + (model.accessoryNode.childCount > 0 ? " wearing " + model.accessoryNode.GetChild(0).name : ""));
		if (scene.inGame.activeSelf && manager.GetSpiderService().GetSpider() != null)
		{
			Spider spider = manager.GetSpiderService().GetSpider();
			MouseClickTriggering web = spider.GetMouseClickCollider();
			// Swinging is tested before falling, so a swinging spider is never reported as
			// falling. Any other state is reported as rising.
			s.AppendLine(string.Format(CultureInfo.InvariantCulture, "  spider at {0} on screen {1}, {2}{3}{4}; mower at x {5:F0}",
				spider.GetPosition(), Screen(spider.GetPosition()), web.SpiderIsSwinging() ? "swinging on grass at " + web.GetWebConnectionCollider().transform.position : web.SpiderIsFalling() ? "falling" : "rising",
				web.ShootingWeb() ? ", shooting" : "", web.ScoopingFly() ? ", scooping a fly" : "", scene.inGameController.mower.GetPosition().x));
			s.AppendLine("  flies eaten: " + scene.inGameController.GetFliesSnapped() + (spider.accessoryNode.childCount > 0 ? "; wearing " + spider.accessoryNode.GetChild(0).name : ""));
			Vector3 at = spider.GetPosition();
			// Flies are objects on the Fly layer that have a Collider, which leaves out their bone
			// children. Grass tips are matched by name. Both lists keep only points inside the
			// screen, nearest to the spider first, six at most.
			foreach (string kind in new[] { "Web Connection Point", "Fly" })
			{
				IEnumerable<Transform> targets = UnityEngine.Object.FindObjectsOfType<Transform>()
					.Where(t => kind == "Fly" ? t.gameObject.layer == LayerMask.NameToLayer("Fly") && t.GetComponent<Collider>() != null : t.name == kind)
					.Where(t => { Vector3 p = Camera.main.WorldToScreenPoint(t.position); return p.x >= 0 && p.x <= UnityEngine.Screen.width && p.y >= 0 && p.y <= UnityEngine.Screen.height; })
					.OrderBy(t => Vector3.Distance(t.position, at)).Take(6);
				s.AppendLine("  " + (kind == "Fly" ? "flies" : "grass tips") + " on screen: " + string.Join(" ", targets.Select(t => Screen(t.position))));
			}
			// Texts whose path has no "/Canvas/" segment, such as labels placed in the world, are
			// listed by their parent's name and screen position.
			foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => !PathOf(t.transform).Contains("/Canvas/")))
				s.AppendLine("  " + text.transform.parent.name + " at " + Screen(text.transform.position) + ": " + text.text);
			foreach (GameObject circle in Find("Circle")) s.AppendLine("  tutorial circle on screen at " + Screen(circle.transform.position));
		}
		// TrimEnd drops the newline after the last entry.
		return s.ToString().TrimEnd();
	}
}
