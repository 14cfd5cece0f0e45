// Stand-in for the engine's physics (Physics, RaycastHit, Rigidbody, colliders, joints, Collision):
// written from the game's calls. There is no simulation: rigidbodies and joints only store their
// values and forces are ignored. Raycasts test the ray against the world axis-aligned box of each
// enabled collider on an active object whose layer is in the mask, and report the nearest hit; a ray
// that starts inside a box does not hit it. Collision and ContactPoint are settable so a host can
// raise OnCollisionEnter.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, -1);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}

		// Nearest hit within distance along direction (its length does not matter).
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
			{
				Collider c = o as Collider;
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				RaycastHit hit;
				if (c.HitTest(origin, direction, distance, out hit) && (!found || hit.distance < hitInfo.distance))
				{
					hitInfo = hit;
					found = true;
				}
			}
			return found;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }

		public Vector3 normal { get; internal set; }

		public float distance { get; internal set; }

		public Collider collider { get; internal set; }

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.FindRigidbody() : null; }
		}

		// The hit rigidbody's transform, or the collider's.
		public Transform transform
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null) return body.transform;
				return collider != null ? collider.transform : null;
			}
		}

		// Mesh details of the hit: not computed (the hit is on a box), so 0.
		public Vector2 textureCoord { get; internal set; }

		public Vector2 textureCoord2 { get; internal set; }

		public Vector3 barycentricCoordinate { get; internal set; }

		public int triangleIndex { get; internal set; }
	}

	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionZ = 8,
		FreezeRotation = 112,
	}

	public enum RigidbodyInterpolation
	{
		None,
		Extrapolate,
	}

	// Stored values only; forces do nothing.
	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }

		public Vector3 angularVelocity { get; set; }

		public float mass { get; set; } = 1f;

		public float drag { get; set; }

		public float angularDrag { get; set; } = 0.05f;

		public bool isKinematic { get; set; }

		public bool useGravity { get; set; } = true;

		public bool detectCollisions { get; set; } = true;

		public RigidbodyConstraints constraints { get; set; }

		public RigidbodyInterpolation interpolation { get; set; }

		public Vector3 centerOfMass { get; set; }

		public void AddForce(Vector3 force)
		{
		}

		public void AddRelativeForce(Vector3 force)
		{
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position)
		{
		}

		public void AddTorque(Vector3 torque)
		{
		}

		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius)
		{
		}

		public void WakeUp()
		{
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		public bool isTrigger { get; set; }

		// The shape's box in the object's local space.
		internal virtual Bounds LocalBounds()
		{
			return new Bounds(Vector3.zero, Vector3.one);
		}

		// World axis-aligned box around the local box's corners as placed by the transform.
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBounds();
				Transform t = transform;
				if (t == null) return local;
				Vector3 lo = local.min, hi = local.max;
				Bounds world = new Bounds(t.TransformPoint(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return world;
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			Vector3 lo = b.min, hi = b.max;
			return new Vector3(Math.Min(Math.Max(position.x, lo.x), hi.x), Math.Min(Math.Max(position.y, lo.y), hi.y), Math.Min(Math.Max(position.z, lo.z), hi.z));
		}

		// This collider only, whatever its layer.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = default(RaycastHit);
			return enabled && HitTest(ray.origin, ray.direction, distance, out hitInfo);
		}

		internal bool HitTest(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
		{
			hit = default(RaycastHit);
			if (direction.sqrMagnitude == 0f) return false;
			Ray ray = new Ray(origin, direction);
			Bounds b = bounds;
			float d;
			if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > maxDistance) return false;
			Vector3 p = ray.GetPoint(d);
			hit.point = p;
			hit.distance = d;
			hit.normal = FaceNormal(b, p, ray.direction);
			hit.collider = this;
			return true;
		}

		// Outward normal of the box face the point lies on: the axis where it is furthest out
		// relative to the half size (a flat axis wins), facing against the ray for a flat box.
		static Vector3 FaceNormal(Bounds b, Vector3 p, Vector3 dir)
		{
			Vector3 c = b.center, e = b.extents;
			float[] off = { p.x - c.x, p.y - c.y, p.z - c.z };
			float[] ext = { e.x, e.y, e.z };
			float[] dv = { dir.x, dir.y, dir.z };
			int axis = 0;
			float best = -1f;
			for (int i = 0; i < 3; i++)
			{
				float r = ext[i] > 1e-6f ? Math.Abs(off[i]) / ext[i] : float.PositiveInfinity;
				if (r > best)
				{
					best = r;
					axis = i;
				}
			}
			float s = ext[axis] > 1e-6f && off[axis] != 0f ? Math.Sign(off[axis]) : -Math.Sign(dv[axis]);
			return new Vector3(axis == 0 ? s : 0f, axis == 1 ? s : 0f, axis == 2 ? s : 0f);
		}

		// The rigidbody on this object or the nearest parent.
		internal Rigidbody FindRigidbody()
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Rigidbody body = t.GetComponent<Rigidbody>();
				if (body != null) return body;
			}
			return null;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }

		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds()
		{
			return new Bounds(center, size);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		internal override Bounds LocalBounds()
		{
			return new Bounds(center, Vector3.one * (2f * radius));
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }

		public float radius { get; set; } = 0.5f;

		public float height { get; set; } = 2f;

		// Axis of the height: 0 = x, 1 = y, 2 = z.
		public int direction { get; set; } = 1;

		internal override Bounds LocalBounds()
		{
			float w = 2f * radius, h = Math.Max(Math.Abs(height), w);
			return new Bounds(center, new Vector3(direction == 0 ? h : w, direction == 1 ? h : w, direction == 2 ? h : w));
		}
	}

	// Hit as the box of its mesh (a unit box without a mesh).
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		internal override Bounds LocalBounds()
		{
			return sharedMesh != null ? sharedMesh.bounds : base.LocalBounds();
		}
	}

	public struct JointMotor
	{
		public float targetVelocity { get; set; }
	}

	public struct JointLimits
	{
		public float max { get; set; }
	}

	// Joints only store their settings.
	public class Joint : Component
	{
		public Rigidbody connectedBody { get; set; }

		public Vector3 anchor { get; set; }

		public float breakForce { get; set; } = float.PositiveInfinity;
	}

	public class HingeJoint : Joint
	{
		public JointLimits limits { get; set; }

		public JointMotor motor { get; set; }

		public bool useMotor { get; set; }

		public bool useSpring { get; set; }
	}

	public class SpringJoint : Joint
	{
		public float spring { get; set; }

		public float damper { get; set; }

		public float minDistance { get; set; }

		public float maxDistance { get; set; }
	}

	public class FixedJoint : Joint
	{
	}

	public struct ContactPoint
	{
		public Vector3 normal { get; set; }
	}

	// What OnCollisionEnter receives: the other object's collider, contacts and relative velocity.
	public class Collision
	{
		public Collider collider { get; set; }

		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];

		public Vector3 relativeVelocity { get; set; }

		public GameObject gameObject
		{
			get { return collider != null ? collider.gameObject : null; }
		}

		public Transform transform
		{
			get { return collider != null ? collider.transform : null; }
		}
	}
}
