// Stand-in for the Unity engine's Application, PlayerPrefs, Debug, SystemInfo, Resources, Handheld, GUI, Gizmos.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	/// <summary>
	/// Scene loads wait in a queue until the host's end-of-frame ProcessPendingLoad clears the
	/// scene and builds the new one. Logs go to the console and to an optional file, and prefs live
	/// in a text file. An AsyncOperation here reports progress 0 until it is done and then 1, with
	/// no steps between as Unity's has.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		internal bool done;
		public bool isDone { get { return done; } }
		public float progress { get { return done ? 1f : 0f; } }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
	public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);
		internal static LogCallback logCallback;

		static int level;
		static int pendingLevel = -1;
		static AsyncOperation pendingOp;

		public static int loadedLevel { get { return level; } }
		/// <summary>
		/// Fixed at true here, whereas Unity reports false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Fixed at false here, whereas Unity reports true when run inside the editor.
		/// </summary>
		public static bool isEditor { get { return false; } }
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		public static string dataPath { get { return Path.Combine(Directory.GetCurrentDirectory(), "Data"); } }

		public static void RegisterLogCallback(LogCallback handler) { logCallback = handler; }

		public static void LoadLevel(int index) { Queue(index); }
		public static void LoadLevel(string name) { Queue(IndexOf(name)); }
		/// <summary>
		/// Calls made before the next end-of-frame load share one operation, and only the last
		/// index queued is loaded.
		/// </summary>
		public static AsyncOperation LoadLevelAsync(int index) { Queue(index); return pendingOp; }
		public static AsyncOperation LoadLevelAsync(string name) { Queue(IndexOf(name)); return pendingOp; }

		static int IndexOf(string name)
		{
			int i = Array.IndexOf(Engine.SceneNames, name);
			if (i < 0) Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
			return i;
		}

		static void Queue(int index)
		{
			if (index < 0) return;
			pendingLevel = index;
			if (pendingOp == null) pendingOp = new AsyncOperation();
		}

		// End of frame: clear the scene and have the host build the new one.
		internal static void ProcessPendingLoad()
		{
			if (pendingLevel < 0) return;
			int index = pendingLevel;
			AsyncOperation op = pendingOp;
			pendingLevel = -1;
			pendingOp = null;
			Runtime.ClearScene();
			level = index;
			Placeholders.building = true;
			try { if (Engine.SceneBuilder != null) Engine.SceneBuilder(index); }
			finally { Placeholders.building = false; }
			foreach (Component c in Runtime.live.ToArray())
				if (!c.destroyed && c.go.activeInHierarchy && Lifecycle.Has(c, "OnLevelWasLoaded")) Lifecycle.Call(c, "OnLevelWasLoaded", index);
			if (op != null) op.done = true;
		}

		internal static void Reset()
		{
			level = 0; pendingLevel = -1; pendingOp = null;
			internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
			targetFrameRate = -1;
			logCallback = null;
		}

		public static void OpenURL(string url)
		{
			Engine.OpenedURLs.Add(url);
			Debug.Output("OpenURL " + url);
		}

		public static void Quit() { Engine.Quit(); }
	}


	public static class PlayerPrefs
	{
		static Dictionary<string, string> data;
		const string FileName = "playerprefs.txt";

		internal static string Folder()
		{
			string f = Environment.GetEnvironmentVariable("ZENRATRA_PREFS");
			return string.IsNullOrEmpty(f) ? Path.Combine(Directory.GetCurrentDirectory(), "prefs") : Path.GetFullPath(f);
		}

		internal static void Forget() { data = null; }

		// File format: one entry a line, "type<TAB>key<TAB>value" with \\, \t, \n escaped.
		static Dictionary<string, string> Data
		{
			get
			{
				if (data != null) return data;
				data = new Dictionary<string, string>();
				string path = Path.Combine(Folder(), FileName);
				if (File.Exists(path))
					foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
					{
						string[] parts = line.Split('\t');
						if (parts.Length == 3) data[Unescape(parts[1])] = parts[0] + ":" + Unescape(parts[2]);
					}
				return data;
			}
		}

		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r"); }
		static string Unescape(string s)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i++)
			{
				if (s[i] == '\\' && i + 1 < s.Length)
				{
					char c = s[++i];
					sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
				}
				else sb.Append(s[i]);
			}
			return sb.ToString();
		}

		static void Write()
		{
			string folder = Folder();
			Directory.CreateDirectory(folder);
			StringBuilder sb = new StringBuilder();
			foreach (var kv in Data)
			{
				int colon = kv.Value.IndexOf(':');
				sb.Append(kv.Value.Substring(0, colon)).Append('\t').Append(Escape(kv.Key)).Append('\t').Append(Escape(kv.Value.Substring(colon + 1))).Append('\n');
			}
			string path = Path.Combine(folder, FileName);
			File.WriteAllText(path + ".tmp", sb.ToString(), new UTF8Encoding(false));
			File.Move(path + ".tmp", path, true);
		}

		static bool TryGet(string key, string type, out string value)
		{
			value = null;
			if (key == null || !Data.TryGetValue(key, out string v)) return false;
			if (!v.StartsWith(type + ":")) return false;
			value = v.Substring(type.Length + 1);
			return true;
		}
		static void Set(string key, string type, string value)
		{
			Data[key] = type + ":" + value;
			// Each set rewrites the whole file at once, whereas Unity keeps changes in memory
			// until Save or quit.
			Write();
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue)
		{
			return TryGet(key, "int", out string v) && int.TryParse(v, out int r) ? r : defaultValue;
		}
		public static void SetInt(string key, int value) { Set(key, "int", value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue)
		{
			return TryGet(key, "float", out string v) && float.TryParse(v, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float r) ? r : defaultValue;
		}
		public static void SetFloat(string key, float value) { Set(key, "float", value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue)
		{
			return TryGet(key, "string", out string v) ? v : defaultValue;
		}
		public static void SetString(string key, string value) { Set(key, "string", value ?? ""); }
		public static bool HasKey(string key) { return key != null && Data.ContainsKey(key); }
		public static void DeleteAll() { Data.Clear(); Write(); }
		public static void Save() { Write(); }
	}

	public static class Debug
	{
		static readonly object fileLock = new object();

		internal static void Output(string line)
		{
			Console.WriteLine(line);
			string log = Environment.GetEnvironmentVariable("ZENRATRA_LOG");
			if (!string.IsNullOrEmpty(log))
				lock (fileLock) File.AppendAllText(log, line + "\n");
		}

		static void Emit(string prefix, object message, LogType type)
		{
			string text = message == null ? "Null" : message.ToString();
			Output(prefix + text);
			Application.LogCallback cb = Application.logCallback;
			if (cb != null)
			{
				// The callback gets an empty stack trace here, whereas Unity passes the log's
				// stack trace.
				try { cb(text, "", type); } catch (Exception e) { Output("[exception] " + e.GetType().FullName + ": " + e.Message); }
			}
		}

		public static void Log(object message) { Emit("[log] ", message, LogType.Log); }
		public static void Log(object message, Object context) { Log(message); }
		public static void LogWarning(object message) { Emit("[warn] ", message, LogType.Warning); }
		public static void LogWarning(object message, Object context) { LogWarning(message); }
		public static void LogError(object message) { Emit("[error] ", message, LogType.Error); }
		public static void LogError(object message, Object context) { LogError(message); }
		public static void LogException(Exception exception) { ReportException(exception); }
		public static void LogException(Exception exception, Object context) { ReportException(exception); }
		/// <summary>
		/// Draws nothing here, unlike Unity, which draws the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }

		// An exception escaped game code: printed, and the loop goes on.
		internal static void ReportException(Exception e)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("[exception] ").Append(e.GetType().FullName).Append(": ").Append(e.Message);
			if (e.StackTrace != null)
			{
				int n = 0;
				foreach (string line in e.StackTrace.Split('\n'))
				{
					if (line.Contains("System.Reflection.") || line.Contains("InvokeStub_")) continue;
					if (n++ >= 4) break;
					sb.Append('\n').Append("    ").Append(line.Trim());
				}
			}
			Output(sb.ToString());
			Application.LogCallback cb = Application.logCallback;
			if (cb != null)
			{
				try { cb(e.GetType().Name + ": " + e.Message, e.StackTrace ?? "", LogType.Exception); } catch { }
			}
		}
	}

	public static class SystemInfo
	{
		// Stable for a prefs folder: "device-id.txt" there if present, else derived from the folder's path.
		public static string deviceUniqueIdentifier
		{
			get
			{
				string folder = PlayerPrefs.Folder();
				string path = Path.Combine(folder, "device-id.txt");
				if (File.Exists(path)) return File.ReadAllText(path).Trim();
				byte[] hash = System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(folder));
				return Convert.ToHexString(hash).ToLowerInvariant();
			}
		}
		/// <summary>
		/// Fixed text here, whereas Unity reports the real device.
		/// </summary>
		public static string deviceModel { get { return "Stand-in Device"; } }
		/// <summary>
		/// Fixed at 2048 here, whereas Unity reports the machine's memory.
		/// </summary>
		public static int systemMemorySize { get { return 2048; } }
	}

	public static class Resources
	{
		// Missing art is blank: a placeholder of the asked type, named after the path's last part.
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>
		/// Unity returns null when no asset is at the path; here a new object is made on every
		/// call, so two loads of one path give different objects.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			string name = path;
			int slash = name.LastIndexOf('/');
			if (slash >= 0) name = name.Substring(slash + 1);
			Type t = systemTypeInstance ?? typeof(Object);
			if (t == typeof(GameObject) || t == typeof(Object))
			{
				return new GameObject(name, true);
			}
			if (typeof(Component).IsAssignableFrom(t))
			{
				GameObject g = new GameObject(name, true);
				return g.AddComponent(t);
			}
			if (t == typeof(Texture) || t == typeof(Texture2D)) return new Texture2D(2, 2) { name = name };
			if (t.IsAbstract) return null;
			Object o = (Object)Activator.CreateInstance(t, true);
			o.name = name;
			return o;
		}
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		/// <summary>
		/// Already done on return here, whereas Unity unloads over later frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public static class Handheld
	{
		public static bool PlayFullScreenMovie(string path) { return PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor) { return PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) { return PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit); }
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			// Plays nothing here; it only records the path and reports success.
			Engine.MoviesPlayed.Add(path);
			return true;
		}
	}

	public enum FullScreenMovieControlMode { Full, Minimal, CancelOnInput, Hidden }
	public enum FullScreenMovieScalingMode { None, AspectFit, AspectFill, Fill }

	public static class GUI
	{
		public static Color color = Color.white;
		public static int depth;
		public static void Label(Rect position, string text) { }
		/// <summary>
		/// Draws nothing and always returns false here, whereas Unity returns true on the frame the
		/// button is clicked.
		/// </summary>
		public static bool Button(Rect position, string text) { return false; }
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) { return scrollPosition; }
		public static void EndScrollView() { }
	}

	public static class Gizmos
	{
		public static Color color = Color.white;
		/// <summary>
		/// Gizmos draw nothing here, unlike Unity's editor views.
		/// </summary>
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
