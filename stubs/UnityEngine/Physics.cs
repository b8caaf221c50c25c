// Stand-in for Unity's engine: a plain physics (not the real engine). Every collider is an axis-aligned box around its
// object (centre = transform.position + center, full extents = size; rotation and scale ignored). Bodies fall and move
// by their velocity, swept against the other boxes; a touch sends OnCollisionEnter to both objects once, at its start.
using System.Collections.Generic;

namespace UnityEngine {
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal Vector3 Min { get { return transform.position + center - size / 2; } }
		internal Vector3 Max { get { return transform.position + center + size / 2; } }
	}

	public class BoxCollider : Collider { }

	public class CapsuleCollider : Collider { }

	public class CharacterController : Collider {
		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }

		// Moves axis by axis (y, x, z), each stopped a skin short of the first box in its way.
		public CollisionFlags Move(Vector3 motion) {
			CollisionFlags flags = CollisionFlags.None;
			List<Collider> solid = Physics.Solid();
			Vector3 start = transform.position, p = start, h = size / 2;
			for (int i = 0; i < 3; i++) {
				int a = i == 0 ? 1 : i == 1 ? 0 : 2, b = (a + 1) % 3, c = (a + 2) % 3;
				float m = motion[a];
				if (m == 0) continue;
				Vector3 o = p + center;
				foreach (Collider x in solid) {
					if (!Physics.Blocks(this, x)) continue;
					Vector3 lo = x.Min - h, hi = x.Max + h;
					if (o[b] <= lo[b] || o[b] >= hi[b] || o[c] <= lo[c] || o[c] >= hi[c]) continue;
					float gap = m > 0 ? lo[a] - o[a] : o[a] - hi[a];
					if (gap < -Physics.Skin) continue;
					float allowed = Mathf.Max(gap - Physics.Skin, 0);
					if (allowed >= Mathf.Abs(m)) continue;
					m = m > 0 ? allowed : -allowed;
					flags |= a != 1 ? CollisionFlags.Sides : motion.y < 0 ? CollisionFlags.Below : CollisionFlags.Above;
				}
				p[a] += m;
			}
			transform.position = p;
			isGrounded = (flags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0 ? (p - start) / Time.deltaTime : Vector3.zero;
			foreach (Collider x in solid)
				if (Physics.Blocks(this, x) && Physics.Touches(this, x) && Physics.touching.Add(Physics.Key(gameObject, x.gameObject)))
					Physics.SendEnter(this, x);
			return flags;
		}
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
	}

	public struct ContactPoint {
		public Vector3 point;
		public Vector3 normal;
	}

	// What an object is told of a touch: the other collider, and the contact (normal pointing toward the told object).
	public class Collision {
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public struct RaycastHit {
		public Vector3 normal;
		public float distance;
		public Collider collider;
	}

	public static class Physics {
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		internal const float Skin = 0.001f, Near = 0.005f;
		static HashSet<long> ignored = new HashSet<long>();
		// pairs of objects (by instance id) touching at the last look
		internal static HashSet<long> touching = new HashSet<long>();

		internal static long Key(Object a, Object b) {
			long x = a.GetInstanceID(), y = b.GetInstanceID();
			return x < y ? (x << 32) ^ (uint)y : (y << 32) ^ (uint)x;
		}

		public static void IgnoreCollision(Collider a, Collider b) { IgnoreCollision(a, b, true); }
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
			if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
		}

		// enabled, non-trigger colliders of active objects
		internal static List<Collider> Solid() {
			List<Collider> l = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && !c.isTrigger) l.Add(c);
			return l;
		}

		internal static bool Blocks(Collider a, Collider b) {
			return a.gameObject != b.gameObject && !ignored.Contains(Key(a, b));
		}

		internal static bool Touches(Collider a, Collider b) {
			Vector3 lo = Vector3.Max(a.Min, b.Min), hi = Vector3.Min(a.Max, b.Max);
			return lo.x <= hi.x + Near && lo.y <= hi.y + Near && lo.z <= hi.z + Near;
		}

		// When a ray from o along d enters the box, and on which axis; false if it never does.
		// t < 0 with a box holding o.
		static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float t, out int axis) {
			float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
			axis = 0;
			for (int i = 0; i < 3; i++) {
				if (d[i] == 0) {
					if (o[i] < min[i] || o[i] > max[i]) tin = float.PositiveInfinity;
					continue;
				}
				float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
				if (a > b) { float s = a; a = b; b = s; }
				if (a > tin) { tin = a; axis = i; }
				if (b < tout) tout = b;
			}
			t = tin;
			return tin <= tout && tout >= 0;
		}

		internal static void SendEnter(Collider a, Collider b) {
			Vector3 lo = Vector3.Max(a.Min, b.Min), hi = Vector3.Min(a.Max, b.Max), ov = hi - lo, n = Vector3.zero;
			int ax = ov.x < ov.y ? (ov.x < ov.z ? 0 : 2) : (ov.y < ov.z ? 1 : 2);
			n[ax] = (a.Min + a.Max)[ax] > (b.Min + b.Max)[ax] ? 1 : -1;
			Vector3 point = (lo + hi) / 2;
			a.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = b, contacts = new[] { new ContactPoint { point = point, normal = n } } }, SendMessageOptions.DontRequireReceiver);
			b.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = a, contacts = new[] { new ContactPoint { point = point, normal = -n } } }, SendMessageOptions.DontRequireReceiver);
		}

		// One fixed step: bodies fall and move, each swept along its step and stopped at the first box in its way
		// (losing the velocity into it); then new touches are told.
		public static void Simulate(float dt) {
			List<Collider> solid = Solid();
			foreach (Rigidbody rb in Object.FindObjectsOfType(typeof(Rigidbody))) {
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				Vector3 d = rb.velocity * dt;
				if (d == Vector3.zero) continue;
				float best = 1;
				int axis = -1;
				Collider hit = null, own = null;
				foreach (Collider c in solid) {
					if (c.gameObject != rb.gameObject) continue;
					Vector3 h = c.size / 2, o = c.transform.position + c.center;
					foreach (Collider x in solid) {
						float t;
						int a;
						if (!Blocks(c, x) || !Enter(o, d, x.Min - h, x.Max + h, out t, out a) || t > best || t * Mathf.Abs(d[a]) < -Skin) continue;
						best = t; axis = a; hit = x; own = c;
					}
				}
				Transform tr = rb.transform;
				if (axis < 0) { tr.position += d; continue; }
				Vector3 p = tr.position + d * Mathf.Max(best, 0);
				p[axis] = d[axis] < 0 ? hit.Max[axis] + own.size[axis] / 2 + Skin - own.center[axis]
					: hit.Min[axis] - own.size[axis] / 2 - Skin - own.center[axis];
				tr.position = p;
				Vector3 v = rb.velocity;
				v[axis] = 0;
				rb.velocity = v;
			}
			HashSet<long> now = new HashSet<long>();
			List<Collider[]> enters = new List<Collider[]>();
			foreach (Collider m in solid) {
				if (!(m is CharacterController) && m.GetComponent<Rigidbody>() == null) continue;
				foreach (Collider x in solid) {
					if (!Blocks(m, x) || !Touches(m, x)) continue;
					long k = Key(m.gameObject, x.gameObject);
					if (now.Add(k) && !touching.Contains(k)) enters.Add(new[] { m, x });
				}
			}
			touching = now;
			foreach (Collider[] e in enters) SendEnter(e[0], e[1]);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit) {
			return Raycast(origin, direction, out hit, Mathf.Infinity, -1);
		}
		// The nearest box in reach on the mask's layers; boxes holding the origin (within a skin of them too) are left out.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) {
			hit = new RaycastHit { distance = distance };
			Vector3 d = direction.normalized;
			if (d == Vector3.zero) return false;
			foreach (Collider c in Solid()) {
				float t;
				int a;
				if (((1 << c.gameObject.layer) & layerMask) == 0 || !Enter(origin, d, c.Min, c.Max, out t, out a) || Within(c, origin, Skin) || t > hit.distance) continue;
				Vector3 n = Vector3.zero;
				n[a] = d[a] > 0 ? -1 : 1;
				hit = new RaycastHit { normal = n, distance = t, collider = c };
			}
			return hit.collider != null;
		}

		// Whether the collider's box comes within radius of the point (holds it, with radius 0).
		static bool Within(Collider c, Vector3 p, float radius) {
			return (Vector3.Max(c.Min, Vector3.Min(c.Max, p)) - p).sqrMagnitude <= radius * radius;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius) { return OverlapSphere(position, radius, -1); }
		// Colliders (triggers too) whose box meets the sphere.
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) {
			List<Collider> l = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType(typeof(Collider)))
				if (c.enabled && ((1 << c.gameObject.layer) & layerMask) != 0 && Within(c, position, radius))
					l.Add(c);
			return l.ToArray();
		}
	}
}
