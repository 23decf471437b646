// Stand-in for Unity's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems) and scene loading
// (UnityEngine.SceneManagement): texts, images, buttons, sliders, and EventSystem.RaycastAll returning the
// active UI objects under a screen point, topmost first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	public class UnityEvent<T0>
	{
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => listeners.Add(call);
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}

	public class UnityEvent : ICloneable
	{
		List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) => listeners.Add(call);
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
		public object Clone() { UnityEvent e = (UnityEvent)MemberwiseClone(); e.listeners = new List<UnityAction>(listeners); return e; }
	}
}

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public class Graphic : Behaviour
	{
		public Color color = Color.white;
		public bool raycastTarget = true;
	}

	public class Text : Graphic { public string text = ""; }
	public class Image : Graphic { public Sprite sprite; }

	public class Button : Behaviour
	{
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick = new ButtonClickedEvent();
		public bool interactable = true;
	}

	// Dragging the mouse that went down over the scroll view moves its content with it.
	public class ScrollRect : MonoBehaviour
	{
		public class ScrollRectEvent : UnityEvent<Vector2> { }
		public RectTransform content;
		public bool horizontal = true, vertical;
		public ScrollRectEvent onValueChanged = new ScrollRectEvent();
		bool dragging;
		Vector2 last;

		void Update()
		{
			Vector2 mouse = Input.mousePosition;
			if (Input.GetMouseButtonDown(0) && EventSystems.EventSystem.current != null)
			{
				List<EventSystems.RaycastResult> hits = new List<EventSystems.RaycastResult>();
				EventSystems.EventSystem.current.RaycastAll(new EventSystems.PointerEventData(EventSystems.EventSystem.current) { position = mouse }, hits);
				dragging = hits.Exists(h => h.gameObject.transform == transform || h.gameObject.transform.parent == content);
				last = mouse;
			}
			if (dragging && mouse != last)
			{
				content.anchoredPosition = content.anchoredPosition + new Vector2(horizontal ? mouse.x - last.x : 0, vertical ? mouse.y - last.y : 0);
				last = mouse;
				onValueChanged.Invoke(content.anchoredPosition);
			}
			if (!Input.GetMouseButton(0)) dragging = false;
		}
	}

	public class Slider : Behaviour
	{
		public float minValue, maxValue = 1f;
		float current;
		/// <summary>
		/// Setting the value only clamps it; no onValueChanged is raised, unlike Unity's Slider.
		/// </summary>
		public float value { get { return current; } set { current = Mathf.Clamp(value, minValue, maxValue); } }
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.UI;

	public class PointerEventData
	{
		public Vector2 position;
		public PointerEventData(EventSystem eventSystem) { }
	}

	public struct RaycastResult { public GameObject gameObject; }

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; private set; }

		void OnEnable() { current = this; }
		void OnDisable() { if (current == this) current = null; }

		public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
		{
			List<GameObject> hits = new List<GameObject>();
			foreach (GameObject g in PlayerLoop.objects.ToArray())
			{
				Graphic graphic = g.GetComponent<Graphic>();
				if (graphic == null || !graphic.isActiveAndEnabled || !graphic.raycastTarget || !(g.transform is RectTransform rt)) continue;
				Canvas canvas = g.GetComponentInParent<Canvas>();
				if (canvas == null || !canvas.enabled) continue;
				Vector3[] corners = new Vector3[4];
				rt.GetWorldCorners(corners);
				float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
				foreach (Vector3 corner in corners)
				{
					Vector3 p = canvas.renderMode == RenderMode.WorldSpace && Camera.main != null ? Camera.main.WorldToScreenPoint(corner) : corner;
					minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x); minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
				}
				// The hit test uses the screen-aligned bounds of the four corners, so a rotated
				// rect accepts points outside itself, unlike Unity, which tests the rect itself.
				if (eventData.position.x >= minX && eventData.position.x <= maxX && eventData.position.y >= minY && eventData.position.y <= maxY) hits.Add(g);
			}
			// Later in the hierarchy is drawn on top; screen-space canvases over world-space ones.
			hits.Reverse();
			foreach (GameObject g in hits.OrderBy(h => h.GetComponentInParent<Canvas>().renderMode == RenderMode.WorldSpace)) raycastResults.Add(new RaycastResult { gameObject = g });
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public static class SceneManager
	{
		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			// Progress is 0.9 as soon as the load is requested, unlike Unity, where it climbs from
			// 0 while loading.
			AsyncOperation op = new AsyncOperation { sceneName = sceneName, progress = 0.9f };
			PlayerLoop.pendingLoad = op;
			return op;
		}
	}
}
