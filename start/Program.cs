/*
 * Drives the game from text: Main boots a scene through Host.Boot, then passes each stdin line to
 * Host.Command and writes out what it printed, stopping after quit or, at end of input, sending
 * quit itself. Each command runs inside Capture, which swaps Console.Out for a buffer, so output
 * and any exception text come back as the command's result. Input commands set Engine's pointer,
 * keys or acceleration and advance frames with Engine.Step or Engine.Run, while print and find
 * read the scene through Picture.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

namespace Start
{
	/// <summary>
	/// The Unity player's part: loads the first scene, then runs one command per input line.
	/// Usage: dotnet run --project start [--scene N]
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			int scene = 0;
			// The check i + 1 < args.Length keeps the value in range; a trailing --scene with no
			// value is ignored, and a later --scene wins.
			for (int i = 0; i + 1 < args.Length; i++)
				if (args[i] == "--scene")
					scene = int.Parse(args[i + 1], CultureInfo.InvariantCulture);

			Console.Write(Host.Capture(() => Host.Boot(scene)));

			string line;
			while ((line = Console.In.ReadLine()) != null)
			{
				Console.Write(Host.Command(line));
				if (Host.HasQuit)
					return 0;
			}
			// End of input without quit still runs quit, so Engine.Quit is called on that path
			// too.
			Console.Write(Host.Command("quit"));
			return 0;
		}
	}

	/// <summary>
	/// The commands of the console, also used by the tests.
	/// </summary>
	public static class Host
	{
		public static readonly string[] SceneNames = { "Splash", "MainMenu", "LevelEditor" };

		const string Usage = "usage: load <index|name> | tap <name> [n] | type <name> <text> | slide <name> <0..1> | key <KeyCode> | touch x y | drag x1 y1 x2 y2 [seconds] | tilt x y z | wait <seconds> | print | find <name> | pause | resume | quit";

		public static bool HasQuit { get; private set; }

		public static void Boot(int scene = 0)
		{
			// The reset and the cleared HasQuit let Boot be called again to start a fresh run.
			Engine.Reset();
			HasQuit = false;
			Engine.SceneNames = SceneNames;
			Engine.SceneBuilder = Scenes.Build;
			Application.LoadLevel(scene);
			// The load happens at the end of a frame.
			Engine.Step();
		}

		/// <summary>
		/// Runs one command line and returns what it printed, the game's log lines included.
		/// </summary>
		public static string Command(string line)
		{
			return Capture(() => Run(line.Trim()));
		}

		internal static string Capture(Action action)
		{
			// Console.Out is put back in finally even after an exception; the exception's text
			// goes into the captured output instead of propagating.
			TextWriter saved = Console.Out;
			StringWriter sw = new StringWriter();
			Console.SetOut(sw);
			try
			{
				action();
			}
			catch (Exception e)
			{
				sw.WriteLine("exception: " + e);
			}
			finally
			{
				Console.SetOut(saved);
			}
			return sw.ToString();
		}

		static void Run(string line)
		{
			if (line.Length == 0)
				return;
			// Null separators split on any whitespace and RemoveEmptyEntries drops the runs, so
			// "tap  btn   2" gives three words.
			string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			switch (a[0])
			{
				case "load":
					// Too few words break out of the switch to the usage line, and unknown
					// commands reach it the same way.
					if (a.Length < 2) break;
					int index;
					if (int.TryParse(a[1], out index))
						Application.LoadLevel(index);
					else
						Application.LoadLevel(a[1]);
					Engine.Step();
					return;
				case "tap":
					if (a.Length < 2) break;
					// n defaults to 1; a non-numeric n throws, and Capture reports it.
					Engine.Step(() => Tap(a[1], a.Length > 2 ? int.Parse(a[2]) : 1));
					return;
				case "type":
					if (a.Length < 2) break;
					// A second split limited to 3 keeps the text's inner spaces: "type name hello
					// world" gives typed[2] = "hello world".
					string[] typed = line.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
					Engine.Step(() =>
					{
						UITextField field = Control<UITextField>(a[1], 1);
						if (field != null)
							field.Type(typed.Length > 2 ? typed[2] : "");
					});
					return;
				case "slide":
					if (a.Length < 3) break;
					Engine.Step(() =>
					{
						UISlider slider = Control<UISlider>(a[1], 1);
						if (slider != null)
							slider.Slide(F(a[2]));
					});
					return;
				case "key":
					if (a.Length < 2) break;
					KeyCode key;
					if (!Enum.TryParse(a[1], true, out key))
					{
						Console.WriteLine("no key " + a[1]);
						return;
					}
					// The key is pressed for one step and released on the next, giving one down
					// frame and one up frame.
					Engine.SetKey(key, true);
					Engine.Step();
					Engine.SetKey(key, false);
					Engine.Step();
					return;
				case "touch":
					if (a.Length < 3) break;
					// A touch is a zero-length, zero-second drag: a Began frame, one Stationary
					// frame, then Ended.
					Drag(F(a[1]), F(a[2]), F(a[1]), F(a[2]), 0f);
					return;
				case "drag":
					if (a.Length < 5) break;
					Drag(F(a[1]), F(a[2]), F(a[3]), F(a[4]), a.Length > 5 ? F(a[5]) : 0.3f);
					return;
				case "tilt":
					if (a.Length < 4) break;
					Engine.SetAcceleration(new Vector3(F(a[1]), F(a[2]), F(a[3])));
					return;
				case "wait":
					if (a.Length < 2) break;
					Engine.Run(F(a[1]));
					return;
				case "print":
					Picture.Print(Console.Out);
					return;
				case "find":
					if (a.Length < 2) break;
					Picture.Find(a[1], Console.Out);
					return;
				case "pause":
					Engine.Pause(true);
					return;
				case "resume":
					Engine.Pause(false);
					return;
				case "quit":
					// The guard makes Engine.Quit run at most once per Boot, however often quit is
					// sent.
					if (!HasQuit)
						Engine.Quit();
					HasQuit = true;
					return;
			}
			Console.WriteLine(Usage);
		}

		static float F(string s)
		{
			// The invariant culture makes "0.5" parse the same in every locale; a bad number
			// throws and Capture reports it.
			return float.Parse(s, CultureInfo.InvariantCulture);
		}

		static void Tap(string name, int n)
		{
			AutoSpriteControlBase control = Control<AutoSpriteControlBase>(name, n);
			if (control != null)
				control.Tap();
		}

		// The n-th active object of that name (1-based) that carries a control of type T.
		static T Control<T>(string name, int n) where T : Component
		{
			int found = 0;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (go.name != name || !go.activeInHierarchy)
					continue;
				found++;
				// n is 1-based and counts every active object of the name, with or without T; the
				// n-th is returned even when it lacks T, after a note saying so.
				if (found != n)
					continue;
				T control = go.GetComponent<T>();
				if (control == null)
					Console.WriteLine(name + " has no " + typeof(T).Name);
				return control;
			}
			// For example, "tap btn 3" with two active btn objects prints "only 2 active btn".
			Console.WriteLine(found == 0 ? "no active " + name : "only " + found + " active " + name);
			return null;
		}

		// Finger (and mouse) down at the start, moved over the frames of `seconds`, up at the end.
		static void Drag(float x1, float y1, float x2, float y2, float seconds)
		{
			// With a FrameTime of 1/60, the default 0.3 s gives 18 moves; the minimum of 1 means a
			// zero-second drag still steps once.
			int frames = Math.Max(1, (int)Math.Round(seconds / Engine.FrameTime));
			Vector2 prev = new Vector2(x1, y1);
			SetPointer(prev, prev, TouchPhase.Began, true);
			Engine.Step();
			for (int i = 1; i <= frames; i++)
			{
				Vector2 p = Vector2.Lerp(new Vector2(x1, y1), new Vector2(x2, y2), (float)i / frames);
				// An unmoved step reports Stationary, and deltaPosition is the change since the
				// previous frame.
				SetPointer(p, prev, p == prev ? TouchPhase.Stationary : TouchPhase.Moved, true);
				Engine.Step();
				prev = p;
			}
			// The finger lifts where it last was; the empty SetTouches afterwards leaves one more
			// frame with no touch at all.
			SetPointer(prev, prev, TouchPhase.Ended, false);
			Engine.Step();
			Engine.SetTouches();
			Engine.Step();
		}

		static void SetPointer(Vector2 p, Vector2 prev, TouchPhase phase, bool down)
		{
			// Mouse and touch are set together so that code reading either input sees the same
			// pointer, and fingerId 0 keeps one finger for the whole drag.
			Engine.SetMouse(new Vector3(p.x, p.y, 0f), down);
			Touch t = new Touch();
			t.fingerId = 0;
			t.position = p;
			t.deltaPosition = p - prev;
			t.phase = phase;
			Engine.SetTouches(t);
		}
	}
}
