// Stand-in for the two MiniJSON versions the game uses (MiniJSON_Old and Facebook.MiniJSON.Json): parsing goes to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

// Old MiniJSON: objects are Hashtables, arrays ArrayLists, every number a double; null when the text is not JSON.
public static class MiniJSON_Old
{
	public static object JsonDecode(string json)
	{
		return JsonText.Parse(json, true);
	}

	// null when the value holds something JSON cannot say.
	public static string JsonEncode(object json)
	{
		StringBuilder sb = new StringBuilder();
		return JsonText.Write(json, sb, true) ? sb.ToString() : null;
	}
}

namespace Facebook.MiniJSON
{
	// Objects are Dictionary<string, object>, arrays List<object>, whole numbers long, others double.
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return JsonText.Parse(json, false);
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			JsonText.Write(obj, sb, false);
			return sb.ToString();
		}
	}
}

static class JsonText
{
	static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	public static object Parse(string json, bool old)
	{
		if (json == null)
			return null;
		try
		{
			// JsonDocument stops at 64 levels of nesting, and deeper text then gives null here,
			// whereas MiniJSON has no such limit.
			using (JsonDocument doc = JsonDocument.Parse(json))
				return Convert(doc.RootElement, old);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	static object Convert(JsonElement e, bool old)
	{
		switch (e.ValueKind)
		{
			case JsonValueKind.Object:
				if (old)
				{
					Hashtable table = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject())
						table[p.Name] = Convert(p.Value, old);
					return table;
				}
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					dict[p.Name] = Convert(p.Value, old);
				return dict;
			case JsonValueKind.Array:
				if (old)
				{
					ArrayList array = new ArrayList();
					foreach (JsonElement item in e.EnumerateArray())
						array.Add(Convert(item, old));
					return array;
				}
				List<object> list = new List<object>();
				foreach (JsonElement item in e.EnumerateArray())
					list.Add(Convert(item, old));
				return list;
			case JsonValueKind.String:
				return e.GetString();
			case JsonValueKind.Number:
				long l;
				if (!old && e.TryGetInt64(out l))
					return l;
				return e.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
		}
	}

	// Writes value as JSON; false if it holds a type JSON has no form for (strict), which otherwise is written as its string.
	public static bool Write(object value, StringBuilder sb, bool strict)
	{
		if (value == null)
		{
			sb.Append("null");
		}
		else if (value is string || value is char)
		{
			WriteString(value.ToString(), sb);
		}
		else if (value is bool)
		{
			sb.Append((bool)value ? "true" : "false");
		}
		else if (value is IDictionary)
		{
			sb.Append('{');
			bool first = true;
			foreach (DictionaryEntry entry in (IDictionary)value)
			{
				if (!first)
					sb.Append(',');
				first = false;
				WriteString(entry.Key.ToString(), sb);
				sb.Append(':');
				if (!Write(entry.Value, sb, strict))
					return false;
			}
			sb.Append('}');
		}
		else if (value is IList)
		{
			sb.Append('[');
			bool first = true;
			foreach (object item in (IList)value)
			{
				if (!first)
					sb.Append(',');
				first = false;
				if (!Write(item, sb, strict))
					return false;
			}
			sb.Append(']');
		}
		else if (value is float)
		{
			sb.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is double)
		{
			sb.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
		}
		else if (value is int || value is long || value is short || value is byte || value is sbyte
			|| value is uint || value is ulong || value is ushort || value is decimal)
		{
			sb.Append(((IFormattable)value).ToString(null, CultureInfo.InvariantCulture));
		}
		else if (strict)
		{
			return false;
		}
		else
		{
			WriteString(value.ToString(), sb);
		}
		return true;
	}

	static void WriteString(string s, StringBuilder sb)
	{
		sb.Append(JsonSerializer.Serialize(s, plain));
	}
}
