// Stand-in for UnityEngine Component/Behaviour/MonoBehaviour/ScriptableObject: lookups, enabled state, coroutines and Invoke run by EngineLoop.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject m_GameObject;

		/// <summary>
		/// There is no liveness check here, so a destroyed component still returns its GameObject,
		/// whereas Unity throws MissingReferenceException.
		/// </summary>
		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { CheckAlive(); return (object)m_GameObject == null ? null : m_GameObject.m_Transform; } }

		internal override string GetNameInternal() { return (object)m_GameObject == null ? base.GetNameInternal() : m_GameObject.name; }
		internal override void SetNameInternal(string value) { if ((object)m_GameObject == null) base.SetNameInternal(value); else m_GameObject.name = value; }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
		public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }
	}

	public class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value) return;
				m_Enabled = value;
				Physics2D.s_Version++;
				if (this is MonoBehaviour) EngineLoop.RefreshBehaviour((MonoBehaviour)this);
			}
		}

		public bool isActiveAndEnabled { get { return m_Enabled && (object)m_GameObject != null && m_GameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool m_Awoken;
		internal bool m_Running;   // OnEnable called, OnDisable not yet
		internal bool m_Started;

		// ---- coroutines ----
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			return EngineLoop.StartCoroutine(this, routine);
		}

		// ---- invoke ----
		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time); }
	}

	public class ScriptableObject : Object
	{
		public ScriptableObject() { }

		public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			so.name = "";
			EngineLoop.ScriptableCreated(so);
			return so;
		}
	}
}
