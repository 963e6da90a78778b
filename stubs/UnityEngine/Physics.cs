// Stand-in for Unity's physics, kept plain: bodies move by their velocity (and gravity), mass is
// 1, colliders are axis-aligned boxes, and overlaps that begin or end send the trigger and
// collision messages. There is no solver: bodies pass through each other.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	public enum RigidbodyInterpolation { None, Interpolate }
	public enum RigidbodyConstraints { None }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		public RigidbodyInterpolation interpolation;

		/// <summary>With a mass of 1, a force and an acceleration change the velocity alike over the step.</summary>
		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			if (!isKinematic)
			{
				velocity += new Vector3(x, y, z) * Time.fixedDeltaTime;
			}
		}

		/// <summary>An impulse of the given size away from the point (upward from it) when the body is within the radius.</summary>
		public void AddExplosionForce(float force, Vector3 position, float radius)
		{
			Vector3 away = transform.position - position;
			if (!isKinematic && away.magnitude <= radius)
			{
				velocity += (away.magnitude > 0 ? away / away.magnitude : new Vector3(0, 1, 0)) * force;
			}
		}
	}

	public class Collider : Behaviour
	{
		public bool isTrigger;

		internal virtual Vector3 Min => transform.position;
		internal virtual Vector3 Max => transform.position;

		/// <summary>The body on this object or its nearest ancestor.</summary>
		internal Rigidbody body => GetComponentInParent<Rigidbody>();

		internal bool Takes => !destroyed && enabled && gameObject.activeInHierarchy;

		public Vector3 ClosestPointOnBounds(Vector3 point) => new Vector3(
			Mathf.Clamp(point.x, Min.x, Max.x), Mathf.Clamp(point.y, Min.y, Max.y), Mathf.Clamp(point.z, Min.z, Max.z));
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		internal override Vector3 Min => transform.position + transform.rotation * center - size / 2;
		internal override Vector3 Max => transform.position + transform.rotation * center + size / 2;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts;

		/// <summary>The other collider's body object, or its own object when it has no body.</summary>
		public GameObject gameObject => (collider.body ?? (Component)collider).gameObject;
	}

	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };

		/// <summary>The layer's number from the names the host set in Engine.Layers, or -1.</summary>
		public static int NameToLayer(string name) => System.Array.IndexOf(Engine.Layers, name);
	}

	public static class Physics
	{
		static readonly HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset()
		{
			ignored.Clear();
			touching.Clear();
		}

		public static void IgnoreLayerCollision(int layer1, int layer2)
		{
			ignored.Add((layer1, layer2));
			ignored.Add((layer2, layer1));
		}

		static List<Collider> Taking() => new List<Collider>(Object.FindObjectsOfType<Collider>()).FindAll(c => c.enabled);

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
			Taking().FindAll(c => (layerMask & (1 << c.gameObject.layer)) != 0 && Vector3.Distance(c.ClosestPointOnBounds(position), position) <= radius).ToArray();

		public static bool CheckSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask).Length > 0;

		static bool Overlap(Collider a, Collider b) =>
			a.Min.x < b.Max.x && b.Min.x < a.Max.x && a.Min.y < b.Max.y && b.Min.y < a.Max.y && a.Min.z < b.Max.z && b.Min.z < a.Max.z;

		static bool Moves(Rigidbody body) => body != null && !body.isKinematic;

		/// <summary>Moves the bodies, then sends the messages of the pairs that began or stopped overlapping.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
			{
				if (!body.isKinematic)
				{
					if (body.useGravity)
					{
						body.velocity.y -= 9.81f * dt;
					}
					body.transform.position += body.velocity * dt;
				}
			}

			List<Collider> colliders = Taking();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			List<(Collider, Collider)> began = new List<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++)
			{
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody bodyA = a.body, bodyB = b.body;
					bool paired = a.isTrigger || b.isTrigger ? bodyA != null || bodyB != null : Moves(bodyA) || Moves(bodyB);
					if (paired && (bodyA == null || bodyA != bodyB) && !ignored.Contains((a.gameObject.layer, b.gameObject.layer)) && Overlap(a, b))
					{
						(Collider, Collider) pair = a.id < b.id ? (a, b) : (b, a);
						now.Add(pair);
						if (!touching.Contains(pair))
						{
							began.Add(pair);
						}
					}
				}
			}

			HashSet<(Collider, Collider)> ended = touching;
			ended.ExceptWith(now);
			touching = now;
			foreach ((Collider a, Collider b) in began)
			{
				if (a.isTrigger || b.isTrigger)
				{
					Send(a, "OnTriggerEnter", b);
					Send(b, "OnTriggerEnter", a);
				}
				else
				{
					Send(a, "OnCollisionEnter", Hit(a, b));
					Send(b, "OnCollisionEnter", Hit(b, a));
				}
			}
			foreach ((Collider a, Collider b) in ended)
			{
				if ((a.isTrigger || b.isTrigger) && a.Takes && b.Takes)
				{
					Send(a, "OnTriggerExit", b);
					Send(b, "OnTriggerExit", a);
				}
			}
		}

		static Collision Hit(Collider self, Collider other)
		{
			Vector3 low = new Vector3(System.Math.Max(self.Min.x, other.Min.x), System.Math.Max(self.Min.y, other.Min.y), System.Math.Max(self.Min.z, other.Min.z));
			Vector3 high = new Vector3(System.Math.Min(self.Max.x, other.Max.x), System.Math.Min(self.Max.y, other.Max.y), System.Math.Min(self.Max.z, other.Max.z));
			Vector3 velocity = (self.body?.velocity ?? Vector3.zero) - (other.body?.velocity ?? Vector3.zero);
			return new Collision { collider = other, relativeVelocity = velocity, contacts = new[] { new ContactPoint { point = (low + high) / 2 } } };
		}

		/// <summary>To the collider's object and, when it is another, to its body's object.</summary>
		static void Send(Collider c, string message, object argument)
		{
			Rigidbody body = c.body;
			Engine.SendToObject(c.gameObject, message, argument);
			if (body != null && body.gameObject != c.gameObject)
			{
				Engine.SendToObject(body.gameObject, message, argument);
			}
		}
	}
}
