// Stand-in for Unity 2D physics: colliders (box/circle) with geometric queries (raycasts, circle casts) over enabled colliders of active objects with layer masks, Rigidbody2D moved by velocity each frame, push-out of solid colliders, and OnTrigger*2D messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

	/// <summary>
	/// This stub carries only the collider, the distance and a derived transform. Unity's
	/// RaycastHit2D also reports point, normal and fraction, and converts to bool for testing
	/// whether anything was hit.
	/// </summary>
	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		float m_Distance;

		internal RaycastHit2D(Collider2D c, float distance) { m_Collider = c; m_Distance = distance; }

		public Collider2D collider { get { return m_Collider; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public Transform transform
		{
			get
			{
				if ((object)m_Collider == null) return null;
				Rigidbody2D rb = m_Collider.attachedRigidbody;
				return (object)rb != null ? rb.transform : m_Collider.transform;
			}
		}
	}

	public class Collider2D : Behaviour
	{
		Vector2 m_Offset;
		public bool isTrigger { get; set; }
		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public Rigidbody2D attachedRigidbody
		{
			get
			{
				for (Transform t = transform; (object)t != null; t = t.m_Parent)
				{
					Rigidbody2D rb = t.m_GameObject.GetComponent<Rigidbody2D>();
					if ((object)rb != null) return rb;
				}
				return null;
			}
		}

		// ---- geometry (world space); shapes may override ----
		internal Vector2 WorldCenter() { return transform.TransformPoint(m_Offset); }
		internal float WorldAngle() { return transform.eulerAngles.z * Mathf.Deg2Rad; }
		internal Vector2 ToLocal(Vector2 p)
		{
			Vector2 d = p - WorldCenter();
			float a = -WorldAngle(), c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
		}
		internal Vector2 DirToWorld(Vector2 d)
		{
			float a = WorldAngle(), c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
		}
		internal Vector2 DirToLocal(Vector2 d)
		{
			float a = -WorldAngle(), c = (float)Math.Cos(a), s = (float)Math.Sin(a);
			return new Vector2(d.x * c - d.y * s, d.x * s + d.y * c);
		}

		internal virtual bool IsCircle { get { return false; } }
		internal virtual float WorldRadius() { return 0f; }
		internal virtual Vector2 HalfSize() { return Vector2.zero; }
		internal virtual Vector2 Extents()
		{
			Vector2 h = HalfSize();
			float a = WorldAngle(), c = Math.Abs((float)Math.Cos(a)), s = Math.Abs((float)Math.Sin(a));
			return new Vector2(h.x * c + h.y * s, h.x * s + h.y * c);
		}

		// signed distance from p to the shape surface (negative inside)
		internal virtual float SignedDistance(Vector2 p)
		{
			Vector2 l = ToLocal(p);
			Vector2 h = HalfSize();
			Vector2 q = new Vector2(Math.Abs(l.x) - h.x, Math.Abs(l.y) - h.y);
			Vector2 outside = new Vector2(Math.Max(q.x, 0f), Math.Max(q.y, 0f));
			return outside.magnitude + Math.Min(Math.Max(q.x, q.y), 0f);
		}

		// closest point on/in the shape to p (world)
		internal virtual Vector2 ClosestPointOn(Vector2 p)
		{
			Vector2 l = ToLocal(p);
			Vector2 h = HalfSize();
			Vector2 c = new Vector2(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y));
			return WorldCenter() + DirToWorld(c);
		}

		// sweeps a circle of radius r from o along unit dir d; distance to first contact
		internal virtual bool Cast(Vector2 o, Vector2 d, float r, float maxDist, out float t)
		{
			return Geometry.RayRoundedBox(ToLocal(o), DirToLocal(d), HalfSize(), r, out t) && t <= maxDist;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		internal override Vector2 HalfSize()
		{
			Vector3 s = transform.lossyScale;
			return new Vector2(Math.Abs(size.x * s.x) / 2f, Math.Abs(size.y * s.y) / 2f);
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius { get; set; } = 0.5f;
		internal override bool IsCircle { get { return true; } }
		internal override float WorldRadius()
		{
			Vector3 s = transform.lossyScale;
			return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
		}
		internal override Vector2 HalfSize() { float r = WorldRadius(); return new Vector2(r, r); }
		internal override Vector2 Extents() { return HalfSize(); }
		internal override float SignedDistance(Vector2 p) { return (p - WorldCenter()).magnitude - WorldRadius(); }
		internal override Vector2 ClosestPointOn(Vector2 p)
		{
			Vector2 c = WorldCenter();
			Vector2 d = p - c;
			float r = WorldRadius();
			return d.magnitude <= r ? p : c + d.normalized * r;
		}
		internal override bool Cast(Vector2 o, Vector2 d, float r, float maxDist, out float t)
		{
			return Geometry.RayCircle(o, d, WorldCenter(), WorldRadius() + r, out t) && t <= maxDist;
		}
	}

	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		/// <summary>
		/// gravityScale and freezeRotation are only stored and nothing here reads them. Unity
		/// accelerates dynamic bodies by Physics2D.gravity times gravityScale and simulates
		/// rotation unless freezeRotation is set.
		/// </summary>
		public float gravityScale { get; set; } = 1f;
		public bool freezeRotation { get; set; }
		public RigidbodyType2D bodyType { get; set; } = RigidbodyType2D.Dynamic;
		public bool isKinematic
		{
			get { return bodyType == RigidbodyType2D.Kinematic; }
			set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}

		// a force acts on a body of mass 1 for one physics step (0.02 s); there is no gravity
		public void AddForce(Vector2 force)
		{
			if (bodyType == RigidbodyType2D.Dynamic) velocity += force * 0.02f;
		}

		internal void Integrate(float dt)
		{
			if (bodyType != RigidbodyType2D.Static && (velocity.x != 0f || velocity.y != 0f)) position += velocity * dt;
		}
	}

	internal static class Geometry
	{
		internal static bool RayCircle(Vector2 o, Vector2 d, Vector2 c, float r, out float t)
		{
			Vector2 m = o - c;
			float cc = Vector2.Dot(m, m) - r * r;
			if (cc <= 0f) { t = 0f; return true; }
			float b = Vector2.Dot(m, d);
			if (b > 0f) { t = 0f; return false; }
			float disc = b * b - cc;
			if (disc < 0f) { t = 0f; return false; }
			t = -b - (float)Math.Sqrt(disc);
			if (t < 0f) t = 0f;
			return true;
		}

		// ray (unit dir) against an axis-aligned box of half size h centred at the origin, inflated by radius r (rounded corners)
		internal static bool RayRoundedBox(Vector2 o, Vector2 d, Vector2 h, float r, out float t)
		{
			t = 0f;
			// inside?
			Vector2 q = new Vector2(Math.Abs(o.x) - h.x, Math.Abs(o.y) - h.y);
			float sd = new Vector2(Math.Max(q.x, 0f), Math.Max(q.y, 0f)).magnitude + Math.Min(Math.Max(q.x, q.y), 0f) - r;
			if (sd <= 0f) return true;
			Vector2 e = new Vector2(h.x + r, h.y + r);
			float tmin = 0f, tmax = float.PositiveInfinity;
			for (int i = 0; i < 2; i++)
			{
				float oi = o[i], di = d[i], ei = e[i];
				if (Math.Abs(di) < 1e-9f)
				{
					if (oi < -ei || oi > ei) return false;
					continue;
				}
				float t1 = (-ei - oi) / di, t2 = (ei - oi) / di;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) tmin = t1;
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			Vector2 p = o + d * tmin;
			if (r > 0f && Math.Abs(p.x) > h.x && Math.Abs(p.y) > h.y)
			{
				Vector2 corner = new Vector2(Math.Sign(p.x) * h.x, Math.Sign(p.y) * h.y);
				return RayCircle(o, d, corner, r, out t);
			}
			t = tmin;
			return true;
		}
	}

	public static class Physics2D
	{
		static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
		static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
		static readonly int[] s_LayerMatrix = CreateMatrix();
		static Dictionary<long, Pair> s_Contacts = new Dictionary<long, Pair>();

		sealed class Pair
		{
			public Collider2D a, b;
			public bool trigger;
		}

		static int[] CreateMatrix() { int[] m = new int[32]; for (int i = 0; i < 32; i++) m[i] = -1; return m; }

		internal static void ComponentAdded(Component c)
		{
			s_Version++;
			Collider2D col = c as Collider2D;
			if ((object)col != null) { s_Colliders.Add(col); return; }
			Rigidbody2D rb = c as Rigidbody2D;
			if ((object)rb != null) s_Bodies.Add(rb);
		}

		internal static void ComponentRemoved(Component c)
		{
			s_Version++;
			Collider2D col = c as Collider2D;
			if ((object)col != null) s_Colliders.Remove(col);
			Rigidbody2D rb = c as Rigidbody2D;
			if ((object)rb != null) s_Bodies.Remove(rb);
		}

		internal static void ResetAll()
		{
			s_Version++;
			s_Colliders.Clear();
			s_Bodies.Clear();
			s_Contacts.Clear();
		}

		// bumped whenever the set of enabled colliders on active objects may change (SetActive, SetParent, enabled, add, destroy)
		internal static int s_Version;
		static int s_CachedVersion = -1;
		static Collider2D[] s_Active = new Collider2D[0];

		internal static Collider2D[] ActiveColliders()
		{
			if (s_CachedVersion != s_Version)
			{
				List<Collider2D> l = new List<Collider2D>();
				foreach (Collider2D c in s_Colliders)
					if (!c.m_Destroyed && c.m_Enabled && (object)c.m_GameObject != null && c.m_GameObject.activeInHierarchy) l.Add(c);
				s_Active = l.ToArray();
				s_CachedVersion = s_Version;
			}
			return s_Active;
		}

		// ---- layer collision matrix ----
		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		/// <summary>
		/// No range check is made here, whereas Unity throws for layers outside 0 to 31. Here an
		/// index above 31 throws IndexOutOfRangeException from the array, and a shift count above
		/// 31 wraps to a lower bit.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) { s_LayerMatrix[layer1] &= ~(1 << layer2); s_LayerMatrix[layer2] &= ~(1 << layer1); }
			else { s_LayerMatrix[layer1] |= 1 << layer2; s_LayerMatrix[layer2] |= 1 << layer1; }
		}

		static long Key(Collider2D a, Collider2D b)
		{
			int x = a.m_InstanceID, y = b.m_InstanceID;
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		static bool Interacts(Collider2D a, Collider2D b)
		{
			return (s_LayerMatrix[a.m_GameObject.layer] & (1 << b.m_GameObject.layer)) != 0;
		}

		// ---- shape tests ----
		internal static bool Overlaps(Collider2D a, Collider2D b)
		{
			if (a.IsCircle && b.IsCircle)
			{
				float r = a.WorldRadius() + b.WorldRadius();
				return (a.WorldCenter() - b.WorldCenter()).sqrMagnitude <= r * r;
			}
			if (a.IsCircle) return b.SignedDistance(a.WorldCenter()) <= a.WorldRadius();
			if (b.IsCircle) return a.SignedDistance(b.WorldCenter()) <= b.WorldRadius();
			return BoxBox(a.WorldCenter(), a.HalfSize(), a.WorldAngle(), b.WorldCenter(), b.HalfSize(), b.WorldAngle());
		}

		static bool BoxBox(Vector2 ca, Vector2 ha, float aa, Vector2 cb, Vector2 hb, float ab)
		{
			Vector2[] axes = { Dir(aa), Perp(Dir(aa)), Dir(ab), Perp(Dir(ab)) };
			Vector2 d = cb - ca;
			foreach (Vector2 ax in axes)
			{
				float ra = ha.x * Math.Abs(Vector2.Dot(Dir(aa), ax)) + ha.y * Math.Abs(Vector2.Dot(Perp(Dir(aa)), ax));
				float rb = hb.x * Math.Abs(Vector2.Dot(Dir(ab), ax)) + hb.y * Math.Abs(Vector2.Dot(Perp(Dir(ab)), ax));
				if (Math.Abs(Vector2.Dot(d, ax)) > ra + rb) return false;
			}
			return true;
		}
		static Vector2 Dir(float a) { return new Vector2((float)Math.Cos(a), (float)Math.Sin(a)); }
		static Vector2 Perp(Vector2 v) { return new Vector2(-v.y, v.x); }

		static bool Queryable(Collider2D c, int layerMask) { return (layerMask & (1 << c.m_GameObject.layer)) != 0; }

		// ---- casts ----
		static List<RaycastHit2D> CastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 d = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			// An infinite or very large distance is capped at 1e6 here, so colliders farther along
			// the ray are missed. Unity casts to any distance, with Mathf.Infinity as its default.
			if (float.IsInfinity(distance) || distance > 1e6f) distance = 1e6f;
			if (distance < 0f) distance = 0f;
			foreach (Collider2D c in ActiveColliders())
			{
				if (!Queryable(c, layerMask)) continue;
				float t;
				if (d == Vector2.zero)
				{
					if (c.SignedDistance(origin) > radius) continue;
					t = 0f;
				}
				else if (!c.Cast(origin, d, radius, distance, out t)) continue;
				hits.Add(new RaycastHit2D(c, t));
			}
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits;
		}

		static int Fill(List<RaycastHit2D> hits, RaycastHit2D[] results)
		{
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) { return Fill(CastAll(origin, 0f, direction, distance, layerMask), results); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) { return Fill(CastAll(origin, radius, direction, distance, layerMask), results); }

		// ---- simulation (called once per frame by EngineLoop) ----
		public static void Simulate(float step)
		{
			foreach (Rigidbody2D rb in s_Bodies.ToArray())
				if (!rb.m_Destroyed && rb.m_GameObject.activeInHierarchy) rb.Integrate(step);
			ResolveContacts();
		}

		static void ResolveContacts()
		{
			Collider2D[] all = ActiveColliders();
			Rigidbody2D[] bodies = new Rigidbody2D[all.Length];
			List<int> moving = new List<int>();
			for (int i = 0; i < all.Length; i++)
			{
				bodies[i] = all[i].attachedRigidbody;
				if ((object)bodies[i] != null) moving.Add(i);
			}
			Dictionary<long, Pair> now = new Dictionary<long, Pair>();
			foreach (int i in moving)
			{
				Collider2D a = all[i];
				Rigidbody2D ra = bodies[i];
				for (int j = 0; j < all.Length; j++)
				{
					if (j == i) continue;
					Rigidbody2D rb = bodies[j];
					if ((object)rb != null && j < i) continue; // pair of two bodies: seen from the lower index
					if ((object)ra == (object)rb) continue;
					Collider2D b = all[j];
					if (a.m_Destroyed || b.m_Destroyed) continue;
					if (!Interacts(a, b)) continue;
					Vector2 ea = a.Extents(), eb = b.Extents(), d = b.WorldCenter() - a.WorldCenter();
					if (Math.Abs(d.x) > ea.x + eb.x || Math.Abs(d.y) > ea.y + eb.y) continue;
					if (!Overlaps(a, b)) continue;
					long key = Key(a, b);
					if (now.ContainsKey(key)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger)
					{
						bool da = ra.bodyType == RigidbodyType2D.Dynamic;
						bool db = (object)rb != null && rb.bodyType == RigidbodyType2D.Dynamic;
						if (!da && !db) continue; // kinematic/static pairs do not collide
						// Solid contacts are resolved only by moving positions and cancelling the
						// approaching part of the velocity, with no mass, friction or bounciness.
						// Unity's solver uses mass and the physics material.
						Separate(a, b, da ? ra : null, db ? rb : null);
					}
					// Solid pairs are recorded, but only trigger pairs get messages below. Unity
					// also sends OnCollisionEnter2D, OnCollisionStay2D and OnCollisionExit2D for
					// non-trigger contacts.
					now[key] = new Pair { a = a, b = b, trigger = trigger };
				}
			}
			Dictionary<long, Pair> before = s_Contacts;
			s_Contacts = now;
			foreach (var kv in now)
			{
				bool stay = before.ContainsKey(kv.Key);
				Pair p = kv.Value;
				if (p.trigger)
				{
					Send(p.a, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D", p.b);
					Send(p.b, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D", p.a);
				}
			}
			foreach (var kv in before)
			{
				if (now.ContainsKey(kv.Key)) continue;
				Pair p = kv.Value;
				if (!p.trigger || p.a.m_Destroyed || p.b.m_Destroyed) continue;
				Send(p.a, "OnTriggerExit2D", p.b);
				Send(p.b, "OnTriggerExit2D", p.a);
			}
		}

		// pushes dynamic bodies out of each other / out of static and kinematic colliders
		static void Separate(Collider2D a, Collider2D b, Rigidbody2D da, Rigidbody2D db)
		{
			Vector2 n;
			float depth;
			if (!Penetration(a, b, out n, out depth) || depth <= 0f) return;
			// n points from a to b
			float wa = (object)da != null ? ((object)db != null ? 0.5f : 1f) : 0f;
			float wb = (object)db != null ? 1f - wa : 0f;
			if ((object)da != null)
			{
				da.position -= n * depth * wa;
				float vn = Vector2.Dot(da.velocity, n);
				if (vn > 0f) da.velocity -= n * vn;
			}
			if ((object)db != null)
			{
				db.position += n * depth * wb;
				float vn = Vector2.Dot(db.velocity, n);
				if (vn < 0f) db.velocity -= n * vn;
			}
		}

		static bool Penetration(Collider2D a, Collider2D b, out Vector2 n, out float depth)
		{
			Vector2 ca = a.WorldCenter(), cb = b.WorldCenter();
			if (a.IsCircle && b.IsCircle)
			{
				Vector2 d = cb - ca;
				float m = d.magnitude;
				n = m > 1e-6f ? d / m : Vector2.up;
				depth = a.WorldRadius() + b.WorldRadius() - m;
				return true;
			}
			if (b.IsCircle || a.IsCircle)
			{
				bool flip = a.IsCircle;
				Collider2D box = flip ? b : a, circle = flip ? a : b;
				Vector2 cc = circle.WorldCenter();
				float sd = box.SignedDistance(cc);
				Vector2 cp = box.ClosestPointOn(cc);
				Vector2 dir;
				if (sd > 0f) dir = (cc - cp).normalized;
				else
				{
					// centre inside the box: push along the shallowest local axis
					Vector2 l = box.ToLocal(cc), h = box.HalfSize();
					float px = h.x - Math.Abs(l.x), py = h.y - Math.Abs(l.y);
					dir = box.DirToWorld(px < py ? new Vector2(Math.Sign(l.x) == 0 ? 1f : Math.Sign(l.x), 0f) : new Vector2(0f, Math.Sign(l.y) == 0 ? 1f : Math.Sign(l.y)));
				}
				depth = circle.WorldRadius() - sd;
				n = flip ? -dir : dir;
				return true;
			}
			// boxes: axis-aligned extents
			Vector2 ea = a.Extents(), eb = b.Extents(), dd = cb - ca;
			float ox = ea.x + eb.x - Math.Abs(dd.x), oy = ea.y + eb.y - Math.Abs(dd.y);
			if (ox < oy) { n = new Vector2(dd.x >= 0f ? 1f : -1f, 0f); depth = ox; }
			else { n = new Vector2(0f, dd.y >= 0f ? 1f : -1f); depth = oy; }
			return true;
		}

		// Unity sends the message to the collider's object and, if different, to its rigidbody's object; disabled scripts get it too
		static void Send(Collider2D self, string message, Collider2D other)
		{
			if (self.m_Destroyed || other.m_Destroyed) return;
			SendTo(self.m_GameObject, message, other);
			Rigidbody2D rb = self.attachedRigidbody;
			if ((object)rb != null && (object)rb.m_GameObject != (object)self.m_GameObject) SendTo(rb.m_GameObject, message, other);
		}

		static void SendTo(GameObject go, string message, object arg)
		{
			if (go.m_Destroyed || !go.activeInHierarchy) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b != null && !b.m_Destroyed && b.m_Awoken) EngineLoop.CallMessage(b, message, arg, true);
			}
		}
	}
}
