// Stand-in for UnityEngine Time (fixed step per EngineLoop frame), Debug and its logger (standard output), yield instructions and Coroutine.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Time values change only when Advance runs: each call adds fixedStep times timeScale,
	/// whatever wall-clock time has passed, and ResetClock returns the clock to zero with timeScale
	/// 1.
	/// </summary>
	public static class Time
	{
		// host-facing: the length of one EngineLoop frame in (unscaled) seconds
		public static float fixedStep = 1f / 30f;

		internal static double s_Time;
		internal static float s_DeltaTime, s_UnscaledDeltaTime;
		internal static int s_FrameCount;
		static float s_TimeScale = 1f;

		public static float timeScale
		{
			get { return s_TimeScale; }
			set { s_TimeScale = Math.Max(0f, value); }
		}
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float time { get { return (float)s_Time; } }
		public static int frameCount { get { return s_FrameCount; } }

		internal static void Advance()
		{
			s_UnscaledDeltaTime = fixedStep;
			s_DeltaTime = fixedStep * s_TimeScale;
			s_Time += s_DeltaTime;
			s_FrameCount++;
		}

		internal static void ResetClock()
		{
			s_Time = 0;
			s_DeltaTime = s_UnscaledDeltaTime = 0f;
			s_FrameCount = 0;
			s_TimeScale = 1f;
		}
	}

	public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

	public interface ILogger
	{
		bool logEnabled { get; set; }
	}

	// Writes log lines to standard output and raises Application.logMessageReceived, while the logger is enabled.
	public static class Debug
	{
		sealed class Logger : ILogger { public bool logEnabled { get; set; } = true; }
		static readonly Logger s_Logger = new Logger();
		public static ILogger logger { get { return s_Logger; } }

		public static void Log(object message) { Write(LogType.Log, message, ""); }
		public static void LogWarning(object message) { Write(LogType.Warning, message, ""); }
		public static void LogError(object message) { Write(LogType.Error, message, ""); }
		public static void LogException(Exception exception) { Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? ""); }

		static void Write(LogType type, object message, string stack)
		{
			if (!s_Logger.logEnabled) return;
			string msg = message == null ? "Null" : message.ToString();
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "[Warning] " : type == LogType.Exception ? "[Exception] " : "[Error] ";
			Console.Out.WriteLine(prefix + msg);
			Application.RaiseLog(msg, stack, type);
		}
	}

	// ---- coroutine support types ----
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_Owner;
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal bool m_Done;
		internal int m_WaitKind;          // 0 next frame, 1 scaled time, 3 end of frame, 4 other coroutine
		internal double m_ResumeTime;
		internal int m_ResumeFrame;
		internal Coroutine m_WaitFor;
		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
}
