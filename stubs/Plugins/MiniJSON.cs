// Replacement for the MiniJSON script (MiniJSON.Json) over System.Text.Json: objects become Dictionary<string, object>,
// arrays List<object>, whole numbers long, other numbers double, and strings, bools and null as they are.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// <summary>Parses JSON text; null when it is not JSON.</summary>
		public static object Deserialize(string json)
		{
			if (json == null) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json)) return ToObject(doc.RootElement);
			}
			catch (JsonException) { return null; }
		}

		static object ToObject(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> d = new Dictionary<string, object>();
					foreach (JsonProperty p in e.EnumerateObject()) d[p.Name] = ToObject(p.Value);
					return d;
				case JsonValueKind.Array:
					List<object> l = new List<object>();
					foreach (JsonElement x in e.EnumerateArray()) l.Add(ToObject(x));
					return l;
				case JsonValueKind.String: return e.GetString();
				case JsonValueKind.Number: return e.TryGetInt64(out long n) ? (object)n : e.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		/// <summary>Writes dictionaries, lists, strings, numbers, bools and null as JSON; anything else as its string.</summary>
		public static string Serialize(object obj)
		{
			using (MemoryStream ms = new MemoryStream())
			{
				using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) Write(w, obj);
				return Encoding.UTF8.GetString(ms.ToArray());
			}
		}

		static void Write(Utf8JsonWriter w, object v)
		{
			switch (v)
			{
				case null: w.WriteNullValue(); break;
				case string s: w.WriteStringValue(s); break;
				case bool b: w.WriteBooleanValue(b); break;
				case char c: w.WriteStringValue(c.ToString()); break;
				case IDictionary d:
					w.WriteStartObject();
					foreach (DictionaryEntry kv in d) { w.WritePropertyName(kv.Key.ToString()); Write(w, kv.Value); }
					w.WriteEndObject();
					break;
				case IEnumerable list:
					w.WriteStartArray();
					foreach (object x in list) Write(w, x);
					w.WriteEndArray();
					break;
				case Enum en: w.WriteNumberValue(Convert.ToInt64(en)); break;
				case float f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case double f: w.WriteRawValue(f.ToString("R", CultureInfo.InvariantCulture)); break;
				case decimal m: w.WriteNumberValue(m); break;
				case IConvertible n when v.GetType().IsPrimitive: w.WriteNumberValue(n.ToInt64(CultureInfo.InvariantCulture)); break;
				default: w.WriteStringValue(v.ToString()); break;
			}
		}
	}
}
