// Stand-in for the SimpleJSON plug-in: the node kinds (object, array, string value, missing key).
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	/// <summary>A JSON object: keys in the order they were added.</summary>
	public class JSONClass : JSONNode
	{
		readonly List<string> keys = new List<string>();
		readonly Dictionary<string, JSONNode> map = new Dictionary<string, JSONNode>();

		public override JSONNode this[string key]
		{
			get { JSONNode n; return key != null && map.TryGetValue(key, out n) ? n : new JSONLazyCreator(this, key, -1); }
			set { Add(key, value); }
		}
		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < keys.Count ? map[keys[index]] : new JSONLazyCreator(this, null, index); }
			set { if (index >= 0 && index < keys.Count) map[keys[index]] = Own(value); else Add(null, value); }
		}
		public override int Count { get { return keys.Count; } }
		public override IEnumerable<JSONNode> Childs { get { foreach (string k in keys.ToArray()) yield return map[k]; } }
		public override void Add(string key, JSONNode item)
		{
			// A null key becomes the lowest free number counted up from Count ("0", "1", ...).
			// SimpleJSON instead uses a new GUID, and it does so for an empty key too, which this
			// stub keeps as an ordinary key.
			if (key == null) { int i = keys.Count; do key = "" + i++; while (map.ContainsKey(key)); }
			if (!map.ContainsKey(key)) keys.Add(key);
			map[key] = Own(item);
		}
		public override JSONNode Remove(int index)
		{
			if (index < 0 || index >= keys.Count) return null;
			JSONNode n = map[keys[index]];
			map.Remove(keys[index]); keys.RemoveAt(index);
			return n;
		}
		internal override void Write(StringBuilder sb)
		{
			sb.Append('{');
			for (int i = 0; i < keys.Count; i++)
			{
				if (i > 0) sb.Append(',');
				WriteString(sb, keys[i]); sb.Append(':'); map[keys[i]].Write(sb);
			}
			sb.Append('}');
		}
		internal static JSONNode Own(JSONNode item)
		{
			if ((object)item == null) return new JSONData(null);
			return item.Resolved is JSONLazyCreator ? new JSONData(null) : item.Resolved;
		}
	}

	/// <summary>A JSON array. Setting an index past the end appends.</summary>
	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> list = new List<JSONNode>();

		public override JSONNode this[int index]
		{
			get { return index >= 0 && index < list.Count ? list[index] : new JSONLazyCreator(this, null, index); }
			set { if (index >= 0 && index < list.Count) list[index] = JSONClass.Own(value); else list.Add(JSONClass.Own(value)); }
		}
		public override JSONNode this[string key] { set { Add(value); } }
		public override int Count { get { return list.Count; } }
		public override IEnumerable<JSONNode> Childs { get { foreach (JSONNode n in list.ToArray()) yield return n; } }
		public override void Add(string key, JSONNode item) { list.Add(JSONClass.Own(item)); }
		public override JSONNode Remove(int index)
		{
			if (index < 0 || index >= list.Count) return null;
			JSONNode n = list[index];
			list.RemoveAt(index);
			return n;
		}
		internal override void Write(StringBuilder sb)
		{
			sb.Append('[');
			for (int i = 0; i < list.Count; i++) { if (i > 0) sb.Append(','); list[i].Write(sb); }
			sb.Append(']');
		}
	}

	/// <summary>A string value (numbers and booleans as their text). A null Value is JSON null and equals null.</summary>
	public class JSONData : JSONNode
	{
		string value;
		public JSONData(string value) { this.value = value; }
		public override string Value { get { return value; } set { this.value = value; } }
		internal override void Write(StringBuilder sb) { WriteString(sb, value); }
	}

	/// <summary>
	/// What a key or index that is not there reads as: equals null, Count 0, no children, (string) null.
	/// Assigning into it (a key, an index, Add) first creates it in its parent, as an object or an array.
	/// </summary>
	public class JSONLazyCreator : JSONNode
	{
		readonly JSONNode parent;
		readonly string key;
		readonly int index;
		JSONNode made;

		public JSONLazyCreator(JSONNode parent, string key, int index) { this.parent = parent; this.key = key; this.index = index; }

		JSONNode Make(JSONNode fresh)
		{
			if ((object)made != null) return made;
			made = fresh;
			if (key != null) parent[key] = made; else parent[index] = made;
			return made;
		}

		internal override JSONNode Resolved { get { return (object)made != null ? made : this; } }
		public override JSONNode this[string k]
		{
			get { return (object)made != null ? made[k] : new JSONLazyCreator(this, k, -1); }
			set { Make(new JSONClass())[k] = value; }
		}
		public override JSONNode this[int i]
		{
			get { return (object)made != null ? made[i] : new JSONLazyCreator(this, null, i); }
			set { Make(new JSONArray())[i] = value; }
		}
		public override string Value { get { return (object)made != null ? made.Value : null; } set { } }
		public override int Count { get { return (object)made != null ? made.Count : 0; } }
		public override IEnumerable<JSONNode> Childs { get { return (object)made != null ? made.Childs : new JSONNode[0]; } }
		public override void Add(string k, JSONNode item) { (k == null ? Make(new JSONArray()) : Make(new JSONClass())).Add(k, item); }
		public override JSONNode Remove(int i) { return (object)made != null ? made.Remove(i) : null; }
		internal override void Write(StringBuilder sb) { if ((object)made != null) made.Write(sb); else sb.Append("null"); }
	}
}
