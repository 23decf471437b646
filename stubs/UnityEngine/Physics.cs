// Stand-in for the Unity engine's physics (UnityEngine): rigid bodies with gravity, drag and velocity,
// kinematic bodies, ConstantForce (force and relativeForce), FixedJoint, and trigger colliders (box, sphere,
// capsule) that send OnTriggerEnter/OnTriggerExit to both sides, honouring Physics.IgnoreLayerCollision.
// Only triggers are simulated: solid colliders do not push one another.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		/// <summary>
		/// angularVelocity is stored but never applied, so bodies never turn, unlike Unity, which
		/// rotates a non-kinematic Rigidbody by its angular velocity.
		/// </summary>
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag;
		public bool useGravity = true, isKinematic;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force, relativeForce;
	}

	public class FixedJoint : Component
	{
		public Rigidbody connectedBody;
		internal Rigidbody anchoredBody;
		internal Vector3 offset;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;
		public Vector3 center;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class BoxCollider : Collider { public Vector3 size = Vector3.one; }
	public class SphereCollider : Collider { public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public float radius = 0.5f, height = 2f; public int direction = 1; }

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<int> ignored = new HashSet<int>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			int key = Math.Min(layer1, layer2) * 64 + Math.Max(layer1, layer2);
			if (ignore) ignored.Add(key); else ignored.Remove(key);
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) => ignored.Contains(Math.Min(layer1, layer2) * 64 + Math.Max(layer1, layer2));

		internal static void Reset() { ignored.Clear(); touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		internal static void Simulate(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject g in PlayerLoop.objects.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				foreach (Component c in g.components.ToArray())
				{
					if (c is Rigidbody rb && !rb.isKinematic)
					{
						ConstantForce cf = g.GetComponent<ConstantForce>();
						Vector3 f = rb.useGravity ? gravity * rb.mass : Vector3.zero;
						if (cf != null && cf.enabled) f = f + cf.force + g.transform.rotation * cf.relativeForce;
						rb.velocity = (rb.velocity + f / rb.mass * dt) * Math.Max(0f, 1f - rb.drag * dt);
						g.transform.position = g.transform.position + rb.velocity * dt;
					}
					else if (c is Collider col && col.enabled) colliders.Add(col);
				}
			}
			foreach (GameObject g in PlayerLoop.objects.ToArray())
				foreach (FixedJoint joint in g.GetComponents<FixedJoint>())
				{
					Rigidbody other = joint.connectedBody;
					if (other == null || !g.activeInHierarchy) continue;
					if (joint.anchoredBody != other)
					{
						joint.anchoredBody = other;
						joint.offset = Quaternion.Inverse(g.transform.rotation) * (other.position - g.transform.position);
					}
					// Only the connected body's position follows the joint, and it takes this
					// body's velocity whole; its rotation is left alone, unlike Unity, where a
					// FixedJoint also holds the relative rotation and is solved by the physics
					// engine.
					other.position = g.transform.position + g.transform.rotation * joint.offset;
					Rigidbody own = g.GetComponent<Rigidbody>();
					if (own != null) other.velocity = own.velocity;
				}
			Triggers(colliders);
		}

		static void Triggers(List<Collider> colliders)
		{
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Rigidbody ra = colliders[i].attachedRigidbody;
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody rbB = b.attachedRigidbody;
					if ((ra == null && rbB == null) || ra == rbB || (!a.isTrigger && !b.isTrigger)) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					if (Overlap(a, b)) now.Add((a, b));
				}
			}
			HashSet<(Collider, Collider)> before = touching;
			touching = now;
			// Only enter and exit are sent; no OnTriggerStay is sent while a pair keeps
			// overlapping, unlike Unity, which sends it every fixed step.
			foreach ((Collider a, Collider b) in now)
				if (!before.Contains((a, b))) { Send(a, b, "OnTriggerEnter"); Send(b, a, "OnTriggerEnter"); }
			foreach ((Collider a, Collider b) in before)
				if (!now.Contains((a, b)) && Alive(a) && Alive(b)) { Send(a, b, "OnTriggerExit"); Send(b, a, "OnTriggerExit"); }
		}

		static bool Alive(Collider c) => !c.destroyed && c.gameObject.activeInHierarchy && c.enabled;

		static void Send(Collider to, Collider other, string message)
		{
			if (!Alive(to) || !Alive(other)) return;
			foreach (Component c in to.gameObject.components.ToArray())
				if (c is MonoBehaviour m && m.isActiveAndEnabled) PlayerLoop.Call(m, message, other);
			Rigidbody rb = to.attachedRigidbody;
			if (rb != null && rb.gameObject != to.gameObject)
				foreach (Component c in rb.gameObject.components.ToArray())
					if (c is MonoBehaviour m && m.isActiveAndEnabled) PlayerLoop.Call(m, message, other);
		}

		// Shapes in world space: a segment with a radius (sphere: a point; capsule: its axis), or a box.
		struct Shape { public bool box; public Vector3 a, b, min, max; public float radius; }

		static Shape ShapeOf(Collider c)
		{
			Transform t = c.transform;
			Vector3 s = t.lossyScale, centre = t.TransformPoint(c.center);
			float scale = Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
			if (c is BoxCollider box)
			{
				Vector3 half = Vector3.Scale(box.size, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z))) * 0.5f;
				// The box stays axis-aligned in world space and ignores the transform's rotation,
				// unlike Unity, where a BoxCollider turns with its object.
				return new Shape { box = true, min = centre - half, max = centre + half };
			}
			if (c is CapsuleCollider cap)
			{
				Vector3 axis = cap.direction == 0 ? Vector3.right : cap.direction == 1 ? Vector3.up : Vector3.forward;
				float half = Math.Max(0f, cap.height * 0.5f - cap.radius) * scale;
				Vector3 dir = t.rotation * axis;
				return new Shape { a = centre - dir * half, b = centre + dir * half, radius = cap.radius * scale };
			}
			return new Shape { a = centre, b = centre, radius = ((SphereCollider)c).radius * scale };
		}

		static bool Overlap(Collider ca, Collider cb)
		{
			Shape a = ShapeOf(ca), b = ShapeOf(cb);
			if (a.box && b.box)
				return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;
			if (a.box) { Shape swap = a; a = b; b = swap; }
			float best = float.MaxValue;
			for (int i = 0; i <= 16; i++)
			{
				Vector3 p = Vector3.Lerp(a.a, a.b, i / 16f);
				best = Math.Min(best, b.box ? BoxDistance(p, b) : SegmentDistance(p, b.a, b.b) - b.radius);
			}
			return best <= a.radius;
		}

		static float BoxDistance(Vector3 p, Shape box)
		{
			Vector3 q = new Vector3(Mathf.Clamp(p.x, box.min.x, box.max.x), Mathf.Clamp(p.y, box.min.y, box.max.y), Mathf.Clamp(p.z, box.min.z, box.max.z));
			return Vector3.Distance(p, q);
		}

		static float SegmentDistance(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 ab = b - a;
			float t = ab.sqrMagnitude < 1e-8f ? 0 : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
			return Vector3.Distance(p, a + ab * t);
		}
	}
}
