// Stand-in for MiniJSON (public-domain JSON helper): decoding handed on to System.Text.Json.
using System;
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	public static object JsonDecode(string json)
	{
		if(json == null)
			return null;
		try
		{
			using(JsonDocument doc = JsonDocument.Parse(json))
			{
				return ToObject(doc.RootElement);
			}
		}
		catch(JsonException)
		{
			return null;
		}
	}

	private static object ToObject(JsonElement e)
	{
		switch(e.ValueKind)
		{
		case JsonValueKind.Object:
			Hashtable table = new Hashtable();
			foreach(JsonProperty p in e.EnumerateObject())
				table[p.Name] = ToObject(p.Value);
			return table;
		case JsonValueKind.Array:
			ArrayList list = new ArrayList();
			foreach(JsonElement item in e.EnumerateArray())
				list.Add(ToObject(item));
			return list;
		case JsonValueKind.String:
			return e.GetString();
		case JsonValueKind.Number:
			return e.GetDouble();
		case JsonValueKind.True:
			return true;
		case JsonValueKind.False:
			return false;
		default:
			return null;
		}
	}
}
