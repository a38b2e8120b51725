// Stand-in for the Unity engine's physics, kept plain: rigidbodies move by their velocity with no
// gravity and no collision response, box colliders are axis-aligned (rotation ignored), rays hit
// solid colliders, and triggers report the rigidbodies that enter them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;

		/// <summary>
		/// Mass and mode are ignored and the force goes straight into velocity, unlike Unity, where
		/// ForceMode.Force and Impulse divide by mass.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
	}

	public class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		/// <summary>The rigidbody of the collider's object or of a parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (var t = transform; t != null; t = t.parent)
					if (t.GetComponent(typeof(Rigidbody)) is Rigidbody r) return r;
				return null;
			}
		}

		internal virtual (Vector3 min, Vector3 max) Bounds => (transform.position, transform.position);
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		internal override (Vector3 min, Vector3 max) Bounds
		{
			get
			{
				var s = transform.lossyScale;
				var middle = transform.position + Vector3.Scale(s, center);
				var half = Vector3.Scale(s, size) / 2;
				half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
				return (middle - half, middle + half);
			}
		}
	}

	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~(1 << 2);
		static HashSet<(Collider trigger, Collider other)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() => touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders() => Engine.LiveObjects().Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList();

		/// <summary>A fixed step: bodies move, then triggers hear of the rigidbodies that newly overlap them.</summary>
		internal static void Step()
		{
			foreach (var body in Engine.LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Rigidbody>().ToList())
				body.transform.position += body.velocity * Time.fixedDeltaTime;
			var colliders = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			foreach (var trigger in colliders.Where(c => c.isTrigger))
				foreach (var other in colliders)
				{
					var body = other.attachedRigidbody;
					// A pair counts only when the other collider has a rigidbody; Unity also
					// reports it when only the trigger has one.
					if (other == trigger || !body || body == trigger.attachedRigidbody || !Overlap(trigger.Bounds, other.Bounds)) continue;
					now.Add((trigger, other));
					// Only the trigger's object hears OnTriggerEnter, and there is no Stay or Exit
					// message, unlike Unity, which tells both objects and sends all three.
					if (!touching.Contains((trigger, other)))
						trigger.gameObject.SendMessage("OnTriggerEnter", other, SendMessageOptions.DontRequireReceiver);
				}
			touching = now;
		}

		static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
			a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y && a.min.z <= b.max.z && b.min.z <= a.max.z;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) =>
			Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);

		/// <summary>The nearest solid collider on the mask's layers; one the ray starts inside is ignored.</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default;
			var d = direction.normalized;
			float best = maxDistance;
			bool found = false;
			foreach (var c in Colliders())
			{
				if (c.isTrigger || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				var (min, max) = c.Bounds;
				float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
				int axis = -1;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float o = Get(origin, i), v = Get(d, i), lo = Get(min, i), hi = Get(max, i);
					if (Math.Abs(v) < 1e-9f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / v, t2 = (hi - o) / v;
					if (t1 > t2) (t1, t2) = (t2, t1);
					if (t1 > enter) { enter = t1; axis = i; }
					exit = Math.Min(exit, t2);
				}
				if (miss || axis < 0 || enter < 0 || enter > exit || enter > best) continue;
				best = enter;
				found = true;
				var normal = Vector3.zero;
				Set(ref normal, axis, Get(d, axis) > 0 ? -1 : 1);
				hitInfo = new RaycastHit { point = origin + d * enter, normal = normal, distance = enter, collider = c };
			}
			return found;
		}

		static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
		static void Set(ref Vector3 v, int i, float value) { if (i == 0) v.x = value; else if (i == 1) v.y = value; else v.z = value; }
	}
}
