// Stand-in for the SimpleJSON plug-in (namespace SimpleJSON), with this game's additions (Name, ChildrenDict,
// AddBracket, RemoveBracket, UniqueItem): a small JSON parser and writer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SimpleJSON
{
	public static class JSON
	{
		public static JSONNode Parse(string aJSON) => JSONNode.Parse(aJSON);
	}

	public class JSONNode : IEnumerable
	{
		// The name the node is sent under (set by callers).
		public string Name { get; set; }

		public virtual JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set { } }
		public virtual JSONNode this[int aIndex] { get => new JSONLazyCreator(this, null); set { } }
		public virtual string Value { get => ""; set { } }
		public virtual int Count => 0;
		public virtual IEnumerable<JSONNode> Childs => Enumerable.Empty<JSONNode>();
		public virtual Dictionary<string, JSONNode> ChildrenDict => new Dictionary<string, JSONNode>();
		public virtual void Add(string aKey, JSONNode aItem) { }
		public void Add(JSONNode aItem) => Add(null, aItem);
		public IEnumerator GetEnumerator() => Childs.GetEnumerator();

		public int AsInt
		{
			get
			{
				if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int v)) return v;
				return double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? (int)d : 0;
			}
			set => Value = value.ToString(CultureInfo.InvariantCulture);
		}
		public double AsDouble
		{
			get => double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double v) ? v : 0.0;
			set => Value = value.ToString(CultureInfo.InvariantCulture);
		}
		public float AsFloat { get => (float)AsDouble; set => Value = value.ToString(CultureInfo.InvariantCulture); }
		public bool AsBool
		{
			get
			{
				if (bool.TryParse(Value, out bool b)) return b;
				if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out double d)) return d != 0;
				return !string.IsNullOrEmpty(Value) && Value != "null";
			}
			set => Value = value ? "true" : "false";
		}
		public JSONArray AsArray => this as JSONArray;
		public JSONClass AsObject => this as JSONClass;

		public static implicit operator JSONNode(string s) => new JSONData(s);
		public static implicit operator string(JSONNode d) => d == null ? null : d.Value;
		// A missing key gives a node that equals null, as the callers test.
		public static bool operator ==(JSONNode a, object b)
		{
			if (b == null && a is JSONLazyCreator) return true;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(JSONNode a, object b) => !(a == b);
		public override bool Equals(object obj) => ReferenceEquals(this, obj);
		public override int GetHashCode() => base.GetHashCode();

		internal static string Escape(string s)
		{
			var sb = new StringBuilder();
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
						if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4")); else sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		// Text in, tree out. A text that is empty or holds no object/array gives null.
		public static JSONNode Parse(string aJSON)
		{
			if (aJSON == null) return null;
			int i = 0;
			SkipSpace(aJSON, ref i);
			if (i >= aJSON.Length || (aJSON[i] != '{' && aJSON[i] != '[')) return null;
			JSONNode node = ParseValue(aJSON, ref i);
			SkipSpace(aJSON, ref i);
			if (i < aJSON.Length) throw new FormatException("JSON Parse: unexpected '" + aJSON[i] + "' at " + i);
			return node;
		}

		static void SkipSpace(string s, ref int i)
		{
			while (i < s.Length && char.IsWhiteSpace(s[i])) i++;
		}

		static void Expect(string s, ref int i, char c)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length || s[i] != c) throw new FormatException("JSON Parse: expected '" + c + "' at " + i);
			i++;
		}

		static JSONNode ParseValue(string s, ref int i)
		{
			SkipSpace(s, ref i);
			if (i >= s.Length) throw new FormatException("JSON Parse: unexpected end");
			char c = s[i];
			if (c == '{')
			{
				var obj = new JSONClass();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == '}') { i++; return obj; }
				while (true)
				{
					SkipSpace(s, ref i);
					string key = i < s.Length && s[i] == '"' ? ParseString(s, ref i) : ParseToken(s, ref i);
					Expect(s, ref i, ':');
					obj[key] = ParseValue(s, ref i);
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; continue; }
					Expect(s, ref i, '}');
					return obj;
				}
			}
			if (c == '[')
			{
				var arr = new JSONArray();
				i++;
				SkipSpace(s, ref i);
				if (i < s.Length && s[i] == ']') { i++; return arr; }
				while (true)
				{
					arr.Add(ParseValue(s, ref i));
					SkipSpace(s, ref i);
					if (i < s.Length && s[i] == ',') { i++; SkipSpace(s, ref i); if (i < s.Length && s[i] == ']') { i++; return arr; } continue; } // a trailing comma is allowed
					Expect(s, ref i, ']');
					return arr;
				}
			}
			if (c == '"' && i + 2 < s.Length && (s[i + 1] == '{' || s[i + 1] == '[') && s[i + 2] == '"')
			{
				// JSON written unescaped inside quotes (the game's canned offline players): kept as its text.
				int start = ++i;
				ParseValue(s, ref i);
				string raw = s.Substring(start, i - start);
				Expect(s, ref i, '"');
				return new JSONData(raw);
			}
			if (c == '"') return new JSONData(ParseString(s, ref i));
			string token = ParseToken(s, ref i);
			if (token.Length == 0) throw new FormatException("JSON Parse: unexpected '" + c + "' at " + i);
			return new JSONData(token, false);
		}

		static string ParseToken(string s, ref int i)
		{
			int start = i;
			while (i < s.Length && ",:]}".IndexOf(s[i]) < 0 && !char.IsWhiteSpace(s[i])) i++;
			return s.Substring(start, i - start);
		}

		static string ParseString(string s, ref int i)
		{
			var sb = new StringBuilder();
			i++;
			while (true)
			{
				if (i >= s.Length) throw new FormatException("JSON Parse: unterminated string");
				char c = s[i++];
				if (c == '"') return sb.ToString();
				if (c != '\\') { sb.Append(c); continue; }
				if (i >= s.Length) throw new FormatException("JSON Parse: unterminated string");
				char e = s[i++];
				switch (e)
				{
					case 'n': sb.Append('\n'); break;
					case 'r': sb.Append('\r'); break;
					case 't': sb.Append('\t'); break;
					case 'b': sb.Append('\b'); break;
					case 'f': sb.Append('\f'); break;
					case 'u':
						sb.Append((char)int.Parse(s.Substring(i, 4), NumberStyles.HexNumber));
						i += 4;
						break;
					default: sb.Append(e); break;
				}
			}
		}
	}

	public class JSONArray : JSONNode
	{
		readonly List<JSONNode> m_List = new List<JSONNode>();
		readonly List<string> m_Keys = new List<string>();

		// Written with braces instead of brackets (its items are RemoveBracket classes: "key":{...}).
		public bool AddBracket { get; set; }
		// An item added under a key already present replaces the former one.
		public bool UniqueItem { get; set; }

		public override JSONNode this[int aIndex]
		{
			get => aIndex >= 0 && aIndex < m_List.Count ? m_List[aIndex] : new JSONLazyCreator(this, null);
			set
			{
				if (aIndex >= 0 && aIndex < m_List.Count) m_List[aIndex] = value;
				else Add(value);
			}
		}
		public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set => Add(aKey, value); }
		/// <summary>
		/// An array's Value here is its JSON text, so reading an array as a string gives that text;
		/// in SimpleJSON an array's Value is an empty string.
		/// </summary>
		public override string Value { get => ToString(); set { } }
		public override int Count => m_List.Count;
		public override IEnumerable<JSONNode> Childs => m_List.ToArray();
		public override Dictionary<string, JSONNode> ChildrenDict
		{
			get
			{
				var d = new Dictionary<string, JSONNode>();
				for (int i = 0; i < m_List.Count; i++) d[m_Keys[i] ?? i.ToString(CultureInfo.InvariantCulture)] = m_List[i];
				return d;
			}
		}

		public override void Add(string aKey, JSONNode aItem)
		{
			if (aItem is JSONLazyCreator) aItem = new JSONClass();
			int index = UniqueItem && aKey != null ? m_Keys.IndexOf(aKey) : -1;
			if (index >= 0) { m_List[index] = aItem; return; }
			m_List.Add(aItem);
			m_Keys.Add(aKey);
		}

		public override string ToString()
		{
			string inner = string.Join(", ", m_List.Select(n => n.ToString()));
			if (AddBracket) return "{" + inner + "}";
			return m_List.Count == 0 ? "[ ]" : "[ " + inner + " ]";
		}
	}

	public class JSONClass : JSONNode
	{
		readonly Dictionary<string, JSONNode> m_Dict = new Dictionary<string, JSONNode>();

		// Written as its bare "key":value pairs, to sit inside an AddBracket array.
		public bool RemoveBracket { get; set; }

		public override JSONNode this[string aKey]
		{
			get => m_Dict.TryGetValue(aKey, out JSONNode n) ? n : new JSONLazyCreator(this, aKey);
			set => m_Dict[aKey] = value is JSONLazyCreator ? new JSONClass() : value;
		}
		public override JSONNode this[int aIndex]
		{
			get => aIndex >= 0 && aIndex < m_Dict.Count ? m_Dict.ElementAt(aIndex).Value : new JSONLazyCreator(this, null);
			set
			{
				if (aIndex >= 0 && aIndex < m_Dict.Count) m_Dict[m_Dict.ElementAt(aIndex).Key] = value;
				else Add(value);
			}
		}
		/// <summary>
		/// As with arrays, an object's Value here is its JSON text, where SimpleJSON gives an empty
		/// string, so an object read as a string gives the whole object.
		/// </summary>
		public override string Value { get => ToString(); set { } }
		public override int Count => m_Dict.Count;
		public override IEnumerable<JSONNode> Childs => m_Dict.Values.ToArray();
		public override Dictionary<string, JSONNode> ChildrenDict => m_Dict;

		public override void Add(string aKey, JSONNode aItem) => this[aKey ?? Guid.NewGuid().ToString()] = aItem;

		public override string ToString()
		{
			string inner = string.Join(", ", m_Dict.Select(p => "\"" + Escape(p.Key) + "\":" + p.Value.ToString()));
			return RemoveBracket ? inner : "{" + inner + "}";
		}
	}

	public class JSONData : JSONNode
	{
		string m_Data;
		bool m_Quoted;

		public JSONData(string aData) : this(aData, true) { }
		internal JSONData(string aData, bool quoted) { m_Data = aData ?? ""; m_Quoted = quoted; }
		public JSONData(int aData) : this(aData.ToString(CultureInfo.InvariantCulture), false) { }
		public JSONData(long aData) : this(aData.ToString(CultureInfo.InvariantCulture), false) { }
		public JSONData(float aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), false) { }
		public JSONData(double aData) : this(aData.ToString("R", CultureInfo.InvariantCulture), false) { }
		public JSONData(bool aData) : this(aData ? "true" : "false", false) { }

		public override string Value { get => m_Data; set { m_Data = value ?? ""; m_Quoted = true; } }
		public override string ToString() => m_Quoted ? "\"" + Escape(m_Data) + "\"" : m_Data;
	}

	// What a missing key or index gives: equals null, reads as empty, and joins its parent when a value is set in it.
	internal class JSONLazyCreator : JSONNode
	{
		readonly JSONNode m_Parent;
		readonly string m_Key;

		public JSONLazyCreator(JSONNode parent, string key) { m_Parent = parent; m_Key = key; }

		JSONClass Create()
		{
			var c = new JSONClass();
			if (m_Key != null) m_Parent[m_Key] = c; else m_Parent.Add(c);
			return c;
		}
		public override JSONNode this[string aKey] { get => new JSONLazyCreator(this, aKey); set => Create()[aKey] = value; }
		public override void Add(string aKey, JSONNode aItem) => Create().Add(aKey, aItem);
		public override string ToString() => "";
	}
}
