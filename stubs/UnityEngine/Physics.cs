// Stand-in for the Unity engine's physics: ray casts against box colliders, and a plain
// Rigidbody step (velocity, gravity, one-step forces, spheres kept out of static boxes with contact friction).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public struct LayerMask
	{
		public int value;
		public static implicit operator int(LayerMask m) => m.value;
		public static implicit operator LayerMask(int v) => new LayerMask { value = v };
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform => collider ? collider.transform : null;
	}

	public class Collider : Component
	{
		public bool enabled = true, isTrigger;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center, size = new Vector3(1, 1, 1);
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
	}

	/// <summary>
	/// This joint only holds its two flags and links nothing; Unity's CharacterJoint constrains its
	/// body to a connected one.
	/// </summary>
	public class CharacterJoint : Component
	{
		public bool enablePreprocessing = true, enableProjection;
	}

	public class Rigidbody : Component
	{
		public float mass = 1;
		public bool isKinematic;
		/// <summary>
		/// angularVelocity is stored but never turns the body here, unlike Unity.
		/// </summary>
		public Vector3 velocity, angularVelocity, centerOfMass;
		Vector3 force;
		public void AddForce(Vector3 f) => force += f;
		/// <summary>
		/// The position is ignored here, so no torque results; Unity also turns the body when the
		/// point is off its center of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 f, Vector3 position) => force += f;

		// Moves a free body by its velocity under gravity; a force acts for one step. A kinematic body is
		// moved by its transform alone and keeps no velocity.
		internal void Step(Vector3 start)
		{
			if (isKinematic) { force = velocity = Vector3.zero; return; }
			velocity += force / mass * Time.fixedDeltaTime + Physics.gravity * Time.deltaTime;
			force = Vector3.zero;
			transform.position = start + velocity * Time.deltaTime;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		const float Friction = 0.6f;

		static IEnumerable<BoxCollider> Boxes() => Engine.Objects.Where(o => o.activeInHierarchy)
			.SelectMany(o => o.components.OfType<BoxCollider>()).Where(b => b.enabled);

		public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) =>
			Raycast(ray.origin, ray.direction, out hit, maxDistance, layerMask);

		/// <summary>
		/// Only enabled box colliders are tested here; Unity's rays also hit spheres and every
		/// other collider shape.
		/// </summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask)
		{
			hit = default(RaycastHit);
			hit.distance = float.MaxValue;
			direction = direction.normalized;
			foreach (BoxCollider box in Boxes().Where(b => (layerMask & (1 << b.gameObject.layer)) != 0))
			{
				Quaternion inv = Quaternion.Inverse(box.transform.rotation);
				Vector3 o = inv * (origin - Center(box)), d = inv * direction, h = box.size / 2;
				float near = float.MinValue, far = float.MaxValue;
				Vector3 normal = Vector3.zero;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++)
				{
					float oi = Get(o, i), di = Get(d, i), hi = Get(h, i);
					if (Math.Abs(di) < 1e-8f) { miss = Math.Abs(oi) > hi; continue; }
					float t1 = (-hi - oi) / di, t2 = (hi - oi) / di;
					if (Math.Min(t1, t2) > near) { near = Math.Min(t1, t2); normal = Axis(i, di > 0 ? -1 : 1); }
					far = Math.Min(far, Math.Max(t1, t2));
				}
				// A ray that starts inside a box does not hit it.
				if (miss || near > far || near < 0 || near > maxDistance || near >= hit.distance) continue;
				hit.distance = near;
				hit.point = origin + direction * near;
				hit.normal = box.transform.rotation * normal;
				hit.collider = box;
			}
			return hit.collider;
		}

		// The Rigidbody step: moves the free bodies, then keeps their spheres out of the static boxes.
		internal static void Step()
		{
			var bodies = Engine.Objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList();
			var starts = bodies.Select(b => b.transform.position).ToList();
			for (int i = 0; i < bodies.Count; i++) bodies[i].Step(starts[i]);
			// Only spheres on free bodies are kept out of boxes that have no Rigidbody; Unity also
			// collides bodies with each other and with other shapes.
			var statics = Boxes().Where(b => !b.isTrigger && !HasBody(b.transform)).ToList();
			foreach (Rigidbody body in bodies.Where(b => !b.isKinematic))
			{
				SphereCollider sphere = body.GetComponent<SphereCollider>();
				if (!sphere || !sphere.enabled) continue;
				foreach (BoxCollider box in statics)
				{
					Quaternion rot = box.transform.rotation;
					Vector3 p = Quaternion.Inverse(rot) * (body.transform.position + body.transform.rotation * sphere.center - Center(box));
					Vector3 h = box.size / 2, q = new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));
					Vector3 normal;
					float push;
					if (q == p)
					{
						int axis = Enumerable.Range(0, 3).OrderBy(i => Get(h, i) - Math.Abs(Get(p, i))).First();
						normal = Axis(axis, Get(p, axis) < 0 ? -1 : 1);
						push = Get(h, axis) - Math.Abs(Get(p, axis)) + sphere.radius;
					}
					else
					{
						float dist = (p - q).magnitude;
						if (dist >= sphere.radius) continue;
						normal = (p - q) / dist;
						push = sphere.radius - dist;
					}
					normal = rot * normal;
					body.transform.position += normal * push;
					float into = Vector3.Dot(body.velocity, normal);
					if (into >= 0) continue;
					body.velocity -= normal * into;
					// Coulomb friction at the contact: the push-out's impulse slows what is left, the sliding velocity.
					float slip = body.velocity.magnitude;
					if (slip > 0) body.velocity -= body.velocity * Math.Min(1, Friction * -into / slip);
				}
			}
		}

		static bool HasBody(Transform t) => t && (t.GetComponent<Rigidbody>() != null || HasBody(t.parent));
		static Vector3 Center(BoxCollider box) => box.transform.position + box.transform.rotation * box.center;
		static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;
		static Vector3 Axis(int i, float sign) => new Vector3(i == 0 ? sign : 0, i == 1 ? sign : 0, i == 2 ? sign : 0);
	}
}
