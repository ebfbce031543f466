/*
 * Wraps an Android billing SDK exposed as methods on the Unity player's current activity. Each
 * public call opens UnityPlayer and currentActivity, invokes one Java method with its arguments
 * and disposes both handles. Awake makes the first instance the static Instance. Start records the
 * device ID, renames the object and fills GoodsSheet, which maps item keys to pay codes. The reply
 * handlers at the end have empty bodies, so replies delivered here have no effect; DemoMM
 * implements the same names with logging.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 移动MM平台Android端通讯封装
/// </summary>
public class YDMM : MonoBehaviour {
	
/// 全局变量
	public static YDMM Instance;
	
	[HideInInspector]
	public string UserID;

	public Dictionary<string,string> GoodsSheet;

/// <summary>
/// 单例
/// </summary>
	private void Awake()
	{
		// Only the first YDMM becomes Instance, and later copies are not reachable through it.
		// Unity's == treats a destroyed object as null, so a later Awake can take over once the
		// first instance has been destroyed.
		if(YDMM.Instance == null)
		{
			YDMM.Instance = this;
		}
	}
/// <summary>
/// 获取用户ID
/// 设置当前的控制对象
/// 物品表
/// </summary>
	private void Start()
	{
		// UserID holds the device ID only after Start has run.
		UserID = SystemInfo.deviceUniqueIdentifier;
		
		// Until Start runs, the object keeps its scene name.
		if(!gameObject.name.Equals("MMSDKListener"))
		{
			gameObject.name = "MMSDKListener";
		}
		
		// GoodsSheet has no initializer, so it is null if read before Start.
		GoodsSheet = new Dictionary<string,string>();
		
		GoodsSheet.Add("gold5","006045776009");
		GoodsSheet.Add("gold60","006045776010");
		GoodsSheet.Add("gold330","006045776001");
		GoodsSheet.Add("gold778","006045776002");
		GoodsSheet.Add("gold1200","006045776003");
		GoodsSheet.Add("gold1778","006045776004");
		GoodsSheet.Add("gold3388","006045776005");
		GoodsSheet.Add("gold4888","006045776006");
		GoodsSheet.Add("gold8488","006045776007");
		GoodsSheet.Add("gold20000","006045776008");
	}
/// <summary>
/// 购买接口一
/// </summary>
/// <param name="paycode">计费点</param>
/// <param name="productNum">数量</param>
/// <param name="customData">自定义数据</param>
	public void Billing(string paycode,int productNum,string customData)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// productNum is sent as a Java int and customData as a string, so the activity
				// needs a Billing method taking (String, int, String). The two-argument overload
				// below calls a different Java signature.
				jo.Call("Billing", paycode, productNum, customData);  
			}
		}
	}

/// <summary>
/// 购买接口二
/// </summary>
/// <param name="paycode">计费点</param>
/// <param name="productNum">数量</param>
	public void Billing(string paycode,int productNum)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("Billing", paycode, productNum);  
			}
		}
	}
	
/// <summary>
/// 包月订购接口
/// </summary>
/// <param name="paycode">计费点</param>
/// <param name="currentMonth">当前月份</param>
	public void BillingCycle(string paycode,int currentMonth)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// currentMonth is passed through unchanged; nothing here checks its range.
				jo.Call("BillingCycle", paycode, currentMonth);  
			}
		}
	}

/// <summary>
/// 渐变计费订购接口
/// </summary>
/// <param name="paycode">计费点</param>
	public void BillingNext(string paycode)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("BillingNext", paycode);  
			}
		}
	}
	
/// <summary>
/// 交易记录查询接口
/// </summary>
/// <param name="paycode">计费点</param>
/// <param name="tradeID">交易ID</param>
	public void query(string paycode,string tradeID)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// Both values are sent as Java strings in the order paycode, tradeID.
				jo.Call("query", paycode, tradeID);
			}
		}
	}
	
/// <summary>
/// 清除接口
/// </summary>
	public void Clean()
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("Clean");  
			}
		}
	}
	
/// <summary>
/// 退订接口
/// </summary>
/// <param name="paycode">计费点</param>
	public void Unsub(string paycode)
	{
		using(AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				jo.Call("Unsub", paycode); 
			}
		}
	}
	
/// <summary>
/// 以下为回调方法
/// </summary>
/// <param name="initFiniedCode">Init fined code.</param>
	public void OnInitFinished(string initFiniedCode) 
	{
	}
	
	public void OnGotOrderSucceed(string resultStr) 
	{
	}

	public void OnGotOrderSucceedAndReturnTradeCode(string tradeID)
	{
	}

	public void OnOrderFailed(string failedStr) 
	{
	}

	public void onUnsubscribeFinish(string code) 
	{
	}
}
