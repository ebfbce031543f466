/*
 * Drives an Android SDK by calling methods on the Unity player's current activity. Replies come
 * back through the private single-string handlers on this object, which Start renames. A
 * successful login prefixes the SDK user ID, passes it to loginUI.LoginNow and then issues an
 * anti-addiction query. Pay, logout and account-switch replies are only toasted or logged. The two
 * goods tables map the same seven item keys to a display name and a price string.
 */
using UnityEngine;
using System.Collections.Generic;

public class QiHooSDKManager : MonoBehaviour {

	public LoginUI loginUI;

	public static QiHooSDKManager Instance;

	public string QiHooUserID;

	public Dictionary<string, string> GoodsSheet_Name = new Dictionary<string, string>();

	public Dictionary<string, string> GoodsSheet_Price= new Dictionary<string, string>();

	void Start () {
		// Instance is assigned in Start, not Awake, so any script that reads it before this Start
		// has run gets null.
		Instance = this;
		name = "QiHooSDK";

		GoodsSheet_Name = new Dictionary<string, string>();
		GoodsSheet_Name.Add("gold60", "黄金60 X2");
		GoodsSheet_Name.Add("gold330", "黄金330 X2");
		GoodsSheet_Name.Add("gold778", "黄金778 X2");
		GoodsSheet_Name.Add("gold1778", "黄金1778 X2");
		GoodsSheet_Name.Add("gold3388", "黄金3388 X2");
		GoodsSheet_Name.Add("gold4888", "黄金4888 X2");
		GoodsSheet_Name.Add("gold8488", "黄金8488 X2");

		GoodsSheet_Price = new Dictionary<string, string>();
		GoodsSheet_Price.Add("gold60", "300");
		GoodsSheet_Price.Add("gold330", "1500");
		GoodsSheet_Price.Add("gold778", "3500");
		GoodsSheet_Price.Add("gold1778", "7500");
		GoodsSheet_Price.Add("gold3388", "14000");
		GoodsSheet_Price.Add("gold4888", "19000");
		GoodsSheet_Price.Add("gold8488", "32500");
	}

	public void QiHooLogin()
	{
		// Each call opens fresh handles to UnityPlayer and its currentActivity and disposes them
		// through using. The activity must define SDKLogin, or the call throws an
		// AndroidJavaException at runtime.
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("SDKLogin");  
			}
		}
	}
	
	public void QiHooLogout()
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("SDKLogOut");  
			}
		}
	}
	
	public void QiHooSwitchAccount()
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("SDKSwitchAccount");  
			}
		}
	}

	//人民币Yuan
	public void QiHooSDKPay(string Price,string itemName,string itemID,string playerID)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// All four arguments are sent as Java strings in this order, and Price is passed
				// as-is. For example, passing GoodsSheet_Price["gold60"] sends "300".
				jo.Call("SDKPay",Price,itemName,itemID,playerID);  
			}
		}
	}

	public void QiHooSDKRealNameRegister()
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("SDKRealNameRegister");  
			}
		}
	}

	public void QiHooSSDKAntiAddictionQuery()
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("SDKAntiAddictionQuery");  
			}
		}
	}

	public void QiHooQuit()
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("SDKQuit");  
			}
		}
	}

	public void ShowToast(string info)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("ShowToast",info);  
			}
		}
	}

	private void onSDKLogin(string userID)
	{
		// For example, SDK user ID 12345 becomes "qihoo_12345", and that prefixed value is both
		// stored and passed to LoginNow.
		QiHooUserID = "qihoo_" + userID;

		if(Debug.isDebugBuild)
		{
			ShowToast("onSDKLogin : " + userID);
		}

		loginUI.LoginNow(QiHooUserID);

		// Runs after LoginNow, so every login callback issues exactly one query.
		QiHooSSDKAntiAddictionQuery();
	}

	private void OnSDKSwitchAccount(string msg)
	{
		if(Debug.isDebugBuild)
		{
			ShowToast("logout");
		}

		Debug.Log("[OnSDKSwitchAccount] : " + msg);
	}
	
	private void OnSDKlogout(string msg)
	{
		if(Debug.isDebugBuild)
		{
			ShowToast(msg);
		}

		Debug.Log("[OnSDKlogout] : " + msg);
	}


	private void OnSDKPaySucceed(string msg)
	{
		// This toast appears in every build, unlike the logout and account-switch toasts, which
		// only appear in debug builds.
		ShowToast(msg);
		Debug.Log("[OnSDKPaySucceed] : " + msg);
	}

	private void OnGotPlayerNotAdults(string msg)
	{
		ShowToast(msg);
		Debug.Log("[OnGotPlayerNotAdults] : " + msg);
	}

	private void Update()
	{
		// In Unity, Escape is the Android back key, so pressing back calls SDKQuit on the frame
		// the key goes down.
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			QiHooQuit();
		}
	}
}
