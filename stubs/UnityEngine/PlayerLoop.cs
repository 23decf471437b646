// Stand-in for the Unity player's run-time (UnityEngine): the frame loop at a fixed 30 frames a second of
// game time, script lifecycle in Unity's order, Invoke, coroutines, Destroy at the end of the frame,
// scenes and DontDestroyOnLoad. The host program (player/) registers scenes and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		public const float FrameTime = 1f / 30f;

		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly List<PendingInvoke> invokes = new List<PendingInvoke>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
		internal static AsyncOperation pendingLoad;
		internal const string dontDestroyScene = "DontDestroyOnLoad";

		// Objects made while assetMode is on are assets (prefabs): outside every scene, never woken.
		public static bool assetMode;
		// While building is on, a scene or a copy is being put together: nothing wakes until it is complete.
		public static bool building;
		public static string activeScene = "";
		public static bool quitRequested;
		public static readonly List<Exception> exceptions = new List<Exception>();

		// What the game shows to a player that a console can print: logs, URLs, sounds, analytics.
		public static event Action<string, string> output;
		internal static void Print(string kind, string text) { if (output != null) output(kind, text); }

		internal class PendingInvoke { public MonoBehaviour target; public string method; public float at; }

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		public static void LoadScene(string name)
		{
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null && g.scene != dontDestroyScene) DestroyNow(g);
			activeScene = name;
			building = true;
			try { scenes[name](); }
			finally { building = false; }
			foreach (GameObject g in objects.ToArray())
				if (g.transform.parent == null && g.scene == name) Activate(g);
		}

		// tears everything down; what the teardown throws stays in exceptions
		public static void Reset()
		{
			exceptions.Clear();
			// the latest scene goes first, what was kept across loads last
			foreach (GameObject g in objects.ToArray().Reverse()) if (g.transform.parent == null) DestroyNow(g);
			objects.Clear(); destroyQueue.Clear(); invokes.Clear(); coroutines.Clear(); scenes.Clear();
			pendingLoad = null; activeScene = ""; quitRequested = false; building = false; assetMode = false;
			output = null;
			Time.Reset(); Input.Reset(); Physics.Reset(); Resources.Reset(); PlayerPrefs.Reset(); Application.Reset();
			UnityEngine.SocialPlatforms.Local.Reset();
			UnityEngine.Analytics.Analytics.Reset();
			UnityEngine.Advertisements.Advertisement.Reset();
			UnityEngine.Purchasing.FakeStore.Reset();
			ChartboostSDK.Chartboost.Reset();
			GoogleMobileAds.Api.InterstitialAd.Reset();
			Facebook.Unity.FB.Reset();
			PlayFab.PlayFabClientAPI.Reset();
		}

		public static void Frame()
		{
			Time.unscaledDeltaTime = FrameTime;
			Time.realtimeSinceStartup += FrameTime;
			Time.deltaTime = FrameTime * Time.timeScale;
			Time.frameTime += Time.deltaTime;
			StartPass();
			// No cap is applied here, unlike Unity's Time.maximumDeltaTime, so a high timeScale
			// runs every fixed step that the frame's game time covers.
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.frameTime + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					Pass("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
				}
				finally { Time.inFixedStep = false; }
			}
			StartPass();
			Pass("Update");
			foreach (PendingInvoke i in invokes.ToArray())
			{
				if (i.at > Time.time) continue;
				invokes.Remove(i);
				if (!i.target.destroyed) Call(i.target, i.method);
			}
			foreach (Coroutine c in coroutines.ToArray())
				if (coroutines.Contains(c) && c.frame < Time.frameCount && c.resumeAt <= Time.time) Step(c);
			Pass("LateUpdate");
			if (pendingLoad != null && pendingLoad.allowSceneActivation)
			{
				AsyncOperation op = pendingLoad;
				pendingLoad = null;
				LoadScene(op.sceneName);
				op.progress = 1f;
				op.isDone = true;
			}
			foreach (Object o in destroyQueue.ToArray()) DestroyNow(o);
			destroyQueue.Clear();
			Input.EndFrame();
			Time.frameCount++;
		}

		static IEnumerable<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject g in objects.ToArray())
				if (g.activeInHierarchy)
					foreach (Component c in g.components.ToArray())
						if (c is MonoBehaviour m) list.Add(m);
			return list;
		}

		static void StartPass()
		{
			foreach (MonoBehaviour m in Behaviours())
				if (m.isActiveAndEnabled && m.awoken && !m.started) { m.started = true; Call(m, "Start"); }
		}

		static void Pass(string method)
		{
			foreach (MonoBehaviour m in Behaviours())
				if (m.isActiveAndEnabled && m.started) Call(m, method);
		}

		static MethodInfo Find(Type type, string name)
		{
			string key = type.FullName + ":" + name;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; t != null && found == null; t = t.BaseType)
				foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (mi.Name == name && mi.GetParameters().Length <= 1) { found = mi; break; }
			return methods[key] = found;
		}

		internal static void Call(MonoBehaviour target, string method, object argument = null)
		{
			MethodInfo mi = Find(target.GetType(), method);
			if (mi == null) return;
			try { mi.Invoke(target, mi.GetParameters().Length == 0 ? null : new[] { argument }); }
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e)
		{
			exceptions.Add(e);
			Print("exception", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Step(Coroutine c)
		{
			if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) { coroutines.Remove(c); return; }
			try
			{
				if (!c.routine.MoveNext()) { coroutines.Remove(c); return; }
			}
			catch (Exception e) { coroutines.Remove(c); Report(e); return; }
			c.frame = Time.frameCount;
			// Any yielded value other than WaitForSeconds resumes on the next frame, including a
			// nested coroutine or WaitForEndOfFrame, unlike Unity, which waits for the nested
			// coroutine to finish or for the end of the frame.
			c.resumeAt = c.routine.Current is WaitForSeconds w ? Time.time + w.seconds : Time.time;
		}

		// Awake and OnEnable for every behaviour that is now active, as an object is made or activated.
		internal static void Activate(GameObject g)
		{
			if (building || g.isAsset || !g.activeInHierarchy || g.destroyed) return;
			foreach (Component c in g.components.ToArray())
			{
				if (!(c is Behaviour b) || c.destroyed || !g.activeInHierarchy) continue;
				if (!b.awoken) { b.awoken = true; if (b is MonoBehaviour m) Call(m, "Awake"); }
				if (b.enabled && !b.onEnableCalled && g.activeInHierarchy && !b.destroyed)
				{
					b.onEnableCalled = true;
					if (b is MonoBehaviour m2) Call(m2, "OnEnable");
				}
			}
			foreach (Transform child in g.transform.children.ToArray()) Activate(child.gameObject);
		}

		static void Deactivate(GameObject g)
		{
			foreach (Component c in g.components.ToArray())
				if (c is Behaviour b && b.onEnableCalled) Disable(b);
			foreach (Transform child in g.transform.children.ToArray())
				if (child.gameObject.activeSelf) Deactivate(child.gameObject);
		}

		static void Disable(Behaviour b)
		{
			b.onEnableCalled = false;
			if (b is MonoBehaviour m)
			{
				// Coroutines are dropped here even when only the behaviour is disabled
				// (EnabledChanged also leads here), unlike Unity, which stops them only when the
				// GameObject is deactivated or the behaviour destroyed.
				coroutines.RemoveAll(c => c.owner == m);
				Call(m, "OnDisable");
			}
		}

		internal static void ActivationChanged(GameObject g, bool wasActive)
		{
			if (building || g.isAsset) return;
			bool now = g.activeInHierarchy;
			if (now && !wasActive) Activate(g);
			else if (!now && wasActive) Deactivate(g);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (building || b.gameObject.isAsset || !b.gameObject.activeInHierarchy) return;
			if (b.enabled) Activate(b.gameObject);
			else if (b.onEnableCalled) Disable(b);
		}

		internal static void ComponentAdded(Component c)
		{
			if (c is Behaviour && !building && !c.gameObject.isAsset) Activate(c.gameObject);
		}

		internal static void DestroyNow(Object o)
		{
			if (o.destroyed) return;
			if (o is GameObject g)
			{
				// as Unity does, the whole hierarchy is disabled before anything of it is destroyed
				if (g.activeInHierarchy) Deactivate(g);
				DestroyTree(g);
				if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
				return;
			}
			Component comp = (Component)o;
			if (comp is Transform) { DestroyNow(comp.gameObject); return; }
			if (comp is Behaviour b && b.onEnableCalled) Disable(b);
			DestroyComponent(comp);
		}

		static void DestroyTree(GameObject g)
		{
			foreach (Transform child in g.transform.children.ToArray()) DestroyTree(child.gameObject);
			foreach (Component c in g.components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
			g.destroyed = true;
			g.transform.destroyed = true;
			objects.Remove(g);
		}

		static void DestroyComponent(Component comp)
		{
			if (comp is MonoBehaviour m && m.awoken) Call(m, "OnDestroy");
			comp.destroyed = true;
			comp.gameObject.components.Remove(comp);
			invokes.RemoveAll(i => i.target == comp);
		}
	}

	public class AsyncOperation
	{
		internal string sceneName;
		public float progress;
		public bool isDone;
		public bool allowSceneActivation = true;
	}

	public static class Time
	{
		internal static float frameTime, fixedTimeValue;
		internal static bool inFixedStep;
		public static float time => inFixedStep ? fixedTimeValue : frameTime;
		/// <summary>
		/// Inside a fixed step this gives fixedDeltaTime times timeScale, for example 0.01 at
		/// timeScale 0.5, unlike Unity, where deltaTime in FixedUpdate returns fixedDeltaTime
		/// itself.
		/// </summary>
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime * timeScale : frameDelta; } internal set { frameDelta = value; } }
		static float frameDelta;
		public static float unscaledDeltaTime { get; internal set; }
		public static float fixedDeltaTime = 0.02f;
		public static float fixedTime { get { return fixedTimeValue; } internal set { fixedTimeValue = value; } }
		public static float timeScale = 1f;
		/// <summary>
		/// This advances by FrameTime with each Frame call, not by wall-clock time as in Unity.
		/// </summary>
		public static float realtimeSinceStartup { get; internal set; }
		public static int frameCount { get; internal set; }

		internal static void Reset()
		{
			frameTime = fixedTimeValue = frameDelta = 0; inFixedStep = false; timeScale = 1f; fixedDeltaTime = 0.02f;
			unscaledDeltaTime = 0; realtimeSinceStartup = 0; frameCount = 0;
		}
	}
}
