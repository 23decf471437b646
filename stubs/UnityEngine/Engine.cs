// Stand-in for the Unity engine's services and plain components (UnityEngine): Debug, Application,
// PlayerPrefs (kept in a file the host names), Resources, Screen, Input as the host sets it, Camera,
// Animator (parameters only: there are no clips), AudioSource (play state only), sprites and textures.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => PlayerLoop.Print("log", message == null ? "Null" : message.ToString());
		public static void LogWarning(object message) => PlayerLoop.Print("warning", message == null ? "Null" : message.ToString());
		public static void LogError(object message) => PlayerLoop.Print("error", message == null ? "Null" : message.ToString());
	}

	public enum SystemLanguage { Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public static class Application
	{
		public static SystemLanguage systemLanguage = SystemLanguage.English;
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>
		/// Only prints the address; Unity opens it in a browser.
		/// </summary>
		public static void OpenURL(string url) => PlayerLoop.Print("url", url);
		public static void Quit()
		{
			PlayerPrefs.Save();
			PlayerLoop.quitRequested = true;
			PlayerLoop.Print("quit", "Application.Quit");
		}
		internal static void Reset()
		{
			systemLanguage = SystemLanguage.English;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		// The host names the file; what is saved there is read back at the next start.
		public static void UseFile(string path)
		{
			file = path;
			values.Clear();
			if (path == null || !File.Exists(path)) return;
			foreach (string line in File.ReadAllLines(path))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) values[line.Substring(0, tab)] = line.Substring(tab + 1);
			}
		}

		public static void Save()
		{
			if (file != null) File.WriteAllLines(file, values.Select(v => v.Key + "\t" + v.Value));
		}

		public static bool HasKey(string key) => values.ContainsKey(key);
		public static void SetInt(string key, int value) => values[key] = value.ToString(CultureInfo.InvariantCulture);
		public static void SetFloat(string key, float value) => values[key] = value.ToString("R", CultureInfo.InvariantCulture);
		public static void SetString(string key, string value) => values[key] = value ?? "";
		/// <summary>
		/// Values are stored untyped, so GetInt also reads a whole number saved by SetString; Unity
		/// returns the default when the key holds another type.
		/// </summary>
		public static int GetInt(string key, int defaultValue = 0) { int v; return values.ContainsKey(key) && int.TryParse(values[key], NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static float GetFloat(string key, float defaultValue = 0f) { float v; return values.ContainsKey(key) && float.TryParse(values[key], NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : defaultValue; }
		public static string GetString(string key, string defaultValue = "") => values.ContainsKey(key) ? values[key] : defaultValue;
		internal static void Reset() { values.Clear(); file = null; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();
		public static void Register(string path, Object asset) => assets[path] = asset;
		/// <summary>
		/// Only assets passed to Register are found, unlike Unity, which loads from Resources
		/// folders.
		/// </summary>
		public static Object Load(string path, Type type) { Object o; return assets.TryGetValue(path, out o) && type.IsInstanceOfType(o) ? o : null; }
		internal static void Reset() => assets.Clear();
	}

	public static class Screen
	{
		/// <summary>
		/// Settable fields here; in Unity these are read-only properties of the real display.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
	}

	public enum KeyCode { None, Escape, Space, Return }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public struct Touch { public Vector2 position; public TouchPhase phase; public int fingerId; }

	// Input as the host sets it for each frame: the mouse (button 0) and keys; no touches on this machine.
	public static class Input
	{
		public static Vector3 mousePosition;
		static bool held, pressedThisFrame, releasedThisFrame;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();

		public static void PressMouse(Vector2 position) { mousePosition = position; held = true; pressedThisFrame = true; }
		public static void MoveMouse(Vector2 position) { mousePosition = position; }
		public static void ReleaseMouse(Vector2 position) { mousePosition = position; held = false; releasedThisFrame = true; }
		public static void PressKey(KeyCode key) => keys.Add(key);

		public static bool GetMouseButtonDown(int button) => button == 0 && pressedThisFrame;
		public static bool GetMouseButtonUp(int button) => button == 0 && releasedThisFrame;
		public static bool GetMouseButton(int button) => button == 0 && held;
		/// <summary>
		/// EndFrame clears the keys, so GetKey is true only in the frame of PressKey; Unity's
		/// GetKey stays true while a key is held.
		/// </summary>
		public static bool GetKey(KeyCode key) => keys.Contains(key);
		public static int touchCount => 0;
		public static Touch[] touches => new Touch[0];

		internal static void EndFrame() { pressedThisFrame = releasedThisFrame = false; keys.Clear(); }
		internal static void Reset() { EndFrame(); held = false; mousePosition = Vector3.zero; }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float aspect => Screen.width / (float)Screen.height;

		public static Camera main
		{
			get
			{
				foreach (GameObject g in PlayerLoop.objects)
					if (g.tag == "MainCamera" && g.activeInHierarchy && g.GetComponent<Camera>() is Camera c && c.enabled) return c;
				return null;
			}
		}

		float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

		public Ray ScreenPointToRay(Vector3 p)
		{
			// Perspective only; Unity also handles orthographic cameras.
			float x = (p.x / Screen.width * 2f - 1f) * TanHalf * aspect, y = (p.y / Screen.height * 2f - 1f) * TanHalf;
			return new Ray(transform.position, transform.rotation * new Vector3(x, y, 1f));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (local.z <= 0) return new Vector3(-1, -1, local.z);
			float x = local.x / (local.z * TanHalf * aspect), y = local.y / (local.z * TanHalf);
			return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public float speed = 1f;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public void SetBool(string name, bool value) => parameters[name] = value;
		public void SetFloat(string name, float value) => parameters[name] = value;
		/// <summary>
		/// The trigger stays set, as no transition consumes it the way Unity's transitions do.
		/// </summary>
		public void SetTrigger(string name) => parameters[name] = true;
		public int GetInteger(string name) => parameters.TryGetValue(name, out object v) && v is int i ? i : 0;
		public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
		public float GetFloat(string name) => parameters.TryGetValue(name, out object v) && v is float f ? f : 0f;
	}

	public class AudioClip : Object { public AudioClip(string name) { this.name = name; } }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop, mute;
		public bool isPlaying { get; private set; }
		public void Play()
		{
			// isPlaying stays true until Stop; Unity clears it when a non-looping clip ends.
			isPlaying = true;
			PlayerLoop.Print("sound", (clip == null ? "" : clip.name) + " on " + gameObject.name + (mute ? " (muted)" : ""));
		}
		public void Stop() { isPlaying = false; }
	}

	public class Texture2D : Object { public int width, height; public Texture2D(int width, int height) { this.width = width; this.height = height; } }

	public class Sprite : Object
	{
		public Texture2D texture;
		/// <summary>
		/// Rect and pivot are ignored; Unity uses them to cut the sprite from the texture and place
		/// its origin.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, name = texture == null ? "" : texture.name };
	}

	// A picture download; the stand-in answers at once with a blank texture.
	public class WWW
	{
		public readonly string url;
		public WWW(string url) { this.url = url; }
		public bool isDone => true;
		public string error => null;
		public Texture2D texture => new Texture2D(64, 64) { name = url };
	}

	public class Halo : Behaviour { }

	public enum BlendWeights { OneBone, TwoBones, FourBones }
	public static class QualitySettings { public static BlendWeights blendWeights = BlendWeights.TwoBones; }

	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
	public class Canvas : Behaviour { public RenderMode renderMode; }
}
