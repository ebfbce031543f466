using System.Collections.Generic;
using LitJson;
using UnityEngine;

// Reads the game's data tables: JSON arrays of rows shipped under Resources/Data.
public static class GameDataFile
{
	public static JsonData Load(string name)
	{
		TextAsset asset = Resources.Load("Data/" + name) as TextAsset;
		if(asset == null)
		{
			Debug.LogError("Missing data file: Data/" + name);
			return JsonMapper.ToObject("[]");
		}
		return JsonMapper.ToObject(asset.text);
	}

	public static T Row<T>(JsonData row)
	{
		return JsonMapper.ToObject<T>(row.ToJson());
	}

	// Rows keyed by their "id" column.
	public static Dictionary<int, T> Table<T>(string name)
	{
		Dictionary<int, T> table = new Dictionary<int, T>();
		foreach(JsonData row in Load(name))
		{
			table[(int)row["id"]] = Row<T>(row);
		}
		return table;
	}

	// Rows in file order.
	public static List<T> Rows<T>(string name)
	{
		List<T> list = new List<T>();
		foreach(JsonData row in Load(name))
		{
			list.Add(Row<T>(row));
		}
		return list;
	}

	// An "id: count" object column, e.g. "needCards": {"10301": 2}.
	public static Dictionary<int, int> Pairs(JsonData row, string key)
	{
		Dictionary<int, int> pairs = new Dictionary<int, int>();
		if(row.ContainsKey(key))
		{
			foreach(string k in row[key].Keys)
			{
				pairs.Add(int.Parse(k), (int)row[key][k]);
			}
		}
		return pairs;
	}
}
