// Stand-in for UnityEngine Animator/RuntimeAnimatorController/AnimationClip/AnimationEvent: keeps the bools; clips bound by the host to a trigger/bool/state send their animation events to the GameObject at their times. Also Unity's exception types.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class AnimationEvent
	{
		public string functionName { get; set; }
		public float time { get; set; }
		public int intParameter { get; set; }
		public float floatParameter { get; set; }
		public string stringParameter { get; set; }
		public Object objectReferenceParameter { get; set; }
		public AnimationEvent() { }
	}

	public sealed class AnimationClip : Object
	{
		readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		/// <summary>
		/// Settable here with a default of 1 second, whereas Unity's length is read-only and comes
		/// from the clip's curves; here it decides when a non-looping clip stops and a looping one
		/// restarts.
		/// </summary>
		public float length { get; set; } = 1f;
		public bool isLooping { get; set; }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly Dictionary<int, AnimationClip> m_Bindings = new Dictionary<int, AnimationClip>();

		public RuntimeAnimatorController() { }

		// host-facing: `clip` plays when the trigger (or bool turned true, or state played) named `parameterOrState` is set
		public void BindClip(string parameterOrState, AnimationClip clip)
		{
			m_Bindings[Animator.StringToHash(parameterOrState)] = clip;
		}
	}

	public sealed class Animator : Behaviour
	{
		static readonly List<Animator> s_Playing = new List<Animator>();

		readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
		AnimationClip m_Clip;
		double m_ClipStart;
		int m_NextEvent;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			return (int)(crc ^ 0xFFFFFFFFu);
		}

		// ---- parameters ----
		public void SetTrigger(int id) { TryPlayBound(id); }
		public void SetBool(int id, bool value)
		{
			bool was = GetBool(id);
			m_Params[id] = value;
			if (value && !was) TryPlayBound(id);
		}
		public bool GetBool(int id) { object v; return m_Params.TryGetValue(id, out v) && v is bool && (bool)v; }
		/// <summary>
		/// Ignored here, whereas Unity stores float parameters for the controller to use.
		/// </summary>
		public void SetFloat(int id, float value) { }
		/// <summary>
		/// Empty here, whereas Unity's Animator.Update evaluates the controller by the given
		/// deltaTime.
		/// </summary>
		public void Update(float deltaTime) { }

		void TryPlayBound(int id)
		{
			RuntimeAnimatorController rac = runtimeAnimatorController;
			AnimationClip clip;
			if ((object)rac == null || !rac.m_Bindings.TryGetValue(id, out clip)) return;
			m_Clip = clip;
			m_ClipStart = Time.s_Time;
			m_NextEvent = 0;
			if (!s_Playing.Contains(this)) s_Playing.Add(this);
		}

		void FireDue()
		{
			if ((object)m_Clip == null || m_Destroyed || !isActiveAndEnabled) return;
			AnimationEvent[] evs = m_Clip.events;
			Array.Sort(evs, (a, b) => a.time.CompareTo(b.time));
			double elapsed = (Time.s_Time - m_ClipStart) * speed;
			while (m_NextEvent < evs.Length && evs[m_NextEvent].time <= elapsed + 1e-6)
			{
				AnimationEvent e = evs[m_NextEvent++];
				// Sends the string parameter first, then a non-zero float, then a non-zero int,
				// then the object, whereas Unity chooses the argument by the receiving method's
				// parameter type.
				object arg = e.stringParameter != null ? (object)e.stringParameter : e.floatParameter != 0f ? (object)e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : (object)e.objectReferenceParameter;
				gameObject.SendMessage(e.functionName, arg);
				if ((object)m_Clip == null) return;
			}
			if (m_NextEvent >= evs.Length && elapsed >= m_Clip.length)
			{
				if (m_Clip.isLooping) { m_ClipStart = Time.s_Time; m_NextEvent = 0; }
				else m_Clip = null;
			}
		}

		// called once per frame by EngineLoop (after Update and coroutines): fires due events
		internal static void TickAll()
		{
			foreach (Animator a in s_Playing.ToArray())
			{
				if (a.m_Destroyed) { s_Playing.Remove(a); continue; }
				a.FireDue();
				if ((object)a.m_Clip == null) s_Playing.Remove(a);
			}
		}

		internal static void ResetAll() { s_Playing.Clear(); }
	}

	public class UnassignedReferenceException : SystemException
	{
		public UnassignedReferenceException() { }
	}

	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}
}
