// Stand-in for the game engine's physics (namespace UnityEngine). Plain: bodies move and turn by
// their velocities and are slowed by their drags; colliders are axis-aligned boxes that report the
// contacts they begin, with no gravity and no collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// ForceMode here has only Force and VelocityChange, where Unity also has Acceleration and
	/// Impulse. Every collider, sphere and capsule included, is an axis-aligned box around its
	/// transform's position that ignores rotation and scale. Overlapping bodies pass through each
	/// other here, unlike Unity, which uses each collider's own shape and pushes bodies apart.
	/// </summary>
	public enum ForceMode { Force, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		/// <summary>Radians a second about the axis it points along.</summary>
		public Vector3 angularVelocity;
		public float mass = 1;
		public float drag;
		public float angularDrag;
		public bool isKinematic;
		/// <summary>
		/// In this stub, gravity is never applied, whatever this is set to, unlike Unity, which
		/// pulls such bodies downward each step.
		/// </summary>
		public bool useGravity = true;

		/// <summary>A force acts for one physics step; a velocity change acts at once.</summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				velocity += mode == ForceMode.Force ? force * (Time.deltaTime / mass) : force;
			}
		}

		/// <summary>Pushes away from the position, less with distance and none beyond the radius; upwards adds lift.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
		{
			Vector3 away = transform.position - explosionPosition;
			if (away.magnitude <= explosionRadius)
			{
				AddForce((away.normalized + Vector3.up * upwardsModifier).normalized * explosionForce * (1 - away.magnitude / explosionRadius));
			}
		}

		internal void Step()
		{
			float dt = Time.deltaTime;
			transform.position += velocity * dt;
			if (angularVelocity.magnitude > 0)
			{
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * 180 / (float)Math.PI, angularVelocity) * transform.rotation;
			}
			velocity *= Math.Max(0, 1 - drag * dt);
			angularVelocity *= Math.Max(0, 1 - angularDrag * dt);
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal virtual Vector3 HalfSize => Vector3.zero;
		internal Vector3 Min => transform.position - HalfSize;
		internal Vector3 Max => transform.position + HalfSize;

		/// <summary>Distance from a point to this box; zero inside.</summary>
		internal float Gap(Vector3 point)
		{
			Vector3 outside = Vector3.zero, min = Min, max = Max;
			for (int i = 0; i < 3; i++)
			{
				outside[i] = Math.Max(0, Math.Max(min[i] - point[i], point[i] - max[i]));
			}
			return outside.magnitude;
		}

		internal bool Overlaps(Collider other)
		{
			Vector3 min = Min, max = Max, otherMin = other.Min, otherMax = other.Max;
			for (int i = 0; i < 3; i++)
			{
				if (min[i] >= otherMax[i] || otherMin[i] >= max[i])
				{
					return false;
				}
			}
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Vector3 HalfSize => size / 2;
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override Vector3 HalfSize => new Vector3(radius, radius, radius);
	}

	public class CapsuleCollider : Collider
	{
		public float radius = 0.5f;
		public float height = 2;

		internal override Vector3 HalfSize => new Vector3(radius, height / 2, radius);
	}

	public struct Ray
	{
		public Vector3 origin, direction;

		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		/// <summary>The outward normal of the face that the ray entered.</summary>
		public Vector3 normal;
	}

	public class Collision
	{
		public Vector3 relativeVelocity;
	}

	public static class Physics
	{
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		static List<Collider> Colliders() => Engine.objects.Where(g => g.activeInHierarchy)
			.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

		/// <summary>The nearest collider along the ray, skipping any that holds the ray's start.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = new RaycastHit();
			float nearest = float.MaxValue;
			foreach (Collider c in Colliders().Where(c => c.Gap(ray.origin) > 0))
			{
				Vector3 min = c.Min, max = c.Max;
				float enter = 0, exit = float.MaxValue;
				int face = -1;
				for (int i = 0; i < 3; i++)
				{
					if (ray.direction[i] == 0)
					{
						if (ray.origin[i] < min[i] || ray.origin[i] > max[i])
						{
							exit = -1;
						}
						continue;
					}
					float a = (min[i] - ray.origin[i]) / ray.direction[i];
					float b = (max[i] - ray.origin[i]) / ray.direction[i];
					if (Math.Min(a, b) > enter)
					{
						enter = Math.Min(a, b);
						face = i;
					}
					exit = Math.Min(exit, Math.Max(a, b));
				}
				if (face < 0 || enter > exit || enter >= nearest)
				{
					continue;
				}
				nearest = enter;
				Vector3 normal = Vector3.zero;
				normal[face] = -Math.Sign(ray.direction[face]);
				hitInfo = new RaycastHit { collider = c, point = ray.origin + ray.direction * enter, normal = normal };
			}
			return hitInfo.collider != null;
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) =>
			Colliders().Any(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.Gap(position) <= radius);

		public static Collider[] OverlapSphere(Vector3 position, float radius) =>
			Colliders().Where(c => c.Gap(position) <= radius).ToArray();

		/// <summary>Moves the bodies, then tells both sides of each contact that has begun.</summary>
		internal static void Step()
		{
			foreach (GameObject g in Engine.objects.Where(g => g.activeInHierarchy).ToList())
			{
				Rigidbody body = g.GetComponent<Rigidbody>();
				if (body != null && !body.isKinematic)
				{
					body.Step();
				}
			}
			List<Collider> colliders = Colliders();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody bodyA = a.GetComponent<Rigidbody>(), bodyB = b.GetComponent<Rigidbody>();
					if ((bodyA == null && bodyB == null) || !a.Overlaps(b) || !now.Add((a, b)) || touching.Contains((a, b)))
					{
						continue;
					}
					if (a.isTrigger || b.isTrigger)
					{
						// Only enter messages are sent here, unlike Unity, which also sends stay
						// and exit messages for triggers and collisions.
						a.gameObject.Send("OnTriggerEnter", b);
						b.gameObject.Send("OnTriggerEnter", a);
						continue;
					}
					Vector3 relative = (bodyA?.velocity ?? Vector3.zero) - (bodyB?.velocity ?? Vector3.zero);
					a.gameObject.Send("OnCollisionEnter", new Collision { relativeVelocity = relative });
					b.gameObject.Send("OnCollisionEnter", new Collision { relativeVelocity = -relative });
				}
			}
			touching = now;
		}
	}
}
