// Stand-in for the native iOS plug-in ExternAPIProxy (App Store, analytics, sharing): purchases are answered unpaid, events and shares go to the log.
using UnityEngine;

public class ExternAPIProxy
{
	private static string receiptObject;
	private static string receiptMethod;

	public static void SetReceiveReceiptCallback(string objectName, string methodName)
	{
		receiptObject = objectName;
		receiptMethod = methodName;
	}

	public static bool IsInAppPurchaseAllowed()
	{
		return receiptObject != null;
	}

	public static void BuyProductFromAppStore(string productId)
	{
		Debug.Log("store: buy " + productId);
		GameObject receiver = GameObject.Find(receiptObject);
		if (receiver != null)
		{
			receiver.SendMessage(receiptMethod, "failed|" + productId);
		}
	}

	public static void FinishTransaction(string transaction)
	{
		Debug.Log("store: finish transaction " + transaction);
	}

	public static void ShareMessageAndImageWithFriends(string message, string imagePath)
	{
		Debug.Log("share: " + message + " [" + imagePath + "]");
	}

	private static void LogEvent(string id, params string[] values)
	{
		Debug.Log("analytics: " + id + " " + string.Join(",", values));
	}

	public static void LogEvent_ID1(string a, string b, string c, string d, string e, string f)
	{
		LogEvent("ID1", a, b, c, d, e, f);
	}

	public static void LogEvent_ID2(string a, string b, string c, string d, string e, string f)
	{
		LogEvent("ID2", a, b, c, d, e, f);
	}

	public static void LogEvent_ID3(string a, string b, string c, string d, string e, string f)
	{
		LogEvent("ID3", a, b, c, d, e, f);
	}

	public static void LogEvent_ID4(string a, string b)
	{
		LogEvent("ID4", a, b);
	}

	public static void LogEvent_ID5(string a)
	{
		LogEvent("ID5", a);
	}

	public static void LogEvent_ID6(string a, string b)
	{
		LogEvent("ID6", a, b);
	}

	public static void LogEvent_ID7(string a, string b)
	{
		LogEvent("ID7", a, b);
	}

	public static void LogEvent_ID8(string a)
	{
		LogEvent("ID8", a);
	}

	public static void LogEvent_ID9(string a)
	{
		LogEvent("ID9", a);
	}

	public static void LogEvent_ID10(string a)
	{
		LogEvent("ID10", a);
	}

	public static void LogEvent_ID11(string a, string b, string c)
	{
		LogEvent("ID11", a, b, c);
	}

	public static void LogEvent_ID12()
	{
		LogEvent("ID12");
	}

	public static void LogEvent_ID13(string a, string b)
	{
		LogEvent("ID13", a, b);
	}

	public static void LogEvent_ID14(string a, string b)
	{
		LogEvent("ID14", a, b);
	}

	public static void LogEvent_ID15(string a, string b, string c, string d)
	{
		LogEvent("ID15", a, b, c, d);
	}

	public static void LogEvent_ID16(string a, string b, string c, string d)
	{
		LogEvent("ID16", a, b, c, d);
	}

	public static void LogEvent_ID17(string a)
	{
		LogEvent("ID17", a);
	}

	public static void LogEvent_ID18(string a, string b)
	{
		LogEvent("ID18", a, b);
	}

	public static void LogEvent_ID19()
	{
		LogEvent("ID19");
	}

	public static void LogEvent_ID20()
	{
		LogEvent("ID20");
	}

	public static void LogEvent_ID21()
	{
		LogEvent("ID21");
	}

	public static void LogEvent_ID22(string a, string b)
	{
		LogEvent("ID22", a, b);
	}

	public static void LogEvent_ID23(string a)
	{
		LogEvent("ID23", a);
	}

	public static void LogEvent_ID24(string a)
	{
		LogEvent("ID24", a);
	}

	public static void LogEvent_ID25(string a)
	{
		LogEvent("ID25", a);
	}

	public static void Logevent_ID26(string a, string b, string c, string d)
	{
		LogEvent("ID26", a, b, c, d);
	}

	public static void LogEvent_ID27(string a)
	{
		LogEvent("ID27", a);
	}
}
