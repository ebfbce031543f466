/*
 * Demonstrates a purchase: an on-screen Buy button calls YDMM.Billing, and the IMMSdkCallBack
 * methods only log the replies, except OnGotOrderSucceed, which also shows the order string in the
 * Result text.
 */
using UnityEngine;

public class DemoMM : MonoBehaviour,IMMSdkCallBack {
	
	private string UserID;
	private int tradeID;
	
	public GUIText Result;
	
	void Start()
	{
		UserID = SystemInfo.deviceUniqueIdentifier;
	}
	
	void OnGUI()
	{
		if(GUI.Button(new Rect(0,0,80,60),"Buy"))
		{
			Order();
		}
	}
	
	private void Order()
	{
		// customData joins the device ID and a random number from 0 to 999, since int Random.Range
		// excludes its maximum. For example, the result can look like "abc|417".
		string customData = UserID + "|" + Random.Range(0,1000);
		YDMM.Instance.Billing(gameObject.name,1,customData);
	}
	
	//init finish
	public void OnInitFinished(string initFiniedCode)
	{
		Debug.Log("unity initFiniedCode : " + initFiniedCode);
	}
	//在确认了成功订购之后，会返回一个订单号字符串
	public void OnGotOrderSucceed(string resultStr)
	{
		Debug.Log("unity OnGotOrderSucceed : " + resultStr);
		Result.text = resultStr;
	}
	//可选的一个方法，会传一个订单号
	public void OnGotOrderSucceedAndReturnTradeCode(string tradeID)
	{
		Debug.Log("unity OnGotOrderSucceedAndReturnTradeCode : " + tradeID);
	}
	//订购失败的时候，会传一个代表不同失败类型的字符串
	public void OnOrderFailed(string failedStr)
	{
		Debug.Log("unity OnOrderFailed : " + failedStr);
	}
	//退订成功回调
	public void onUnsubscribeFinish(string code)
	{
		Debug.Log("unity onUnsubscribeFinish : " + code);
	}
}
