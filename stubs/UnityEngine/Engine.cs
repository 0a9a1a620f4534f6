// Stand-in-only host API of the engine stand-in: the frame loop, scene building, input (see README.md).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		public static Func<int, bool> SceneBuilder;
		public static string[] SceneNames = new string[0];
		public static float FrameTime = 1f / 60f;
		public static bool Placeholders = true;
		public static List<string> OpenedURLs = new List<string>();
		public static List<string> MoviesPlayed = new List<string>();    // Handheld.PlayFullScreenMovie keeps the paths
		static readonly List<Action> answers = new List<Action>();

		// An answer from outside the game (a platform plugin's message) arrives at the next frame, before Update.
		internal static void Post(Action answer) { answers.Add(answer); }

		public static void Reset()
		{
			foreach (GameObject go in new List<GameObject>(Runtime.SceneObjects()))
			{
				go.destroyed = true;
				foreach (Component c in go.components) c.destroyed = true;
			}
			Runtime.Reset();
			Coroutines.Reset();
			Invokes.Reset();
			Physics.Reset();
			Time.Reset();
			Input.Reset();
			Random.Reset();
			PlayerPrefs.Forget();
			Application.Reset();
			OpenedURLs.Clear();
			AudioListener.volume = 1f;
			AudioListener.pause = false;
			Input.multiTouchEnabled = true;
			Screen.orientation = ScreenOrientation.LandscapeLeft;
			Screen.sleepTimeout = SleepTimeout.SystemSetting;
			MoviesPlayed.Clear();
		}

		// `input` is what the host's player does in this frame (a tap on a control): it runs
		// before the Updates, as touches arrive, so what it destroys is gone by the next frame.
		public static void Step(Action input = null)
		{
			Time.BeginFrame(FrameTime);
			Input.BeginFrame();

			while (Time.fixedTimeAcc + Time.fixedDeltaTime <= Time.time + 1E-6f)
			{
				Time.fixedTimeAcc += Time.fixedDeltaTime;
				Time.inFixedStep = true;
				foreach (Component c in Runtime.live.ToArray())
					if (Ready(c) && c.started) Lifecycle.Call(c, "FixedUpdate");
				Physics.Simulate(Time.fixedDeltaTime);
				Coroutines.Run(Wait.FixedUpdate);
				Time.inFixedStep = false;
			}
			MouseEvents.Send();
			if (input != null)
			{
				try { input(); } catch (Exception e) { Debug.ReportException(e); }
			}

			Action[] arrived = answers.ToArray();
			answers.Clear();
			foreach (Action a in arrived)
			{
				try { a(); }
				catch (Exception e) { Debug.ReportException(e); }
			}

			Component[] snapshot = Runtime.live.ToArray();
			foreach (Component c in snapshot)
				if (Ready(c) && !c.started)
				{
					c.started = true;
					Lifecycle.Call(c, "Start");
				}
			foreach (Component c in snapshot)
				if (Ready(c) && c.started) Lifecycle.Call(c, "Update");
			Coroutines.Run(Wait.Frame);
			Invokes.Run();
			foreach (Component c in Runtime.live.ToArray())
				if (Ready(c) && c.started) Lifecycle.Call(c, "LateUpdate");
			Coroutines.Run(Wait.EndOfFrame);
			Runtime.ProcessDestroyQueue();
			Application.ProcessPendingLoad();
			Runtime.Compact();
		}

		static bool Ready(Component c) { return c.enabledCalled && !c.destroyed && c is MonoBehaviour; }

		// Steps frames until that much time (unscaled frame time) has passed.
		public static void Run(float seconds)
		{
			int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
			for (int i = 0; i < frames; i++) Step();
		}

		public static IEnumerable<GameObject> SceneObjects() { return Runtime.SceneObjects(); }

		public static void Pause(bool paused)
		{
			foreach (Component c in Runtime.live.ToArray())
				if (!c.destroyed && c is MonoBehaviour && c.go.activeInHierarchy) Lifecycle.Call(c, "OnApplicationPause", paused);
		}

		public static void Quit()
		{
			foreach (Component c in Runtime.live.ToArray())
				if (!c.destroyed && c is MonoBehaviour && c.go.activeInHierarchy) Lifecycle.Call(c, "OnApplicationQuit");
		}

		public static void SetMouse(Vector3 screenPos, bool down) { Input.SetMouse(screenPos, down); }
		public static void SetTouches(params Touch[] touches) { Input.SetTouches(touches); }
		public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
		public static void SetAcceleration(Vector3 a) { Input.acc = a; }
	}

	public static class Time
	{
		static float t, dt, realtime;
		internal static float fixedTimeAcc;
		internal static bool inFixedStep;
		static int frames;

		public static float time { get { return inFixedStep ? fixedTimeAcc : t; } }
		public static float deltaTime { get { return inFixedStep ? fixedDeltaTime : dt; } }
		public static float fixedDeltaTime = 0.02f;
		/// <summary>
		/// realtimeSinceStartup grows only by the frame time that each Step adds, so it follows
		/// simulated frames; Unity reads the real clock instead.
		/// </summary>
		public static float realtimeSinceStartup { get { return realtime; } }
		public static int frameCount { get { return frames; } }

		internal static void BeginFrame(float frameTime)
		{
			frames++;
			realtime += frameTime;
			dt = frameTime;
			t += dt;
		}

		internal static void Reset()
		{
			t = dt = realtime = 0f;
			fixedTimeAcc = 0f;
			frames = 0;
			inFixedStep = false;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Random
	{
		static System.Random rng = new System.Random(Seed());

		static int Seed()
		{
			int s;
			// Without a parsable integer in the environment variable, the seed is 0, so every run
			// and every Reset repeats one sequence; Unity seeds its generator afresh at startup.
			return int.TryParse(Environment.GetEnvironmentVariable("ZENRATRA_SEED"), out s) ? s : 0;
		}
		internal static void Reset() { rng = new System.Random(Seed()); }

		/// <summary>
		/// NextDouble stays below 1, so value never reaches 1 and Range(float, float) never returns
		/// max here, while Unity includes both ends.
		/// </summary>
		public static float value { get { return (float)rng.NextDouble(); } }
		public static float Range(float min, float max) { return min + (float)rng.NextDouble() * (max - min); }
		public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), a = value * Mathf.PI * 2f, r = Mathf.Sqrt(1f - z * z);
				return new Vector3(Mathf.Cos(a) * r, Mathf.Sin(a) * r, z);
			}
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
