using UnityEngine;
#if UNITY_IPHONE
using System.Runtime.InteropServices;
using AOT;
#endif

public class LandingPage_PP : LandingPageBase {

	// Use this for initialization
	void Awake() {
		base.Awake();

	}
	
	void Start () {
		Debug.Log("LandingPage_PP.start");

		if(Application.platform == RuntimePlatform.IPhonePlayer)
		{
			Platform_PP_Binding.Init();
			Platform_PP_Binding.UpdateVersion();
			Platform_PP_Binding.Login();
		}
	}
}

public class Platform_PP_Binding 
{
	//IOS接口定义
	#if UNITY_IPHONE
	[MonoPInvokeCallback(typeof(PP_ResponseHelper.PPResponseCallback))]
	static void CallbackFunc(bool success, ResponseType type, string response) 
	{
		PP_ResponseHelper.OnResponse (success, type, response);
	}
	
	[DllImport("__Internal")]
	private static extern void PPInit(bool popPage, PP_ResponseHelper.PPResponseCallback callbackFunc);

	[DllImport("__Internal")]
	private static extern void PPEnterPlatform();

	[DllImport("__Internal")]
	private static extern void PPLogin();

	[DllImport("__Internal")]
	private static extern void PPUpdate();

	[DllImport("__Internal")]
	private static extern void PPBuyMoney(string price);

	[DllImport("__Internal")]
	private static extern void PPGetMyMoney();
	
	[DllImport("__Internal")]
	private static extern void PPCharge(string orderID, string price, string mName, int zoneID);
	#endif

	//IOS接口实现 


	public static void Init()
	{
		#if UNITY_IPHONE	
			PPInit(true, CallbackFunc);
		#endif
	}

	public static void Login()
	{
		#if UNITY_IPHONE
			PPLogin();
		#endif
	}

	public static void UpdateVersion()
	{
		#if UNITY_IPHONE
			PPUpdate();
		#endif
	}

	public static void EnterPlatform()
	{
		#if UNITY_IPHONE
		PPEnterPlatform();
		#endif
	}
	public static void BuyMoney(string price)
	{
		#if UNITY_IPHONE
			PPBuyMoney(price);
		#endif
	}
	
	public static void GetMyMoney()
	{
		#if UNITY_IPHONE
			PPGetMyMoney();
		#endif
	}
	
	public static void ChargeMoney(string orderID, string price, string mName, int zoneID)
	{
		#if UNITY_IPHONE
		PPCharge (orderID, price, mName, zoneID);
		#endif
	}
}
