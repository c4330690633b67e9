// Stand-in for UnityEngine Input/KeyCode, Random and LayerMask: input is fed by the host (PressKey, SetAxis); Random is seedable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { Escape }

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();

		// ---- host-facing ----
		// the key is down (GetKeyDown) during exactly the next frame
		public static void PressKey(KeyCode key) { s_Queued.Add(key); }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = Mathf.Clamp(value, -1f, 1f); }

		internal static void BeginFrame()
		{
			s_Down.Clear();
			foreach (KeyCode k in s_Queued) if (!s_Held.Contains(k)) s_Down.Add(k);
			s_Held = new HashSet<KeyCode>(s_Queued);
			s_Queued.Clear();
		}

		internal static void ResetAll()
		{
			s_Queued.Clear(); s_Held.Clear(); s_Down.Clear(); s_Axes.Clear();
		}

		// ---- Unity API ----
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }

		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
	}

	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		public static void InitState(int seed) { s_Rng = new System.Random(seed); }

		// [min, max) for ints (min when max <= min), [min, max] for floats
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)Math.Floor(s_Rng.NextDouble() * (max - (long)min));
		}
		public static float Range(float min, float max)
		{
			return min + (float)s_Rng.NextDouble() * (max - min);
		}

		public static float value { get { return (float)s_Rng.NextDouble(); } }
	}

	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }
	}
}
