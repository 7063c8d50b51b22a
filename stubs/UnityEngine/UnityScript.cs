// Stand-in of the Unity engine: the parts of UnityScript.Lang (Unity's old script runtime) that
// the scripts call: Array, UnityBuiltins.parseInt and UnityRuntimeServices.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		readonly List<object> items = new List<object>();
		public int length => items.Count;
		public object this[int index] { get => items[index]; set => items[index] = value; }
		public int push(object value) { items.Add(value); return items.Count; }
		public void Clear() => items.Clear();
		public void clear() => items.Clear();
		public IEnumerator GetEnumerator() => items.GetEnumerator();
	}

	public static class UnityBuiltins
	{
		public static int parseInt(string value) => int.Parse(value, CultureInfo.InvariantCulture);
		public static int parseInt(float value) => (int)value;
	}

	public static class UnityRuntimeServices
	{
		public static IEnumerator GetEnumerator(object obj)
		{
			if (obj is IEnumerable e) return e.GetEnumerator();
			if (obj is IEnumerator r) return r;
			// Types that foreach walks through a GetEnumerator method of their own.
			System.Reflection.MethodInfo m = obj?.GetType().GetMethod("GetEnumerator", Type.EmptyTypes);
			if (m != null && typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) return (IEnumerator)m.Invoke(obj, null);
			throw new ArgumentException("not enumerable: " + obj);
		}
		// UnityScript wrote back changed loop values into arrays; nothing to write back here.
		public static void Update(IEnumerator e, object newValue) { }
	}
}
