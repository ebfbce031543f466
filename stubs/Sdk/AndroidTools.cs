// Stand-in for the Android helper bridge AndroidTools: toasts go to the log.
using UnityEngine;

public class AndroidTools
{
	private static AndroidTools instance;

	public static AndroidTools getInstance()
	{
		if (instance == null)
		{
			instance = new AndroidTools();
		}
		return instance;
	}

	public void ShowToast(string text, int duration)
	{
		Debug.Log("toast (" + duration + "): " + text);
	}
}
