/*
 * Bridges an Android billing SDK to the game. Awake registers this object as the static Instance,
 * renames its GameObject so native code can send callbacks to it by name, and, on Android, starts
 * the SDK with OnLoginResult as the login reply method. Billing requests a payment only when the
 * item is not already flagged as activated, and names OnBillingResult as the reply method. Both
 * replies arrive as '|'-separated strings whose second field is a status code. GoodsSheet is
 * filled in Start, so a lookup made before Start sees an empty table.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// 移动play平台manager
/// </summary>
public class CmBillingManager : MonoBehaviour {
	
/// 全局变量
	public static CmBillingManager Instance;

	public Dictionary<string, string> GoodsSheet = new Dictionary<string, string>();

	private void Awake()
	{
		CmBillingManager.Instance = this;

		// gameObject.name is passed to the SDK as the callback target, so the rename has to happen
		// before InitializeApp is called below.
		if(gameObject.name != "HeGameListener")
		{
			gameObject.name = "HeGameListener";
		}

		if(Application.platform == RuntimePlatform.Android)
		{
			CmBillingAndroid.Instance.InitializeApp(gameObject.name,"OnLoginResult");     
			CheckGameBackgroundMusic();
		}
	}

	void Start ()
	{
		// This replaces the dictionary made by the field initializer. Add throws on a repeated
		// key, so each item key may appear only once.
		GoodsSheet = new Dictionary<string,string>();

		GoodsSheet.Add("gold5","009");
		GoodsSheet.Add("gold60","010");
		GoodsSheet.Add("gold330","001");
		GoodsSheet.Add("gold778","002");
		GoodsSheet.Add("gold1200","003");
		GoodsSheet.Add("gold1778","004");
		GoodsSheet.Add("gold3388","005");
		GoodsSheet.Add("gold4888","006");
		GoodsSheet.Add("gold8488","007");
		GoodsSheet.Add("gold20000","008");
	}

	/// <summary>
	/// 判断当前客户端是否用开启了背景音乐
	/// </summary>
    public void CheckGameBackgroundMusic ()
    {
        if (CmBillingAndroid.Instance.IsMusicEnabled())
        {
            Debug.Log("IsMusicEnabled=true");
        }
        else
        {
            Debug.Log("IsMusicEnabled=false");
        }
    }

	private void OnBillingResult(string result)
	{
		Debug.Log("BillingResult="+result);

		// At least two fields are needed. For example, "x|1" gives code "1" and a success toast. A
		// reply without '|' makes valuePairs[1] throw IndexOutOfRangeException, and codes other
		// than 1, 2 and 3 show nothing.
		string[] valuePairs = result.Split('|');
		
		string code = valuePairs[1];
		
		if("3" == code)
		{
			AndroidTools.getInstance().ShowToast("取消购买",2);
		}
		else if("1"	== code)
		{
			AndroidTools.getInstance().ShowToast("购买成功",2);
		}
		else if("2" == code)
		{
			AndroidTools.getInstance().ShowToast("购买失败",2);
		}
	}

	private void OnLoginResult(string result)
    {
        Debug.Log("LoginResult=" + result);
		
		//登录失败是返回字符串"null 或 空字符串",认证失败是解析返回来的字符串
        if (!result.StartsWith("null") && !string.IsNullOrEmpty(result))
        {
            string[] valuePairs = result.Split('|');

            //userid
            string userID = valuePairs[0];

            //resultCode
            string resultCode = valuePairs[1];

            //输出
            Debug.Log("resultCode : " + resultCode);
            Debug.Log("compare : " + resultCode.Equals(1)); 

            // For example, "abc|2" logs in with "abc" after passing it through AutoFill16BitData,
            // while "abc|0" toggles the tip window instead.
            bool isCompare = ("2" == resultCode || "1" == resultCode)? true: false;

            if (isCompare)//认证成功和激活码已发送的情况下登录成功，否则都认为验证失败
            {
                Worlds.Instance.ShowWindow_Cancel(Worlds.Instance.IsLoginNow);
                LoginUI.Instance.LoginNow(Worlds.Instance.AutoFill16BitData(userID));
            }
            else
            {
                LoginUI.Instance.ToggleTipWindow();
            }
        }
        else
        {
            LoginUI.Instance.ToggleTipWindow();
        }
    }






	/// <summary>
	/// Returns true only when the whole string is digits and fits in an int. "123" gives result
	/// 123. If the pattern fails, result stays -1. "99999999999" matches the pattern but overflows,
	/// so TryParse sets result to 0 and the method returns false.
	/// </summary>
	protected bool isNumberic(string message, out int result)
	{
		System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"^\d+$");
		result = -1;
		if (rex.IsMatch(message) && int.TryParse(message, out result))
		{
			return true;   
		}   
		else
		    return false;   
	}   
	
	/// <summary>
	/// This is a pattern check only, so a digit string of any length passes. An empty string fails
	/// because + needs at least one digit.
	/// </summary>
	protected bool isNumberic(string message)
	{
		System.Text.RegularExpressions.Regex rex = new System.Text.RegularExpressions.Regex(@"^\d+$");
		if (rex.IsMatch(message))   
			return true;   
		else   
			return false;   
	}

    public void Billing(string index, string orderNum)
    {
        // The payment is skipped when GetActivateFlag reports the index as already activated. The
        // outcome arrives later through OnBillingResult on this object.
        if (!CmBillingAndroid.Instance.GetActivateFlag(index))
        {
            CmBillingAndroid.Instance.DoBilling(true, true, index, orderNum, gameObject.name, "OnBillingResult");
        }
    }
}
