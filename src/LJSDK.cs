/*
 * Bridges the game to a native Android SDK: each public method takes the current Unity activity
 * from com.unity3d.player.UnityPlayer and calls the Java method of the matching name on it,
 * disposing both handles when done. Instance lazily creates a GameObject named LJSDK holding this
 * component. The private one-string handlers parse or log SDK results. A successful login starts
 * the game's session login through LoginUI, and the exit handlers release SDK resources before or
 * instead of quitting.
 */
using UnityEngine;
using LitJson;

public class LJSDK : MonoBehaviour {
	//全局静态_instance变量
	private static LJSDK _instance;
	/// <summary>
	/// Set by the first afterSuccess and never cleared, so that handler's uploads happen at most
	/// once per component.
	/// </summary>
	private bool m_bExtDataSent = false;

	
	/// <summary>
	/// Lazily creates the holder object; AddComponent runs Awake, which stores the new component,
	/// and an object already placed in a scene claims the field in its own Awake if it wakes first.
	/// </summary>
	public static LJSDK Instance{
		get{
			//判断是否已经赋值，防止被重置
			if(_instance == null){
				_instance = new GameObject("LJSDK").AddComponent<LJSDK>();
			}
			return _instance;
		}
	}

	void Awake(){
		if(_instance == null)
			_instance = this;
	}

	//登录登出
	public void Login(string customparams){
		// Each bridge call looks up the activity afresh and must match a Java method with this
		// name and argument list on it.
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("Login",customparams);
			}
		}
	}
	
	public void charge(string itemName,int unitPrice, int defaultCount, string callBackInfo, string callBackUrl){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("charge",itemName,unitPrice,defaultCount,callBackInfo,callBackUrl);
			}
		}
	}

	public void pay(int total, string unitName, int count, string callBackInfo, string callBackUrl){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("pay",total,unitName,count,callBackInfo,callBackUrl);
			}
		}
	}

	public void Logout(string customparms){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("Logout",customparms);
			}
		}
	}

	//退出游戏，不需要第三方平台退出界面，使用此接口
	public void exit(){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("exit");
			}
		}
	}

	//设置游戏区服、角色信息（必须在游戏成功登陆到每一个场景之后执行）
	public void setExtData(string id,string roleId,string roleName,int roleLevel,int zoneId,string zoneName,int balance,int vip,string partyName){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("setExtData",id,roleId,roleName,roleLevel,zoneId,zoneName,balance,vip,partyName);
			}
		}
	}
	//调用退出接口,让SDK释放资源
	public void releaseResource(){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("releaseResource");
			}
		}
	}

	//查询登录状态
	public void checkLogin(){
		using(AndroidJavaClass jc=new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using(AndroidJavaObject jo=jc.GetStatic<AndroidJavaObject>("currentActivity")){
				jo.Call("checkLogin");
			}
		}
	}


	public void showAndroidToast(string info)
	{
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject> ("currentActivity"))
			{
				jo.Call("showToast",info);
			}
		}
	}

	private void onLoginSuccess (string msg){
		Debug.Log ("onLoginSuccess");
		// Each field is read with an explicit string cast, so a missing key or a non-string value
		// throws and stops the handler before the session login starts.
		JsonData jd = JsonMapper.ToObject (msg);
		string username = (string)jd ["username"];
		string uid = (string)jd ["uid"];
		string channelid = (string)jd ["channelid"];
		string productcode = (string)jd ["productcode"];
		string token = (string)jd ["token"];
		string channeluid = (string)jd ["channeluid"];
		string customparams = (string)jd ["customparams"];

		//显示成功登录的提示
		showAndroidToast (msg
		                  + " username:" + username
		                  + " uid:" + uid
		                  + " channelid:" + channelid
		                  + " productcode:" + productcode
		                  + " token:" + token
		                  + " channeluid:" + channeluid
		                  + " customparams:" + customparams
		                  );
		// After the toast and a login-state check, the session URL is built from LoginUI's host
		// and the login coroutine runs on this component with the SDK username, which is also
		// saved under UserName.
		Instance.checkLogin ();

		string loginUrl = string.Format("https://{0}/session/get",LoginUI.Instance.url);
		StartCoroutine(LoginUI.Instance.DoLogin(loginUrl,username));
		PlayerPrefs.SetString("UserName",username);
		
	}

	private void onLoginFailed (string msg){
		Debug.Log ("onLoginFailed" + msg);
		JsonData jd = JsonMapper.ToObject (msg);
		string failtips = (string)jd ["failtips"];
		string customparams = (string)jd ["customparams"];
		// Failure only shows the SDK's failure tips; no login is attempted.
		Instance.showAndroidToast (msg + " failtips:" + failtips + " customparmas:" + customparams);
		
	}

	private void onLogout (string msg){
		Debug.Log ("onLogout" + msg);
		Instance.showAndroidToast (msg);
	}

	//无第三方退出界面时的回调事件
	private void onNo3rdExiterProvide(string msg){
		Debug.Log ("onExitListeningProvid=" + msg);
		//用户确定退出游戏 调用接口 进行退出释放，游戏退出
		Globals.Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.QuitGame, null);
		// The confirm handler is set after the quit tips are shown and replaces any earlier one;
		// it frees SDK resources before the application quits.
		Globals.Instance.GUIListener.tipsUI.m_OnConfirmClick = delegate(){
			Instance.releaseResource();
			Application.Quit();
		};
	}

	//游戏退出成功回调
	private void onExit(string msg){
		Debug.Log ("onExitListeningExit=" + msg);
		//在这里，游戏可以关闭任何还在运作的任务，释放资源等等
		
		//完成后调用Instance.releaseResource();
		Instance.releaseResource ();
	}

	//游戏充值回调
	private void chargeonSuccess(string msg){
		// The charge and pay handlers only log the SDK message; no game state changes here.
		Debug.Log ("chargeonSuccess=" + msg);
	}

	//游戏充值进行失败回调
	private void chargeonFail(string msg){
		Debug.Log ("chargeonFail=" + msg);
	}

	//游戏支付回调
	private void payonSuccess(string msg){
		Debug.Log ("payonSuccess=" + msg);
	}

	//游戏支付回调
	private void payonFail(string msg){
		Debug.Log ("payonFail=" + msg);
	}

	//上传区服角色相关信息后的回调
	private void afterSuccess(string msg){
		Debug.Log ("afterSuccess=" + msg);
		// The uploads below answer here too: they go out once, not again on their own answers.
		if(m_bExtDataSent)
			return;
		m_bExtDataSent = true;
		Instance.setExtData ("enterServer", "13524696", "demoRole", 24, 1, "mutu1qu", 88, 2, "wujintianya");
		Instance.setExtData ("createRole", "13524696", "demoRole", 24, 1, "mutu1qu", 88, 2, "wujintianya");
		Instance.setExtData ("levelUp", "13524696", "demoRole", 24, 1, "mutu1qu", 88, 2, "wujintianya");
	}

	//上传区服角色相关信息后的回调
	private void afterFailed(string msg){
		Debug.Log ("afterFailed=" + msg);
	}

}
