using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// What the Unity editor would load from scene and prefab files, made in code: objects with names, components
// and inspector values. Art and sound are blank placeholders (an AudioClip is its name).
static class Build
{
	public static GameObject Obj(string name, Transform parent, int layer = 0)
	{
		GameObject g = new GameObject(name);
		g.layer = layer;
		if (parent != null) g.transform.SetParent(parent, false);
		return g;
	}

	public static GameObject Obj(string name, Transform parent, Vector3 localPosition)
	{
		GameObject g = Obj(name, parent);
		g.transform.localPosition = localPosition;
		return g;
	}

	public static T Add<T>(this GameObject g, Action<T> init = null) where T : Component
	{
		T c = g.AddComponent<T>();
		if (init != null) init(c);
		return c;
	}

	public static GameObject Hidden(this GameObject g) { g.SetActive(false); return g; }

	public static void Sound(GameObject g, params string[] clips)
	{
		foreach (string clip in clips) g.Add<AudioSource>(s => s.clip = new AudioClip(clip));
	}

	// A UI element: by default a rect of the given size centred in its parent; stretched when size is null.
	public static RectTransform UI(string name, Transform parent, Vector2? size = null, Vector2? position = null)
	{
		GameObject g = Obj(name, parent);
		RectTransform rt = g.AddComponent<RectTransform>();
		if (size == null) { rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; }
		else rt.sizeDelta = size.Value;
		rt.anchoredPosition = position ?? Vector2.zero;
		return rt;
	}

	public static GameObject Panel(string name, Transform parent, bool active = true)
	{
		GameObject g = UI(name, parent).gameObject;
		if (!active) g.SetActive(false);
		return g;
	}

	public static Text Label(string name, Transform parent, string text = "", Vector2? position = null)
	{
		return UI(name, parent, new Vector2(300, 40), position).gameObject.Add<Text>(t => { t.text = text; t.raycastTarget = false; });
	}

	// A text node the language tables fill: named by its key.
	public static Text Key(string key, Transform parent) => Label(key, parent);

	// A node that shows a text put together by the scripts, in the child laid out for the text's length.
	public static Transform Variants(string name, Transform parent)
	{
		Transform node = UI(name, parent, new Vector2(400, 80));
		for (int i = 1; i <= 3; i++) Label(i.ToString(), node).gameObject.SetActive(i == 1);
		return node;
	}

	public static Image Picture(string name, Transform parent, Vector2? size = null, Vector2? position = null)
	{
		return UI(name, parent, size ?? new Vector2(100, 100), position).gameObject.Add<Image>();
	}

	public static Button Btn(string name, Transform parent, UnityAction onClick, string key = null, Vector2? position = null, Vector2? size = null)
	{
		GameObject g = UI(name, parent, size ?? new Vector2(160, 60), position).gameObject;
		g.Add<Image>();
		Button b = g.Add<Button>();
		if (onClick != null) b.onClick.AddListener(onClick);
		if (key != null) Key(key, g.transform);
		return b;
	}

	public static Animator Animated(GameObject g) => g.Add<Animator>();

	// A screen panel with the animation parts every controller expects on its own object.
	public static GameObject Screen(string name, Transform parent, bool active)
	{
		GameObject g = Panel(name, parent);
		g.Add<UIAnimationUtil>();
		g.Add<Animator>();
		if (!active) g.SetActive(false);
		return g;
	}

	public static Sprite Art(string name) => new Sprite { name = name };
}
