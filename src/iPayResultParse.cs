/*
 * ipay 处理支付和登陆返回字符串
 */

using UnityEngine;
using System.Collections.Generic;

public class iPayResultParse
{
	/// <summary>
	/// Splits on every '&amp;' without dropping empty pieces, so "a&amp;&amp;b" gives three
	/// elements; null input throws.
	/// </summary>
	public static string[] GetResultInfo(string resultInfo)
	{
		iPayResultParse.eatWhitespace(resultInfo);
		string[] subStr = resultInfo.Split('&');
		return subStr;
	}
	
    /// <summary>
    /// Returns string.Empty when result is null or empty, but null when the key is missing, because
    /// TryGetValue sets its out value to null.
    /// </summary>
    public static string GetResultValue(string result,string key)
      {
          string value = string.Empty;
          Dictionary<string,string> dict = Parse(result);
          if(dict != null)
              dict.TryGetValue(key,out value);
          return value;
      }
    public static Dictionary<string,string> Parse(string result)
      {
             // Callers get null rather than an empty dictionary here and must check for it.
             if(string.IsNullOrEmpty(result))
                return null;

            Dictionary<string,string> dict = new Dictionary<string,string>();
            iPayResultParse.eatWhitespace(result);
            // A '|' part without '=' (such as the empty one after a trailing '|') is skipped.
            // A repeated key makes Add throw.
            string[] subStr = result.Split('|');
            foreach(var subString in subStr) 
            {
                //只在第一个分隔符处分割     
                int keyEnd = subString.IndexOf('=');
                if(keyEnd < 0)
                    continue;
                // Text before the '=' becomes the key and may be empty: "=x" stores key "" with
                // value "x".
                dict.Add(subString.Substring(0,keyEnd),subString.Substring(keyEnd+1,subString.Length-keyEnd -1));
            }
            return dict;
      }
	
	protected static void eatWhitespace(string str)
	{
	    for(int i=0;i<str.ToCharArray().Length;i++)
	    {
	    	if("\t\n\r".IndexOf(str.ToCharArray()[i])==-1)
				break;
	    }
	}
}
