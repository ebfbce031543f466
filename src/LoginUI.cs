/*
 * Drives the login screen. Awake registers the first instance as LoginUI.Instance, and Start loops
 * the background clouds. Login either goes through the LeGamePaySdk class, whose results arrive as
 * JSON in OnLeGamePaySdkCallback, or through LoginNow with a passport name. Both end in a DoLogin
 * coroutine. It posts a form, reads the game server's address and session from the JSON reply,
 * connects through NetSender and stores the session on the main player, much as Globals.DoLogin
 * does. The enter button and the flower effect are hidden while a request is under way and shown
 * again on failure, so the player can retry.
 */
using UnityEngine;
using Proto3;
using Defines;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

public class Data_LoginResult
{
	/// <summary>
	/// Starts at −1 and keeps that value unless something fills it in.
	/// </summary>
	public int status = -1;
	public LoginResult_data data;
	public string error;
}

public class LoginResult_data{
	public string sessionid;
	public string serverIp;
	public int serverPort;
			public string serverStatus;
			public string chargeUrl;
			public string kefuUrl;
			public string gameHomepage;
			public string gameCdn;

}

public class LoginUI : MonoBehaviour
{
	/// <summary>
	/// Awake always sets LT_Account. The SDK login branches act only in that mode.
	/// </summary>
	public enum LoginType
	{
		LT_Auto,	//自动登录
		LT_Account,	//账号登陆
	}

	private const int TOP_LEFT = 0;
	private const int LEFT_CENTER = 1;
	private const int BOTTOM_LEFT = 2;
	private const int TOP_RIGHT = 3;
	private const int RIGHT_CENTER = 4;
	private const int BOTTOM_RIGHT = 5;

	private const int ORIENTATION_PORTRAIT = 0;	
	private const int ORIENTATION_LANDSCAPE = 1;

	/// <summary>
	/// Matched exactly, including case, against the callbackType field in OnLeGamePaySdkCallback;
	/// any other value is ignored.
	/// </summary>
	private const string INITCALLBACK = "init"; 
	private const string LOGINCALLBACK = "login"; 
	private const string LOGINOUTCALLBACK = "loginout"; 
	private const string PAYCALLBACK = "pay"; 
	private const string FASTPAYCALLBACK = "fastpay"; 
	private const string OPENUSERCENTERCALLBACK = "openusercenter"; 
	private const string ENTERGAMERECOMMENDCALLBACK = "entergamerecommend"; 
	private const string ANONYMOUSLOGINCALLBACK = "anonymouslogin"; 
	private const string MESSAGEBOXTEXTCALLBACK = "messageboxtext"; 
	
	public GUIStyle myUIStyle;
    private bool m_bCreate = false;
    private int m_iLoginStep = 0;
	public string sUserName = string.Empty;
	private string sPassword = string.Empty;
	public UIInput UserNameInput;
	public UIInput UserPassWordInput;
	/// <summary>
	/// CreateChar sets this false and m_bCreate true. The next successful SDK login then only
	/// clears m_bCreate and does not start DoLogin.
	/// </summary>
	private bool m_bLogin = true;
	private string m_sErrorInfo = string.Empty;
	public GameObject TipWindow;
	private LoginType m_LoginType;
	public GameObject m_cloud1, m_cloud2;
	public GameObject LoginButtons;
	public string url = "203.0.113.10:8083";
	private GameObject m_Flower_Effect;
	private GameObject m_EnterGameBtn;
    /// <summary>
    /// The first LoginUI to wake keeps this slot; later instances do not replace it.
    /// </summary>
    public static LoginUI Instance;
    private string UserID = "示例用户";
	
	void Awake () 
	{
		if(Instance == null)
			Instance = this;
		//默认登录方式
		m_LoginType = LoginType.LT_Account;
	}
	
