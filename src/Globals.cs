/*
 * Acts as the game's root singleton. It survives scene loads, collects the manager components
 * under itself, creates the plain data managers, and fits the orthographic UI camera to the
 * screen. It also runs the connection state machine. Login posts credentials over HTTPS, reads the
 * game server's address and session from the JSON reply, connects through NetSender, and stores
 * the session on the main player. m_iServerConnect and m_iLoginStep are shared between these calls
 * and the coroutines that poll them. CheckServerConnect chooses between reusing a stored session
 * and logging in afresh, and WaitFromServer with MsgFromServer times out requests that get no
 * reply.
 */
using UnityEngine;
using System.Collections;
using Proto3;
using Defines;
/**
 @file Globals.cs
	@总管理器
 */
[AddComponentMenu("M/Globals")]
public class Globals : MonoBehaviour
{
	/// <summary>
	/// OnServerReconnectFunc allows this many failed session reconnects with the retry screen
	/// shown; the next failure sends the player back to the login screen.
	/// </summary>
	const int m_ServerReconnetMaxTime = 5;
	/// <summary>
	/// Set in Awake, so Instance returns null until a Globals has woken.
	/// </summary>
	private static Globals ms_instance = null;
	private NetManager m_netManager = null;
	/// <summary>
	/// Login builds its HTTPS login URL from these two strings.
	/// </summary>
	public string sHost = "203.0.113.10";
	public string sPort = "8083";

	private PlayerManager m_playerManager = null;
	private BundleManager m_bundleManager = null;
	private BattleManager m_battleManager = null;
	private IconManager m_IconManager = null;
	private PopupNumberManager m_PopupNumberManager = null;
	private SoundManager m_SoundManager = null;
	private SkillDataManager m_SkillDataManager = null;

	private CardManager m_CardManager = null;
	private ItemManager m_ItemManager = null;
	private StageManager m_StageManager = null;
	private LevelManager m_LevelManager = null;
	private SkillManager m_SkillManager = null;
	private LangManager m_LangManager = null;
	private CardExpManager m_CardExpManager = null;
	private QuestManager m_QuestManager = null;
	private ActiveManager m_ActiveManager = null;
	private OtherDataManager m_OtherDataManager = null;
	private HelpManager m_HelpManager = null;
	private PVPManager m_PvpManager = null;


	private GUIListener m_uiManager = null;
	private ShowFPS m_ShowFPS = null;
	private ShareManager m_ShareManager = null;
	private DataAnalysisManager m_DataAnalysisManager = null;
	private PaymentManager m_PaymentManager = null;

	private int m_iServerConnect = -1;			// -1失去连接，0密码成功待连接能力，1连接成功待验证，2成功连接
	/// <summary>
	/// m_iLoginStep is also set to −1 on any failure. DoReconnectServerState stops as soon as it
	/// sees −1 or 2.
	/// </summary>
	private int m_iLoginStep = 0;			// 0等待服务器返回，1返回结果处理，2连接服务器
	public float WidthScale = 1;

	/// <summary>
	/// True while a request is waiting for a reply. WaitFromServer refuses to start a second wait
	/// while it is set.
	/// </summary>
	public bool m_bWaitFromServer = false;
	/// <summary>
	/// Counts failed session reconnects. −1 marks that the player was sent back to login, and
	/// CheckServerConnect then resets it to 0 without showing the retry screen.
	/// </summary>
	private int m_ServerReconnectCount = 0;


	private void InitNetSettings(){
	}
	
