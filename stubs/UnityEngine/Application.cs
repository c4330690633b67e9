// Stand-in for UnityEngine Application/Screen/SystemInfo/PlayerPrefs/Resources/AndroidJava*: a console player (save folder, JSON PlayerPrefs file, Resources registry filled by the host).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
		LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum SystemLanguage { English = 10, Unknown = 42 }

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class Application
	{
		static RuntimePlatform s_Platform = DefaultPlatform();
		static string s_Identifier = "com.example.game";
		static string s_Version = "1.0";
		static bool s_Quitting;

		static RuntimePlatform DefaultPlatform()
		{
			if (OperatingSystem.IsWindows()) return RuntimePlatform.WindowsPlayer;
			if (OperatingSystem.IsMacOS()) return RuntimePlatform.OSXPlayer;
			return RuntimePlatform.LinuxPlayer;
		}

		// host-facing: which player this process pretends to be (default: the OS's desktop player)
		public static void SetPlatform(RuntimePlatform platform) { s_Platform = platform; }
		public static void SetIdentifier(string identifier) { s_Identifier = identifier; }
		public static void SetVersion(string version) { s_Version = version; }

		public static RuntimePlatform platform { get { return s_Platform; } }
		public static bool isEditor { get { return s_Platform == RuntimePlatform.OSXEditor || s_Platform == RuntimePlatform.WindowsEditor || s_Platform == RuntimePlatform.LinuxEditor; } }
		public static bool isMobilePlatform { get { return s_Platform == RuntimePlatform.Android || s_Platform == RuntimePlatform.IPhonePlayer; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string version { get { return s_Version; } }
		public static string identifier { get { return s_Identifier; } }
		public static string bundleIdentifier { get { return s_Identifier; } }
		public static string productName { get; set; } = "Game";
		public static string companyName { get; set; } = "Company";
		public static string unityVersion { get { return "5.6.0f3"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static bool isQuitting { get { return s_Quitting; } }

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
		public static string temporaryCachePath
		{
			get
			{
				string p = Path.Combine(persistentDataPath, "cache");
				Directory.CreateDirectory(p);
				return p;
			}
		}
		public static string dataPath { get { return Directory.GetCurrentDirectory(); } }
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
				go.SendMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
			Action q = quitting;
			if (q != null) q();
		}
		public static void Quit(int exitCode) { Quit(); }

		// host-facing: clears the quit flag (for tests)
		public static void ResetQuit() { s_Quitting = false; }

		public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL: " + url); }
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

	public static class Screen
	{
		public static int width { get; private set; } = 1280;
		public static int height { get; private set; } = 720;
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; set; }
		public static int sleepTimeout { get; set; }
		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.Landscape;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height, refreshRate = 60 }; } }
		public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
	}

	public static class SystemInfo
	{
		public static bool supportsRenderTextures { get { return true; } }
		public static string deviceUniqueIdentifier { get { return "00000000000000000000000000000000"; } }
		public static string deviceModel { get { return "Console Host"; } }
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
		public static int systemMemorySize { get { return 4096; } }
		public static int graphicsMemorySize { get { return 1024; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static bool supportsVibration { get { return false; } }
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
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			object v;
			return Values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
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
		public static bool HasKey(string key) { return Values.ContainsKey(key); }
		public static void DeleteKey(string key) { if (Values.Remove(key)) Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }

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

		public static Object Load(string path) { return Load(path, typeof(Object)); }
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

		public static T[] LoadAll<T>(string path) where T : Object
		{
			List<T> r = new List<T>();
			foreach (Object o in LoadAll(path, typeof(T))) r.Add((T)o);
			return r.ToArray();
		}
		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string p = Norm(path);
			List<Object> r = new List<Object>();
			foreach (var kv in s_Registry)
			{
				if (p.Length > 0 && !kv.Key.Equals(p, StringComparison.OrdinalIgnoreCase) && !kv.Key.StartsWith(p + "/", StringComparison.OrdinalIgnoreCase)) continue;
				foreach (Object o in kv.Value)
					if (o != null && systemTypeInstance.IsInstanceOfType(o)) r.Add(o);
			}
			return r.ToArray();
		}

		public static void UnloadAsset(Object assetToUnload) { }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
	}

	// Android bridge: no Java runtime here; calls do nothing and return defaults (a Java object where one is asked for)
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		static T Result<T>() { return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject("java.lang.Object") : default(T); }
		public void Call(string methodName, params object[] args) { }
		public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Result<ReturnType>(); }
		public void CallStatic(string methodName, params object[] args) { }
		public ReturnType CallStatic<ReturnType>(string methodName, params object[] args) { return default(ReturnType); }
		public FieldType Get<FieldType>(string fieldName) { return default(FieldType); }
		public void Set<FieldType>(string fieldName, FieldType val) { }
		public FieldType GetStatic<FieldType>(string fieldName) { return Result<FieldType>(); }
		public void SetStatic<FieldType>(string fieldName, FieldType val) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
