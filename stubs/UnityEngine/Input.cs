// Stand-in for UnityEngine Input/KeyCode, Random and LayerMask: input is fed by the host (PressKey, HoldKey, SetAxis, SetMousePosition); Random is seedable.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
		Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36, Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41,
		Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64,
		LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
		Keypad8 = 264, Keypad9 = 265, KeypadPeriod = 266, KeypadDivide = 267, KeypadMultiply = 268, KeypadMinus = 269,
		KeypadPlus = 270, KeypadEnter = 271, KeypadEquals = 272,
		UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		F13 = 294, F14 = 295, F15 = 296,
		Numlock = 300, CapsLock = 301, ScrollLock = 302, RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
		RightAlt = 307, LeftAlt = 308, RightCommand = 309, RightApple = 309, LeftCommand = 310, LeftApple = 310,
		LeftWindows = 311, RightWindows = 312, AltGr = 313, Help = 315, Print = 316, SysReq = 317, Break = 318, Menu = 319,
		Mouse0 = 323, Mouse1 = 324, Mouse2 = 325, Mouse3 = 326, Mouse4 = 327, Mouse5 = 328, Mouse6 = 329,
		JoystickButton0 = 330, JoystickButton1 = 331, JoystickButton2 = 332, JoystickButton3 = 333
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> s_Queued = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_HostHeld = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_Up = new HashSet<KeyCode>();
		static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
		static Vector3 s_MousePosition;

		// ---- host-facing ----
		// the key is down (GetKeyDown, GetKey) during exactly the next frame, and up (GetKeyUp) in the one after
		public static void PressKey(KeyCode key) { s_Queued.Add(key); }
		// the key stays held from the next frame until HoldKey(key, false)
		public static void HoldKey(KeyCode key, bool held) { if (held) s_HostHeld.Add(key); else s_HostHeld.Remove(key); }
		public static void SetAxis(string axisName, float value) { s_Axes[axisName] = Mathf.Clamp(value, -1f, 1f); }
		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }

		internal static void BeginFrame()
		{
			HashSet<KeyCode> cur = new HashSet<KeyCode>(s_HostHeld);
			cur.UnionWith(s_Queued);
			s_Queued.Clear();
			s_Down.Clear();
			s_Up.Clear();
			foreach (KeyCode k in cur) if (!s_Held.Contains(k)) s_Down.Add(k);
			foreach (KeyCode k in s_Held) if (!cur.Contains(k)) s_Up.Add(k);
			s_Held = cur;
		}

		internal static void EndFrame() { }

		internal static void ResetAll()
		{
			s_Queued.Clear(); s_HostHeld.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Axes.Clear();
			s_MousePosition = Vector3.zero;
		}

		// ---- Unity API ----
		public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }
		public static bool GetKey(string name) { return GetKey(ParseKey(name)); }
		public static bool GetKeyDown(string name) { return GetKeyDown(ParseKey(name)); }
		public static bool GetKeyUp(string name) { return GetKeyUp(ParseKey(name)); }

		static KeyCode ParseKey(string name)
		{
			KeyCode k;
			if (name != null && name.Length == 1 && char.IsLetterOrDigit(name[0]))
				return char.IsDigit(name[0]) ? KeyCode.Alpha0 + (name[0] - '0') : (KeyCode)char.ToLowerInvariant(name[0]);
			if (name == "escape") return KeyCode.Escape;
			if (name == "space") return KeyCode.Space;
			if (name == "return" || name == "enter") return KeyCode.Return;
			return Enum.TryParse(name, true, out k) ? k : KeyCode.None;
		}

		public static float GetAxis(string axisName)
		{
			float v;
			return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
		}
		public static float GetAxisRaw(string axisName)
		{
			float v = GetAxis(axisName);
			return v > 0f ? 1f : v < 0f ? -1f : 0f;
		}

		public static bool GetButton(string buttonName) { return GetAxis(buttonName) != 0f; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }

		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

		public static Vector3 mousePosition { get { return s_MousePosition; } }
		public static Vector2 mouseScrollDelta { get { return Vector2.zero; } }
		public static bool anyKey { get { return s_Held.Count > 0; } }
		public static bool anyKeyDown { get { return s_Down.Count > 0; } }
		public static string inputString { get { return ""; } }
		public static int touchCount { get { return 0; } }
		public static bool touchSupported { get { return false; } }
		public static bool multiTouchEnabled { get; set; }
		public static bool mousePresent { get { return true; } }
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static void ResetInputAxes() { s_Axes.Clear(); }
	}

	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		[Serializable]
		public struct State
		{
			internal int seed;
			internal int calls;
		}

		static int s_Seed = Environment.TickCount;
		static int s_Calls;

		// host-facing alias of InitState
		public static void SetSeed(int seed) { InitState(seed); }

		public static void InitState(int seed)
		{
			s_Seed = seed;
			s_Calls = 0;
			s_Rng = new System.Random(seed);
		}

		public static int seed
		{
			get { return s_Seed; }
			set { InitState(value); }
		}

		public static State state
		{
			get { return new State { seed = s_Seed, calls = s_Calls }; }
			set
			{
				InitState(value.seed);
				for (int i = 0; i < value.calls; i++) s_Rng.NextDouble();
				s_Calls = value.calls;
			}
		}

		static double Next() { s_Calls++; return s_Rng.NextDouble(); }

		// [min, max) for ints (min when max <= min), [min, max] for floats
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return min + (int)Math.Floor(Next() * (max - (long)min));
		}
		public static float Range(float min, float max)
		{
			return min + (float)Next() * (max - min);
		}

		public static float value { get { return (float)Next(); } }

		public static Vector2 insideUnitCircle
		{
			get
			{
				double a = Next() * Math.PI * 2.0, r = Math.Sqrt(Next());
				return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r));
			}
		}
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v = onUnitSphere;
				return v * (float)Math.Pow(Next(), 1.0 / 3.0);
			}
		}
		public static Vector3 onUnitSphere
		{
			get
			{
				double z = Next() * 2.0 - 1.0, a = Next() * Math.PI * 2.0, r = Math.Sqrt(1.0 - z * z);
				return new Vector3((float)(r * Math.Cos(a)), (float)(r * Math.Sin(a)), (float)z);
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
		public static Color ColorHSV() { return Color.HSVToRGB(value, value, value); }
	}

	[Serializable]
	public struct LayerMask
	{
		int m_Mask;

		static readonly string[] s_Names = CreateNames();

		static string[] CreateNames()
		{
			string[] n = new string[32];
			n[0] = "Default"; n[1] = "TransparentFX"; n[2] = "Ignore Raycast"; n[4] = "Water"; n[5] = "UI";
			return n;
		}

		// host-facing: names a layer (user layers 8..31) for NameToLayer/LayerToName/GetMask
		public static void SetLayerName(int layer, string name) { if (layer >= 0 && layer < 32) s_Names[layer] = name; }

		public int value { get { return m_Mask; } set { m_Mask = value; } }

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : ""; }
		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
			return -1;
		}
		public static int GetMask(params string[] layerNames)
		{
			int m = 0;
			foreach (string n in layerNames)
			{
				int l = NameToLayer(n);
				if (l >= 0) m |= 1 << l;
			}
			return m;
		}
	}
}
