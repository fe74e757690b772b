// Stand-in for UnityEngine (the Unity engine): Application, Screen, Debug, and the device-only calls (SystemInfo, Handheld, AndroidJava*), which log and return defaults.
using System;
using System.IO;

namespace UnityEngine
{
	public enum NetworkReachability { ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		static string s_persistent;
		public static int targetFrameRate { get; set; } = -1;
		/// <summary>
		/// A fixed value here, where Unity returns the version set in the player settings.
		/// </summary>
		public static string version => "1.0.0";
		/// <summary>
		/// Always the local network here, where Unity reports the device's current state; this enum
		/// also has no NotReachable value.
		/// </summary>
		public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
		public static string streamingAssetsPath => Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
		public static string persistentDataPath
		{
			get
			{
				if (s_persistent == null)
				{
					string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
					// Unlike Unity's per-platform folder, this is the GAME_DATA_DIR environment
					// variable, or a persistent folder under the working directory, created on
					// first read and kept until Forget.
					s_persistent = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "persistent") : dir);
					Directory.CreateDirectory(s_persistent);
				}
				return s_persistent;
			}
		}
		internal static void Forget() => s_persistent = null;
		public static void Quit() => EngineLoop.Quit();
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
		public int refreshRate { get; set; }
		public override string ToString() => $"{width} x {height} @ {refreshRate}Hz";
	}

	public static class Screen
	{
		public static int width => 750;
		public static int height => 1334;
		public static float dpi => 320;
		public static Resolution[] resolutions => new[] { new Resolution { width = width, height = height, refreshRate = 60 } };
		public static void SetResolution(int width, int height, bool fullscreen) =>
			Debug.Log($"[device] Screen.SetResolution {width}x{height} fullscreen={fullscreen}");
	}

	public static class Debug
	{
		static readonly object s_lock = new object();
		static void Write(string line)
		{
			lock (s_lock)
			{
				Console.Out.WriteLine(line);
				Console.Out.Flush();
			}
		}
		public static void Log(object message) => Write(message?.ToString() ?? "Null");
		public static void LogWarning(object message) => Write("[warning] " + (message?.ToString() ?? "Null"));
		public static void LogError(object message) => Write("[error] " + (message?.ToString() ?? "Null"));
		public static void LogException(Exception exception) => Write("[exception] " + exception);
	}

	public static class SystemInfo
	{
		static T Device<T>(string what, T value) { Debug.Log("[device] SystemInfo." + what); return value; }
		public static string deviceModel => Device("deviceModel", "");
		public static string deviceUniqueIdentifier => Device("deviceUniqueIdentifier", "");
		public static string operatingSystem => Device("operatingSystem", "");
		public static string processorType => Device("processorType", "");
		public static string graphicsDeviceName => Device("graphicsDeviceName", "");
		public static int systemMemorySize => Device("systemMemorySize", 0);
	}

	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("[device] Handheld.Vibrate");
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string m_className;
		public AndroidJavaObject(string className, params object[] args) { m_className = className; }
		// logs the call with its arguments; an object result (e.g. a singleton "I") is an object of the same class
		protected T Default<T>(string member, params object[] args)
		{
			Debug.Log("[device] " + m_className + "." + member + (args.Length > 0 ? " " + string.Join(" ", args) : ""));
			if (typeof(T) == typeof(AndroidJavaObject))
				return (T)(object)new AndroidJavaObject(m_className);
			return typeof(T) == typeof(string) ? (T)(object)"" : default;
		}
		public void Call(string methodName, params object[] args) => Default<object>(methodName, args);
		public T Call<T>(string methodName, params object[] args) => Default<T>(methodName, args);
		public T CallStatic<T>(string methodName, params object[] args) => Default<T>(methodName, args);
		public T GetStatic<T>(string fieldName) => Default<T>(fieldName);
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