	void Awake()
	{
		InitNetSettings();
		gameObject.isStatic = true;
		DontDestroyOnLoad(gameObject);
		// Assigned before the child lookups and DoStart, which reach the managers through
		// Instance.
		ms_instance = this;
	
		Application.runInBackground = true;	
		Application.targetFrameRate = 60;	
	
		// PlayerManager has to be a direct child with that exact name; otherwise Find returns null
		// and the GetComponent call on the next line fails.
		Transform playerManager = transform.Find("PlayerManager");
		m_playerManager = playerManager.GetComponent<PlayerManager>();
		m_netManager = GetComponentInChildren<NetManager>();
		m_uiManager = GetComponentInChildren<GUIListener>();
		m_bundleManager = GetComponentInChildren<BundleManager>();
		m_battleManager = GetComponentInChildren<BattleManager>();
		m_PopupNumberManager = GetComponentInChildren<PopupNumberManager>();
		m_SoundManager = GetComponentInChildren<SoundManager>();
		m_SkillDataManager = GetComponentInChildren<SkillDataManager>();
		m_ShowFPS = GetComponentInChildren<ShowFPS>();
		m_ShareManager = GetComponentInChildren<ShareManager>();
		m_DataAnalysisManager = GetComponentInChildren<DataAnalysisManager>();
		m_PaymentManager = GetComponentInChildren<PaymentManager>();

		// Must start after m_bundleManager is assigned, because DoStart calls
		// Instance.BundleManager.
		StartCoroutine(DoStart());
		
		// Compares the screen's aspect with 640×960. A 640×960 screen gives 1. A 768×1024 screen
		// gives 737280 / 655360 = 1.125. Both take the first branch, with an orthographic size of
		// 480.
		WidthScale = Screen.width*960 / (Screen.height * 640.0f);
		
		if(WidthScale >= 1.0f){
			GameObject go = GameObject.Find("Camera");
			if(go != null){
				Camera cam = go.GetComponent<Camera>();
				if(cam != null){
					cam.orthographicSize = 480;
				}
			}
			WidthScale = 1.0f;
		}
		else if(WidthScale < 1.0f ){
			GameObject go = GameObject.Find("Camera");
			if(go != null){
				Camera cam = go.GetComponent<Camera>();
				if(cam != null){
					float scale = Screen.width / 640.0f;
					cam.orthographicSize = Screen.height / (2 * scale);
				}
			}
			WidthScale = 1.0f;
		}
		// Runs at the end of Awake, so the data managers and IconManager exist before any other
		// object's Start.
		InitData1();
	}

	// Use this for initialization
	void Start()
	{
		
	}

	void Update()
	{
		//处理手机返回键
		if(Application.platform != RuntimePlatform.IPhonePlayer )
		{
			if(Input.GetKeyDown (KeyCode.Escape)) 
			{
			}
		}
	}

	/// <summary>
	/// Portrait and FaceUp both map to Portrait, and PortraitUpsideDown maps to its own
	/// orientation. Landscape, face-down and unknown readings leave the screen orientation as it
	/// is.
	/// </summary>
	void FixedUpdate(){
		if(Input.deviceOrientation == DeviceOrientation.Portrait || Input.deviceOrientation == DeviceOrientation.FaceUp ){
			if(Screen.orientation != ScreenOrientation.Portrait){
				Screen.orientation = ScreenOrientation.Portrait;
			}
		}
		else if(Input.deviceOrientation == DeviceOrientation.PortraitUpsideDown){
			if(Screen.orientation != ScreenOrientation.PortraitUpsideDown){
				Screen.orientation = ScreenOrientation.PortraitUpsideDown;
			}
		}
	}
	
	/// <summary>
	/// The game quits only when the player confirms. The callback is set after the tip is shown, on
	/// the tipsUI instance the listener holds at that point.
	/// </summary>
	public void QuitGame(){
		Instance.GUIListener.OnTipsUIShow(TipsUI.TipType.QuitGame, null);
		Instance.GUIListener.tipsUI.m_OnConfirmClick = () => { Application.Quit(); };
	}

	IEnumerator DoStart(){
		Utility.DebugLog("Globals starting...", this);
		yield return StartCoroutine(Instance.BundleManager.DoInit0());
	}

	/// <summary>
	/// Each call replaces every data manager with a new empty one, which discards any state they
	/// held.
	/// </summary>
	public void InitData1()
	{
		m_CardManager = new CardManager();
		m_ItemManager = new ItemManager();
		m_StageManager = new StageManager();
		m_LevelManager = new LevelManager();
		m_SkillManager = new SkillManager();
		m_LangManager = new LangManager();
		m_CardExpManager = new CardExpManager();
		m_QuestManager = new QuestManager();
		m_ActiveManager = new ActiveManager();
		m_OtherDataManager = new OtherDataManager();
		m_HelpManager = new HelpManager();
		m_PvpManager = new PVPManager();

		LoadIconManager();
		LoadGUIListener();
	}
	
	public void LoadIconManager(){
		// If the loaded result is not a GameObject, the cast gives null and m_IconManager stays
		// null.
		GameObject ico = GameObject.Instantiate(Resources.Load("GUI/IconManager")) as GameObject;
		if(ico != null){
			ico.transform.parent = transform;
			ico.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			m_IconManager = ico.GetComponent<IconManager>();
		}
	}

	/// <summary>
	/// Uses the credentials saved in PlayerPrefs and does nothing if either one is empty. The
	/// socket is closed first so that Login starts a fresh connection.
	/// </summary>
	public void ReconnectServer(){
		string name = string.Empty;
		string pwd = string.Empty;

		name = PlayerPrefs.GetString("UserName", string.Empty);
		pwd = PlayerPrefs.GetString("Password", string.Empty);

		if(name == string.Empty || pwd == string.Empty){
			return;
		}
		NetSender.Instance.Close();
		Instance.Login(name, pwd);
	}