	void Start () 
	{
		// Each cloud glides for 20 seconds at constant speed to a local x of −640 or 0, then jumps
		// back to its start and repeats.
		if(m_cloud1 != null)
			iTween.MoveTo(m_cloud1, iTween.Hash("x", -640, "time", 20, "islocal", true, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		if(m_cloud2 != null)
			iTween.MoveTo(m_cloud2, iTween.Hash("x", 0, "time", 20, "islocal", true, "easetype", iTween.EaseType.linear, "looptype", iTween.LoopType.loop));
		
		// GameObject.Find sees only active objects. SetEffectState needs this reference, so the
		// particle object must be active when Start runs.
		if(m_Flower_Effect == null) m_Flower_Effect = GameObject.Find("UI_Login_Particle");
	}
	
	void Update () 
	{
		
	}
	
	public void ToggleTipWindow()
	{
		// Nothing cancels the coroutine, so the game quits 5 seconds after the window appears.
		TipWindow.SetActive(true);	
		StartCoroutine(DelayExit());
	}
	
	IEnumerator DelayExit()
	{
		yield return new WaitForSeconds(5.0f);
		Application.Quit();	
	}
	
	void OnUserSubmit(string inputstr)
	{
		sUserName = inputstr;
	}
	void OnUserPassWordSubmit(string inputstr)
	{	
		sPassword = inputstr;
	}

	void OnDestory()
	{
	}

	void DelayDoAction()
	{
		StartCoroutine(DoAction());
	}

	IEnumerator DoAction()
	{
		// The login buttons stay hidden for 10 seconds and then come back.
		LoginButtons.SetActive(false);

		yield return new WaitForSeconds(10.0f);
		
		LoginButtons.SetActive(true);
	}
	
	void OnEnterGameBtnClick()
	{
		// The username is logged before it is overwritten, so the log shows the earlier value.
		Utility.DebugLog("deviceUniqueIdentifier : " + SystemInfo.deviceUniqueIdentifier, this);
		Utility.DebugLog("username : " + sUserName, this);
		// Substring(0, 10) needs a device identifier of at least 10 characters.
		sUserName = SystemInfo.deviceUniqueIdentifier.Substring(0, 10);
		sPassword = "12345678";
		YJSDKManager.Instance.SDKLogin();
	}
	
	public void LoginNow(string usrName)
	{
		// Both are hidden before the request starts. DoLogin shows the button again on every
		// failure path.
		SetEnterButtonState(false);
		SetEffectState(false);
		 StartCoroutine(DoLogin(string.Format("https://{0}/session/get", url), usrName));
	}
	
	public void SetEnterButtonState(bool active)
	{
		// Find skips inactive objects: keep the button found while shown, to show it again
		if(m_EnterGameBtn == null)
			m_EnterGameBtn = GameObject.Find("EnterGameBtn");
		if(m_EnterGameBtn)
			m_EnterGameBtn.SetActive(active);
	}
	
	public void SetEffectState(bool active)
	{
		m_Flower_Effect.SetActive(active);
	}

    void getSidCallback(string parameter)
    {
        Debug.Log("用户ID"+parameter);
        // Keeps the raw parameter as UserID.
        UserID = parameter;

    }

	public void SetErrorInfo(string sInfo)
	{
		m_sErrorInfo = sInfo;
	}
	
	public void CreateChar()
	{
		m_bLogin = false;
		m_bCreate = true;
		// Re-enables the component so the create mode takes effect.
		this.enabled = true;
	}
	
	IEnumerator DoLogin(string url)
	{
		// The SDK path uses this overload. The sid is already in the URL's query, so the form
		// sends only serverid and auth as 0. Failures here set m_iLoginStep to −1 and do not show
		// the enter button again.
		WWWForm wf = new WWWForm();
		wf.AddField("serverid", 0);
		wf.AddField("auth", 0);
		WWW www = new WWW(url, wf);
		
		m_iLoginStep = 0;
		while (!www.isDone)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		if (www.error != null)
		{
			Utility.DebugLog("Login error: " + www.error, this);
			m_iLoginStep = -1;
		}
		else
		{
			Utility.DebugLog("Login result: " + www.text, this);
			string retData = www.text;
			m_iLoginStep = 1;
			Hashtable hashTable = (Hashtable)MiniJSON.JsonDecode(retData);
			// Like Globals.DoLogin, it needs result, and on 0 also serverip, serverport, sessionid
			// and expiretime. A result of −1 shows localized string 132.
			int result = int.Parse(hashTable["result"].ToString());
			if (result == 0)
			{
				string ip = (string)hashTable["serverip"];
				Utility.DebugLog("ip:" + ip, this);
				
				int port = int.Parse(hashTable["serverport"].ToString());
				Utility.DebugLog("port:" + port.ToString(), this);
				
				string sessionID = (string)hashTable["sessionid"];
				long expireTime = long.Parse(hashTable["expiretime"].ToString());
				if (NetSender.Instance.Connect(ip, port))
				{
					m_iLoginStep = 2;
					SetMainPlayerSessionID(ip, port, sessionID, expireTime);
					
					Utility.DebugLog("Send Session", this);
					NetSender.Instance.SendCheckSessionID(sessionID);
				}
				else
				{
					m_iLoginStep = -1;
				}
			}
			else if(result == -1)
			{
                Globals.Instance.GUIListener.OnReconnectUIShow(false);
			    Globals.Instance.PopupNumberManager.AddElement(ElementProperty.ElePos.EP_Middle, Globals.Instance.LangManager.GetString(132));
			}
		}
	}
	
	//同党sdk登陆
	public  IEnumerator DoLogin(string url, string name)
	{
		WWWForm wf = new WWWForm();
		// The name goes in the passport field. Apart from that, the flow matches the one-argument
		// overload, with the enter button and effect restored on each failure.
		wf.AddField("passport", name);
		wf.AddField("serverid", 0);
		wf.AddField("auth", 0);
		WWW www = new WWW(url, wf);
		
		m_iLoginStep = 0;
		while (!www.isDone)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		if (www.error != null)
		{
			Utility.DebugLog("Login error: " + www.error, this);
			m_iLoginStep = -1;
			SetEnterButtonState(true);
		}
		else
		{
			Utility.DebugLog("Login result: " + www.text, this);
			string retData = www.text;
			m_iLoginStep = 1;
			Hashtable hashTable = (Hashtable)MiniJSON.JsonDecode(retData);
			int result = int.Parse(hashTable["result"].ToString());
			if (result == 0)
			{
				string ip = (string)hashTable["serverip"];
				Utility.DebugLog("ip:" + ip, this);
				
				int port = int.Parse(hashTable["serverport"].ToString());
				Utility.DebugLog("port:" + port.ToString(), this);
				
				string sessionID = (string)hashTable["sessionid"];
				long expireTime = long.Parse(hashTable["expiretime"].ToString());
				if (NetSender.Instance.Connect(ip, port))				
				{
					m_iLoginStep = 2;
					SetMainPlayerSessionID(ip, port, sessionID, expireTime);
					Utility.DebugLog("Send Session", this);
					NetSender.Instance.SendCheckSessionID(sessionID);	
					
					// Once connected, the button stays hidden; further progress depends on the
					// server's session reply.
					SetEnterButtonState(false);
				}
				else
				{
					m_iLoginStep = -1;
					SetEnterButtonState(true);
					SetEffectState(true);
				}
			}
			else if(result == -1)
			{
				
				SetEnterButtonState(true);
				Globals.Instance.GUIListener.OnReconnectUIShow(false);
			    Globals.Instance.PopupNumberManager.AddElement(ElementProperty.ElePos.EP_Middle, Globals.Instance.LangManager.GetString(132));
			}
		}
		
		// Runs whatever the outcome, removing the object tagged "mywindows" if one exists.
		if(GameObject.FindGameObjectWithTag("mywindows"))
			Destroy(GameObject.FindGameObjectWithTag("mywindows"));
	}
	
	private void SetMainPlayerSessionID(string ip, int port, string sessionID, long expireTime)
	{
		Actor mainActor = Globals.Instance.PlayerManager.GetMainPlayer();
		// Later reconnects read the same stored address, session and expiry.
		mainActor.m_property.m_mainPro.SetReconnectInfo(ip, port, sessionID, expireTime);
	}
	
	//Login Callback
	
	public void OnLeGamePaySdkCallback(string jsonstr)
	{
		log("OnLeGamePaySdkCallback:" + jsonstr);
		// callbackType and data must be JSON strings, and code a JSON integer, for these casts to
		// succeed.
		JsonData jd = JsonMapper.ToObject(jsonstr);
		string callbackType = (string)jd["callbackType"];
		int code = (int)jd["code"];
		string data = (string)jd["data"];
		switch(callbackType)
		{
		case INITCALLBACK:
			if (code==0) {  
				log("初始化成功");
				// A successful init starts the SDK login at once, and its result comes back
				// through this same method as a login callback.
				LeGamePaySdk.login();
			}else {  
				log("初始化失败");
			}  
			break;
		case LOGINCALLBACK:
			if (code==0) {  
				log("登陆成功:"+data);
				LeGamePaySdk.getSid();
				LeGamePaySdk.createToolBar(0);
				
				if(m_LoginType == LoginType.LT_Account) 
				{
					GUI.depth = -1;
					GUI.enabled = true;
					if(m_bLogin)
					{
						// These are the keys Globals.ReconnectServer reads. With both set and not
						// empty, a later reconnect calls Globals.Login with this data and the
						// password "1".
						PlayerPrefs.SetString("UserName", data);
						PlayerPrefs.SetString("Password", "1");
						// Uri.EscapeDataString percent-encodes the SDK data, so characters such as
						// & or = cannot break the query string. string.Format with no placeholders
						// returns the text unchanged.
						StartCoroutine(DoLogin(string.Format("https://sdk-login.example/kpsg.php?action=getleyologin&sid="+Uri.EscapeDataString(data))));
						Destroy(m_Flower_Effect);
					}
					else if(m_bCreate)
					{
						m_bCreate = false;
					}
				}   			
			}else {  
				log("登陆失败："+data);
			} 
			break;
		case LOGINOUTCALLBACK:
			if (code==0) {  
				log("注销成功:"+data);
				// A successful logout removes the toolbar and quits the application.
				LeGamePaySdk.destoryToolBar();
				Application.Quit();
			}else {  
				log("注销失败："+data);
			} 
			break;
		case PAYCALLBACK:
			if (code==0) {  
				// The payment, user-centre and recommendation results are only logged.
				log("支付成功:"+data);
			}else {  
				log("支付失败："+data);
			} 
			break;
		case FASTPAYCALLBACK:
			if (code==0) {  
				log("快速支付成功:"+data);
			}else {  
				log("快速支付失败："+data);
			} 
			break;
		case OPENUSERCENTERCALLBACK:
			if (code==0) {  
				log("打开用户中心成功:"+data);
			}else {  
				log("打开用户中心失败："+data);
			} 
			break;
		case ENTERGAMERECOMMENDCALLBACK:
			if (code==0) {  
				log("打开精品推荐成功:"+data);
			}else {  
				log("打开精品推荐失败："+data);
			} 
			break;
		case ANONYMOUSLOGINCALLBACK:
			if (code==0) {  
				log("匿名登陆成功:"+data);
				
				// Same handling as a normal login, except that getSid and createToolBar are not
				// called and the create mode is ignored.
				if(m_LoginType == LoginType.LT_Account) 
				{
					GUI.depth = -1;
					GUI.enabled=true;
					if(m_bLogin)
					{
						PlayerPrefs.SetString("UserName", data);
						PlayerPrefs.SetString("Password", "1");
						StartCoroutine(DoLogin(string.Format("https://sdk-login.example/kpsg.php?action=getleyologin&sid="+Uri.EscapeDataString(data))));
						Destroy(m_Flower_Effect);
					}
				}  
			}else {  
				log("匿名登陆失败："+data);
			} 
			break;
		case MESSAGEBOXTEXTCALLBACK:
			// Acts only when data equals the literal "123". Code 0 starts a normal login, and any
			// other code starts an anonymous one.
			if(data.Equals("123")) 
			{
				if (code==0) {  
					LeGamePaySdk.login();
				}else {  
					LeGamePaySdk.anonymousLogin();
				}
			} 
			break;
		}
	}
	
	
	public void log(string data)
	{
		// print sends the text to the Unity console log.
		print(data);
	}
}
