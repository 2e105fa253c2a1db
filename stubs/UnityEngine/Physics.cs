// Stand-in for the Unity engine's physics, written from what the project's scripts call: box-shaped
// colliders, raycasts, trigger and collision messages from overlapping world boxes, and a character
// controller that stands on what is below it. There is no simulation of forces.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
	[Flags] public enum CollisionFlags { None = 0, Below = 4 }

	public class Collider : Component {
		public bool isTrigger;
		public bool enabled = true;
		internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
		internal virtual Vector3 LocalSize { get { return Vector3.one; } }
		// The world box around this collider's box.
		public Bounds bounds {
			get {
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 c = LocalCenter, e = LocalSize * 0.5f;
				Bounds b = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.Closest(position); }
		internal bool Live { get { return enabled && !destroyed && !go.prefab && !go.destroyed && go.activeSelf; } }
		internal Rigidbody Body {
			get {
				for (Transform t = transform; t != null; t = t.parent)
					if (t.rigidbody != null) return t.rigidbody;
				return null;
			}
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return size; } }
	}

	// A box as wide as the capsule; Move keeps its x and z apart where the moved box meets no solid
	// collider of another object, so it slides along walls, and stands it on the first solid collider
	// below its centre.
	public class CharacterController : Collider {
		public float height = 2, radius = 0.5f;
		public Vector3 center = Vector3.zero;
		public bool isGrounded;
		internal override Vector3 LocalCenter { get { return center; } }
		internal override Vector3 LocalSize { get { return new Vector3(radius * 2, height, radius * 2); } }
		public CollisionFlags Move(Vector3 motion) {
			Slide(new Vector3(motion.x, 0, 0));
			Slide(new Vector3(0, 0, motion.z));
			transform.position += Vector3.up * motion.y;
			Vector3 mid = transform.TransformPoint(center);
			float half = height * 0.5f * transform.lossyScale.y;
			RaycastHit hit;
			isGrounded = Physics.Cast(new Ray(mid, -Vector3.up), out hit, half + 0.01f, -1, false, this);
			if (!isGrounded) return CollisionFlags.None;
			transform.position += Vector3.up * (hit.point.y + half - mid.y);
			return CollisionFlags.Below;
		}
		// The capsule's upright box, its bottom lifted a little so the floor it stands on doesn't stop it.
		void Slide(Vector3 step) {
			transform.position += step;
			Vector3 s = transform.lossyScale;
			Bounds b = new Bounds(transform.TransformPoint(center) + Vector3.up * 0.01f, new Vector3(radius * 2 * s.x, height * s.y - 0.02f, radius * 2 * s.z));
			if (Physics.Colliders().Any(c => c.go != go && !c.isTrigger && Physics.Overlap(c.bounds, b))) transform.position -= step;
		}
	}

	public class Rigidbody : Component {
		public bool useGravity = true, isKinematic, freezeRotation;
		public float drag;
	}

	public struct RaycastHit {
		public Vector3 point, normal;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public class Collision {
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics {
		static readonly HashSet<long> ignored = new HashSet<long>();
		static readonly Dictionary<long, bool> touching = new Dictionary<long, bool>();
		static long Key(Collider a, Collider b) { return a.id < b.id ? (long)a.id << 32 | (uint)b.id : (long)b.id << 32 | (uint)a.id; }

		internal static IEnumerable<Collider> Colliders() {
			return Engine.Live().Where(g => g.activeSelf).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask) {
			return Cast(ray, out hitInfo, distance, layerMask, true, null);
		}
		// The nearest box the ray enters from outside within distance, on a layer in the mask.
		internal static bool Cast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask, bool triggers, Collider except) {
			hitInfo = new RaycastHit();
			bool any = false;
			foreach (Collider c in Colliders()) {
				if ((layerMask & 1 << c.go.layer) == 0 || (c.isTrigger && !triggers) || c == except) continue;
				Matrix4x4 w = c.transform.localToWorldMatrix;
				if (Math.Abs(w.Determinant3x3) < 1e-12f) continue;
				Matrix4x4 inv = w.inverse;
				Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
				Vector3 min = c.LocalCenter - c.LocalSize * 0.5f, max = c.LocalCenter + c.LocalSize * 0.5f;
				float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
				int axis = 0;
				bool miss = false;
				for (int i = 0; i < 3 && !miss; i++) {
					if (Math.Abs(d[i]) < 1e-9f) { miss = o[i] < min[i] || o[i] > max[i]; continue; }
					float a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
					if (a > b) { float s = a; a = b; b = s; }
					if (a > t0) { t0 = a; axis = i; }
					t1 = Math.Min(t1, b);
					miss = t0 > t1;
				}
				if (miss || t0 < 0 || t0 > distance || (any && t0 >= hitInfo.distance)) continue;
				Vector3 n = Vector3.zero;
				n[axis] = d[axis] > 0 ? -1 : 1;
				hitInfo = new RaycastHit { point = ray.GetPoint(t0), distance = t0, collider = c, normal = c.transform.TransformDirection(n) };
				any = true;
			}
			return any;
		}
		public static void IgnoreCollision(Collider a, Collider b, bool ignore) {
			if (ignore) ignored.Add(Key(a, b)); else ignored.Remove(Key(a, b));
		}

		internal static bool Overlap(Bounds a, Bounds b) {
			for (int i = 0; i < 3; i++)
				if (a.min[i] >= b.max[i] || b.min[i] >= a.max[i]) return false;
			return true;
		}
		// Once a frame: trigger messages where a trigger meets another collider, collision messages where
		// one of two solid colliders has a moving body.
		internal static void Step() {
			Collider[] all = Colliders().ToArray();
			Bounds[] box = all.Select(c => c.bounds).ToArray();
			Rigidbody[] body = all.Select(c => c.Body).ToArray();
			HashSet<long> now = new HashSet<long>();
			List<Action> messages = new List<Action>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++) {
					Collider a = all[i], b = all[j];
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && !(body[i] != null && !body[i].isKinematic) && !(body[j] != null && !body[j].isKinematic)) continue;
					long k = Key(a, b);
					if (ignored.Contains(k) || !Overlap(box[i], box[j])) continue;
					now.Add(k);
					if (touching.ContainsKey(k)) continue;
					touching[k] = trigger;
					if (trigger) messages.Add(() => { Engine.Message(a.go, "OnTriggerEnter", b); Engine.Message(b.go, "OnTriggerEnter", a); });
					else messages.Add(() => { Engine.Message(a.go, "OnCollisionEnter", new Collision { collider = b }); Engine.Message(b.go, "OnCollisionEnter", new Collision { collider = a }); });
				}
			foreach (long k in touching.Keys.ToArray()) {
				if (now.Contains(k)) continue;
				bool trigger = touching[k];
				touching.Remove(k);
				Collider a = all.FirstOrDefault(c => c.id == (int)(k >> 32)), b = all.FirstOrDefault(c => c.id == (int)k);
				if (trigger && a != null && b != null)
					messages.Add(() => { Engine.Message(a.go, "OnTriggerExit", b); Engine.Message(b.go, "OnTriggerExit", a); });
			}
			foreach (Action m in messages) m();
		}
	}
}