	public void ReconnectServer(ReconnectInfo info){
		StartCoroutine( DoReconnectServer(info));
	}

	/// <summary>
	/// All the work happens before the first yield, so it runs synchronously inside StartCoroutine.
	/// State 1 means connected and waiting for the session to be validated. A failed connect counts
	/// towards the retry limit.
	/// </summary>
	IEnumerator DoReconnectServer(ReconnectInfo info){
		NetSender.Instance.Close();
		if(NetSender.Instance.Connect(info.m_ServerIp, info.m_Port)){			
			m_iServerConnect = 1;
			Utility.DebugLog("Send Reconnect Session", this);
			NetSender.Instance.SendCheckSessionID(info.m_SessionID);
		}else{
			OnServerReconnectFunc();
		}
		yield return 0;
	}

	void OnServerReconnectFunc()
	{
		// With a limit of 5, failures 1 to 5 show the disconnect prompt. The sixth sets the
		// counter to −1, stops the music and restores the login UI.
		m_ServerReconnectCount++;
		if(m_ServerReconnectCount <= m_ServerReconnetMaxTime)
		{
			Instance.GUIListener.OnReconnectUIShow(true);
			Instance.GUIListener.reconnectUI.ServerDisconnect();
		}
		else
		{
			m_ServerReconnectCount = -1;
			Instance.SoundManager.StopAllMusic();
			Instance.GUIListener.OnReconnectUIShow(false);
			Instance.GUIListener.ClearCurrentUIObject();
			Instance.GUIListener.loginUI.gameObject.SetActiveRecursively(true);
			if(Instance.GUIListener.accumulateLoginUI != null)
			{
				Instance.GUIListener.accumulateLoginUI.CloseThis();
			}
		}
	}

	/// <summary>
	/// DoLogin sets m_iLoginStep to 0 before its first yield. That happens before the watcher
	/// starts, so a −1 or 2 left over from an earlier attempt cannot end the watcher at once.
	/// </summary>
	public void Login(string name, string pwd){
		string url = "https://" + sHost + ":" + sPort + "/pc.ashx";
		StartCoroutine(DoLogin(url, name, pwd));

		Instance.GUIListener.OnReconnectUIShow(true);
		Instance.GUIListener.reconnectUI.Init();
		StartCoroutine(DoReconnectServerState());
	}

	/// <summary>
	/// The form carries uid and password, and completion is checked every 0.5 seconds. A result of
	/// 0 must come with serverip, serverport, sessionid and expiretime. A result of −1 hides the
	/// retry screen and shows localized string 132 as a popup.
	/// </summary>
	IEnumerator DoLogin(string url, string name, string pwd)
	{
		WWWForm wf = new WWWForm();
		wf.AddField("uid", name);
		wf.AddField("password", pwd);
		
		WWW www = new WWW(url, wf);
	
		m_iLoginStep = 0;
		while(!www.isDone){
			Utility.DebugLog("Login...", this);
				yield return new WaitForSeconds(0.5f);
		}
		if (www.error != null)
		{
				Utility.DebugLog("Login error: " + www.error, this);
				m_iLoginStep = -1;
		}
		else{
				Utility.DebugLog("Login result received", this);
				string retData = www.text;
				m_iLoginStep = 1;

				
				Hashtable hashTable = (Hashtable)MiniJSON.JsonDecode(retData);
				int result = int.Parse(hashTable["result"].ToString());
			
				if(result == 0)
				{
						Utility.DebugLog("password right", this);
						// 0 records that the password was accepted. It stays 0 if the socket
						// connect below fails.
						m_iServerConnect = 0;
						string ip = (string) hashTable["serverip"];
						Utility.DebugLog("ip:"+ip, this);
						int port = int.Parse(hashTable["serverport"].ToString());
						Utility.DebugLog("port:"+port.ToString(), this);
						string sessionID = (string)hashTable["sessionid"];
						long expireTime = long.Parse(hashTable["expiretime"].ToString());
			
						if(NetSender.Instance.Connect(ip, port)){
								m_iLoginStep = 2;
								m_iServerConnect = 1;
								// Storing the address, session and expiry lets CheckServerConnect
								// reuse this session later instead of sending the password again.
								SetMainPlayerSessionID(ip, port, sessionID, expireTime);
								Utility.DebugLog("Send Session", this);
								NetSender.Instance.SendCheckSessionID(sessionID);
						}else{
								m_iLoginStep = -1;
						}
				}
				else if(result == -1)
				{
					Instance.GUIListener.OnReconnectUIShow(false);
					Instance.PopupNumberManager.AddElement( ElementProperty.ElePos.EP_Middle, Instance.LangManager.GetString(132));
				}
				else
				{
					m_iLoginStep = -1;
				}
		}
	}

