// Stand-in for the Unity engine's physics, plain: rigidbodies moved by velocity, gravity and drag;
// sphere and box overlap tests with trigger/collision messages and push-out; raycasts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }
	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class PhysicMaterial : Object
	{
		public PhysicMaterial() { }
		public PhysicMaterial(string name) { this.name = name; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float drag;
		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		public Vector3 centerOfMass;
		public Quaternion inertiaTensorRotation = Quaternion.identity;

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		/// <summary>
		/// WakeUp does nothing and IsSleeping always gives false, because bodies in this stub never
		/// sleep. In Unity a body that comes to rest falls asleep, and IsSleeping then gives true.
		/// </summary>
		public void WakeUp() { }
		public bool IsSleeping() { return false; }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(float x, float y, float z, ForceMode mode) { AddForce(new Vector3(x, y, z), mode); }
		/// <summary>
		/// The force changes velocity at once, so the new velocity can be read right after the
		/// call. Unity gathers forces and applies them in the next physics step, so velocity stays
		/// unchanged until then.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic) return;
			float dt = Time.fixedDeltaTime;
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: velocity += force * (dt / m); break;
				case ForceMode.Acceleration: velocity += force * dt; break;
				case ForceMode.Impulse: velocity += force / m; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}
		/// <summary>
		/// The position argument is ignored, so no torque results. Unity also turns the body when
		/// the point lies off its centre of mass.
		/// </summary>
		public void AddForceAtPosition(Vector3 force, Vector3 position) { AddForce(force, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { AddForce(force, mode); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, 0f, ForceMode.Force); }
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) { AddExplosionForce(explosionForce, explosionPosition, explosionRadius, upwardsModifier, ForceMode.Force); }
		/// <summary>
		/// upwardsModifier is ignored here. In Unity it shifts the apparent explosion point so that
		/// bodies are lifted.
		/// </summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
		{
			Vector3 d = position - explosionPosition;
			float dist = d.magnitude;
			if (explosionRadius > 0f && dist > explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			Vector3 dir = dist > 1E-05f ? d / dist : Vector3.up;
			AddForce(dir * explosionForce * falloff, mode);
		}
	}

	public class Collider : Component
	{
		internal bool enabledFlag = true;
		public bool enabled
		{
			get { return enabledFlag; }
			set { enabledFlag = value; }
		}
		public bool isTrigger;
		public PhysicMaterial material;
		public PhysicMaterial sharedMaterial { get { return material; } set { material = value; } }
		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parentTf)
				{
					Rigidbody rb = t.go.GetComponent<Rigidbody>();
					if (rb != null) return rb;
				}
				return null;
			}
		}
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			float d;
			Vector3 n;
			if (!Physics.RayShape(ray.origin, ray.direction, Physics.ShapeOf(this), out d, out n) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.origin + ray.direction * d, normal = n, distance = d, collider = this };
			return true;
		}
		internal virtual bool IsSphere { get { return false; } }
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override bool IsSphere { get { return true; } }
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return Vector3.one * radius * 2f; } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		internal override Vector3 LocalCenter { get { return center; } }
		/// <summary>
		/// The capsule is treated as a box of this size, with square ends and corners, while Unity
		/// collides against its rounded ends.
		/// </summary>
		internal override Vector3 LocalSize
		{
			get
			{
				Vector3 s = Vector3.one * radius * 2f;
				s[direction] = Mathf.Max(height, radius * 2f);
				return s;
			}
		}
	}

	/// <summary>
	/// sharedMesh is never read, and LocalSize stays the base Vector3.one, so this collider acts as
	/// a unit box scaled by its transform. Unity collides against the mesh itself.
	/// </summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
		public Rigidbody rigidbody { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
		public ContactPoint[] contacts { get; internal set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public struct Ray
	{
		Vector3 o, d;
		public Ray(Vector3 origin, Vector3 direction) { o = origin; d = direction.normalized; }
		public Vector3 origin { get { return o; } set { o = value; } }
		public Vector3 direction { get { return d; } set { d = value.normalized; } }
	}

	public struct LayerMask
	{
		int mask;
		// Built-in layers, then the game's own (from the numbers its code uses).
		static readonly string[] names = BuildNames();
		static string[] BuildNames()
		{
			string[] n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			n[8] = "Game"; n[16] = "Wall"; n[19] = "MovingObject";
			return n;
		}
		public int value { get { return mask; } set { mask = value; } }
		public static implicit operator int(LayerMask m) { return m.mask; }
		public static implicit operator LayerMask(int i) { return new LayerMask { mask = i }; }
		public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static int solverIterationCount = 6;
		public const int DefaultRaycastLayers = ~(1 << 2);
		public const int AllLayers = -1;

		static readonly HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		// pairs in contact after the last step (ordered by instance id), trigger or not
		static Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

		internal static void Reset()
		{
			gravity = new Vector3(0f, -9.81f, 0f);
			ignored.Clear();
			contacts.Clear();
		}

		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore)
		{
			if (ignore) { ignored.Add((a, b)); ignored.Add((b, a)); }
			else { ignored.Remove((a, b)); ignored.Remove((b, a)); }
		}

		internal struct Shape
		{
			public bool sphere;
			public Vector3 center;
			public float radius;
			public Vector3 half;
		}

		internal static Shape ShapeOf(Collider c)
		{
			Transform t = c.transform;
			Vector3 s = t.lossyScale;
			Shape sh = new Shape();
			sh.center = t.TransformPoint(c.LocalCenter);
			if (c.IsSphere)
			{
				sh.sphere = true;
				sh.radius = ((SphereCollider)c).radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
			else
			{
				Vector3 h = Vector3.Scale(c.LocalSize, s) * 0.5f;
				// the box turned with the object, as an axis-aligned box around it
				Quaternion q = t.rotation;
				Vector3 ax = q * new Vector3(h.x, 0f, 0f), ay = q * new Vector3(0f, h.y, 0f), az = q * new Vector3(0f, 0f, h.z);
				// Overlaps, push-out and rays therefore meet a rotated box over a larger volume
				// than in Unity, which tests the turned box itself.
				sh.half = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
					Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
					Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			}
			return sh;
		}

		// Overlap of a and b: normal pointing from b to a, and depth (> 0 when overlapping).
		static bool Overlap(Shape a, Shape b, out Vector3 normal, out float depth, out Vector3 point)
		{
			normal = Vector3.up; depth = 0f; point = a.center;
			if (a.sphere && b.sphere)
			{
				Vector3 d = a.center - b.center;
				float dist = d.magnitude;
				depth = a.radius + b.radius - dist;
				normal = dist > 1E-06f ? d / dist : Vector3.up;
				point = b.center + normal * b.radius;
				return depth > -1E-04f;
			}
			if (a.sphere != b.sphere)
			{
				Shape s = a.sphere ? a : b, box = a.sphere ? b : a;
				Vector3 rel = s.center - box.center;
				Vector3 q = new Vector3(Mathf.Clamp(rel.x, -box.half.x, box.half.x), Mathf.Clamp(rel.y, -box.half.y, box.half.y), Mathf.Clamp(rel.z, -box.half.z, box.half.z));
				Vector3 d = rel - q;
				float dist = d.magnitude;
				Vector3 n;
				if (dist > 1E-06f)
				{
					n = d / dist;
					depth = s.radius - dist;
				}
				else
				{
					// centre inside the box: out along the nearest face
					float bx = box.half.x - Mathf.Abs(rel.x), by = box.half.y - Mathf.Abs(rel.y), bz = box.half.z - Mathf.Abs(rel.z);
					if (bx <= by && bx <= bz) { n = new Vector3(Mathf.Sign(rel.x), 0f, 0f); depth = bx + s.radius; }
					else if (by <= bz) { n = new Vector3(0f, Mathf.Sign(rel.y), 0f); depth = by + s.radius; }
					else { n = new Vector3(0f, 0f, Mathf.Sign(rel.z)); depth = bz + s.radius; }
				}
				point = box.center + q;
				normal = a.sphere ? n : -n;
				return depth > -1E-04f;
			}
			Vector3 r = a.center - b.center;
			float ox = a.half.x + b.half.x - Mathf.Abs(r.x), oy = a.half.y + b.half.y - Mathf.Abs(r.y), oz = a.half.z + b.half.z - Mathf.Abs(r.z);
			if (ox < -1E-04f || oy < -1E-04f || oz < -1E-04f) return false;
			if (ox <= oy && ox <= oz) { normal = new Vector3(Mathf.Sign(r.x), 0f, 0f); depth = ox; }
			else if (oy <= oz) { normal = new Vector3(0f, Mathf.Sign(r.y), 0f); depth = oy; }
			else { normal = new Vector3(0f, 0f, Mathf.Sign(r.z)); depth = oz; }
			point = a.center - Vector3.Scale(normal, a.half);
			return true;
		}

		static bool Active(Collider c)
		{
			return !c.destroyed && c.enabledFlag && c.go.activeInHierarchy && c.go.IsLive;
		}

		// One fixed step: integrate bodies, then contacts and messages.
		internal static void Simulate(float dt)
		{
			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> bodies = new List<Rigidbody>();
			foreach (Component c in Runtime.live)
			{
				if (c.destroyed || !c.go.activeInHierarchy) continue;
				if (c is Collider col && col.enabledFlag) colliders.Add(col);
				else if (c is Rigidbody rb) bodies.Add(rb);
			}

			// angularVelocity and the freeze-rotation flags are never applied, so bodies never
			// turn here, unlike in Unity.
			foreach (Rigidbody rb in bodies)
			{
				if (rb.isKinematic) continue;
				Vector3 v = rb.velocity;
				if (rb.useGravity) v += gravity * dt;
				v *= Mathf.Max(0f, 1f - rb.drag * dt);
				if ((rb.constraints & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
				if ((rb.constraints & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
				if ((rb.constraints & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
				rb.velocity = v;
				if (v != Vector3.zero) rb.transform.position += v * dt;
			}

			// pairs with at least one collider on a rigidbody
			var now = new Dictionary<(Collider, Collider), bool>();
			var events = new List<(Collider a, Collider b, bool trigger, Vector3 normal, Vector3 point)>();
			Rigidbody[] owners = new Rigidbody[colliders.Count];
			Shape[] shapes = new Shape[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				owners[i] = colliders[i].attachedRigidbody;
				if (owners[i] == null) shapes[i] = ShapeOf(colliders[i]);    // static: fixed for this step
			}
			for (int i = 0; i < colliders.Count; i++)
			{
				if (owners[i] == null) continue;
				Shape sa = ShapeOf(colliders[i]);
				for (int j = 0; j < colliders.Count; j++)
				{
					if (i == j || (owners[j] != null && j < i)) continue;
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = owners[i], rbb = owners[j];
					if (ra == rbb) continue;
					if (ignored.Contains((a, b))) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					bool dynA = !ra.isKinematic, dynB = rbb != null && !rbb.isKinematic;
					if (!trigger && !dynA && !dynB) continue;
					Vector3 n, p; float depth;
					if (!Overlap(sa, rbb == null ? shapes[j] : ShapeOf(b), out n, out depth, out p)) continue;
					if (!trigger && depth > 0f)
					{
						// put the moving body back out of the solid one
						float shareA = dynA ? (dynB ? 0.5f : 1f) : 0f;
						if (shareA > 0f) { PushOut(ra, n, depth * shareA); sa = ShapeOf(a); }
						if (dynB) PushOut(rbb, -n, depth * (1f - shareA));
					}
					var key = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
					if (now.ContainsKey(key)) continue;
					now[key] = trigger;
					events.Add((key.Item1, key.Item2, trigger, key.Item1 == a ? n : -n, p));
				}
			}

			var before = contacts;
			contacts = now;
			foreach (var e in events)
			{
				// a pair whose collider turned trigger (or back) while touching starts anew
				bool was = before.TryGetValue((e.a, e.b), out bool wasTrigger) && wasTrigger == e.trigger;
				if (e.trigger)
				{
					string m = was ? "OnTriggerStay" : "OnTriggerEnter";
					SendPair(e.a, m, e.b);
					SendPair(e.b, m, e.a);
				}
				else
				{
					string m = was ? "OnCollisionStay" : "OnCollisionEnter";
					SendPair(e.a, m, MakeCollision(e.a, e.b, e.normal, e.point));
					SendPair(e.b, m, MakeCollision(e.b, e.a, -e.normal, e.point));
				}
			}
			foreach (var kv in before)
			{
				if (now.TryGetValue(kv.Key, out bool isTrigger) && isTrigger == kv.Value) continue;
				Collider a = kv.Key.Item1, b = kv.Key.Item2;
				if (kv.Value)
				{
					SendPair(a, "OnTriggerExit", b);
					SendPair(b, "OnTriggerExit", a);
				}
				else
				{
					SendPair(a, "OnCollisionExit", MakeCollision(a, b, Vector3.zero, Vector3.zero));
					SendPair(b, "OnCollisionExit", MakeCollision(b, a, Vector3.zero, Vector3.zero));
				}
			}
		}

		/// <summary>
		/// Only the velocity into the surface is cancelled, and physic materials play no part.
		/// Unity also applies bounciness and friction.
		/// </summary>
		static void PushOut(Rigidbody rb, Vector3 n, float depth)
		{
			rb.transform.position += n * depth;
			float vn = Vector3.Dot(rb.velocity, n);
			if (vn < 0f) rb.velocity -= n * vn;
		}

		static Collision MakeCollision(Collider self, Collider other, Vector3 normal, Vector3 point)
		{
			Rigidbody rs = self.attachedRigidbody, ro = other.attachedRigidbody;
			Vector3 vs = rs != null ? rs.velocity : Vector3.zero, vo = ro != null ? ro.velocity : Vector3.zero;
			return new Collision
			{
				collider = other,
				rigidbody = ro,
				relativeVelocity = vo - vs,
				contacts = new[] { new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other } }
			};
		}

		// A contact message goes to the collider's object and, if the collider is a child, to its rigidbody's object.
		static void SendPair(Collider self, string method, object arg)
		{
			if (self.destroyed || !self.go.activeInHierarchy) return;
			SendTo(self.go, method, arg);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && rb.go != self.go && !rb.destroyed) SendTo(rb.go, method, arg);
		}

		static void SendTo(GameObject go, string method, object arg)
		{
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed && c is MonoBehaviour mb && mb.awoken) Lifecycle.Call(c, method, arg);   // disabled behaviours get them too, as in Unity
		}

		// ---- raycasts ----

		internal static bool RayShape(Vector3 o, Vector3 d, Shape s, out float dist, out Vector3 normal)
		{
			dist = 0f; normal = -d;
			if (s.sphere)
			{
				Vector3 m = o - s.center;
				float b = Vector3.Dot(m, d), c = Vector3.Dot(m, m) - s.radius * s.radius;
				if (c > 0f && b > 0f) return false;
				float disc = b * b - c;
				if (disc < 0f) return false;
				dist = Mathf.Max(0f, -b - Mathf.Sqrt(disc));
				normal = (o + d * dist - s.center).normalized;
				return true;
			}
			float tmin = 0f, tmax = float.MaxValue;
			int axis = -1; float sign = 0f;
			Vector3 mn = s.center - s.half, mx = s.center + s.half;
			for (int i = 0; i < 3; i++)
			{
				if (Mathf.Abs(d[i]) < 1E-9f)
				{
					if (o[i] < mn[i] || o[i] > mx[i]) return false;
					continue;
				}
				float inv = 1f / d[i];
				float t1 = (mn[i] - o[i]) * inv, t2 = (mx[i] - o[i]) * inv;
				float sg = -1f;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sg = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = sg; }
				tmax = Mathf.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			dist = tmin;
			if (axis >= 0) { normal = Vector3.zero; normal[axis] = sign; }
			return true;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) { RaycastHit h; return Raycast(origin, direction, out h, distance, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { RaycastHit h; return Raycast(origin, direction, out h, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) { return Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray) { RaycastHit h; return Raycast(ray.origin, ray.direction, out h, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask); }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			bool found = false;
			float best = distance;
			foreach (Component c in Runtime.live)
			{
				if (!(c is Collider col) || !Active(col)) continue;
				if ((layerMask & (1 << col.go.layer)) == 0) continue;
				float t; Vector3 n;
				if (RayShape(origin, d, ShapeOf(col), out t, out n) && t <= best)
				{
					best = t;
					found = true;
					hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = col };
				}
			}
			return found;
		}
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			Vector3 d = direction.normalized;
			foreach (Component c in Runtime.live)
			{
				if (!(c is Collider col) || !Active(col)) continue;
				if ((layerMask & (1 << col.go.layer)) == 0) continue;
				float t; Vector3 n;
				if (RayShape(origin, d, ShapeOf(col), out t, out n) && t <= distance)
					hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = col });
			}
			return hits.ToArray();
		}
		public static RaycastHit[] RaycastAll(Ray ray) { return RaycastAll(ray.origin, ray.direction, Mathf.Infinity, DefaultRaycastLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, AllLayers); }
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			List<Collider> list = new List<Collider>();
			Shape s = new Shape { sphere = true, center = position, radius = radius };
			foreach (Component c in Runtime.live)
			{
				if (!(c is Collider col) || !Active(col)) continue;
				if ((layerMask & (1 << col.go.layer)) == 0) continue;
				Vector3 n, p; float depth;
				if (Overlap(s, ShapeOf(col), out n, out depth, out p) && depth >= 0f) list.Add(col);
			}
			return list.ToArray();
		}
	}
}
