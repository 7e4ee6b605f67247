// Stand-in for the Unity engine's physics (Collider, BoxCollider, Rigidbody, Physics, ForceMode,
// Collision, Collision2D): box colliders for rays and overlaps, and rigidbodies that fall under
// gravity until they land on a collider below, then sleep.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Acceleration }

	public class Collision
	{
	}

	public class Collision2D
	{
		public Vector2 relativeVelocity;
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public virtual Bounds bounds { get { return Physics.WorldBounds(transform, Vector3.zero, Vector3.one); } }
		/// <summary>
		/// In this stub, a collider that is not a box is never hit by a ray, unlike Unity, which
		/// tests each collider against its own shape.
		/// </summary>
		internal virtual bool Raycast(Ray ray, out float distance) { distance = 0f; return false; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return Physics.WorldBounds(transform, center, size); } }

		/// <summary>The slab test in the box's own space.</summary>
		internal override bool Raycast(Ray ray, out float distance)
		{
			Vector3 o = transform.InverseTransformPoint(ray.origin) - center;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float near = float.NegativeInfinity, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { size.x / 2, size.y / 2, size.z / 2 };
			distance = 0f;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(ds[i]) < 1e-8f)
				{
					if (Math.Abs(os[i]) > hs[i]) return false;
					continue;
				}
				float a = (-hs[i] - os[i]) / ds[i], b = (hs[i] - os[i]) / ds[i];
				near = Math.Max(near, Math.Min(a, b));
				far = Math.Min(far, Math.Max(a, b));
			}
			if (near > far || far < 0f) return false;
			distance = Math.Max(near, 0f);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool useGravity = true;
		[NonSerialized] bool sleeping;
		[NonSerialized] Vector3 acceleration;

		public bool IsSleeping() { return sleeping; }
		public void WakeUp() { sleeping = false; }
		public void Sleep() { sleeping = true; velocity = Vector3.zero; }
		/// <summary>
		/// The mode is ignored and the vector is added as an acceleration for the next step only.
		/// Unity also has Force, Impulse and VelocityChange modes, which use mass or change
		/// velocity at once.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			sleeping = false;
			acceleration += force;
		}

		bool IsWithin(Transform t)
		{
			for (; t != null; t = t.parent) if (t == transform) return true;
			return false;
		}

		internal void Step(float dt)
		{
			if (sleeping) return;
			velocity += ((useGravity ? Physics.gravity : Vector3.zero) + acceleration) * dt;
			acceleration = Vector3.zero;
			transform.position += velocity * dt;
			Collider own = GetComponent<Collider>();
			if (own == null || own.isTrigger || velocity.y > 0f) return;
			foreach (Collider other in Physics.Solid())
			{
				if (IsWithin(other.transform) || !other.bounds.Intersects(own.bounds)) continue;
				transform.position += new Vector3(0f, other.bounds.max.y - own.bounds.min.y, 0f);
				Sleep();
				gameObject.SendMessage("OnCollisionEnter", new Collision());
				return;
			}
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		internal static Bounds WorldBounds(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
			for (int i = 0; i < 8; i++)
			{
				Vector3 corner = center + Vector3.Scale(new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f), size);
				Vector3 w = t.TransformPoint(corner);
				min = new Vector3(Math.Min(min.x, w.x), Math.Min(min.y, w.y), Math.Min(min.z, w.z));
				max = new Vector3(Math.Max(max.x, w.x), Math.Max(max.y, w.y), Math.Max(max.z, w.z));
			}
			return new Bounds((min + max) * 0.5f, max - min);
		}

		static IEnumerable<Collider> Live()
		{
			foreach (Collider c in Object.FindObjectsOfType<Collider>()) if (c.enabled) yield return c;
		}
		internal static IEnumerable<Collider> Solid()
		{
			foreach (Collider c in Live()) if (!c.isTrigger) yield return c;
		}

		/// <summary>The nearest enabled collider of an active object along the ray.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
		{
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Collider c in Live())
			{
				float d;
				if (c.Raycast(ray, out d) && d <= maxDistance && (!any || d < hitInfo.distance))
				{
					hitInfo = new RaycastHit { collider = c, distance = d };
					any = true;
				}
			}
			return any;
		}

		/// <summary>One fixed step: rigidbodies move, then triggers hear of what overlaps them.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(dt);
			List<Collider> all = new List<Collider>(Live());
			// Here only the trigger receives OnTriggerStay, and no rigidbody is needed. Unity
			// sends it to both objects, and only when one of them has a rigidbody.
			foreach (Collider trigger in all)
			{
				if (!trigger.isTrigger) continue;
				foreach (Collider other in all)
					if (other.gameObject != trigger.gameObject && other.bounds.Intersects(trigger.bounds))
						trigger.gameObject.SendMessage("OnTriggerStay", other);
			}
		}
	}
}