	private void SetMainPlayerSessionID(string ip, int port, string sessionID, long expireTime )
	{
		Actor mainPlayer = Instance.PlayerManager.GetMainPlayer();
		mainPlayer.m_property.m_mainPro.SetReconnectInfo(ip, port, sessionID, expireTime);
	}

	/// <summary>
	/// Returns true only in state 2. In state 0 with an unexpired session, it reconnects with that
	/// session and returns false without the retry screen. ExpireTime is compared directly with
	/// CurTimeMillisecond, so both must use the same unit. An expired session, or state −1, leads
	/// to a full login from saved credentials.
	/// </summary>
	public bool CheckServerConnect(){

		if(m_iServerConnect == 2){
			return true;
		}else if(m_iServerConnect == 0){
			Actor mainPlayer = this.PlayerManager.GetMainPlayer();
			PlayerPropertyMain pMain = mainPlayer.m_property.m_mainPro;
			if(pMain.m_ReconnectInfo.m_ExpireTime >= pMain.CurTimeMillisecond){
				ReconnectServer(pMain.m_ReconnectInfo);
				return false;
			}
			ReconnectServer();
		}else if(m_iServerConnect == -1){
			ReconnectServer();
		}

		// −1 means the player was just sent back to login. The mark is used up here and the retry
		// screen is not shown.
		if(m_ServerReconnectCount != -1)
		{
			Instance.GUIListener.OnReconnectUIShow(true);
			Instance.GUIListener.reconnectUI.Init();
			StartCoroutine(DoReconnectServerState());
		}
		else
		{
			m_ServerReconnectCount = 0;
		}
		
		return false;
	}

	IEnumerator DoReconnectServerState(){

		// Polls once a frame, with no timeout of its own; only DoLogin moving m_iLoginStep to −1
		// or 2 ends it.
		while(true){
			if(m_iLoginStep == -1){
				Instance.GUIListener.OnReconnectUIShow(true);
				Instance.GUIListener.reconnectUI.ServerDisconnect();
				break;
			}else if(m_iLoginStep == 2){
				break;
			}
			yield return 0;
		}
	}

	public void ServerDisconnect(){
		m_bWaitFromServer = false;
		// A connection that was fully up drops to 0, so the stored session can be reused. One
		// still waiting for validation drops to −1 and goes straight into a fresh login through
		// CheckServerConnect.
		if(m_iServerConnect == 2){
			ServerIsConnect = 0;
		}else if(m_iServerConnect == 1){
			ServerIsConnect = -1;
			CheckServerConnect();
			return;
		}
		
		Instance.GUIListener.OnReconnectUIShow(true);
		Instance.GUIListener.reconnectUI.ServerDisconnect();
	}

	public void MsgFromServer(){
		// Clearing the flag ends the DoWaitFromServer loop on its next frame.
		m_bWaitFromServer = false;
		Instance.GUIListener.OnReconnectUIShow(false);
	}

	/// <summary>
	/// Returns false when a wait is already running. Only a true result starts the timeout.
	/// </summary>
	public bool WaitFromServer(){
		if(m_bWaitFromServer){
			return false;
		}
		Utility.DebugLog("WaitFromServer1:"+m_bWaitFromServer, this);
		m_bWaitFromServer = true;

		StartCoroutine(DoWaitFromServer());
		return true;
	}

	IEnumerator DoWaitFromServer(){
		float waitTime = 0;
		bool bShow = false;
		// Tied to Reconnect_ShowSignalWeak = 2: the weak-signal tip appears once at 2 seconds. At
		// 12 seconds the socket is closed and the state set to 0, so the next CheckServerConnect
		// tries the stored session.
		while(m_bWaitFromServer){
			waitTime += Time.deltaTime;
			if(waitTime >= ConstValue.Reconnect_ShowSignalWeak && !bShow ){
				Instance.GUIListener.OnReconnectUIShow(true);
				Instance.GUIListener.reconnectUI.ShowSignalWeakTip();
				bShow = true;
			}
			else if(waitTime >= 12){
				NetSender.Instance.Close();
				Instance.GUIListener.OnReconnectUIShow(true);
				Instance.GUIListener.reconnectUI.ServerDisconnect();
				m_bWaitFromServer = false;

				//由于连接问题导致断开，死活连接不上
				m_iServerConnect = 0;
				break;
			}
			yield return 0;
		}
		m_bWaitFromServer = false;
		yield return 0;
	}


