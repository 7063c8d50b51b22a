// Stand-in of the Unity engine: Instantiate. It copies a GameObject tree with its components'
// fields, as Unity's serialization does: references into the copied tree point at the copies,
// references outside are kept, lists, arrays, UnityEvents (persistent calls only) and
// [Serializable] classes are copied deep; [NonSerialized] fields, delegates and other classes keep
// the value the copy's constructor gave them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	static class Cloner
	{
		static readonly HashSet<Type> engineBases = new HashSet<Type>
		{ typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };
		const BindingFlags Fields = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// Without a parent the copy is a root of the scene where the original stands; under a parent it
		// keeps the original's local position.
		internal static Object Instantiate(Object original, Transform parent)
		{
			if ((object)original == null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null) throw new ArgumentException("The stand-in copies GameObjects and components only.");
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject copy = CopyTree(source, null, map);
			foreach (KeyValuePair<object, object> pair in map.ToList())
				if (pair.Key is Component from && !(from is Transform)) CopyFields(from, pair.Value, from.GetType(), map);
			copy.name = source.name + "(Clone)";
			Transform t = copy.transform;
			foreach (Transform d in t.SelfAndDescendants()) d.gameObject.asset = false;
			if (parent != null) t.Attach(parent);
			else
			{
				Engine.roots.Add(copy);
				t.position = source.transform.position;
			}
			if (!Engine.building && copy.Live) Engine.ActivateTree(copy);
			return (Object)map[original];
		}

		// The copy's objects and components, made as a prefab (no lifecycle) until placed.
		static GameObject CopyTree(GameObject source, Transform parent, Dictionary<object, object> map)
		{
			GameObject copy = Engine.Prefab(source.name);
			copy.tag = source.tag;
			if (!source.activeSelf) copy.SetActive(false);
			map[source] = copy;
			RectTransform from = (RectTransform)source.transform, to = (RectTransform)copy.transform;
			map[from] = to;
			to.localPosition = from.localPosition;
			to.rotation = from.rotation;
			to.localScale = from.localScale;
			to.sizeDelta = from.sizeDelta;
			to.pivot = from.pivot;
			if (parent != null) to.Attach(parent);
			foreach (Component c in source.components)
			{
				if (c is Transform || c.destroyed) continue;
				Component n = copy.AddComponent(c.GetType());
				if (c is Behaviour b) ((Behaviour)n).enabled = b.enabled;
				map[c] = n;
			}
			foreach (Transform child in from.children) CopyTree(child.gameObject, to, map);
			return copy;
		}

		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			for (Type k = type; k != null && !engineBases.Contains(k); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(Fields))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
					object v = f.GetValue(from);
					if (v != null && !(v is Object) && !f.FieldType.IsValueType && !(v is string) && !Copyable(v)) continue;
					f.SetValue(to, Copy(v, map));
				}
		}

		static bool Copyable(object v)
		{
			Type t = v.GetType();
			return v is UnityEventBase || t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) || Serializable(t);
		}
		static bool Serializable(Type t) => t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");

		static object Copy(object v, Dictionary<object, object> map)
		{
			if (v == null) return null;
			if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate) return v is Delegate ? null : v;
			if (map.TryGetValue(v, out object done)) return done;
			if (v is UnityEventBase e) return map[v] = e.CloneFor(x => Copy(x, map));
			if (v is Array a)
			{
				Array c = Array.CreateInstance(t.GetElementType(), a.Length);
				map[v] = c;
				for (int i = 0; i < a.Length; i++) c.SetValue(Copy(a.GetValue(i), map), i);
				return c;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList c = (IList)Activator.CreateInstance(t);
				map[v] = c;
				foreach (object item in (IList)v) c.Add(Copy(item, map));
				return c;
			}
			if (!Serializable(t)) return v;
			object copy;
			try { copy = Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { copy = RuntimeHelpers.GetUninitializedObject(t); }
			map[v] = copy;
			CopyFields(v, copy, t, map);
			return copy;
		}
	}
}
