// Stand-in for Unity 2D physics: colliders (box/circle) with geometric queries (raycasts, circle casts, overlaps) over enabled colliders of active objects with layer masks, Rigidbody2D moved by velocity each frame, push-out of solid colliders, and OnTrigger*2D messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
	public enum ForceMode2D { Force = 0, Impulse = 1 }
	public enum RigidbodySleepMode2D { NeverSleep = 0, StartAwake = 1, StartAsleep = 2 }
	public enum RigidbodyInterpolation2D { None = 0, Interpolate = 1, Extrapolate = 2 }
	public enum CollisionDetectionMode2D { None = 0, Discrete = 0, Continuous = 1 }
	[Flags] public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

	public struct RaycastHit2D
	{
		Collider2D m_Collider;
		Vector2 m_Point, m_Normal, m_Centroid;
		float m_Distance, m_Fraction;

		internal RaycastHit2D(Collider2D c, Vector2 point, Vector2 normal, float distance, float fraction, Vector2 centroid)
		{
			m_Collider = c; m_Point = point; m_Normal = normal; m_Distance = distance; m_Fraction = fraction; m_Centroid = centroid;
		}

		public Collider2D collider { get { return m_Collider; } }
		public Vector2 point { get { return m_Point; } set { m_Point = value; } }
		public Vector2 normal { get { return m_Normal; } set { m_Normal = value; } }
		public Vector2 centroid { get { return m_Centroid; } set { m_Centroid = value; } }
		public float distance { get { return m_Distance; } set { m_Distance = value; } }
		public float fraction { get { return m_Fraction; } set { m_Fraction = value; } }
		public Rigidbody2D rigidbody { get { return (object)m_Collider != null ? m_Collider.attachedRigidbody : null; } }
		public Transform transform
		{
			get
			{
				if ((object)m_Collider == null) return null;
				Rigidbody2D rb = m_Collider.attachedRigidbody;
				return (object)rb != null ? rb.transform : m_Collider.transform;
			}
		}
		public static implicit operator bool(RaycastHit2D hit) { return (object)hit.m_Collider != null; }
	}

	public class Collider2D : Behaviour
	{
		Vector2 m_Offset;
		public bool isTrigger { get; set; }
		public float density { get; set; } = 1f;
		public bool usedByEffector { get; set; }
		public bool usedByComposite { get; set; }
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
		public int shapeCount { get { return 1; } }
		public Bounds bounds
		{
			get
			{
				Vector2 e = Extents();
				return new Bounds(WorldCenter(), new Vector3(e.x * 2f, e.y * 2f, 0f));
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
		internal virtual bool Cast(Vector2 o, Vector2 d, float r, float maxDist, out float t, out Vector2 normal)
		{
			normal = Vector2.zero;
			Vector2 lo = ToLocal(o), ld = DirToLocal(d);
			Vector2 h = HalfSize();
			if (!Geometry.RayRoundedBox(lo, ld, h, r, out t, out normal)) return false;
			normal = DirToWorld(normal);
			return t <= maxDist;
		}

		public bool OverlapPoint(Vector2 point) { return SignedDistance(point) <= 0f; }
		public bool IsTouching(Collider2D collider) { return Physics2D.Overlaps(this, collider); }
		public bool IsTouchingLayers() { return IsTouchingLayers(Physics2D.AllLayers); }
		public bool IsTouchingLayers(int layerMask)
		{
			foreach (Collider2D c in Physics2D.ActiveColliders())
				if ((object)c != (object)this && (layerMask & (1 << c.gameObject.layer)) != 0 && Physics2D.Overlaps(this, c)) return true;
			return false;
		}
		public Vector2 ClosestPoint(Vector2 position) { return ClosestPointOn(position); }
		public int Raycast(Vector2 direction, RaycastHit2D[] results, float distance = float.PositiveInfinity)
		{
			return Physics2D.RaycastNonAlloc(WorldCenter(), direction, results, distance, Physics2D.DefaultRaycastLayers, this);
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
		public float edgeRadius { get; set; }
		public bool autoTiling { get; set; }
		internal override Vector2 HalfSize()
		{
			Vector3 s = transform.lossyScale;
			return new Vector2(Math.Abs(size.x * s.x) / 2f + edgeRadius, Math.Abs(size.y * s.y) / 2f + edgeRadius);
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
		internal override bool Cast(Vector2 o, Vector2 d, float r, float maxDist, out float t, out Vector2 normal)
		{
			Vector2 c = WorldCenter();
			if (!Geometry.RayCircle(o, d, c, WorldRadius() + r, out t)) { normal = Vector2.zero; return false; }
			normal = t == 0f ? -d : (o + d * t - c).normalized;
			return t <= maxDist;
		}
	}

	public sealed class Rigidbody2D : Component
	{
		RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
		Vector2? m_MovePosition;
		float? m_MoveRotation;

		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float gravityScale { get; set; } = 1f;
		public bool simulated { get; set; } = true;
		public bool freezeRotation { get; set; }
		public bool useFullKinematicContacts { get; set; }
		public RigidbodyConstraints2D constraints { get; set; }
		public RigidbodySleepMode2D sleepMode { get; set; } = RigidbodySleepMode2D.StartAwake;
		public RigidbodyInterpolation2D interpolation { get; set; }
		public CollisionDetectionMode2D collisionDetectionMode { get; set; }
		public Vector2 centerOfMass { get; set; }
		public float inertia { get; set; } = 1f;

		public RigidbodyType2D bodyType { get { return m_BodyType; } set { m_BodyType = value; if (value == RigidbodyType2D.Static) velocity = Vector2.zero; } }
		public bool isKinematic
		{
			get { return m_BodyType == RigidbodyType2D.Kinematic; }
			set { m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
		}

		public Vector2 position
		{
			get { return transform.position; }
			set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
		}
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
		}
		public Vector2 worldCenterOfMass { get { return position + centerOfMass; } }

		public void MovePosition(Vector2 position) { m_MovePosition = position; }
		public void MoveRotation(float angle) { m_MoveRotation = angle; }

		public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }
		public void AddForce(Vector2 force, ForceMode2D mode)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic) return;
			float m = mass > 0f ? mass : 1f;
			velocity += mode == ForceMode2D.Impulse ? force / m : force / m * Time.fixedDeltaTime;
		}
		public void AddRelativeForce(Vector2 relativeForce, ForceMode2D mode = ForceMode2D.Force)
		{
			AddForce(transform.TransformDirection(relativeForce), mode);
		}
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode = ForceMode2D.Force) { AddForce(force, mode); }
		public void AddTorque(float torque, ForceMode2D mode = ForceMode2D.Force)
		{
			if (m_BodyType != RigidbodyType2D.Dynamic) return;
			angularVelocity += mode == ForceMode2D.Impulse ? torque / inertia : torque / inertia * Time.fixedDeltaTime;
		}
		public bool IsSleeping() { return false; }
		public bool IsAwake() { return true; }
		public void Sleep() { }
		public void WakeUp() { }
		public bool IsTouching(Collider2D collider)
		{
			foreach (Collider2D c in GetComponentsInChildren<Collider2D>())
				if (c.attachedRigidbody == this && Physics2D.Overlaps(c, collider)) return true;
			return false;
		}

		internal void Integrate(float dt)
		{
			if (!simulated || m_BodyType == RigidbodyType2D.Static) { m_MovePosition = null; m_MoveRotation = null; return; }
			if (m_MovePosition.HasValue)
			{
				position = m_MovePosition.Value;
				m_MovePosition = null;
			}
			else
			{
				if (m_BodyType == RigidbodyType2D.Dynamic)
				{
					velocity += Physics2D.gravity * gravityScale * dt;
					if (drag > 0f) velocity *= 1f / (1f + drag * dt);
				}
				Vector2 v = velocity;
				if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) v.x = 0f;
				if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) v.y = 0f;
				if (v.x != 0f || v.y != 0f) position += v * dt;
			}
			if (m_MoveRotation.HasValue) { rotation = m_MoveRotation.Value; m_MoveRotation = null; }
			else if (angularVelocity != 0f && !freezeRotation && (constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
				rotation += angularVelocity * dt;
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
		internal static bool RayRoundedBox(Vector2 o, Vector2 d, Vector2 h, float r, out float t, out Vector2 normal)
		{
			t = 0f;
			normal = Vector2.zero;
			// inside?
			Vector2 q = new Vector2(Math.Abs(o.x) - h.x, Math.Abs(o.y) - h.y);
			float sd = new Vector2(Math.Max(q.x, 0f), Math.Max(q.y, 0f)).magnitude + Math.Min(Math.Max(q.x, q.y), 0f) - r;
			if (sd <= 0f) { normal = -d; return true; }
			Vector2 e = new Vector2(h.x + r, h.y + r);
			float tmin = 0f, tmax = float.PositiveInfinity;
			int axis = -1;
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
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			Vector2 p = o + d * tmin;
			if (r > 0f && Math.Abs(p.x) > h.x && Math.Abs(p.y) > h.y)
			{
				Vector2 corner = new Vector2(Math.Sign(p.x) * h.x, Math.Sign(p.y) * h.y);
				float tc;
				if (!RayCircle(o, d, corner, r, out tc)) return false;
				t = tc;
				normal = (o + d * tc - corner).normalized;
				return true;
			}
			t = tmin;
			if (axis == 0) normal = new Vector2(-Math.Sign(d.x), 0f);
			else if (axis == 1) normal = new Vector2(0f, -Math.Sign(d.y));
			return true;
		}
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		// top-down project: no gravity unless the host sets it
		public static Vector2 gravity { get; set; } = Vector2.zero;
		public static bool queriesHitTriggers { get; set; } = true;
		public static bool queriesStartInColliders { get; set; } = true;
		public static bool autoSimulation { get; set; } = true;
		public static bool callbacksOnDisable { get; set; } = true;
		public static float defaultContactOffset { get; set; } = 0.01f;

		static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
		static readonly List<Rigidbody2D> s_Bodies = new List<Rigidbody2D>();
		static readonly int[] s_LayerMatrix = CreateMatrix();
		static readonly HashSet<long> s_IgnoredPairs = new HashSet<long>();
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
			s_IgnoredPairs.Clear();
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
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) { s_LayerMatrix[layer1] &= ~(1 << layer2); s_LayerMatrix[layer2] &= ~(1 << layer1); }
			else { s_LayerMatrix[layer1] |= 1 << layer2; s_LayerMatrix[layer2] |= 1 << layer1; }
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_LayerMatrix[layer1] & (1 << layer2)) == 0; }
		public static int GetLayerCollisionMask(int layer) { return s_LayerMatrix[layer]; }
		public static void SetLayerCollisionMask(int layer, int layerMask) { s_LayerMatrix[layer] = layerMask; }
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider2D collider1, Collider2D collider2, bool ignore)
		{
			long k = Key(collider1, collider2);
			if (ignore) s_IgnoredPairs.Add(k); else s_IgnoredPairs.Remove(k);
		}
		public static bool GetIgnoreCollision(Collider2D collider1, Collider2D collider2) { return s_IgnoredPairs.Contains(Key(collider1, collider2)); }

		static long Key(Collider2D a, Collider2D b)
		{
			int x = a.m_InstanceID, y = b.m_InstanceID;
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		static bool Interacts(Collider2D a, Collider2D b)
		{
			if ((s_LayerMatrix[a.m_GameObject.layer] & (1 << b.m_GameObject.layer)) == 0) return false;
			return !s_IgnoredPairs.Contains(Key(a, b));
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

		static bool Queryable(Collider2D c, int layerMask)
		{
			if ((layerMask & (1 << c.m_GameObject.layer)) == 0) return false;
			if (c.isTrigger && !queriesHitTriggers) return false;
			return true;
		}

		// ---- casts ----
		static List<RaycastHit2D> CastAll(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask, Collider2D except)
		{
			List<RaycastHit2D> hits = new List<RaycastHit2D>();
			Vector2 d = direction.sqrMagnitude > 0f ? direction.normalized : Vector2.zero;
			if (float.IsInfinity(distance) || distance > 1e6f) distance = 1e6f;
			if (distance < 0f) distance = 0f;
			foreach (Collider2D c in ActiveColliders())
			{
				if ((object)c == (object)except || !Queryable(c, layerMask)) continue;
				float t;
				Vector2 n;
				if (d == Vector2.zero)
				{
					if (c.SignedDistance(origin) > radius) continue;
					t = 0f;
					n = Vector2.zero;
				}
				else if (!c.Cast(origin, d, radius, distance, out t, out n)) continue;
				if (t == 0f && !queriesStartInColliders && c.SignedDistance(origin) <= radius) continue;
				Vector2 centroid = origin + d * t;
				Vector2 point = t == 0f ? c.ClosestPointOn(origin) : centroid - n * radius;
				hits.Add(new RaycastHit2D(c, point, n, t, distance > 0f ? t / distance : 0f, centroid));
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

		static RaycastHit2D First(List<RaycastHit2D> hits) { return hits.Count > 0 ? hits[0] : new RaycastHit2D(); }

		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return Raycast(origin, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return First(CastAll(origin, 0f, direction, distance, layerMask, null)); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth) { return Raycast(origin, direction, distance, layerMask); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask, float minDepth, float maxDepth) { return Raycast(origin, direction, distance, layerMask); }
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return CastAll(origin, 0f, direction, distance, layerMask, null).ToArray(); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results) { return RaycastNonAlloc(origin, direction, results, float.PositiveInfinity, DefaultRaycastLayers); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance) { return RaycastNonAlloc(origin, direction, results, distance, DefaultRaycastLayers); }
		public static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) { return Fill(CastAll(origin, 0f, direction, distance, layerMask, null), results); }
		internal static int RaycastNonAlloc(Vector2 origin, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, Collider2D except) { return Fill(CastAll(origin, 0f, direction, distance, layerMask, except), results); }

		public static RaycastHit2D Linecast(Vector2 start, Vector2 end) { return Linecast(start, end, DefaultRaycastLayers); }
		public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask) { return Raycast(start, end - start, (end - start).magnitude, layerMask); }
		public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers) { return RaycastAll(start, end - start, (end - start).magnitude, layerMask); }
		public static int LinecastNonAlloc(Vector2 start, Vector2 end, RaycastHit2D[] results, int layerMask = DefaultRaycastLayers) { return RaycastNonAlloc(start, end - start, results, (end - start).magnitude, layerMask); }

		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction) { return CircleCast(origin, radius, direction, float.PositiveInfinity, DefaultRaycastLayers); }
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance) { return CircleCast(origin, radius, direction, distance, DefaultRaycastLayers); }
		public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask) { return First(CastAll(origin, radius, direction, distance, layerMask, null)); }
		public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return CastAll(origin, radius, direction, distance, layerMask, null).ToArray(); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results) { return CircleCastNonAlloc(origin, radius, direction, results, float.PositiveInfinity, DefaultRaycastLayers); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance) { return CircleCastNonAlloc(origin, radius, direction, results, distance, DefaultRaycastLayers); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask) { return Fill(CastAll(origin, radius, direction, distance, layerMask, null), results); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth) { return CircleCastNonAlloc(origin, radius, direction, results, distance, layerMask); }
		public static int CircleCastNonAlloc(Vector2 origin, float radius, Vector2 direction, RaycastHit2D[] results, float distance, int layerMask, float minDepth, float maxDepth) { return CircleCastNonAlloc(origin, radius, direction, results, distance, layerMask); }

		// ---- overlaps ----
		static List<Collider2D> OverlapAll(Func<Collider2D, bool> test, int layerMask)
		{
			List<Collider2D> r = new List<Collider2D>();
			foreach (Collider2D c in ActiveColliders())
				if (Queryable(c, layerMask) && test(c)) r.Add(c);
			return r;
		}
		static int Fill(List<Collider2D> cols, Collider2D[] results)
		{
			int n = Math.Min(cols.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = cols[i];
			return n;
		}
		static Func<Collider2D, bool> CircleTest(Vector2 point, float radius) { return c => c.SignedDistance(point) <= radius; }
		static Func<Collider2D, bool> BoxTest(Vector2 point, Vector2 size, float angle)
		{
			Vector2 h = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f);
			float a = angle * Mathf.Deg2Rad;
			return c =>
			{
				if (c.IsCircle)
				{
					Vector2 d = c.WorldCenter() - point;
					float ca = (float)Math.Cos(-a), sa = (float)Math.Sin(-a);
					Vector2 l = new Vector2(d.x * ca - d.y * sa, d.x * sa + d.y * ca);
					Vector2 q = new Vector2(Math.Abs(l.x) - h.x, Math.Abs(l.y) - h.y);
					float sd = new Vector2(Math.Max(q.x, 0f), Math.Max(q.y, 0f)).magnitude + Math.Min(Math.Max(q.x, q.y), 0f);
					return sd <= c.WorldRadius();
				}
				return BoxBox(point, h, a, c.WorldCenter(), c.HalfSize(), c.WorldAngle());
			};
		}

		public static Collider2D OverlapPoint(Vector2 point) { return OverlapPoint(point, DefaultRaycastLayers); }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { List<Collider2D> l = OverlapAll(c => c.SignedDistance(point) <= 0f, layerMask); return l.Count > 0 ? l[0] : null; }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask, float minDepth) { return OverlapPoint(point, layerMask); }
		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) { return OverlapAll(c => c.SignedDistance(point) <= 0f, layerMask).ToArray(); }
		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(OverlapAll(c => c.SignedDistance(point) <= 0f, layerMask), results); }

		public static Collider2D OverlapCircle(Vector2 point, float radius) { return OverlapCircle(point, radius, DefaultRaycastLayers); }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) { List<Collider2D> l = OverlapAll(CircleTest(point, radius), layerMask); return l.Count > 0 ? l[0] : null; }
		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask, float minDepth) { return OverlapCircle(point, radius, layerMask); }
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) { return OverlapAll(CircleTest(point, radius), layerMask).ToArray(); }
		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(OverlapAll(CircleTest(point, radius), layerMask), results); }

		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle) { return OverlapBox(point, size, angle, DefaultRaycastLayers); }
		public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask) { List<Collider2D> l = OverlapAll(BoxTest(point, size, angle), layerMask); return l.Count > 0 ? l[0] : null; }
		public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) { return OverlapAll(BoxTest(point, size, angle), layerMask).ToArray(); }
		public static int OverlapBoxNonAlloc(Vector2 point, Vector2 size, float angle, Collider2D[] results, int layerMask = DefaultRaycastLayers) { return Fill(OverlapAll(BoxTest(point, size, angle), layerMask), results); }

		public static Collider2D OverlapArea(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			return OverlapBox((pointA + pointB) / 2f, new Vector2(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y)), 0f, layerMask);
		}
		public static Collider2D[] OverlapAreaAll(Vector2 pointA, Vector2 pointB, int layerMask = DefaultRaycastLayers)
		{
			return OverlapBoxAll((pointA + pointB) / 2f, new Vector2(Math.Abs(pointA.x - pointB.x), Math.Abs(pointA.y - pointB.y)), 0f, layerMask);
		}

		public static bool IsTouching(Collider2D collider1, Collider2D collider2) { return Overlaps(collider1, collider2); }
		public static bool IsTouchingLayers(Collider2D collider, int layerMask = AllLayers) { return collider.IsTouchingLayers(layerMask); }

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
						bool da = ra.bodyType == RigidbodyType2D.Dynamic && ra.simulated;
						bool db = (object)rb != null && rb.bodyType == RigidbodyType2D.Dynamic && rb.simulated;
						if (!da && !db) continue; // kinematic/static pairs do not collide
						Separate(a, b, da ? ra : null, db ? rb : null);
					}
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
				if (!callbacksOnDisable && (!p.a.isActiveAndEnabled || !p.b.isActiveAndEnabled)) continue;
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
