// Stand-in for the game engine's physics (see README.md): bodies moved by forces and drag, sphere
// and box colliders, trigger and collision messages, overlap, ray and sweep queries. No gravity:
// nothing in the game sets it. Plain, written from the scripts' calls; not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public bool isKinematic;
		public bool detectCollisions = true;
		public bool freezeRotation;
		public CollisionDetectionMode collisionDetectionMode;
		[NonSerialized] internal Vector3 acceleration, angularAcceleration;

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			switch (mode) {
				case ForceMode.Force: acceleration += force / mass; break;
				case ForceMode.Acceleration: acceleration += force; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
			}
		}
		public void AddRelativeForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			AddForce(transform.rotation * force, mode);
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			if (isKinematic)
				return;
			torque = transform.rotation * torque;
			// Force and Impulse divide the torque by mass in this stub, where Unity divides it by
			// the body's inertia tensor.
			switch (mode) {
				case ForceMode.Force: angularAcceleration += torque / mass; break;
				case ForceMode.Acceleration: angularAcceleration += torque; break;
				case ForceMode.Impulse: angularVelocity += torque / mass; break;
				case ForceMode.VelocityChange: angularVelocity += torque; break;
			}
		}

		/// <summary>The nearest non-trigger collider of another body that this body's colliders would
		/// touch moving that far along direction.</summary>
		public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider own in Physics.Live())
				if (own.attachedRigidbody == this && !own.isTrigger)
					foreach (Collider other in Physics.Live()) {
						if (other.isTrigger || other.attachedRigidbody == this)
							continue;
						RaycastHit hit;
						// Each of this body's colliders is swept as a sphere of its Reach around
						// its Center. That is exact for a sphere, but a box sweeps as its
						// enclosing sphere and can report hits its true shape would miss, unlike
						// Unity, which sweeps the collider's real shape.
						if (other.Cast(new Ray(own.Center, direction), own.Reach, out hit, distance)
							&& (!found || hit.distance < hitInfo.distance)) {
							hitInfo = hit;
							found = true;
						}
					}
			return found;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) {
				// A kinematic body is at rest for the physics: it keeps no speed for when it is freed.
				velocity = angularVelocity = acceleration = angularAcceleration = Vector3.zero;
				return;
			}
			velocity += acceleration * dt;
			velocity *= Mathf.Max(0, 1 - drag * dt);
			transform.position += velocity * dt;
			angularVelocity += angularAcceleration * dt;
			angularVelocity *= Mathf.Max(0, 1 - angularDrag * dt);
			if (!freezeRotation && angularVelocity != Vector3.zero)
				transform.rotation = Quaternion.AngleAxis(angularVelocity.magnitude * dt * Mathf.Rad2Deg, angularVelocity) * transform.rotation;
			acceleration = angularAcceleration = Vector3.zero;
		}
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public bool enabled = true;

		/// <summary>The Rigidbody on its own object or on the nearest parent.</summary>
		public Rigidbody attachedRigidbody
		{
			get {
				for (Transform t = transform; t != null; t = t.parent) {
					Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
					if (body != null)
						return body;
				}
				return null;
			}
		}

		/// <summary>
		/// The collider is always centred on its object's position in this stub, while Unity's
		/// colliders add their own center offset to it.
		/// </summary>
		internal Vector3 Center { get { return transform.position; } }
		/// <summary>The radius of a sphere around Center holding the collider.</summary>
		internal abstract float Reach { get; }
		public abstract Bounds bounds { get; }
		/// <summary>Point of this collider nearest to p, and whether p is inside it.</summary>
		internal abstract Vector3 Closest(Vector3 p, out bool inside);
		/// <summary>The first point where a sphere of that radius moving along the ray touches it; none when
		/// it starts inside, as the engine's casts miss what they start in.</summary>
		internal abstract bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Cast(ray, 0, out hitInfo, maxDistance);
		}

		internal RaycastHit Hit(Ray ray, float distance, Vector3 normal, float radius)
		{
			RaycastHit hit = new RaycastHit();
			hit.distance = distance;
			hit.normal = normal;
			hit.point = ray.origin + ray.direction * distance - normal * radius;
			hit.collider = this;
			return hit;
		}
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get {
				Vector3 s = transform.lossyScale;
				return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
		internal override float Reach { get { return WorldRadius; } }
		public override Bounds bounds { get { float r = WorldRadius; return new Bounds(Center, new Vector3(r, r, r) * 2); } }

		internal override Vector3 Closest(Vector3 p, out bool inside)
		{
			Vector3 d = p - Center;
			float r = WorldRadius;
			inside = d.sqrMagnitude <= r * r;
			return inside ? p : Center + d.normalized * r;
		}

		internal override bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			float r = WorldRadius + radius;
			Vector3 oc = ray.origin - Center;
			float b = Vector3.Dot(oc, ray.direction);
			float c = oc.sqrMagnitude - r * r;
			if (c <= 0 || b > 0)
				return false;
			float disc = b * b - c;
			if (disc < 0)
				return false;
			float t = Mathf.Max(0, -b - Mathf.Sqrt(disc));
			if (t > maxDistance)
				return false;
			Vector3 at = ray.origin + ray.direction * t;
			hit = Hit(ray, t, (at - Center).normalized, radius);
			return true;
		}
	}

	/// <summary>Axis-aligned in the world, centred on its object, scaled by its lossyScale.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 Extents
		{
			get {
				Vector3 s = transform.lossyScale;
				return new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) * 0.5f;
			}
		}
		internal override float Reach { get { return Extents.magnitude; } }
		public override Bounds bounds { get { return new Bounds(Center, Extents * 2); } }

		internal override Vector3 Closest(Vector3 p, out bool inside)
		{
			Vector3 min = Center - Extents, max = Center + Extents;
			Vector3 q = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
			inside = q == p;
			return q;
		}

		internal override bool Cast(Ray ray, float radius, out RaycastHit hit, float maxDistance)
		{
			hit = new RaycastHit();
			Vector3 e = Extents + new Vector3(radius, radius, radius);
			Vector3 min = Center - e, max = Center + e;
			float tNear = 0, tFar = maxDistance;
			Vector3 normal = Vector3.zero;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int i = 0; i < 3; i++) {
				if (Math.Abs(d[i]) < 1e-8f) {
					if (o[i] < lo[i] || o[i] > hi[i])
						return false;
					continue;
				}
				float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
				float sign = -1;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1; }
				if (t1 > tNear) {
					tNear = t1;
					normal = Vector3.zero;
					if (i == 0) normal.x = sign; else if (i == 1) normal.y = sign; else normal.z = sign;
				}
				tFar = Mathf.Min(tFar, t2);
				if (tNear > tFar)
					return false;
			}
			if (normal == Vector3.zero)
				return false;
			hit = Hit(ray, tNear, normal, radius);
			return true;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		/// <summary>Points out of the other collider, towards the one receiving the message.</summary>
		public Vector3 normal;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public ContactPoint[] contacts;
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public Vector3 normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
	}

	public static class Physics
	{
		enum Kind { Trigger, Collision }
		static Dictionary<(int, int), (Collider, Collider, Kind)> touching = new Dictionary<(int, int), (Collider, Collider, Kind)>();

		internal static void Clear() { touching.Clear(); }

		internal static List<Collider> Live()
		{
			List<Collider> list = new List<Collider>();
			foreach (GameObject go in Scene.Objects())
				if (go.active)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled && !c.destroyed)
							list.Add((Collider)c);
			return list;
		}

		/// <summary>The colliders touching the sphere.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Live()) {
				bool inside;
				if ((c.Closest(position, out inside) - position).sqrMagnitude <= radius * radius)
					found.Add(c);
			}
			return found.ToArray();
		}

		/// <summary>Whether a and b overlap; normal points from b towards a.</summary>
		static bool Overlap(Collider a, Collider b, out Vector3 point, out Vector3 normal, out float depth)
		{
			point = normal = Vector3.zero;
			depth = 0;
			float reach = a.Reach + b.Reach;
			if ((a.Center - b.Center).sqrMagnitude > reach * reach)
				return false;
			SphereCollider sa = a as SphereCollider, sb = b as SphereCollider;
			if (sa != null && sb != null) {
				Vector3 d = a.Center - b.Center;
				float dist = d.magnitude;
				normal = dist > 1e-5f ? d / dist : Vector3.up;
				depth = sa.WorldRadius + sb.WorldRadius - dist;
				point = b.Center + normal * sb.WorldRadius;
				return depth > 0;
			}
			if (sa != null || sb != null) {
				bool flip = sa == null;
				SphereCollider s = flip ? sb : sa;
				BoxCollider box = (BoxCollider)(flip ? a : b);
				bool inside;
				Vector3 q = box.Closest(s.Center, out inside);
				Vector3 d = s.Center - q;
				if (inside) {
					normal = BoxFace(box, s.Center, out depth);
					depth += s.WorldRadius;
				} else {
					float dist = d.magnitude;
					if (dist >= s.WorldRadius)
						return false;
					normal = d / dist;
					depth = s.WorldRadius - dist;
				}
				point = q;
				if (flip)
					normal = -normal;
				return true;
			}
			BoxCollider ba = (BoxCollider)a, bb = (BoxCollider)b;
			Vector3 ea = ba.Extents, eb = bb.Extents, c = a.Center - b.Center;
			float px = ea.x + eb.x - Math.Abs(c.x), py = ea.y + eb.y - Math.Abs(c.y), pz = ea.z + eb.z - Math.Abs(c.z);
			if (px <= 0 || py <= 0 || pz <= 0)
				return false;
			if (px <= py && px <= pz) { depth = px; normal = new Vector3(c.x < 0 ? -1 : 1, 0, 0); }
			else if (py <= pz) { depth = py; normal = new Vector3(0, c.y < 0 ? -1 : 1, 0); }
			else { depth = pz; normal = new Vector3(0, 0, c.z < 0 ? -1 : 1); }
			Vector3 lo = new Vector3(Mathf.Max(a.Center.x - ea.x, b.Center.x - eb.x), Mathf.Max(a.Center.y - ea.y, b.Center.y - eb.y), Mathf.Max(a.Center.z - ea.z, b.Center.z - eb.z));
			Vector3 hi = new Vector3(Mathf.Min(a.Center.x + ea.x, b.Center.x + eb.x), Mathf.Min(a.Center.y + ea.y, b.Center.y + eb.y), Mathf.Min(a.Center.z + ea.z, b.Center.z + eb.z));
			point = (lo + hi) * 0.5f;
			return true;
		}

		/// <summary>For a point inside a box: the outward normal of the nearest face and its distance.</summary>
		static Vector3 BoxFace(BoxCollider box, Vector3 p, out float distance)
		{
			Vector3 e = box.Extents, d = p - box.Center;
			float fx = e.x - Math.Abs(d.x), fy = e.y - Math.Abs(d.y), fz = e.z - Math.Abs(d.z);
			if (fx <= fy && fx <= fz) { distance = fx; return new Vector3(d.x < 0 ? -1 : 1, 0, 0); }
			if (fy <= fz) { distance = fy; return new Vector3(0, d.y < 0 ? -1 : 1, 0); }
			distance = fz;
			return new Vector3(0, 0, d.z < 0 ? -1 : 1);
		}

		/// <summary>One fixed step: bodies move, then every touching pair gets its messages.</summary>
		internal static void Step(float dt)
		{
			foreach (GameObject go in Scene.Objects().ToArray())
				if (go.active) {
					Rigidbody body = go.GetComponent<Rigidbody>();
					if (body != null)
						body.Integrate(dt);
				}

			List<Collider> live = Live();
			int n = live.Count;
			Vector3[] centers = new Vector3[n];
			float[] reaches = new float[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++) {
				centers[i] = live[i].Center;
				reaches[i] = live[i].Reach;
				bodies[i] = live[i].attachedRigidbody;
			}
			Dictionary<(int, int), (Collider, Collider, Kind)> now = new Dictionary<(int, int), (Collider, Collider, Kind)>();
			List<Action> messages = new List<Action>();
			for (int i = 0; i < n; i++)
				for (int j = i + 1; j < n; j++) {
					float reach = reaches[i] + reaches[j];
					if ((centers[i] - centers[j]).sqrMagnitude > reach * reach)
						continue;
					Collider a = live[i], b = live[j];
					Rigidbody ra = bodies[i], rb = bodies[j];
					if ((ra == null && rb == null) || ra == rb)
						continue;
					// A pair of two kinematic bodies still reaches the Collision branch below and
					// gets OnCollision messages, though PushApart moves neither of them. Unity
					// sends collision messages only when at least one of the two is a
					// non-kinematic Rigidbody.
					if ((ra != null && !ra.detectCollisions) || (rb != null && !rb.detectCollisions))
						continue;
					Vector3 point, normal;
					float depth;
					if (!Overlap(a, b, out point, out normal, out depth))
						continue;
					Kind kind = a.isTrigger || b.isTrigger ? Kind.Trigger : Kind.Collision;
					(Collider, Collider, Kind) earlier;
					bool was = touching.TryGetValue((a.id, b.id), out earlier);
					Kind before = earlier.Item3;
					if (was && before != kind)
						messages.Add(Exit(a, b, before));
					now[(a.id, b.id)] = (a, b, kind);
					if (kind == Kind.Trigger) {
						string msg = was && before == kind ? "OnTriggerStay" : "OnTriggerEnter";
						messages.Add(() => { Notify(a, msg, b); Notify(b, msg, a); });
					} else {
						PushApart(ra, rb, normal, depth);
						string msg = was && before == kind ? "OnCollisionStay" : "OnCollisionEnter";
						Collision forA = Make(a, b, point, normal), forB = Make(b, a, point, -normal);
						messages.Add(() => { Notify(a, msg, forA); Notify(b, msg, forB); });
					}
				}
			foreach (KeyValuePair<(int, int), (Collider, Collider, Kind)> pair in touching)
				if (!now.ContainsKey(pair.Key))
					messages.Add(Exit(pair.Value.Item1, pair.Value.Item2, pair.Value.Item3));
			touching = now;
			foreach (Action send in messages)
				send();
		}

		static Action Exit(Collider a, Collider b, Kind kind)
		{
			if (kind == Kind.Trigger)
				return () => { Notify(a, "OnTriggerExit", b); Notify(b, "OnTriggerExit", a); };
			Collision forA = Make(a, b, a.Center, Vector3.zero), forB = Make(b, a, b.Center, Vector3.zero);
			return () => { Notify(a, "OnCollisionExit", forA); Notify(b, "OnCollisionExit", forB); };
		}

		static Collision Make(Collider self, Collider other, Vector3 point, Vector3 normal)
		{
			ContactPoint contact = new ContactPoint { point = point, normal = normal, thisCollider = self, otherCollider = other };
			return new Collision { contacts = new[] { contact } };
		}

		/// <summary>The moving bodies leave each other along the normal and lose their speed into it.</summary>
		static void PushApart(Rigidbody ra, Rigidbody rb, Vector3 normal, float depth)
		{
			bool moveA = ra != null && !ra.isKinematic, moveB = rb != null && !rb.isKinematic;
			float shareA = moveA ? (moveB ? 0.5f : 1f) : 0f;
			if (moveA) {
				ra.transform.position += normal * depth * shareA;
				float into = Vector3.Dot(ra.velocity, normal);
				if (into < 0)
					ra.velocity -= normal * into;
			}
			if (moveB) {
				rb.transform.position -= normal * depth * (1 - shareA);
				float into = Vector3.Dot(rb.velocity, -normal);
				if (into < 0)
					rb.velocity += normal * into;
			}
		}

		/// <summary>A physics message goes to every behaviour of the collider's own object, enabled or
		/// not, while that object is active and in the scene, as the engine sends it to disabled ones too.</summary>
		static void Notify(Collider self, string message, object arg)
		{
			// Only the collider's own object receives the message in this stub. Unity also sends
			// it to the object holding the attached Rigidbody when that is a parent.
			GameObject go = self.gameObject;
			if (self.destroyed || go == null || !go.active || !go.inScene)
				return;
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour && !c.destroyed)
					Messages.Call((MonoBehaviour)c, message, arg);
		}
	}
}
