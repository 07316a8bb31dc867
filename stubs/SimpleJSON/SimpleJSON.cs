// Stand-in for SimpleJSON, parsing with System.Text.Json. A missing key or index reads as a
// node that equals null, whose string is null and whose AsInt is 0.
using System.Collections.Generic;
using System.Text.Json;

namespace SimpleJSON {
	public abstract class JSONNode {
		public virtual JSONNode this[int index] { get { return new JSONLazyNull(); } }
		/// <summary>
		/// The indexers can only read. SimpleJSON's indexers can also set, and there a missing key
		/// gives a node that adds itself to its parent when assigned.
		/// </summary>
		public virtual JSONNode this[string key] { get { return new JSONLazyNull(); } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return null; } }
		public int AsInt { get { int v; if(int.TryParse(Value, out v)) return v; double d; return double.TryParse(Value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d) ? (int)d : 0; } }
		/// <summary>
		/// Only lowercase "true" or "1" count as true. SimpleJSON parses with bool.TryParse, so
		/// "True" is true there, and any other non-empty text is true as well.
		/// </summary>
		public bool AsBool { get { return Value == "true" || Value == "1"; } }
		public static implicit operator string(JSONNode node){ return node == null ? null : node.Value; }
		public static bool operator ==(JSONNode a, object b){
			if(ReferenceEquals(a, b)) return true;
			bool aNull = ReferenceEquals(a, null) || a is JSONLazyNull, bNull = b == null || b is JSONLazyNull;
			return aNull && bNull;
		}
		public static bool operator !=(JSONNode a, object b){ return !(a == b); }
		public override bool Equals(object o){ return this == o; }
		public override int GetHashCode(){ return base.GetHashCode(); }

		public static JSONNode Parse(string json){
			using(JsonDocument doc = JsonDocument.Parse(json)) return From(doc.RootElement);
		}
		static JSONNode From(JsonElement e){
			switch(e.ValueKind){
			case JsonValueKind.Object:
				JSONClass c = new JSONClass();
				foreach(JsonProperty p in e.EnumerateObject()) c.items[p.Name] = From(p.Value);
				return c;
			case JsonValueKind.Array:
				JSONArray a = new JSONArray();
				foreach(JsonElement x in e.EnumerateArray()) a.items.Add(From(x));
				return a;
			case JsonValueKind.Null:
				return new JSONLazyNull();
			case JsonValueKind.String:
				return new JSONData(e.GetString());
			default:
				return new JSONData(e.GetRawText());
			}
		}
	}

	public class JSONClass : JSONNode {
		internal Dictionary<string, JSONNode> items = new Dictionary<string, JSONNode>();
		public override JSONNode this[string key] { get { JSONNode n; return items.TryGetValue(key, out n) ? n : new JSONLazyNull(); } }
		public override int Count { get { return items.Count; } }
	}

	public class JSONArray : JSONNode {
		internal List<JSONNode> items = new List<JSONNode>();
		public override JSONNode this[int index] { get { return index >= 0 && index < items.Count ? items[index] : new JSONLazyNull(); } }
		public override int Count { get { return items.Count; } }
	}

	public class JSONData : JSONNode {
		string value;
		public JSONData(string value){ this.value = value; }
		public override string Value { get { return value; } }
	}

	public class JSONLazyNull : JSONNode {}
}
