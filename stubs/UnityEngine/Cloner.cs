// Stand-in for the Unity engine's Instantiate (object tree copy with references remapped) and for the
// scene/prefab references the editor would have set (blank placeholders).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Cloner
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> copyFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;

		internal static Object Instantiate(Object original, Vector3? pos, Quaternion? rot)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.go;
			if (srcGo == null)
			{
				Object copy = original.CloneRaw();
				copy.NewId();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneTree(srcGo, null, map);
			clone.name = srcGo.name + "(Clone)";
			if (pos.HasValue) clone.tf.localPosition = pos.Value;
			else clone.tf.localPosition = srcGo.tf.position;
			clone.tf.localRotation = rot ?? srcGo.tf.rotation;
			clone.tf.localScale = srcGo.tf.localScale;
			foreach (var kv in map)
				if (kv.Value is Component c && !(c is Transform)) CopyFields((Component)kv.Key, c, map);
			foreach (var kv in map)
				if (kv.Value is Component c && !(c is Transform)) c.AfterClone();
			Runtime.AddRoot(clone);
			foreach (GameObject g in Runtime.Tree(clone))
				foreach (Component c in g.components)
					Runtime.live.Add(c);
			Runtime.Refresh(clone);
			return map[original];
		}

		static GameObject CloneTree(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, true);
			g.isAsset = false;
			g.tag = src.tag;
			g.layer = src.layer;
			g.isStatic = src.isStatic;
			g.activeSelfFlag = src.activeSelfFlag;
			map[src] = g;
			map[src.tf] = g.tf;
			if (parent != null)
			{
				g.tf.parentTf = parent;
				parent.children.Add(g.tf);
			}
			g.tf.localPosition = src.tf.localPosition;
			g.tf.localRotation = src.tf.localRotation;
			g.tf.localScale = src.tf.localScale;
			foreach (Component c in src.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component nc;
				if (c.GetType().Assembly == engineAssembly || IsStubType(c.GetType()))
					nc = (Component)c.CloneRaw();       // stand-in components: every field
				else
					nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.NewId();
				nc.go = g;
				nc.awoken = nc.started = nc.enabledCalled = false;
				nc.destroyed = false;
				if (nc is Behaviour nb) nb.enabledFlag = ((Behaviour)c).enabledFlag;
				g.components.Add(nc);
				map[c] = nc;
			}
			foreach (Transform t in src.tf.children)
				if (!t.destroyed) CloneTree(t.go, g.tf, map);
			return g;
		}

		static bool IsStubType(Type t) { return t.Assembly == engineAssembly; }

		// Game components: the fields Unity serializes (public or [SerializeField], not [NonSerialized],
		// of a type Unity serializes). Stand-in components: every field below Component.
		static FieldInfo[] FieldsOf(Type type)
		{
			if (copyFields.TryGetValue(type, out FieldInfo[] fs)) return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
				{
					if (f.IsLiteral || f.IsStatic) continue;
					if (t.Assembly == engineAssembly && typeof(Component).IsAssignableFrom(type) && IsStubType(type)) list.Add(f);
					else if (!f.IsInitOnly && Placeholders.IsSerialized(f) && Serializable.Is(f.FieldType)) list.Add(f);
				}
			fs = list.ToArray();
			copyFields[type] = fs;
			return fs;
		}

		static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
		{
			bool stub = IsStubType(src.GetType());
			foreach (FieldInfo f in FieldsOf(src.GetType()))
				f.SetValue(dst, stub ? Remap(f.GetValue(src), map) : Serializable.Copy(f.GetValue(src), map, 0));
		}

		// Stand-in fields: references into the tree remapped, containers copied.
		static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			if (v is Array arr)
			{
				Array copy = (Array)arr.Clone();
				if (arr.Rank == 1 && typeof(Object).IsAssignableFrom(arr.GetType().GetElementType()))
					for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
				return copy;
			}
			Type vt = v.GetType();
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(vt, src.Count);
				foreach (object e in src) copy.Add(e is Object ? Remap(e, map) : e);
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(Dictionary<,>))
				return Activator.CreateInstance(vt, v);
			return v;
		}
	}

	// What Unity's serializer keeps: the types, a copy of a value (as Instantiate makes), a fresh value.
	internal static class Serializable
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, bool> known = new Dictionary<Type, bool>();
		static readonly Dictionary<Type, FieldInfo[]> fieldsOf = new Dictionary<Type, FieldInfo[]>();
		const int MaxDepth = 7;

		internal static bool Is(Type t)
		{
			if (known.TryGetValue(t, out bool r)) return r;
			known[t] = false;    // guards recursion
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) r = true;
			else if (t.IsArray) r = t.GetArrayRank() == 1 && IsElement(t.GetElementType());
			else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) r = IsElement(t.GetGenericArguments()[0]);
			else if (t.IsValueType && t.Assembly == typeof(Object).Assembly) r = true;
			else r = IsCustom(t);
			known[t] = r;
			return r;
		}
		static bool IsElement(Type e)
		{
			return !e.IsArray && !(e.IsGenericType && e.GetGenericTypeDefinition() == typeof(List<>)) && Is(e);
		}
		internal static bool IsCustom(Type t)
		{
			return (t.IsClass || t.IsValueType) && !t.IsAbstract && !t.IsGenericType && !t.IsPrimitive && !t.IsEnum
				&& t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
				&& (t.Namespace == null || !t.Namespace.StartsWith("System")) && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static FieldInfo[] Fields(Type type)
		{
			if (fieldsOf.TryGetValue(type, out FieldInfo[] fs)) return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Flags))
					if (!f.IsLiteral && !f.IsInitOnly && Placeholders.IsSerialized(f) && Is(f.FieldType)) list.Add(f);
			fs = list.ToArray();
			fieldsOf[type] = fs;
			return fs;
		}

		static object New(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
				return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
			return Activator.CreateInstance(t, true);
		}

		// A copy as Instantiate makes it: references into the cloned tree remapped, containers and
		// serializable class values copied.
		internal static object Copy(object v, Dictionary<Object, Object> map, int depth)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out Object n) ? n : o;
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string) return v;
			if (v is Array arr)
			{
				Array copy = (Array)arr.Clone();
				for (int i = 0; i < copy.Length; i++) copy.SetValue(Copy(arr.GetValue(i), map, depth), i);
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList src = (IList)v;
				IList copy = (IList)Activator.CreateInstance(vt, src.Count);
				foreach (object e in src) copy.Add(Copy(e, map, depth));
				return copy;
			}
			if (IsCustom(vt))
			{
				if (depth >= MaxDepth) return null;
				object copy = vt.IsValueType ? v : New(vt);
				foreach (FieldInfo f in Fields(vt)) f.SetValue(copy, Copy(f.GetValue(v), map, depth + 1));
				return copy;
			}
			return v;
		}

		// A fresh value as deserialization leaves it: strings "", arrays and lists empty,
		// serializable class values created (their own fields likewise).
		internal static object Fresh(Type t, int depth)
		{
			if (t == typeof(string)) return "";
			if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
			if (!t.IsValueType && IsCustom(t) && depth < MaxDepth)
			{
				object o = New(t);
				FillNulls(o, depth + 1);
				return o;
			}
			return null;
		}

		internal static void FillNulls(object o, int depth)
		{
			foreach (FieldInfo f in Fields(o.GetType()))
				if (!typeof(Object).IsAssignableFrom(f.FieldType) && f.GetValue(o) == null)
				{
					object v = Fresh(f.FieldType, depth);
					if (v != null) f.SetValue(o, v);
				}
		}
	}

	/// <summary>
	/// Unity leaves an unassigned reference field null. With Engine.Placeholders on, Fill instead
	/// gives scene and prefab components a blank GameObject or component, and empty strings,
	/// arrays, lists and serializable objects, in their null serialized fields. The chain list
	/// holds the types being filled, so a field of one of those types is not blanked.
	/// </summary>
	internal static class Placeholders
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<Type, FieldInfo[]> fillFields = new Dictionary<Type, FieldInfo[]>();
		static readonly Assembly engineAssembly = typeof(Object).Assembly;
		static readonly List<Type> chain = new List<Type>();

		internal static bool IsSerialized(FieldInfo f)
		{
			if (f.IsStatic || f.IsNotSerialized) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
		}

		// Serialized fields declared in the game's classes (stand-in classes fill their own).
		static FieldInfo[] FieldsOf(Type type)
		{
			if (fillFields.TryGetValue(type, out FieldInfo[] fs)) return fs;
			List<FieldInfo> list = new List<FieldInfo>();
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				if (t.Assembly == engineAssembly) continue;
				foreach (FieldInfo f in t.GetFields(Flags))
					if (IsSerialized(f) && !f.IsInitOnly) list.Add(f);
			}
			fs = list.ToArray();
			fillFields[type] = fs;
			return fs;
		}

		// True while the host builds a scene: what it adds to inactive objects stands for the scene file.
		internal static bool building;

		// Only the scene's and the prefabs' own components are filled, as the editor would have
		// set them; a component the game adds at run time keeps its nulls, as in Unity.
		internal static void Fill(Component c)
		{
			if (!Engine.Placeholders) return;
			if (chain.Count == 0 && !c.go.Root().isAsset && !(building && !c.go.activeInHierarchy)) return;
			Type type = c.GetType();
			chain.Add(type);
			try
			{
				foreach (FieldInfo f in FieldsOf(type))
				{
					Type ft = f.FieldType;
					object cur = f.GetValue(c);
					if (cur != null) continue;
					if (ft == typeof(string) || ft.IsArray || ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) || Serializable.IsCustom(ft))
					{
						if (Serializable.Is(ft))
						{
							object v = Serializable.Fresh(ft, 0);
							if (v != null) f.SetValue(c, v);
						}
					}
					else if (ft == typeof(GameObject)) f.SetValue(c, Blank(c, f.Name, null));
					else if (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && ft != typeof(Component)
						&& ft != typeof(Behaviour) && ft != typeof(MonoBehaviour) && !chain.Contains(ft))
						f.SetValue(c, Blank(c, f.Name, ft));
				}
			}
			finally
			{
				chain.RemoveAt(chain.Count - 1);
			}
		}

		/// <summary>
		/// A field named with p_ gets a parentless blank marked as an asset, like a prefab; any
		/// other field's blank becomes a child of the owner's object.
		/// </summary>
		static object Blank(Component owner, string fieldName, Type type)
		{
			bool prefab = fieldName.StartsWith("p_");
			GameObject g = new GameObject(fieldName, true);
			g.isAsset = prefab;
			if (!prefab)
			{
				g.tf.parentTf = owner.go.tf;
				owner.go.tf.children.Add(g.tf);
			}
			// A blank part carries the blank art a prefab part has: a renderer and an animation.
			if (type == null || !typeof(Renderer).IsAssignableFrom(type)) g.AddComponent(typeof(MeshRenderer));
			if (type != typeof(Animation)) g.AddComponent(typeof(Animation));
			object part = type == null ? (object)g : g.AddComponent(type);
			// The animation has a default clip, as a prefab's has.
			((Animation)g.GetComponent(typeof(Animation))).clip = new AnimationClip { name = fieldName };
			return part;
		}

	}
}
