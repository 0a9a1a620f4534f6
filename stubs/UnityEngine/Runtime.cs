// Stand-in for the Unity engine's core loop: scene roots, components, lifecycle calls, destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Runtime
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		// every component added to a live object, in creation order (destroyed ones are dropped at end of frame)
		internal static readonly List<Component> live = new List<Component>();
		static readonly List<(Object obj, float time)> destroyQueue = new List<(Object, float)>();

		internal static void Reset()
		{
			roots.Clear();
			live.Clear();
			destroyQueue.Clear();
		}

		internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
		internal static void RemoveRoot(GameObject go) { roots.Remove(go); }

		internal static IEnumerable<GameObject> SceneObjects()
		{
			foreach (GameObject r in roots.ToArray())
				foreach (GameObject g in Tree(r))
					yield return g;
		}
		internal static IEnumerable<GameObject> Tree(GameObject root)
		{
			if (root.destroyed) yield break;
			yield return root;
			foreach (Transform c in root.tf.children.ToArray())
				foreach (GameObject g in Tree(c.go))
					yield return g;
		}

		internal static Type FindType(string name)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(name);
				if (t != null) return t;
			}
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type[] types;
				try { types = a.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
					if (t != null && t.Name == name && typeof(Component).IsAssignableFrom(t)) return t;
			}
			return null;
		}

		// ---- components ----

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.destroyed) return null;
			if (type == typeof(Transform)) return go.tf;
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = go;
			go.components.Add(c);
			Placeholders.Fill(c);
			if (go.IsLive)
			{
				live.Add(c);
				if (go.activeInHierarchy) RefreshComponent(c);
			}
			return c;
		}

		// Brings every component under `go` to its right state: Awake once active, OnEnable/OnDisable.
		internal static void Refresh(GameObject go)
		{
			if (go.destroyed) return;
			bool alive = go.IsLive;
			bool active = alive && go.activeInHierarchy;
			foreach (Component c in go.components.ToArray())
				if (!c.destroyed) RefreshComponent(c, active);
			if (!active && alive) Coroutines.StopAllOn(go);
			foreach (Transform t in go.tf.children.ToArray()) Refresh(t.go);
		}

		internal static void RefreshComponent(Component c)
		{
			RefreshComponent(c, c.go.IsLive && c.go.activeInHierarchy);
		}

		static void RefreshComponent(Component c, bool active)
		{
			if (active && !c.awoken)
			{
				c.awoken = true;
				Lifecycle.Call(c, "Awake");
				if (c.destroyed || c.go.destroyed) return;
				active = c.go.activeInHierarchy;
			}
			bool shouldBeEnabled = active && (!(c is Behaviour b) || b.enabledFlag);
			if (shouldBeEnabled && !c.enabledCalled)
			{
				c.enabledCalled = true;
				Lifecycle.Call(c, "OnEnable");
			}
			else if (!shouldBeEnabled && c.enabledCalled)
			{
				c.enabledCalled = false;
				Lifecycle.Call(c, "OnDisable");
			}
		}

		internal static List<Component> InChildren(GameObject go, Type type, bool includeInactive, bool firstOnly)
		{
			List<Component> list = new List<Component>();
			Collect(go, type, includeInactive, firstOnly, list);
			return list;
		}
		static void Collect(GameObject go, Type type, bool includeInactive, bool firstOnly, List<Component> list)
		{
			if (go.destroyed || (!includeInactive && !go.activeInHierarchy)) return;
			foreach (Component c in go.components)
				if (!c.destroyed && type.IsInstanceOfType(c))
				{
					list.Add(c);
					if (firstOnly) return;
				}
			foreach (Transform t in go.tf.children)
			{
				Collect(t.go, type, includeInactive, firstOnly, list);
				if (firstOnly && list.Count > 0) return;
			}
		}

		internal static IEnumerable<Object> FindObjects(Type type, bool first)
		{
			foreach (GameObject go in SceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) yield return go;
				foreach (Component c in go.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static GameObject FindGameObject(string name)
		{
			if (name == null) return null;
			if (name.Contains("/"))
			{
				bool rooted = name.StartsWith("/");
				string[] parts = name.Trim('/').Split(new[] { '/' }, 2);
				foreach (GameObject go in rooted ? (IEnumerable<GameObject>)roots.ToArray() : SceneObjects())
				{
					if (go.destroyed || go.name != parts[0]) continue;
					Transform t = parts.Length > 1 ? go.tf.Find(parts[1]) : go.tf;
					if (t != null && t.go.activeInHierarchy) return t.go;
				}
				return null;
			}
			foreach (GameObject go in SceneObjects())
				if (go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		internal static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.go;
			if (go != null) go.Root().dontDestroy = true;
		}

		// ---- destruction ----

		internal static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			destroyQueue.Add((obj, Time.time + t));
		}

		// Called at the end of each frame: destroys what is due.
		internal static void ProcessDestroyQueue()
		{
			if (destroyQueue.Count == 0) return;
			float now = Time.time;
			var due = destroyQueue.FindAll(d => d.time <= now);
			destroyQueue.RemoveAll(d => d.time <= now);
			foreach (var d in due) DestroyNow(d.obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go) DestroyGameObject(go, true);
			else if (obj is Transform tf) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component c) DestroyComponent(c);
			else obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go, bool detach)
		{
			if (go.destroyed) return;
			foreach (Transform t in go.tf.children.ToArray()) DestroyGameObject(t.go, false);
			foreach (Component c in go.components.ToArray())
				if (!(c is Transform)) DestroyComponent(c);
			go.destroyed = true;
			go.tf.destroyed = true;
			Coroutines.StopAllOn(go);
			if (detach)
			{
				if (go.tf.parentTf != null) go.tf.parentTf.children.Remove(go.tf);
				else roots.Remove(go);
			}
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed) return;
			if (c.enabledCalled)
			{
				c.enabledCalled = false;
				Lifecycle.Call(c, "OnDisable");
			}
			if (c.awoken) Lifecycle.Call(c, "OnDestroy");
			c.destroyed = true;
			c.go.components.Remove(c);
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				Invokes.Cancel(mb, null);
			}
		}

		// Clears the scene for a new level: every object not marked DontDestroyOnLoad goes.
		internal static void ClearScene()
		{
			foreach (GameObject r in roots.ToArray())
				if (!r.dontDestroy) DestroyGameObject(r, true);
		}

		internal static void Compact()
		{
			live.RemoveAll(c => c.destroyed);
		}
	}

	// Reflection over the message methods of components (private and inherited private ones too).
	internal static class Lifecycle
	{
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static MethodInfo Find(Type type, string name)
		{
			var key = (type, name);
			if (cache.TryGetValue(key, out MethodInfo m)) return m;
			m = null;
			for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo mi in t.GetMethods(Flags))
					if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethodDefinition)
					{
						if (m == null || mi.GetParameters().Length < m.GetParameters().Length) m = mi;
					}
				if (m != null) break;
			}
			cache[key] = m;
			return m;
		}

		internal static bool Has(Component c, string name) { return Find(c.GetType(), name) != null; }

		// Calls a lifecycle method; starts it as a coroutine when it returns IEnumerator.
		internal static void Call(Component c, string name)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return;
			object result = Invoke(c, m, null, false);
			if (result is IEnumerator e && c is MonoBehaviour mb && !mb.destroyed) Coroutines.Start(mb, e, null);
		}

		internal static void Call(Component c, string name, object arg)
		{
			MethodInfo m = Find(c.GetType(), name);
			if (m == null) return;
			object result = Invoke(c, m, arg, true);
			if (result is IEnumerator e && c is MonoBehaviour mb && !mb.destroyed) Coroutines.Start(mb, e, null);
		}

		internal static object Invoke(object target, MethodInfo m, object arg, bool hasArg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new object[] { hasArg ? arg : (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.ReportException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.ReportException(e);
			}
			return null;
		}
	}

	// SendMessage / BroadcastMessage / SendMessageUpwards.
	internal static class Messages
	{
		internal static object Call(Component c, string name, object arg, bool hasArg)
		{
			MethodInfo m = Lifecycle.Find(c.GetType(), name);
			if (m == null) return null;
			return Lifecycle.Invoke(c, m, arg, hasArg);
		}

		static bool SendTo(GameObject go, string name, object arg, bool hasArg)
		{
			bool any = false;
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed || !(c is MonoBehaviour)) continue;
				MethodInfo m = Lifecycle.Find(c.GetType(), name);
				if (m == null) continue;
				any = true;
				object r = Lifecycle.Invoke(c, m, arg, hasArg);
				if (r is IEnumerator e && !c.destroyed) Coroutines.Start((MonoBehaviour)c, e, null);
			}
			return any;
		}

		/// <summary>
		/// Send reaches the object whatever its active state, unlike Unity, which sends no messages
		/// to inactive objects.
		/// </summary>
		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			if (!SendTo(go, name, arg, hasArg) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + name + " has no receiver!");
		}

		internal static void Broadcast(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool any = false;
			foreach (GameObject g in Runtime.Tree(go))
				if (g.activeInHierarchy && SendTo(g, name, arg, hasArg)) any = true;
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + name + " has no receiver!");
		}

		internal static void Upwards(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			bool any = false;
			for (Transform t = go.tf; t != null; t = t.parentTf)
				if (SendTo(t.go, name, arg, hasArg)) any = true;
			if (!any && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + name + " has no receiver!");
		}
	}
}
