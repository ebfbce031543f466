// Stand-in for Unity's PlayerPrefs (UnityEngine engine): typed keys kept in a JSON file under Application.persistentDataPath.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		const string FileName = "PlayerPrefs.json";
		static Dictionary<string, string> values;
		static string loadedFrom;
		static readonly object gate = new object();

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		// Entries are stored as "i:<int>" or "s:<text>"; reloaded when persistentDataPath changes.
		static Dictionary<string, string> Values
		{
			get
			{
				string path = FilePath;
				if (values == null || loadedFrom != path)
				{
					values = new Dictionary<string, string>();
					loadedFrom = path;
					if (File.Exists(path))
					{
						Dictionary<string, string> read = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path));
						if (read != null)
						{
							values = read;
						}
					}
				}
				return values;
			}
		}

		static string Get(string key, char type)
		{
			lock (gate)
			{
				string v;
				if (Values.TryGetValue(key, out v) && v.Length >= 2 && v[0] == type)
				{
					return v.Substring(2);
				}
				return null;
			}
		}

		static void Set(string key, char type, string value)
		{
			lock (gate)
			{
				Values[key] = type + ":" + value;
				Directory.CreateDirectory(Path.GetDirectoryName(loadedFrom));
				// Every Set rewrites the whole file at once. Unity keeps changes in memory until
				// PlayerPrefs.Save is called or the application quits.
				File.WriteAllText(loadedFrom, JsonSerializer.Serialize(values));
			}
		}

		public static bool HasKey(string key)
		{
			lock (gate)
			{
				return Values.ContainsKey(key);
			}
		}

		public static int GetInt(string key)
		{
			return GetInt(key, 0);
		}

		public static int GetInt(string key, int defaultValue)
		{
			string v = Get(key, 'i');
			return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture);
		}

		public static void SetInt(string key, int value)
		{
			Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
		}

		public static string GetString(string key)
		{
			return GetString(key, string.Empty);
		}

		public static string GetString(string key, string defaultValue)
		{
			string v = Get(key, 's');
			return v == null ? defaultValue : v;
		}

		public static void SetString(string key, string value)
		{
			Set(key, 's', value == null ? string.Empty : value);
		}
	}
}
