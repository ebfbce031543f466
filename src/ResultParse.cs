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

        Dictionary<string, string> temp = Parse(result);

        if (temp != null)
            temp.TryGetValue(key, out strValue);
        
        return strValue;
    }
	
    public static Dictionary<string, string> Parse(string result)
    {
        if (string.IsNullOrEmpty(result))
            return null;

        eatWhitespace(result);

        Dictionary<string, string> m_dic = new Dictionary<string, string>();

        string[] temp = result.Split('&');
        foreach (string tem in temp)
        {
            int indexEqual = tem.IndexOf('=');
            if (indexEqual < 0)
                continue;
            m_dic.Add(tem.Substring(0, indexEqual), tem.Substring(indexEqual + 1, tem.Length - indexEqual - 1));
        }
        return m_dic;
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
