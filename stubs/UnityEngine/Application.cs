// Stand-in for UnityEngine Application/Screen/SystemInfo/PlayerPrefs/Resources/AndroidJava*: a console player (save folder, JSON PlayerPrefs file, Resources registry filled by the host).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		static bool s_Quitting;

		static RuntimePlatform DefaultPlatform()
		{
			if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
			if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
			return RuntimePlatform.LinuxPlayer;
		}

		public static RuntimePlatform platform { get; } = DefaultPlatform();
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// A fixed string here, whereas Unity returns the identifier set in the player settings.
		/// </summary>
		public static string bundleIdentifier { get { return "com.example.game"; } }

		/// <summary>
		/// Unity gives a per-platform folder, but here the path is GAME_DATA_PATH or a savedata
		/// folder under the working directory, and it is created on every read.
		/// </summary>
		public static string persistentDataPath
		{
			get
			{
				string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(p)) p = Path.Combine(Directory.GetCurrentDirectory(), "savedata");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }

		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		public static event LogCallback logMessageReceived;
		public static event Action quitting;

		internal static void RaiseLog(string condition, string stackTrace, LogType type)
		{
			LogCallback cb = logMessageReceived;
			if (cb != null) cb(condition, stackTrace, type);
		}

		// Unity's player exits; here the flag is set, OnApplicationQuit is sent and `quitting` raised, the host decides to stop
		public static void Quit()
		{
			if (s_Quitting) return;
			s_Quitting = true;
			foreach (GameObject go in EngineLoop.GetAllGameObjects())
				go.SendMessage("OnApplicationQuit");
			Action q = quitting;
			if (q != null) q();
		}

		/// <summary>
		/// Only prints the link, whereas Unity opens it with the system's default handler.
		/// </summary>
		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 720, whereas Unity reports the current window or display size.
		/// </summary>
		public static int width { get; } = 1280;
		public static int height { get; } = 720;
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures { get { return true; } }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> s_Values;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		static Dictionary<string, object> Values
		{
			get
			{
				string path = FilePath;
				if (s_Values == null || s_LoadedFrom != path)
				{
					s_LoadedFrom = path;
					s_Values = new Dictionary<string, object>();
					if (File.Exists(path))
					{
						var raw = JsonConvert.DeserializeObject<Dictionary<string, Newtonsoft.Json.Linq.JToken>>(File.ReadAllText(path));
						if (raw != null)
							foreach (var kv in raw)
							{
								var v = kv.Value;
								if (v.Type == Newtonsoft.Json.Linq.JTokenType.Integer) s_Values[kv.Key] = (int)v;
								else if (v.Type == Newtonsoft.Json.Linq.JTokenType.Float) s_Values[kv.Key] = (float)v;
								else s_Values[kv.Key] = (string)v;
							}
					}
				}
				return s_Values;
			}
		}

		public static void SetInt(string key, int value) { Values[key] = value; Save(); }
		public static void SetFloat(string key, float value) { Values[key] = value; Save(); }
		public static void SetString(string key, string value) { Values[key] = value ?? ""; Save(); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key, float defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is float ? (float)v : defaultValue;
		}
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		// written through on every change (Unity writes on Save/quit; a console run may end at any time)
		public static void Save()
		{
			string path = FilePath;
			File.WriteAllText(path, JsonConvert.SerializeObject(Values, Formatting.Indented));
		}

		// host-facing: forget the cached values (re-read the file on next use)
		public static void Reload() { s_Values = null; }
	}

	public static class Resources
	{
		static readonly Dictionary<string, List<Object>> s_Registry = new Dictionary<string, List<Object>>(StringComparer.OrdinalIgnoreCase);

		static string Norm(string path)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			int dot = path.LastIndexOf('.');
			if (dot > path.LastIndexOf('/')) path = path.Substring(0, dot);
			return path;
		}

		// host-facing: makes `obj` loadable under `path` (as if it were Assets/Resources/<path>)
		public static void Register(string path, Object obj)
		{
			string key = Norm(path);
			List<Object> l;
			if (!s_Registry.TryGetValue(key, out l)) { l = new List<Object>(); s_Registry[key] = l; }
			l.Add(obj);
		}

		internal static void Clear() { s_Registry.Clear(); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			List<Object> l;
			if (!s_Registry.TryGetValue(Norm(path), out l)) return null;
			foreach (Object o in l)
			{
				if (o == null) continue;
				if (systemTypeInstance.IsInstanceOfType(o)) return o;
				GameObject go = o as GameObject;
				if ((object)go != null && typeof(Component).IsAssignableFrom(systemTypeInstance))
				{
					Component c = go.GetComponent(systemTypeInstance);
					if (c != null) return c;
				}
			}
			return null;
		}
	}

	// Android bridge: no Java runtime here; calls do nothing and return defaults (a Java object where one is asked for)
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Result<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T); }
		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(); }
		public FieldType GetStatic<FieldType>(string fieldName) { return Result<FieldType>(); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
