// Stand-in for the Unity engine's Object: names, null semantics of destroyed objects, Instantiate, Destroy, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		int id = ++nextId;
		string objName = "";
		internal bool destroyed;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}
		internal virtual string GetName() { return objName; }
		internal virtual void SetName(string value) { objName = value ?? ""; }

		public int GetInstanceID() { return id; }
		internal void NewId() { id = ++nextId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
		public override int GetHashCode() { return id; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		internal Object CloneRaw() { return (Object)MemberwiseClone(); }

		public static Object Instantiate(Object original) { return Cloner.Instantiate(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Cloner.Instantiate(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Instantiate(original, null, null); }

		public static void Destroy(Object obj) { Runtime.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Runtime.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Runtime.DestroyNow(obj); }
		/// <summary>
		/// allowDestroyingAssets is ignored here, so assets are destroyed either way, whereas Unity
		/// refuses to destroy an asset unless that flag is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { Runtime.DestroyNow(obj); }
		public static void DontDestroyOnLoad(Object target) { Runtime.DontDestroyOnLoad(target); }

		public static Object FindObjectOfType(Type type)
		{
			foreach (Object o in Runtime.FindObjects(type, true)) return o;
			return null;
		}
		public static Object[] FindObjectsOfType(Type type)
		{
			// An array of the type asked for, which callers may cast to that type's array.
			List<Object> found = new List<Object>(Runtime.FindObjects(type, false));
			Object[] list = (Object[])Array.CreateInstance(type, found.Count);
			found.CopyTo(list);
			return list;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (Object o in Runtime.FindObjects(typeof(T), false)) list.Add((T)o);
			return list.ToArray();
		}
	}

}
