/*
 * Writes debug messages prefixed with the context object's name; the warning leaves the prefix out
 * when no context is given.
 */
using UnityEngine;

public class Utility
{
	public static void DebugLog(string message, Object context)
	{
		Debug.Log(context.name + ": " + message);
	}

	public static void DebugLogWarning(string message, Object context = null)
	{
		if (context != null)
		{
			message = context.name + ": " + message;
		}
		Debug.LogWarning(message);
	}
}
