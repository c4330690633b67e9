// Stand-in for UnityEngine Animator/RuntimeAnimatorController/AnimationClip/AnimationEvent: records parameters; clips bound by the host to a trigger/bool/state send their animation events to the GameObject at their times. Also Unity's exception types.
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
		public float length { get; set; } = 1f;
		public float frameRate { get; set; } = 60f;
		public bool isLooping { get; set; }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events.Clear(); if (value != null) m_Events.AddRange(value); } }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public class RuntimeAnimatorController : Object
	{
		internal readonly Dictionary<int, AnimationClip> m_Bindings = new Dictionary<int, AnimationClip>();
		readonly List<AnimationClip> m_Clips = new List<AnimationClip>();

		public RuntimeAnimatorController() { }

		public AnimationClip[] animationClips { get { return m_Clips.ToArray(); } }

		// host-facing: `clip` plays when the trigger (or bool turned true, or state played) named `parameterOrState` is set
		public void BindClip(string parameterOrState, AnimationClip clip)
		{
			m_Bindings[Animator.StringToHash(parameterOrState)] = clip;
			if (!m_Clips.Contains(clip)) m_Clips.Add(clip);
		}
	}

	public sealed class Animator : Behaviour
	{
		static readonly Dictionary<int, string> s_Names = new Dictionary<int, string>();
		static readonly List<Animator> s_Playing = new List<Animator>();

		readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
		readonly HashSet<int> m_Triggers = new HashSet<int>();
		AnimationClip m_Clip;
		int m_StateHash;
		double m_ClipStart;
		int m_NextEvent;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1f;
		public bool applyRootMotion { get; set; }
		public bool isInitialized { get { return true; } }
		public bool hasBoundPlayables { get { return (object)runtimeAnimatorController != null; } }

		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			int h = (int)(crc ^ 0xFFFFFFFFu);
			lock (s_Names) s_Names[h] = name;
			return h;
		}

		// host-facing: the name behind a hash made by StringToHash (null if unknown)
		public static string HashToName(int hash)
		{
			string n;
			lock (s_Names) return s_Names.TryGetValue(hash, out n) ? n : null;
		}

		// ---- parameters ----
		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { m_Triggers.Add(id); if (TryPlayBound(id)) m_Triggers.Remove(id); }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { m_Triggers.Remove(id); }
		// host-facing: whether the trigger is set and not consumed (a trigger with a bound clip is consumed when the clip starts)
		public bool IsTriggerSet(string name) { return m_Triggers.Contains(StringToHash(name)); }

		public void SetBool(string name, bool value) { SetBool(StringToHash(name), value); }
		public void SetBool(int id, bool value)
		{
			bool was = GetBool(id);
			m_Params[id] = value;
			if (value && !was) TryPlayBound(id);
		}
		public bool GetBool(string name) { return GetBool(StringToHash(name)); }
		public bool GetBool(int id) { object v; return m_Params.TryGetValue(id, out v) && v is bool && (bool)v; }

		public void SetFloat(string name, float value) { m_Params[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { m_Params[id] = value; }
		public void SetFloat(string name, float value, float dampTime, float deltaTime) { SetFloat(name, value); }
		public void SetFloat(int id, float value, float dampTime, float deltaTime) { SetFloat(id, value); }
		public float GetFloat(string name) { return GetFloat(StringToHash(name)); }
		public float GetFloat(int id) { object v; return m_Params.TryGetValue(id, out v) && v is float ? (float)v : 0f; }

		public void SetInteger(string name, int value) { m_Params[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { m_Params[id] = value; }
		public int GetInteger(string name) { return GetInteger(StringToHash(name)); }
		public int GetInteger(int id) { object v; return m_Params.TryGetValue(id, out v) && v is int ? (int)v : 0; }

		// ---- states ----
		public void Play(string stateName) { Play(StringToHash(stateName), -1, 0f); }
		public void Play(string stateName, int layer) { Play(StringToHash(stateName), layer, 0f); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); }
		public void Play(int stateNameHash) { Play(stateNameHash, -1, 0f); }
		public void Play(int stateNameHash, int layer) { Play(stateNameHash, layer, 0f); }
		public void Play(int stateNameHash, int layer, float normalizedTime)
		{
			m_StateHash = stateNameHash;
			TryPlayBound(stateNameHash);
		}
		public void CrossFade(string stateName, float transitionDuration) { Play(stateName); }
		public void CrossFade(int stateHashName, float transitionDuration) { Play(stateHashName); }
		public void CrossFade(string stateName, float transitionDuration, int layer) { Play(stateName, layer); }
		public void Rebind() { m_Params.Clear(); m_Triggers.Clear(); m_Clip = null; }
		public void Update(float deltaTime) { }

		bool TryPlayBound(int id)
		{
			RuntimeAnimatorController rac = runtimeAnimatorController;
			AnimationClip clip;
			if ((object)rac == null || !rac.m_Bindings.TryGetValue(id, out clip)) return false;
			m_Clip = clip;
			m_StateHash = id;
			m_ClipStart = Time.s_Time;
			m_NextEvent = 0;
			if (!s_Playing.Contains(this)) s_Playing.Add(this);
			return true;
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
				object arg = e.stringParameter != null ? (object)e.stringParameter : e.floatParameter != 0f ? (object)e.floatParameter : e.intParameter != 0 ? (object)e.intParameter : (object)e.objectReferenceParameter;
				gameObject.SendMessage(e.functionName, arg, SendMessageOptions.DontRequireReceiver);
				if ((object)m_Clip == null) return;
			}
			if (m_NextEvent >= evs.Length && elapsed >= m_Clip.length)
			{
				if (m_Clip.isLooping) { m_ClipStart = Time.s_Time; m_NextEvent = 0; }
				else m_Clip = null;
			}
		}

		// called once per frame by EngineLoop (after Update and coroutines): fires due events, consumes triggers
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
		public UnassignedReferenceException(string message) : base(message) { }
	}

	public class MissingReferenceException : SystemException
	{
		public MissingReferenceException() { }
		public MissingReferenceException(string message) : base(message) { }
	}

	public class MissingComponentException : SystemException
	{
		public MissingComponentException() { }
		public MissingComponentException(string message) : base(message) { }
	}
}
