// Stand-in for the Unity engine's object model (UnityEngine): Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform and RectTransform, with Unity's destroyed-equals-null rule,
// Instantiate (deep clone with inner references remapped), activation and the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines, int maxLines) { } }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }

	public class Object
	{
		internal bool destroyed;
		string objectName = "";
		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
		public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object other ? this == other : o == null && IsNull(this);
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name + " (" + GetType().Name + ")";

		public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T clone = Cloner.Clone(original, null);
			Transform t = clone is GameObject g ? g.transform : ((Component)(object)clone).transform;
			t.position = position;
			t.rotation = rotation;
			return clone;
		}

		public static void Destroy(Object o) { if (!IsNull(o)) PlayerLoop.destroyQueue.Add(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			// Works on the root of any object given; Unity accepts only root objects and warns for
			// others.
			GameObject g = o as GameObject ?? ((Component)o).gameObject;
			g.transform.root.gameObject.scene = PlayerLoop.dontDestroyScene;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> found = new List<T>();
			// Only components are collected, so FindObjectsOfType<GameObject> gives an empty
			// array; Unity returns the active GameObjects.
			foreach (GameObject g in PlayerLoop.objects.ToArray()) if (g.activeInHierarchy) found.AddRange(g.GetComponents<T>());
			return found.ToArray();
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject g in PlayerLoop.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (typeof(T) == typeof(GameObject)) return g as T;
				T c = g.GetComponent<T>();
				if (c != null) return c;
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool isAsset;
		internal string scene;
		bool active = true;
		public int layer;
		/// <summary>
		/// Any string is accepted; setting a tag not defined in the project throws in Unity.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			isAsset = PlayerLoop.assetMode;
			scene = PlayerLoop.activeScene;
			Attach(new Transform());
			if (!isAsset) PlayerLoop.objects.Add(this);
		}

		public Transform transform { get; private set; }
		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		internal void Attach(Component c)
		{
			c.gameObject = this;
			if (c is Transform t) { transform = t; components.Insert(0, t); }
			else components.Add(c);
		}

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool before = activeInHierarchy;
			active = value;
			PlayerLoop.ActivationChanged(this, before);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && !(transform is RectTransform))
			{
				RectTransform rt = new RectTransform();
				rt.TakeOver(transform);
				components.RemoveAt(0);
				Attach(rt);
				return rt;
			}
			Component c = (Component)Activator.CreateInstance(type);
			Attach(c);
			PlayerLoop.ComponentAdded(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type)
		{
			foreach (Component c in components) if (!c.destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string typeName)
		{
			foreach (Component c in components) if (!c.destroyed && c.GetType().Name == typeName) return c;
			return null;
		}
		public T[] GetComponents<T>()
		{
			List<T> list = new List<T>();
			foreach (Component c in components) if (!c.destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			List<T> list = new List<T>();
			Collect(transform, includeInactive, list);
			return list.ToArray();
		}
		static void Collect<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			list.AddRange(t.gameObject.GetComponents<T>());
			for (int i = 0; i < t.childCount; i++) Collect(t.GetChild(i), includeInactive, list);
		}
		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default(T);
		}
		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				T c = t.gameObject.GetComponent<T>();
				if (c != null) return c;
			}
			return default(T);
		}

		// Calls the named method on every script of this object, as an animation event does.
		public void SendMessage(string methodName)
		{
			foreach (Component c in components.ToArray())
				if (c is MonoBehaviour m && !c.destroyed) PlayerLoop.Call(m, methodName);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public Component GetComponent(Type type) => gameObject.GetComponent(type);
		public Component GetComponent(string typeName) => gameObject.GetComponent(typeName);
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
		public void SendMessage(string methodName) => gameObject.SendMessage(methodName);
	}

	public class Behaviour : Component
	{
		internal bool isEnabled = true;
		internal bool awoken, onEnableCalled, started;
		public bool enabled
		{
			get { return isEnabled; }
			set { if (isEnabled == value) return; isEnabled = value; PlayerLoop.EnabledChanged(this); }
		}
		public bool isActiveAndEnabled => isEnabled && !destroyed && gameObject.activeInHierarchy;
	}

	public class Coroutine { internal IEnumerator routine; internal float resumeAt; internal int frame; internal MonoBehaviour owner; }
	public class WaitForSeconds { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }

	public class MonoBehaviour : Behaviour
	{
		public void Invoke(string methodName, float time) => PlayerLoop.invokes.Add(new PlayerLoop.PendingInvoke { target = this, method = methodName, at = Time.time + time });
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine c = new Coroutine { routine = routine, owner = this };
			PlayerLoop.coroutines.Add(c);
			PlayerLoop.Step(c);
			return c;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal Transform parentTransform;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return parentTransform; } set { SetParent(value); } }
		public Transform root => parentTransform == null ? this : parentTransform.root;
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition); }
			set { localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return parentTransform == null ? localRotation : parentTransform.rotation * localRotation; }
			set { localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value; }
		}
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		public Vector3 eulerAngles => rotation.eulerAngles;

		public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 s = lossyScale, local = Quaternion.Inverse(rotation) * (p - position);
			return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
		}

		public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
		public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

		public Transform Find(string path)
		{
			Transform current = this;
			foreach (string part in path.Split('/'))
			{
				Transform found = null;
				foreach (Transform c in current.children) if (c.name == part) { found = c; break; }
				if (found == null) return null;
				current = found;
			}
			return current;
		}

		public void SetParent(Transform newParent) => SetParent(newParent, true);
		public virtual void SetParent(Transform newParent, bool worldPositionStays)
		{
			if (newParent == parentTransform) return;
			bool before = gameObject.activeInHierarchy;
			Vector3 p = position;
			Quaternion r = rotation;
			if (parentTransform != null) parentTransform.children.Remove(this);
			parentTransform = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				gameObject.scene = newParent.gameObject.scene;
			}
			if (worldPositionStays) { position = p; rotation = r; }
			PlayerLoop.ActivationChanged(gameObject, before);
		}

		internal void TakeOver(Transform old)
		{
			parentTransform = old.parentTransform;
			if (parentTransform != null) parentTransform.children[parentTransform.children.IndexOf(old)] = this;
			children.AddRange(old.children);
			foreach (Transform c in children) c.parentTransform = this;
			localPosition = old.localPosition; localRotation = old.localRotation; localScale = old.localScale;
		}
	}

	// UI placement as Unity computes it: a rect from the parent's rect, the anchors, the size delta and the pivot.
	public class RectTransform : Transform
	{
		public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
		public Vector2 pivot = new Vector2(0.5f, 0.5f);
		Vector2 size;
		// Unity keeps the children's anchoredPosition when a rect is resized.
		public Vector2 sizeDelta
		{
			get { return size; }
			set
			{
				RectTransform[] below = GetComponentsInChildren<RectTransform>(true);
				Vector2[] kept = Array.ConvertAll(below, r => r.anchoredPosition);
				size = value;
				for (int i = 1; i < below.Length; i++) below[i].anchoredPosition = kept[i];
			}
		}

		Rect ParentRect => parentTransform is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
		Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 a = new Vector2(anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x, anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y);
				return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
			}
		}
		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				float w = pr.width * (anchorMax.x - anchorMin.x) + sizeDelta.x, h = pr.height * (anchorMax.y - anchorMin.y) + sizeDelta.y;
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
		public Vector2 anchoredPosition
		{
			get { return new Vector2(localPosition.x, localPosition.y) - AnchorReference; }
			set { Vector2 p = AnchorReference + value; localPosition = new Vector3(p.x, p.y, localPosition.z); }
		}
		public Vector3 anchoredPosition3D
		{
			get { Vector2 a = anchoredPosition; return new Vector3(a.x, a.y, localPosition.z); }
			set { anchoredPosition = value; localPosition = new Vector3(localPosition.x, localPosition.y, value.z); }
		}

		public override void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector2 anchored = anchoredPosition;
			base.SetParent(newParent, worldPositionStays);
			if (!worldPositionStays) anchoredPosition = anchored;
		}

		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0));
			corners[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0));
			corners[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0));
			corners[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0));
		}
	}

	// Instantiate: copies a hierarchy with its components and their serialized field values; references to
	// objects inside the copied hierarchy point at their copies.
	static class Cloner
	{
		public static T Clone<T>(T original, Transform parent) where T : Object
		{
			GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			bool wasAssetMode = PlayerLoop.assetMode, wasBuilding = PlayerLoop.building;
			PlayerLoop.assetMode = false;
			PlayerLoop.building = true;
			GameObject copy = CopyHierarchy(source, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component c && !(c is Transform))
				{
					CopyFields(c, (Component)pair.Value, map);
					if (c is Behaviour b) ((Behaviour)pair.Value).isEnabled = b.enabled;
				}
			copy.name = source.name + "(Clone)";
			PlayerLoop.assetMode = wasAssetMode;
			PlayerLoop.building = wasBuilding;
			if (parent != null) copy.transform.SetParent(parent, false);
			if (!wasBuilding) PlayerLoop.Activate(copy);
			return (T)map[original];
		}

		static GameObject CopyHierarchy(GameObject source, GameObject parentCopy, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject(source.name);
			copy.layer = source.layer;
			copy.tag = source.tag;
			if (!source.activeSelf) copy.SetActive(false);
			if (source.transform is RectTransform srt)
			{
				RectTransform rt = copy.AddComponent<RectTransform>();
				rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
			}
			if (parentCopy != null) copy.transform.SetParent(parentCopy.transform, false);
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			map[source] = copy;
			map[source.transform] = copy.transform;
			foreach (Component c in source.components)
				if (!(c is Transform)) map[c] = copy.AddComponent(c.GetType());
			foreach (Transform child in source.transform.children) CopyHierarchy(child.gameObject, copy, map);
			return copy;
		}

		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			bool engineType = from.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = from.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsNotSerialized || f.IsInitOnly) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
			}
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			if (value is Object o) return map.TryGetValue(o, out Object mapped) ? mapped : o;
			if (value is Array a)
			{
				Array copy = (Array)a.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(CopyValue(copy.GetValue(i), map), i);
				return copy;
			}
			// Lists and other classes without ICloneable are shared between original and copy;
			// Unity's Instantiate gives the copy its own instances of serialized lists and
			// classes.
			if (value is ICloneable cloneable && !(value is string)) return cloneable.Clone();
			return value;
		}
	}
}
