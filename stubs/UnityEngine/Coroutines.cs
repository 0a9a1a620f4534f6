// Stand-in for the Unity engine's coroutine scheduler, yield instructions and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal string methodName;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal Wait wait;
		internal float waitUntil;
		internal int waitFrame;
		internal object waitOn;         // Coroutine, WWW or AsyncOperation
		internal Coroutine() { }
	}

	internal enum Wait { Frame, Seconds, EndOfFrame, FixedUpdate, Object }

	internal static class Coroutines
	{
		static readonly List<Coroutine> all = new List<Coroutine>();

		internal static void Reset() { all.Clear(); }

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null) return null;
			if (owner.destroyed || owner.go == null || !owner.go.activeInHierarchy || !owner.go.IsLive)
			{
				if (!owner.destroyed && owner.go != null)
					Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, methodName = methodName, root = routine };
			co.stack.Push(routine);
			all.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, string methodName)
		{
			foreach (Coroutine co in all)
				if (co.owner == (object)owner && co.methodName == methodName) co.done = true;
			Cleanup();
		}
		internal static void Stop(MonoBehaviour owner, IEnumerator routine)
		{
			foreach (Coroutine co in all)
				if (co.owner == (object)owner && co.root == routine) co.done = true;
			Cleanup();
		}
		internal static void Stop(Coroutine co)
		{
			if (co != null) co.done = true;
			Cleanup();
		}
		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in all)
				if (co.owner == (object)owner) co.done = true;
			Cleanup();
		}
		internal static void StopAllOn(GameObject go)
		{
			foreach (Coroutine co in all)
				if (co.owner.go == go) co.done = true;
			Cleanup();
		}
		static void Cleanup()
		{
			all.RemoveAll(c => c.done);
		}

		// Runs the coroutine until its next yield and records what it waits for.
		static void Advance(Coroutine co)
		{
			while (!co.done)
			{
				if (co.owner.destroyed || !co.owner.go.activeInHierarchy) { co.done = true; break; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.ReportException(e);
					co.done = true;
					break;
				}
				if (!more)
				{
					co.stack.Pop();
					if (co.stack.Count == 0) { co.done = true; ResumeWaiters(co); break; }
					continue;     // the outer routine goes on at once
				}
				object y = top.Current;
				if (y is IEnumerator nested)
				{
					co.stack.Push(nested);
					continue;
				}
				co.waitFrame = Time.frameCount;
				if (y == null) co.wait = Wait.Frame;
				else if (y is WaitForSeconds ws) { co.wait = Wait.Seconds; co.waitUntil = Time.time + ws.seconds; }
				else if (y is WaitForEndOfFrame) co.wait = Wait.EndOfFrame;
				else if (y is WaitForFixedUpdate) co.wait = Wait.FixedUpdate;
				else if (y is Coroutine || y is WWW || y is AsyncOperation) { co.wait = Wait.Object; co.waitOn = y; }
				else co.wait = Wait.Frame;
				return;
			}
		}

		// A routine waiting on `finished` goes on at once, as in Unity.
		static void ResumeWaiters(Coroutine finished)
		{
			foreach (Coroutine co in all.ToArray())
				if (!co.done && co.wait == Wait.Object && co.waitOn == (object)finished)
				{
					co.waitOn = null;
					co.wait = Wait.Frame;
					Advance(co);
				}
		}

		static bool Ready(Coroutine co, Wait phase)
		{
			switch (co.wait)
			{
				case Wait.Frame: return phase == Wait.Frame && co.waitFrame < Time.frameCount;
				case Wait.Seconds: return phase == Wait.Frame && co.waitFrame < Time.frameCount && Time.time >= co.waitUntil;
				case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
				case Wait.FixedUpdate: return phase == Wait.FixedUpdate;
				case Wait.Object:
					if (phase != Wait.Frame) return false;
					if (co.waitOn is Coroutine other) return other.done;
					// Frames take no wall time here, so a request is done within the frame that waits on it.
					if (co.waitOn is WWW www) { www.Wait(); return true; }
					if (co.waitOn is AsyncOperation op) return op.isDone;
					return true;
			}
			return false;
		}

		// Resumes every coroutine whose wait is over in this phase.
		internal static void Run(Wait phase)
		{
			if (all.Count == 0) return;
			foreach (Coroutine co in all.ToArray())
			{
				if (co.done) continue;
				if (co.owner.destroyed || co.owner.go == null || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
				if (Ready(co, phase))
				{
					co.waitOn = null;
					Advance(co);
				}
			}
			Cleanup();
		}

		internal static int Count(MonoBehaviour owner)
		{
			int n = 0;
			foreach (Coroutine co in all) if (!co.done && co.owner == (object)owner) n++;
			return n;
		}
	}

	// Invoke timers, in game time.
	internal static class Invokes
	{
		class Entry { public MonoBehaviour owner; public string name; public float due; public bool cancelled; }
		static readonly List<Entry> entries = new List<Entry>();

		internal static void Reset() { entries.Clear(); }

		internal static void Add(MonoBehaviour owner, string name, float time)
		{
			entries.Add(new Entry { owner = owner, name = name, due = Time.time + time });
		}
		internal static void Cancel(MonoBehaviour owner, string name)
		{
			foreach (Entry e in entries)
				if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
			entries.RemoveAll(e => e.cancelled);
		}
		internal static bool IsInvoking(MonoBehaviour owner, string name)
		{
			foreach (Entry e in entries)
				if (!e.cancelled && e.owner == (object)owner && (name == null || e.name == name)) return true;
			return false;
		}

		internal static void Run()
		{
			if (entries.Count == 0) return;
			float now = Time.time;
			foreach (Entry e in entries.ToArray())
			{
				if (e.cancelled) continue;
				if (e.owner.destroyed) { e.cancelled = true; continue; }
				if (e.due > now) continue;
				e.cancelled = true;
				Messages.Call(e.owner, e.name, null, false);
			}
			entries.RemoveAll(e => e.cancelled);
		}
	}
}
