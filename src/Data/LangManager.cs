/*
 * Loads both text tables in field initializers, so they are read when the manager is built, and
 * answers lookups by id.
 */
using System.Collections.Generic;

public class LangData
{
	public string text = string.Empty;
	public string icon = string.Empty;
}

// Interface texts (Data/lang) and new-player guide texts (Data/guide), by id.
public class LangManager
{
	private Dictionary<int, LangData> m_Strings = GameDataFile.Table<LangData>("lang");
	private Dictionary<int, LangData> m_Guides = GameDataFile.Table<LangData>("guide");

	public string GetString(int id)
	{
		LangData ld = null;
		if(m_Strings.TryGetValue(id, out ld))
		{
			return ld.text;
		}
		// A missing id logs a warning and yields an empty string, not null.
		UnityEngine.Debug.LogWarning("No text " + id);
		return string.Empty;
	}

	// The text's {0}, {1}... are filled from args.
	public string GetStringWithArgs(int id, string[] args)
	{
		string text = GetString(id);
		if(args == null)
		{
			return text;
		}
		// The text must not use an index beyond args, or Format throws FormatException; "{0} wins"
		// with {"A"} gives "A wins".
		return string.Format(text, args);
	}

	public LangData GetGuideData(int id)
	{
		LangData ld = null;
		m_Guides.TryGetValue(id, out ld);
		return ld;
	}

	public string GetGuideString(int id)
	{
		LangData ld = GetGuideData(id);
		return ld == null ? string.Empty : ld.text;
	}
}
