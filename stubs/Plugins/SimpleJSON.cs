// Stand-in for the SimpleJSON plug-in: JSON text <-> a tree of string values (JSONNode and its kinds).
// Every value is a string: numbers and booleans keep their text ("5", "true"); JSON null is a JSONData whose Value is null.
// A key or index that is not there reads as a JSONLazyCreator node that equals null, and assigning into it creates it in its parent.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace SimpleJSON
{
	public abstract class JSONNode : IEnumerable
	{
		/// <summary>
		/// Unlike SimpleJSON, whose base node answers null for any key or index, this stub answers
		/// a JSONLazyCreator, so reading into a value or a missing node keeps chaining and the
		/// result still equals null.
		/// </summary>
		public virtual JSONNode this[string key] { get { return new JSONLazyCreator(this, key, -1); } set { } }
		public virtual JSONNode this[int index] { get { return new JSONLazyCreator(this, null, index); } set { } }
		/// <summary>The text of a value; the JSON text of an object or array; null for a missing node or JSON null.</summary>
		public virtual string Value { get { return ToString(); } set { } }
		public virtual int Count { get { return 0; } }
		public virtual IEnumerable<JSONNode> Childs { get { yield break; } }
		public virtual void Add(JSONNode item) { Add(null, item); }
		public virtual void Add(string key, JSONNode item) { }
		public virtual JSONNode Remove(int index) { return null; }

		public IEnumerator GetEnumerator() { foreach (JSONNode n in Childs) yield return n; }
		public override string ToString() { var sb = new StringBuilder(); Write(sb); return sb.ToString(); }
		internal abstract void Write(StringBuilder sb);

		internal virtual JSONNode Resolved { get { return this; } }
		internal static bool IsNull(JSONNode n) { n = (object)n == null ? null : n.Resolved; return (object)n == null || n is JSONLazyCreator || (n is JSONData && n.Value == null); }

		public static implicit operator JSONNode(string s) { return new JSONData(s); }
		public static implicit operator string(JSONNode n) { return IsNull(n) ? null : n.Value; }

		public static bool operator ==(JSONNode a, object b)
		{
			bool aNull = IsNull(a), bNull = b == null || (b is JSONNode && IsNull((JSONNode)b));
			if (aNull || bNull) return aNull && bNull;
			JSONNode x = a.Resolved;
			if (b is string) return x is JSONData && x.Value == (string)b;
			JSONNode y = b is JSONNode ? ((JSONNode)b).Resolved : null;
			if (x is JSONData && y is JSONData) return x.Value == y.Value;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(JSONNode a, object b) { return !(a == b); }
		public override bool Equals(object obj) { return this == obj; }
		public override int GetHashCode() { return base.GetHashCode(); }

		internal static void WriteString(StringBuilder sb, string s)
		{
			if (s == null) { sb.Append("null"); return; }
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					default:
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
						else sb.Append(c);
						break;
				}
			}
			sb.Append('"');
		}
	}

	public static class JSON
	{
		/// <summary>Parses JSON text. Empty or blank text gives null; a bare top-level word reads as a value of that text.</summary>
		public static JSONNode Parse(string text)
		{
			if (string.IsNullOrWhiteSpace(text)) return null;
			int pos = 0;
			JSONNode node = ReadValue(text, ref pos);
			SkipBlank(text, ref pos);
			if (pos < text.Length) throw new FormatException("JSON Parse: unexpected text at " + pos);
			return node;
		}

		static void SkipBlank(string t, ref int p) { while (p < t.Length && char.IsWhiteSpace(t[p])) p++; }

		static FormatException Error(string t, int p, string what) { return new FormatException("JSON Parse: " + what + " at " + p); }

		static JSONNode ReadValue(string t, ref int p)
		{
			SkipBlank(t, ref p);
			if (p >= t.Length) throw Error(t, p, "value expected");
			char c = t[p];
			if (c == '{')
			{
				var obj = new JSONClass();
				p++; SkipBlank(t, ref p);
				if (p < t.Length && t[p] == '}') { p++; return obj; }
				while (true)
				{
					SkipBlank(t, ref p);
					if (p >= t.Length || t[p] != '"') throw Error(t, p, "key expected");
					string key = ReadString(t, ref p);
					SkipBlank(t, ref p);
					if (p >= t.Length || t[p] != ':') throw Error(t, p, "':' expected");
					p++;
					obj[key] = ReadValue(t, ref p);
					SkipBlank(t, ref p);
					if (p < t.Length && t[p] == ',') { p++; continue; }
					if (p < t.Length && t[p] == '}') { p++; return obj; }
					throw Error(t, p, "',' or '}' expected");
				}
			}
			if (c == '[')
			{
				var arr = new JSONArray();
				p++; SkipBlank(t, ref p);
				if (p < t.Length && t[p] == ']') { p++; return arr; }
				while (true)
				{
					arr.Add(ReadValue(t, ref p));
					SkipBlank(t, ref p);
					if (p < t.Length && t[p] == ',') { p++; continue; }
					if (p < t.Length && t[p] == ']') { p++; return arr; }
					throw Error(t, p, "',' or ']' expected");
				}
			}
			if (c == '"') return new JSONData(ReadString(t, ref p));
			int start = p;
			while (p < t.Length && ",:]}\"{[".IndexOf(t[p]) < 0 && !char.IsWhiteSpace(t[p])) p++;
			string word = t.Substring(start, p - start);
			if (word.Length == 0) throw Error(t, p, "value expected");
			return new JSONData(word == "null" ? null : word);
		}

		static string ReadString(string t, ref int p)
		{
			var sb = new StringBuilder();
			p++; // opening quote
			while (p < t.Length)
			{
				char c = t[p++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (p >= t.Length) break;
				char e = t[p++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						if (p + 4 > t.Length) throw Error(t, p, "bad \\u escape");
						sb.Append((char)Convert.ToInt32(t.Substring(p, 4), 16)); p += 4; break;
					default: sb.Append(e); break; // \" \\ \/ and anything else: the character itself
				}
			}
			throw Error(t, p, "unterminated string");
		}
	}
}
