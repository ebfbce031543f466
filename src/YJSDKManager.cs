/*
 * Handles login, logout and payment for an Android SDK through a currentActivity handle cached in
 * Awake. Login takes two steps. First, the SDK reports "userID|token" to OnLoginSucceed, and the
 * token is appended to a server URL and fetched with WWW in a coroutine. Only a reply equal to
 * "success", in any letter case, then completes login through LoginUI and fires
 * OnUserLoginInSuccessfullEvent; anything else fires the failure event. Awake also fills two goods
 * tables and fixes the object's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class YJSDKManager : MonoBehaviour
{
    /// <summary>
    /// Set once in Awake and used by every SDK call, so any call made before Awake throws
    /// NullReferenceException.
    /// </summary>
    private AndroidJavaObject currentActivity;

    public static YJSDKManager Instance;

    private string UserID;

    /// <summary>
    /// Handlers receive the user ID on login success, a fixed text on a failed check, and the SDK's
    /// info string on logout.
    /// </summary>
    public delegate void SDKCommonCallBackDelegate(string result);

    public SDKCommonCallBackDelegate OnUserLoginInSuccessfullEvent;
    public SDKCommonCallBackDelegate OnUserLoginInFailedEvent;
    public SDKCommonCallBackDelegate OnUserLogoutSucceedEvent;

    public Dictionary<string,string> GoodsSheet_Name = new Dictionary<string, string>();
	public Dictionary<string,string> GoodsSheet_Number = new Dictionary<string, string>();

	private static string SERVER_CHEACK_URL = "https://game-server.example/kpsg.php?action=get1sdklogin";

    private static string CP_PAY_URL = "http://game-server.example/callback/YiJieSDK_callback.php";


	void Awake()
	{
		Instance = this;
  
		// These tables are rebuilt here, replacing the field initializers, and both use the same
		// seven item keys.
		GoodsSheet_Name = new Dictionary<string,string>();
		GoodsSheet_Name.Add("gold60","黄金50 X2");
		GoodsSheet_Name.Add("gold330","黄金250 X2");
		GoodsSheet_Name.Add("gold778","黄金500 X2");
		GoodsSheet_Name.Add("gold1778","黄金1500 X2");
		GoodsSheet_Name.Add("gold3388","黄金2500 X2");
		GoodsSheet_Name.Add("gold4888","黄金4000 X2");
		GoodsSheet_Name.Add("gold8488","黄金5000 X2");
		
	    GoodsSheet_Number = new Dictionary<string,string>();
		GoodsSheet_Number.Add("gold60","100");
		GoodsSheet_Number.Add("gold330","500");
		GoodsSheet_Number.Add("gold778","1000");
		GoodsSheet_Number.Add("gold1778","3000");
		GoodsSheet_Number.Add("gold3388","5000");
		GoodsSheet_Number.Add("gold4888","8000");
		GoodsSheet_Number.Add("gold8488","10000");

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        name = "YJSDKManager";
    }

    public void SDKExit()
    {
        currentActivity.Call("SDKExit");
    }

    public void SDKLogin()
    {
        currentActivity.Call("doSDKLogin");
    }

    public void SDKLogout()
    {
        currentActivity.Call("doSDKLogout");
    }
    public void SDKSetRoleData()
    {
        currentActivity.Call("SetRoleData");
    }

    public void SDKPay(string itemName, int unitPrice, int count)
    {
        // CP_PAY_URL is added as a fourth argument, so the Java doSDKPay must take (String, int,
        // int, String). unitPrice and count pass through unchanged; for example, ("gold", 100, 2)
        // sends 100 and 2.
        currentActivity.Call("doSDKPay", itemName, unitPrice, count, CP_PAY_URL);
    }

    public bool isMusicEnabled()
    {
        return currentActivity.Call<bool>("isMusicEnabled");
    }

    public void SDKSetData()
    {
        currentActivity.Call("SetData");
    }

    bool isLoginSuccessfull(string result)
    {
        // This is an exact match that ignores letter case. After the caller's Trim, " success"
        // passes, while "success!" or a WWW error text fails.
        result = result.ToUpper();
        if (result.Equals("SUCCESS"))
        {
            return true;
        }
        return false;
    }

    void OnLoginSucceed(string info)
    {
        // info needs at least two '|'-separated parts, and braces are stripped from both. For
        // example, "{42}|{abc}" gives UserID "42" and token "abc".
        string[] parts = info.Split('|');
        UserID = parts[0].Replace("{", string.Empty).Replace("}", string.Empty);
        string token = parts[1].Replace("{", string.Empty).Replace("}", string.Empty);

        Debug.LogError("OnLoginSucceed : " + UserID);

        // The token is appended directly to the URL, so token abc requests the URL followed by
        // abc. This method returns before verification finishes, and the lambda runs later from
        // the coroutine.
        DataUpdateLoad(SERVER_CHEACK_URL, token, (result) =>
        {
            result = result.Trim();

			Debug.LogError ("result: "+result);

            if (isLoginSuccessfull(result))
            {
                // OnLoginCheckSucceed runs before the success event, so listeners see LoginNow
                // already called. On failure, the order is reversed: the event fires first, then
                // the failure toast.
                OnLoginCheckSucceed();

                if (OnUserLoginInSuccessfullEvent != null)
                {
                    OnUserLoginInSuccessfullEvent(UserID);
                }
            }
            else
            {
                if (OnUserLoginInFailedEvent != null)
                {
                    OnUserLoginInFailedEvent("2nd Verification Failed:");
                }
                
                OnLoginCheckFailed();
            }
        });
    }

    void OnLoginCheckSucceed()
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError("check succeed");
        }

        ShowToast("登录验证成功！");
        // SetData and SetRoleData are sent before LoginNow. The login ID is the stripped user ID
        // with the prefix shown, so "42" becomes "yijie_42".
        SDKSetData();
        SDKSetRoleData();
        LoginUI.Instance.LoginNow("yijie_" + UserID);
    }

    void OnLoginCheckFailed()
    {
        ShowToast("登录验证失败！");
    }

    private void onLogoutSucceed(string info)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError("xxxxxxxxxxxxx" + info);
        }

        if (OnUserLogoutSucceedEvent != null)
        {
            OnUserLogoutSucceedEvent(info);
        }
    }

    void OnPaySucceed(string info)
    {
        Debug.LogError("xxxxxxxxxxxxx" + info);
    }

    public void ShowToast(string info)
    {
        currentActivity.Call("ShowToast", info);
    }

    void DataUpdateLoad(string server_url, string info, SDKCommonCallBackDelegate onUserLogInCallBack)
    {
        // server_url and info are joined with no separator.
        string url = server_url + info ;

        Debug.LogError("url" + server_url);

        WWW loadData = new WWW(url);
        StartCoroutine(WaitForRequestUserLoingIn(loadData, onUserLogInCallBack));
    }

    IEnumerator WaitForRequestUserLoingIn(WWW www, SDKCommonCallBackDelegate onUserLogInCallBack)
    {
        yield return www;

        string result = string.Empty;

        // A network error takes priority: the error text is passed on as the result, which
        // isLoginSuccessfull rejects, so a failed request ends as a failed login. If neither
        // branch applies, the result passed on is an empty string.
        if (!string.IsNullOrEmpty(www.error))
        {
            result = www.error;
        }
        else if (www.isDone)
        {
            result = www.text;
        }
        www.Dispose();

        if (onUserLogInCallBack != null)
        {
            onUserLogInCallBack(result);
        }
    }

    void Update()
    {
        // Escape is the Android back key, so pressing back calls SDKExit on the frame the key goes
        // down.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            SDKExit();
        }
    }
}
