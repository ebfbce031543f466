/*
 * Parses query-style strings such as "a=1&b=2" into a dictionary, and looks up single values in
 * them. Parse splits on '&' and then at the first '=' of each pair, skipping any pair that has
 * none. So "a=1=2&x" yields only key a, with value "1=2".
 */
using System;
using System.Collections.Generic;

/// <summary>
/// 拼接的字符串解析器
/// </summary>
public class ResultParse {
    //会根据返回的key，解析出key所对应的值。

    public static string GetResultValue(string result, string key)
    {
        string strValue = string.Empty;

        Dictionary<string, string> dict = Parse(result);

        // string.Empty is returned only for null or empty input. A missing key makes TryGetValue
        // set strValue to null.
        if (dict != null)
            dict.TryGetValue(key, out strValue);
        
        return strValue;
    }
	
    public static Dictionary<string, string> Parse(string result)
    {
        if (string.IsNullOrEmpty(result))
            return null;

        eatWhitespace(result);

        Dictionary<string, string> dict = new Dictionary<string, string>();

        string[] pairs = result.Split('&');
        foreach (string pair in pairs)
        {
            int indexEqual = pair.IndexOf('=');
            if (indexEqual < 0)
                continue;
            // Add throws ArgumentException on a repeated key, such as "a=1&a=2". An empty key, as
            // in "=5", is kept.
            dict.Add(pair.Substring(0, indexEqual), pair.Substring(indexEqual + 1, pair.Length - indexEqual - 1));
        }
        return dict;
    }
    protected static void eatWhitespace(string strTemp)
    {
        for (int index = 0; index < strTemp.ToCharArray().Length; ++index)
        {
            if ("\t\n\r".IndexOf(strTemp.ToCharArray()[index]) == -1)
                break;
        }
    }

   
}
