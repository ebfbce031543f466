/*
 * Receives every SDK reply through OnLeGamePaySdkCallback as one JSON object with callbackType,
 * code and data fields, and dispatches on callbackType. In every branch, code 0 means success.
 * Most branches only log. A successful login fetches the SID and shows the toolbar at position 0.
 * A successful logout removes the toolbar and quits the application. A message box reply whose
 * data is "123" either retries login or falls back to anonymous login.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public class LeGamePaySdkCallBack : MonoBehaviour {
	private const string INITCALLBACK="init";				//初始化回调
	private const string LOGINCALLBACK="login";				//登录回调
	private const string LOGINOUTCALLBACK="loginout";			//退出登录回调
	private const string PAYCALLBACK="pay";					//购买回调
	private const string FASTPAYCALLBACK="fastpay";			//快速购买回调
	private const string OPENUSERCENTERCALLBACK="openusercenter";		//打开用户中心回调
	private const string ENTERGAMERECOMMENDCALLBACK="entergamerecommend";	//打开精品推荐回调
	private const string ANONYMOUSLOGINCALLBACK="anonymouslogin";		//匿名登陆
	private const string MESSAGEBOXTEXTCALLBACK="messageboxtext";               //按钮点击回调
	
	private static Dictionary<string, int> le;
	
	//回调方法的统一接口
	public void OnLeGamePaySdkCallback(string jsonstr){
		log ("OnLeGamePaySdkCallback:" + jsonstr);
		// The LitJson casts throw when a key is missing or holds another type, for example code
		// sent as a string. All three keys are therefore required, even for branches that ignore
		// data.
		JsonData jd = JsonMapper.ToObject(jsonstr);
		string callback = (string)jd["callbackType"];
		int code = (int)jd["code"];
		string data = (string)jd["data"];
		// Unknown callbackType values match no case and are ignored. Matching is case-sensitive,
		// so "fastpay" matches but "fastPay" does not.
		switch (callback)
		{

		case INITCALLBACK:
			if(code == 0){
				//初始化成功后回调
				log ("初始化成功");
			}else{
				//初始化失败后回调
				log("初始化失败");
			}
			break;
		case LOGINCALLBACK:
			if(code == 0){
				//登陆成功后回调
				log ("登陆成功:" + data);
				LeGamePaySdk.getSid();
				LeGamePaySdk.createToolBar(0);
			}else{
				//登陆失败后回调
				log("登陆失败：" + data);
			}
			break;
		case LOGINOUTCALLBACK:
			if(code == 0){
				//登出成功后回调
				log ("注销成功:" + data);
				LeGamePaySdk.destoryToolBar();
				Application.Quit();
			}else{
				//登出失败后回调
				log("注销失败：" + data);
			}
			break;
		case PAYCALLBACK:
			if(code == 0){
				//支付成功后回调
				log ("支付成功:" + data);
			}else{
				//支付失败后回调
				log("支付失败：" + data);
			}
			break;
		case FASTPAYCALLBACK:
			if(code == 0){
				//快速支付成功后回调
				log ("快速支付成功:" + data);
			}else{
				//快速支付失败后回调
				log("快速支付失败：" + data);
			}
			break;
		case OPENUSERCENTERCALLBACK:
			if(code == 0){
				//打开用户中心成功后回调
				log ("打开用户中心成功:" + data);
			}else{
				//打开用户中心失败后回调
				log("打开用户中心失败：" + data);
			}
			break;
		case ENTERGAMERECOMMENDCALLBACK:
			if(code == 0){
				//打开精品推荐成功后回调
				log ("打开精品推荐成功:" + data);
			}else{
				//打开精品推荐失败后回调
				log("打开精品推荐失败：" + data);
			}
			break;
		case ANONYMOUSLOGINCALLBACK:
			if(code == 0){
				//匿名登录成功后回调
				log ("匿名登陆成功:" + data);
				//获取SID
				LeGamePaySdk.getSid();
			}else{
				//匿名登录失败后回调
				log("匿名登陆失败：" + data);
			}
			break;
		case MESSAGEBOXTEXTCALLBACK:
			// Only a reply whose data equals "123" drives the retry below; any other message box
			// reply is ignored, whatever its code.
			if (data.Equals("123")) {
				if(code == 0){
					//此时SDK初始化已完成，重新调用登录接口。
					LeGamePaySdk.login();
				}else{
					//初始化未完成，请求匿名登陆接口
					LeGamePaySdk.anonymousLogin(); //不调用此接口，sdk初始化完成后ByLeGame.login的调用将不起效
				}
			}
			break;
		}
	}
	/// <summary>
	/// print is MonoBehaviour's shortcut to Debug.Log, so every branch message goes to the Unity
	/// log.
	/// </summary>
	public void log(string data){
		print (data);
	}
}
