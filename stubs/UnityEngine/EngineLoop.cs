// Stand-in for the Unity player loop: EngineLoop.Step() runs one frame (Start, FixedUpdate, physics, Update, Invoke, coroutines, onUpdate, LateUpdate, end of frame, deferred Destroy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class EngineLoop
	{
		// plugins that tick once per frame subscribe here (after Update and coroutines, before LateUpdate)
		public static event Action onUpdate;
		// raised by Reset() after every object is gone, so plugins can drop their state
		public static event Action onReset;

		static readonly List<GameObject> s_GameObjects = new List<GameObject>();
		static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
		static readonly List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
		static readonly List<ScriptableObject> s_PendingScriptables = new List<ScriptableObject>();
		static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
		internal static int s_Suspend;
		static bool s_InStep;

		sealed class InvokeEntry
		{
			public MonoBehaviour owner;
			public string method;
			public double time;
			public bool done;
		}

		static GameObject s_PrefabRoot;

		// Host-facing: an inactive container for prefabs. Objects under it get no messages and are not found or simulated
		// (their hierarchy is inactive), while an active prefab's Instantiate copy (without a parent) is active, as in Unity.
		public static Transform prefabRoot
		{
			get
			{
				if (s_PrefabRoot == null)
				{
					s_PrefabRoot = new GameObject("[Prefabs]");
					s_PrefabRoot.SetActive(false);
				}
				return s_PrefabRoot.transform;
			}
		}

		// ---------------- frame ----------------
		public static void Step()
		{
			if (s_InStep) throw new InvalidOperationException("EngineLoop.Step is not re-entrant");
			s_InStep = true;
			try
			{
				Time.Advance();
				Input.BeginFrame();

				foreach (MonoBehaviour b in s_Behaviours.ToArray())
				{
					if (b.m_Destroyed || !b.m_Running || b.m_Started) continue;
					b.m_Started = true;
					object r = CallMessage(b, "Start", null, false);
					IEnumerator e = r as IEnumerator;
					if (e != null && !b.m_Destroyed && b.gameObject.activeInHierarchy) StartCoroutine(b, e);
				}

				// FixedUpdate and the physics step run exactly once per frame with the frame's
				// delta time, whereas Unity runs them zero or more times per frame at a fixed
				// timestep.
				CallAll("FixedUpdate");
				Physics2D.Simulate(Time.deltaTime);
				CallAll("Update");
				RunInvokes();
				RunCoroutines(false);
				Action u = onUpdate;
				if (u != null)
				{
					foreach (Action a in u.GetInvocationList())
					{
						try { ((Action)a)(); }
						catch (Exception ex) { ReportException(ex); }
					}
				}
				Animator.TickAll();
				CallAll("LateUpdate");
				RunCoroutines(true);
				ProcessDestroyQueue();
				Compact();
			}
			finally
			{
				s_InStep = false;
			}
		}

		// Host-facing: build a scene "as stored". Between BeginSceneLoad and EndSceneLoad no Awake/OnEnable runs
		// (AddComponent, SetActive, ScriptableObject.CreateInstance); EndSceneLoad then sends Awake/OnEnable to the
		// ScriptableObjects made meanwhile and to every behaviour of active objects, like Unity loading a scene.
		public static void BeginSceneLoad() { s_Suspend++; }
		public static void EndSceneLoad()
		{
			if (s_Suspend > 0) s_Suspend--;
			if (s_Suspend > 0) return;
			ScriptableObject[] pending = s_PendingScriptables.ToArray();
			s_PendingScriptables.Clear();
			foreach (ScriptableObject so in pending)
			{
				if (so.m_Destroyed) continue;
				CallMessage(so, "Awake", null, false);
				CallMessage(so, "OnEnable", null, false);
			}
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) RefreshHierarchy(go);
		}

		// destroys every object and clears the loop (for tests)
		public static void Reset()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed && (object)go.m_Transform.m_Parent == null) DestroyNow(go);
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed) DestroyNow(go);
			s_GameObjects.Clear();
			s_Behaviours.Clear();
			s_Scriptables.Clear();
			s_PendingScriptables.Clear();
			s_Coroutines.Clear();
			s_Invokes.Clear();
			s_DestroyQueue.Clear();
			s_Suspend = 0;
			Time.ResetClock();
			Input.ResetAll();
			Physics2D.ResetAll();
			Animator.ResetAll();
			Resources.Clear();
			Action r = onReset;
			if (r != null) r();
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in s_Behaviours.ToArray())
			{
				if (b.m_Destroyed || !b.m_Running || !b.m_Started) continue;
				MethodInfo m = Messages.Find(b.GetType(), message);
				if (m == null) continue;
				Invoke(b, m, null);
			}
		}

		// ---------------- registries ----------------
		internal static void RegisterGameObject(GameObject go) { s_GameObjects.Add(go); }

		internal static IEnumerable<GameObject> AllGameObjects()
		{
			foreach (GameObject go in s_GameObjects.ToArray())
				if (!go.m_Destroyed) yield return go;
		}

		// every live GameObject (host-facing, e.g. to print the scene)
		public static GameObject[] GetAllGameObjects()
		{
			List<GameObject> l = new List<GameObject>();
			foreach (GameObject go in s_GameObjects) if (!go.m_Destroyed) l.Add(go);
			return l.ToArray();
		}

		internal static IEnumerable<Object> EnumerateObjects(Type type, bool includeInactive)
		{
			if (type == typeof(GameObject))
			{
				foreach (GameObject go in AllGameObjects())
					if (includeInactive || go.activeInHierarchy) yield return go;
				yield break;
			}
			// When the type is Object, only components and ScriptableObjects are yielded, and
			// GameObjects come only when GameObject itself is asked for, whereas Unity's search by
			// Object also returns GameObjects.
			if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
			{
				foreach (GameObject go in AllGameObjects())
				{
					if (!includeInactive && !go.activeInHierarchy) continue;
					foreach (Component c in go.m_Components.ToArray())
						if (type.IsInstanceOfType(c) && !c.m_Destroyed) yield return c;
				}
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
			{
				foreach (ScriptableObject so in s_Scriptables.ToArray())
					if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
			}
		}

		internal static void ScriptableCreated(ScriptableObject so)
		{
			s_Scriptables.Add(so);
			if (s_Suspend > 0) { s_PendingScriptables.Add(so); return; }
			CallMessage(so, "Awake", null, false);
			CallMessage(so, "OnEnable", null, false);
		}

		internal static void ComponentAdded(Component c)
		{
			Physics2D.ComponentAdded(c);
			MonoBehaviour b = c as MonoBehaviour;
			if ((object)b == null) return;
			s_Behaviours.Add(b);
			RefreshBehaviour(b);
		}

		// ---------------- activation ----------------
		internal static void RefreshBehaviour(MonoBehaviour b)
		{
			if (s_Suspend > 0 || b.m_Destroyed || (object)b.m_GameObject == null) return;
			bool goActive = b.m_GameObject.activeInHierarchy;
			if (goActive && !b.m_Awoken)
			{
				b.m_Awoken = true;
				CallMessage(b, "Awake", null, false);
				if (b.m_Destroyed) return;
				goActive = b.m_GameObject.activeInHierarchy;
			}
			bool want = goActive && b.m_Enabled && b.m_Awoken;
			if (want && !b.m_Running)
			{
				b.m_Running = true;
				CallMessage(b, "OnEnable", null, false);
			}
			else if (!want && b.m_Running)
			{
				b.m_Running = false;
				CallMessage(b, "OnDisable", null, false);
			}
			if (!goActive) StopAllCoroutines(b);
		}

		internal static void RefreshHierarchy(GameObject go)
		{
			Physics2D.s_Version++;
			if (s_Suspend > 0 || go.m_Destroyed) return;
			foreach (Component c in go.m_Components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b != null) RefreshBehaviour(b);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray())
				RefreshHierarchy(child.m_GameObject);
		}

		// ---------------- destroy ----------------
		internal static void QueueDestroy(Object obj, float t)
		{
			s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, t > 0f ? Time.s_Time + t : double.MinValue));
		}

		static void ProcessDestroyQueue()
		{
			if (s_DestroyQueue.Count == 0) return;
			List<KeyValuePair<Object, double>> due = new List<KeyValuePair<Object, double>>();
			for (int i = 0; i < s_DestroyQueue.Count; i++)
			{
				if (s_DestroyQueue[i].Value <= Time.s_Time + 1e-6)
				{
					due.Add(s_DestroyQueue[i]);
					s_DestroyQueue.RemoveAt(i);
					i--;
				}
			}
			foreach (var kv in due)
				if (!kv.Key.m_Destroyed) DestroyNow(kv.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			Physics2D.s_Version++;
			if (obj.m_Destroyed) return;
			GameObject go = obj as GameObject;
			if ((object)go != null) { DestroyGameObject(go); return; }
			Component c = obj as Component;
			if ((object)c != null)
			{
				// Destroying a Transform destroys its whole GameObject here, whereas Unity refuses
				// and logs an error saying to destroy the GameObject instead.
				if (c is Transform)
				{
					if (!((object)c.m_GameObject == null)) DestroyGameObject(c.m_GameObject);
					return;
				}
				MonoBehaviour b = c as MonoBehaviour;
				if ((object)b != null)
				{
					if (b.m_Running) { b.m_Running = false; CallMessage(b, "OnDisable", null, false); }
					if (b.m_Awoken) CallMessage(b, "OnDestroy", null, false);
					StopAllCoroutines(b);
					CancelInvoke(b);
				}
				if ((object)c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
				c.m_Destroyed = true;
				Physics2D.ComponentRemoved(c);
				return;
			}
			ScriptableObject so = obj as ScriptableObject;
			if ((object)so != null)
			{
				CallMessage(so, "OnDisable", null, false);
				CallMessage(so, "OnDestroy", null, false);
			}
			obj.m_Destroyed = true;
		}

		static void DestroyGameObject(GameObject root)
		{
			List<GameObject> all = new List<GameObject>();
			Collect(root, all);
			foreach (GameObject go in all)
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.m_Running && !b.m_Destroyed) { b.m_Running = false; CallMessage(b, "OnDisable", null, false); }
				}
			foreach (GameObject go in all)
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null && b.m_Awoken && !b.m_Destroyed) CallMessage(b, "OnDestroy", null, false);
				}
			if (!root.m_Destroyed) root.m_Transform.DetachFromParentRaw();
			foreach (GameObject go in all)
			{
				foreach (Component c in go.m_Components.ToArray())
				{
					MonoBehaviour b = c as MonoBehaviour;
					if ((object)b != null) { StopAllCoroutines(b); CancelInvoke(b); }
					c.m_Destroyed = true;
					Physics2D.ComponentRemoved(c);
				}
				go.m_Destroyed = true;
			}
		}

		static void Collect(GameObject go, List<GameObject> all)
		{
			if (go.m_Destroyed) return;
			all.Add(go);
			foreach (Transform t in go.m_Transform.m_Children.ToArray()) Collect(t.m_GameObject, all);
		}

		static void Compact()
		{
			s_GameObjects.RemoveAll(g => g.m_Destroyed);
			s_Behaviours.RemoveAll(b => b.m_Destroyed);
			s_Coroutines.RemoveAll(c => c.m_Done);
			s_Invokes.RemoveAll(i => i.done);
		}

		// ---------------- messages ----------------
		internal static object Invoke(object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException tie)
			{
				ReportException(tie.InnerException ?? tie);
			}
			catch (Exception ex)
			{
				ReportException(ex);
			}
			return null;
		}

		// Calls a message by name; with hasArg, a method of one parameter gets `arg`, one of none is called without.
		// Returns the method's result (or a non-null marker when found and void).
		internal static object CallMessage(object target, string name, object arg, bool hasArg)
		{
			MethodInfo m = Messages.Find(target.GetType(), name);
			if (m == null) return null;
			int n = m.GetParameters().Length;
			object[] args = n == 0 ? null : new object[] { hasArg ? arg : null };
			if (n > 1)
			{
				args = new object[n];
				args[0] = arg;
			}
			object r = Invoke(target, m, args);
			return r ?? (object)Messages.Found;
		}

		// exceptions thrown by game code inside a message: logged (standard error) and the frame goes on, like Unity
		public static void ReportException(Exception ex)
		{
			Console.Error.WriteLine("[Exception] " + ex.GetType().Name + ": " + ex.Message + "\n" + TrimStack(ex.StackTrace));
			Application.RaiseLog(ex.GetType().Name + ": " + ex.Message, ex.StackTrace ?? "", LogType.Exception);
		}

		static string TrimStack(string st)
		{
			if (st == null) return "";
			List<string> keep = new List<string>();
			foreach (string line in st.Split('\n'))
				if (!line.Contains("System.Reflection.") && !line.Contains("InvokeStub_")) keep.Add(line.TrimEnd('\r'));
			return string.Join("\n", keep);
		}

		static class Messages
		{
			internal static readonly object Found = new object();
			static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

			internal static MethodInfo Find(Type type, string name)
			{
				Dictionary<string, MethodInfo> d;
				if (!s_Cache.TryGetValue(type, out d)) { d = new Dictionary<string, MethodInfo>(); s_Cache[type] = d; }
				MethodInfo m;
				if (d.TryGetValue(name, out m)) return m;
				m = null;
				for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
				{
					foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						if (mi.Name != name || mi.IsGenericMethodDefinition || mi.IsAbstract) continue;
						if (m == null || mi.GetParameters().Length < m.GetParameters().Length) m = mi;
					}
					if (m != null) break;
				}
				d[name] = m;
				return m;
			}
		}

		// ---------------- coroutines ----------------
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (owner.m_Destroyed || (object)owner.m_GameObject == null || !owner.m_GameObject.activeInHierarchy)
			{
				Debug.LogError(owner.name + " is inactive: its coroutine does not run");
				return null;
			}
			Coroutine co = new Coroutine();
			co.m_Owner = owner;
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}

		static void Advance(Coroutine co)
		{
			while (!co.m_Done)
			{
				if (co.m_Owner.m_Destroyed) { co.m_Done = true; return; }
				IEnumerator top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception ex)
				{
					ReportException(ex);
					co.m_Done = true;
					return;
				}
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count == 0) { co.m_Done = true; ResumeWaiters(co); return; }
					continue;
				}
				object y = top.Current;
				co.m_ResumeFrame = Time.s_FrameCount + 1;
				co.m_WaitFor = null;
				if (y == null) { co.m_WaitKind = 0; return; }
				WaitForSeconds ws = y as WaitForSeconds;
				if (ws != null) { co.m_WaitKind = 1; co.m_ResumeTime = Time.s_Time + ws.m_Seconds; return; }
				if (y is WaitForEndOfFrame) { co.m_WaitKind = 3; return; }
				Coroutine other = y as Coroutine;
				if (other != null) { co.m_WaitKind = 4; co.m_WaitFor = other; return; }
				IEnumerator nested = y as IEnumerator;
				if (nested != null) { co.m_Stack.Push(nested); continue; }
				co.m_WaitKind = 0;
				return;
			}
		}

		// a coroutine waiting on `done` (yield return StartCoroutine(...)) goes on in the same frame
		static void ResumeWaiters(Coroutine done)
		{
			foreach (Coroutine w in s_Coroutines.ToArray())
			{
				if (w.m_Done || w.m_WaitKind != 4 || w.m_WaitFor != done) continue;
				if (w.m_Owner.m_Destroyed || !w.m_Owner.m_GameObject.activeInHierarchy) continue;
				if (Time.s_FrameCount < w.m_ResumeFrame) continue;
				w.m_WaitFor = null;
				Advance(w);
			}
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
				bool ready;
				if (endOfFrame) ready = co.m_WaitKind == 3;
				else
				{
					switch (co.m_WaitKind)
					{
						case 0: ready = Time.s_FrameCount >= co.m_ResumeFrame; break;
						case 1: ready = Time.s_FrameCount >= co.m_ResumeFrame && Time.s_Time >= co.m_ResumeTime - 1e-6; break;
						case 4: ready = Time.s_FrameCount >= co.m_ResumeFrame && (co.m_WaitFor == null || co.m_WaitFor.m_Done); break;
						default: ready = false; break;
					}
				}
				if (ready) Advance(co);
			}
		}

		internal static void StopAllCoroutines(MonoBehaviour owner)
		{
			foreach (Coroutine co in s_Coroutines)
				if ((object)co.m_Owner == (object)owner) co.m_Done = true;
		}

		// ---------------- Invoke ----------------
		internal static void AddInvoke(MonoBehaviour owner, string method, float time)
		{
			if (Messages.Find(owner.GetType(), method) == null)
			{
				Debug.LogError(owner.GetType().Name + " has no method " + method + " to invoke");
				return;
			}
			InvokeEntry e = new InvokeEntry();
			e.owner = owner;
			e.method = method;
			e.time = Time.s_Time + Math.Max(0f, time);
			s_Invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour owner)
		{
			foreach (InvokeEntry e in s_Invokes)
				if ((object)e.owner == (object)owner) e.done = true;
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry e in s_Invokes.ToArray())
			{
				if (e.done) continue;
				if (e.owner.m_Destroyed) { e.done = true; continue; }
				if (Time.s_Time < e.time - 1e-6) continue;
				e.done = true;
				CallMessage(e.owner, e.method, null, false);
			}
		}
	}
}
