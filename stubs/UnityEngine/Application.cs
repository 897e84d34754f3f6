// Stand-in for UnityEngine.Application, RuntimePlatform, Screen, SleepTimeout, Time, QualitySettings,
// SystemInfo, Debug and Handheld (Unity 4.x API). Values come from EngineHost; game time advances by
// 1/targetFrameRate per frame (1/20 when unset), real time is the wall clock.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static class Application
	{
		public static RuntimePlatform platform
		{
			get { return EngineHost.Platform; }
		}

		public static string persistentDataPath
		{
			get
			{
				Directory.CreateDirectory(EngineHost.PersistentDataPath);
				return EngineHost.PersistentDataPath;
			}
		}

		public static int targetFrameRate { get; set; } = -1;

		/// <summary>
		/// In this stub the address is only recorded in EngineHost.LastOpenedUrl and printed, while
		/// Unity opens it on the device.
		/// </summary>
		public static void OpenURL(string url)
		{
			EngineHost.LastOpenedUrl = url;
			EngineHost.print("[OpenURL] " + url);
		}

		/// <summary>
		/// In this stub this only sets EngineHost.QuitRequested, while Unity's Quit ends the
		/// player.
		/// </summary>
		public static void Quit()
		{
			EngineHost.QuitRequested = true;
			EngineHost.print("[Quit]");
		}
	}

	public static class Screen
	{
		public static int width
		{
			get { return EngineHost.screenWidth_; }
		}

		public static int height
		{
			get { return EngineHost.screenHeight_; }
		}

		public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
	}

	public sealed class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Time
	{
		/// <summary>Game time of this frame's start, in seconds.</summary>
		public static float time
		{
			get { return EngineHost.time_; }
		}

		public static float deltaTime
		{
			get { return EngineHost.deltaTime_; }
		}

		public static int frameCount
		{
			get { return EngineHost.FrameCount; }
		}

		/// <summary>Wall-clock seconds since start (or since EngineHost.Reset).</summary>
		public static float realtimeSinceStartup
		{
			get { return (float)EngineHost.clock_.Elapsed.TotalSeconds; }
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; } = 1;
	}

	/// <summary>Describes the machine the stand-in runs on.</summary>
	public static class SystemInfo
	{
		/// <summary>
		/// A fixed text in this stub, unlike Unity, which reports the device's model.
		/// </summary>
		public static string deviceModel
		{
			get { return "UnityEngine stand-in"; }
		}

		public static string operatingSystem
		{
			get { return RuntimeInformation.OSDescription; }
		}

		public static string processorType
		{
			get { return RuntimeInformation.ProcessArchitecture + " x" + Environment.ProcessorCount; }
		}

		/// <summary>Memory in megabytes.</summary>
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			EngineHost.print(message == null ? "Null" : message.ToString());
		}

		public static void LogWarning(object message)
		{
			EngineHost.print("Warning: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogError(object message)
		{
			EngineHost.print("Error: " + (message == null ? "Null" : message.ToString()));
		}

		public static void LogException(Exception exception)
		{
			EngineHost.print("Exception: " + exception);
		}
	}

	public static class Handheld
	{
		/// <summary>
		/// In this stub the call is only counted and printed, while Unity vibrates the handset.
		/// </summary>
		public static void Vibrate()
		{
			EngineHost.VibrateCount++;
			EngineHost.print("[Vibrate]");
		}
	}
}
