/*
 * Receives payment and login results as strings and reacts to them. On payment success it parses
 * the result with iPayResultParse, takes the goods registration id and order number from the
 * resultInfo field, builds DorteRel.CheckOrderParams and asks DorteRelMgr to check the order
 * status, logging the status it reports back. On login success it extracts the account field and
 * hands it to the callback set through RegisterCallback. The other payment outcomes only log.
 * SetTestObj must run before a payment success arrives and RegisterCallback before a login
 * success.
 */
using UnityEngine;

//=====================================
// 支付结果回调
//=====================================
public class iPayListener : MonoBehaviour
{
	private Test2 test2;

	/// <summary>
	/// Holds a single callback; the setter replaces any earlier one instead of combining delegates.
	/// </summary>
	private System.Action<string> registerCallback;

	public System.Action<string> RegisterCallback
	{
		get
		{
			return registerCallback;
		}
		set
		{
			if (registerCallback != null)
			{
				registerCallback = null;
			}
			registerCallback = value;
		}
	}
	
    /// <summary>
    /// Stores the Test2 object that PaySuccesCallback later uses to look up goodsId.
    /// </summary>
    public void SetTestObj(Test2 test2)
    {
        this.test2 = test2;
    }

    //=====================================
    // 支付成功
    //=====================================
    public void PaySuccesCallback(string resultInfo)
    {
        Debug.Log("PaySuccessCallback resultInfo : " + resultInfo);
        Debug.Log("info : " + iPayResultParse.GetResultValue(resultInfo, "signature"));
        Debug.Log("info : " + iPayResultParse.GetResultValue(resultInfo, "resultInfo"));
        // The resultInfo value is itself '&'-separated: for "signature=s|resultInfo=x&g1&o9",
        // resultData is "x&g1&o9", so index 1 gives "g1" and index 2 gives "o9"; fewer than three
        // parts throws IndexOutOfRangeException.
        string resultData = iPayResultParse.GetResultValue(resultInfo, "resultInfo");
        Debug.Log("resultInfo[0] : " + iPayResultParse.GetResultInfo(resultData)[0]);
        Debug.Log("resultInfo[1] : " + iPayResultParse.GetResultInfo(resultData)[1]);
        Debug.Log("resultInfo[2] : " + iPayResultParse.GetResultInfo(resultData)[2]);
        
        string goodsRegisterId = iPayResultParse.GetResultInfo(resultData)[1];
        string orderNo = iPayResultParse.GetResultInfo(resultData)[2];
        
        // goodsId comes from Test2 using the registration id; areaId is left empty.
        DorteRel.CheckOrderParams refreshOrderParams = new DorteRel.CheckOrderParams()
        {
            goodsId = test2.GetGoodsId(goodsRegisterId),
            goodsRegisterId = goodsRegisterId,
            areaId = string.Empty,
            version = "1.0"
        };
        
        Debug.Log("goodsId : " + refreshOrderParams.goodsId);
        Debug.Log("goodsRegisterId : " + refreshOrderParams.goodsRegisterId);
        
        // CheckOrderCallback receives the resulting status and only logs it.
        DorteRel.DorteRelMgr.GetInstance().CheckOrderStatus(orderNo, refreshOrderParams, CheckOrderCallback);
    }
    
    //=====================================
    // 支付成功，校验订单失败
    //=====================================
    public void PaySuccessCheckFailCallback()
    {
        Debug.Log("PaySuccessCheckFailCallback() ");
    }

    //=====================================
    // 支付失败，用户取消支付
    //=====================================
    public void PayFailUserCancelCallback()
    {
        Debug.Log("PayFailUserCancelCallback() ");
    }

    //=====================================
    // 支付失败
    //=====================================
    public void PayFailCallback()
    {
        Debug.Log("PayFailCallback() ");
    }
    
    //=====================================
    // 登录成功
    //=====================================
    public void LoginSuccess(string resultInfo)
    {
    	Debug.Log("LoginSuccess resultInfo : " + resultInfo);
    	string account = iPayResultParse.GetResultValue(resultInfo, "account");
    	Debug.Log("account : " + account);
    	// Throws NullReferenceException if RegisterCallback was never set; a missing account key
    	// passes null.
    	this.registerCallback(account);
    }

    private void CheckOrderCallback(DorteRel.OREDER_STATUS_TYPE orderType)
    {
        Debug.Log("OREDER_STATUS_TYPE : " + orderType);
    }
}
