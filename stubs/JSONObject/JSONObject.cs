// Stand-in for the Unity asset "JSONObject": real JSON parsing (through System.Text.Json) and compact printing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.Json;

public class JSONObject : IEnumerable<JSONObject>
{
	public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

	public Type type = Type.NULL;
	public List<JSONObject> list;
	public List<string> keys;
	public string str;
	public double n;
	public long i;
	public bool useInt;
	public bool b;

	// The exact text of a number read from JSON or given as a ulong, printed back as it was.
	private string numberText;

	public JSONObject()
	{
	}

	public JSONObject(Type t)
	{
		type = t;
		if (t == Type.OBJECT || t == Type.ARRAY)
		{
			list = new List<JSONObject>();
			keys = new List<string>();
		}
	}

	public JSONObject(bool value)
	{
		type = Type.BOOL;
		b = value;
	}

	public JSONObject(double value)
	{
		type = Type.NUMBER;
		n = value;
		i = (long)value;
	}

	public JSONObject(float value) : this(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture))
	{
	}

	public JSONObject(long value)
	{
		type = Type.NUMBER;
		n = value;
		i = value;
		useInt = true;
	}

	public JSONObject(int value) : this((long)value)
	{
	}

	public JSONObject(ulong value)
	{
		type = Type.NUMBER;
		n = value;
		i = unchecked((long)value);
		useInt = value <= long.MaxValue;
		numberText = value.ToString(CultureInfo.InvariantCulture);
	}

	public JSONObject(string json)
	{
		if (string.IsNullOrWhiteSpace(json))
			return;
		try
		{
			using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
			{
				CopyFrom(FromElement(doc.RootElement));
			}
		}
		catch (JsonException)
		{
			// Unreadable text gives a NULL object, as the asset's lenient parser does.
		}
	}

	public static JSONObject obj
	{
		get { return new JSONObject(Type.OBJECT); }
	}

	public static JSONObject arr
	{
		get { return new JSONObject(Type.ARRAY); }
	}

	public static JSONObject CreateStringObject(string value)
	{
		JSONObject o = new JSONObject();
		o.type = Type.STRING;
		o.str = value;
		return o;
	}

	public bool IsNull { get { return type == Type.NULL; } }
	public bool IsString { get { return type == Type.STRING; } }
	public bool IsNumber { get { return type == Type.NUMBER; } }
	public bool IsObject { get { return type == Type.OBJECT; } }
	public bool IsArray { get { return type == Type.ARRAY; } }
	public bool IsBool { get { return type == Type.BOOL; } }

	/// <summary>
	/// A NULL, string, number or bool object counts 0 here, while the JSONObject asset returns -1
	/// when it has no list.
	/// </summary>
	public int Count
	{
		get { return list == null ? 0 : list.Count; }
	}

	public JSONObject this[int index]
	{
		get { return list != null && index >= 0 && index < list.Count ? list[index] : null; }
	}

	public JSONObject this[string name]
	{
		get { return GetField(name); }
	}

	public bool HasField(string name)
	{
		return keys != null && type == Type.OBJECT && keys.Contains(name);
	}

	public JSONObject GetField(string name)
	{
		if (keys == null || type != Type.OBJECT)
			return null;
		int index = keys.IndexOf(name);
		return index < 0 ? null : list[index];
	}

	/// <summary>
	/// Only a NULL object turns into an array here. The asset turns any non-array into an array,
	/// and it skips a null value, where this stub adds a NULL entry.
	/// </summary>
	public void Add(JSONObject value)
	{
		if (type == Type.NULL)
		{
			type = Type.ARRAY;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		list.Add(value ?? new JSONObject());
	}

	public void Add(string value) { Add(CreateStringObject(value)); }
	public void Add(bool value) { Add(new JSONObject(value)); }
	public void Add(int value) { Add(new JSONObject(value)); }
	public void Add(long value) { Add(new JSONObject(value)); }
	public void Add(ulong value) { Add(new JSONObject(value)); }
	public void Add(float value) { Add(new JSONObject(value)); }
	public void Add(double value) { Add(new JSONObject(value)); }

	/// <summary>
	/// Only a NULL object turns into an object here. The asset also skips a null value, where this
	/// stub adds a NULL entry under the name.
	/// </summary>
	public void AddField(string name, JSONObject value)
	{
		if (type == Type.NULL)
		{
			type = Type.OBJECT;
			list = new List<JSONObject>();
			keys = new List<string>();
		}
		keys.Add(name);
		list.Add(value ?? new JSONObject());
	}

	public void AddField(string name, string value) { AddField(name, CreateStringObject(value)); }
	public void AddField(string name, bool value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, int value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, long value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, ulong value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, float value) { AddField(name, new JSONObject(value)); }
	public void AddField(string name, double value) { AddField(name, new JSONObject(value)); }

	public IEnumerator<JSONObject> GetEnumerator()
	{
		return (list ?? new List<JSONObject>()).GetEnumerator();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder();
		Print(builder);
		return builder.ToString();
	}

	private void Print(StringBuilder builder)
	{
		switch (type)
		{
			case Type.STRING:
				PrintString(builder, str);
				break;
			case Type.NUMBER:
				// NaN and infinities print as null here. The asset prints them as the quoted
				// strings "NaN", "INFINITY" and "NEGINFINITY".
				if (numberText != null)
					builder.Append(numberText);
				else if (useInt)
					builder.Append(i.ToString(CultureInfo.InvariantCulture));
				else if (double.IsFinite(n))
					builder.Append(n.ToString("R", CultureInfo.InvariantCulture));
				else
					builder.Append("null");
				break;
			case Type.BOOL:
				builder.Append(b ? "true" : "false");
				break;
			case Type.OBJECT:
				builder.Append('{');
				for (int index = 0; index < list.Count; index++)
				{
					if (index > 0)
						builder.Append(',');
					PrintString(builder, keys[index]);
					builder.Append(':');
					list[index].Print(builder);
				}
				builder.Append('}');
				break;
			case Type.ARRAY:
				builder.Append('[');
				for (int index = 0; index < list.Count; index++)
				{
					if (index > 0)
						builder.Append(',');
					list[index].Print(builder);
				}
				builder.Append(']');
				break;
			default:
				builder.Append("null");
				break;
		}
	}

	private static void PrintString(StringBuilder builder, string value)
	{
		builder.Append('"');
		foreach (char c in value ?? "")
		{
			switch (c)
			{
				case '"': builder.Append("\\\""); break;
				case '\\': builder.Append("\\\\"); break;
				case '\n': builder.Append("\\n"); break;
				case '\r': builder.Append("\\r"); break;
				case '\t': builder.Append("\\t"); break;
				case '\b': builder.Append("\\b"); break;
				case '\f': builder.Append("\\f"); break;
				default:
					if (c < ' ')
						builder.Append("\\u").Append(((int)c).ToString("x4"));
					else
						builder.Append(c);
					break;
			}
		}
		builder.Append('"');
	}

	private static JSONObject FromElement(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				JSONObject o = new JSONObject(Type.OBJECT);
				foreach (JsonProperty property in element.EnumerateObject())
					o.AddField(property.Name, FromElement(property.Value));
				return o;
			case JsonValueKind.Array:
				JSONObject a = new JSONObject(Type.ARRAY);
				foreach (JsonElement item in element.EnumerateArray())
					a.Add(FromElement(item));
				return a;
			case JsonValueKind.String:
				return CreateStringObject(element.GetString());
			case JsonValueKind.Number:
				JSONObject number = new JSONObject();
				number.type = Type.NUMBER;
				number.numberText = element.GetRawText();
				number.n = double.Parse(number.numberText, CultureInfo.InvariantCulture);
				if (element.TryGetInt64(out long whole))
				{
					number.i = whole;
					number.useInt = true;
				}
				else
				{
					number.i = element.TryGetUInt64(out ulong big) ? unchecked((long)big) : (long)number.n;
				}
				return number;
			case JsonValueKind.True:
				return new JSONObject(true);
			case JsonValueKind.False:
				return new JSONObject(false);
			default:
				return new JSONObject();
		}
	}

	private void CopyFrom(JSONObject other)
	{
		type = other.type;
		list = other.list;
		keys = other.keys;
		str = other.str;
		n = other.n;
		i = other.i;
		useInt = other.useInt;
		b = other.b;
		numberText = other.numberText;
	}
}