	public void LoadGUIListener()
	{
	}
	
	//传入单位为秒的时间字符串
	public string FormatTime(float time){
		if(time <= 0){
			return "00:00";
		}
		string formatTime = string.Empty;
		// The hours part is left out entirely when it is zero. For example, 3725 gives "01:02:05",
		// and 59.9 gives "00:59" because the int cast drops the fraction. 360000 gives
		// "100:00:00".
		int h =  (int)time / 3600;
		if(h < 10 && h > 0){
			formatTime = "0";
			formatTime += h;
			formatTime += ":";
		}else if(h == 0){
			
		}else{
			formatTime = h.ToString();
			formatTime += ":";
		}
		float minutes =  (int)time % 3600 / 60;
		if(minutes < 10){
			formatTime +=  "0";
		}
		formatTime += minutes;
		formatTime += ":";
		int seconds =  (int)time % 60;
		if(seconds < 10){
			formatTime += "0";
		}
		formatTime += seconds;
		return formatTime;
	}

	/// <summary>
	/// Gets the format string 格式化字符串
	/// </summary>
	/// <returns>
	/// The format string.
	/// </returns>
	/// <param name='iNum'>
	/// The number.
	/// </param>
	public string GetFormatString(int iNum){
		string retStr = iNum.ToString();
		// From 10000 up to 9999999, the value shows in thousands, so 25000 gives "25k". From
		// 10000000 up, it shows in millions, so 12345678 gives "12M". Smaller and negative numbers
		// stay as plain digits, and integer division drops any remainder.
		if( iNum/10000 > 0 && iNum/10000000 <= 0 ){
			retStr = (iNum/1000).ToString()+"k";
		}else if(iNum/10000000 > 0){
			retStr = ( iNum/1000000 ).ToString() + "M";
		}
		return retStr;
	}

	/*===================================================*/
	//单例接口
	public static Globals Instance
	{
		get { return ms_instance; }
	}
	
	/// <summary>
	/// 获取各个manager属性
	/// </summary>
	public NetManager NetManager
	{
		get { return m_netManager; }
	}

	public BattleManager BattleManager
	{
		get { return m_battleManager; }
	}


	public GUIListener GUIListener
	{
		get { return m_uiManager; }
	}

	public IconManager IconManager
	{
		get { return m_IconManager; }
	}

	public BundleManager BundleManager
	{
		get { return m_bundleManager; }
	}
	
	public PlayerManager PlayerManager
	{
		get { return m_playerManager; }
	}
	
	public PopupNumberManager PopupNumberManager
	{
			get
			{
					return m_PopupNumberManager;
			}
	}
	
	public ItemManager ItemManager
	{
		get { return m_ItemManager; }
	}
	
	public CardManager CardManager
	{
		get { return m_CardManager; }
	}
	
	public StageManager StageManager
	{
		get { return m_StageManager; }
	}
	
	public LevelManager LevelManager
	{
		get { return m_LevelManager; }
	}
	
	public SkillManager SkillManager
	{
		get { return m_SkillManager; }
	}

	public LangManager LangManager
	{
		get { return m_LangManager; }
	}
	
	public CardExpManager CardExpManager
	{
		get { return m_CardExpManager; }
	}
	
	public QuestManager QuestManager
	{
			get { return m_QuestManager; }
	}
	
	public ActiveManager ActiveManager
	{
			get { return m_ActiveManager; }
	}
	
	public OtherDataManager OtherDataManager
	{
			get { return m_OtherDataManager; }
	}
	
	/// <summary>
	/// 端口的连接
	/// </summary>
	public int ServerIsConnect {
		// ServerDisconnect writes through this setter. Values follow the m_iServerConnect codes:
		// −1, 0, 1 or 2.
		set { m_iServerConnect = value;}
		get { return m_iServerConnect; }
	}

	public SoundManager SoundManager {
		get { return m_SoundManager;}
	}

	public SkillDataManager SkillDataManager{
		get {return m_SkillDataManager;}
	}
	
	public HelpManager HelpManager{
		get { return m_HelpManager;}
	}
		
	public PVPManager PVPManager{
		get { return m_PvpManager;}
	}
	
	public ShareManager ShareManager{
		get { return m_ShareManager;}
	}
	
	public DataAnalysisManager DataAnalysisManager
	{
		get { return m_DataAnalysisManager; }
	}
	
	public PaymentManager PaymentManager
	{
		get { return m_PaymentManager; }
	}
	
	
}
