/// <summary>
/// Callback interface receiving string results for SDK initialization, order success or failure,
/// trade code and unsubscribe.
/// </summary>
public interface IMMSdkCallBack
{

	//初始化接口回调
	void OnInitFinished(string initFiniedCode);
	
	//订单获取成功的回调通知
	void OnGotOrderSucceed(string resultStr);
	
	//订单获取成功并且通知交易代码
	void OnGotOrderSucceedAndReturnTradeCode (string tradeID);
	
	//订单获取失败的通知
	void OnOrderFailed(string failedStr);

	//退订回调
	void onUnsubscribeFinish(string code);
}
