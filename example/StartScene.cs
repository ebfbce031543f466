/*
 * Builds the loader and start scenes in code and registers them with the player under the names
 * "loader" and "start". Register must run before any scene loads, because it stores the host and
 * port that BuildStart writes into Globals and into the login screen's url. The loader scene holds
 * only the LoadGame object; when that object disappears, the command loop knows the start scene is
 * up. The start scene creates the camera, the Globals object with its manager children, the login
 * screen with its button wiring, and further named objects with their components.
 */
using UnityEngine;

// The scenes the Unity player would load: the loader scene and the start scene with the objects the code finds by name
// or gets from the Inspector, its settings pointing at the server given on the command line.
public static class StartScene
{
	static string s_Host = "127.0.0.1";
	static string s_Port = "8083";

	public static void Register(string host, string port)
	{
		s_Host = host;
		s_Port = port;
		// Every run reports the Android platform.
		Player.SetPlatform(RuntimePlatform.Android);
		// Builders are stored by scene name and called when that scene loads.
		Player.RegisterScene("loader", BuildLoader);
		Player.RegisterScene("start", BuildStart);
	}

	static void BuildLoader()
	{
		LoadGame loader = new GameObject("LoadGame").AddComponent<LoadGame>();
		// The loading sprite is a child of LoadGame, so it goes away when LoadGame does.
		loader.loadingImg = Child(loader.gameObject, "LoadingImg").AddComponent<UISprite>();
		loader.loadingImg.spriteName = "loading";
	}

	static void BuildStart()
	{
		GameObject camera = new GameObject("Camera");
		camera.tag = "MainCamera";
		camera.AddComponent<Camera>().orthographic = true;
		camera.AddComponent<CameraScroll>();
		new GameObject("Anchor");
		GameObject background = new GameObject("MainBackground");

		GameObject globalsObject = new GameObject("Globals");
		Globals globals = globalsObject.AddComponent<Globals>();
		globals.sHost = s_Host;
		globals.sPort = s_Port;
		Child(globalsObject, "PlayerManager").AddComponent<PlayerManager>();
		Child(globalsObject, "NetManager").AddComponent<NetManager>();
		GUIListener listener = Child(globalsObject, "GUIListener").AddComponent<GUIListener>();
		Child(globalsObject, "BundleManager").AddComponent<BundleManager>();
		Child(globalsObject, "BattleManager").AddComponent<BattleManager>();
		Child(globalsObject, "PopupNumberManager").AddComponent<PopupNumberManager>();
		Child(globalsObject, "SoundManager").AddComponent<SoundManager>();
		Child(globalsObject, "SkillDataManager").AddComponent<SkillDataManager>();
		Child(globalsObject, "ShowFPS").AddComponent<ShowFPS>();
		Child(globalsObject, "ShareManager").AddComponent<ShareManager>();
		Child(globalsObject, "DataAnalysisManager").AddComponent<DataAnalysisManager>();
		Child(globalsObject, "PaymentManager").AddComponent<PaymentManager>();
		Child(globalsObject, "GUI Camera").AddComponent<Camera>().orthographic = true;

		GameObject loginObject = new GameObject("LoginUI");
		LoginUI login = loginObject.AddComponent<LoginUI>();
		// Joined as host:port; for example, host h and port 9000 give "h:9000".
		login.url = s_Host + ":" + s_Port;
		// Clicking EnterGameBtn sends OnClick, and this component turns that into
		// OnEnterGameBtnClick on the login object.
		UIButtonMessage enter = Child(loginObject, "EnterGameBtn").AddComponent<UIButtonMessage>();
		enter.target = loginObject;
		enter.functionName = "OnEnterGameBtnClick";
		Child(loginObject, "UI_Login_Particle");
		login.TipWindow = Child(loginObject, "TipWindow");
		// Starts inactive, so Find cannot reach it by name until the code activates it.
		login.TipWindow.SetActive(false);
		login.LoginButtons = Child(loginObject, "LoginButtons");
		// The listener is handed the login screen and background directly instead of finding them
		// by name.
		listener.loginUI = login;
		listener.MainBackground = background;

		new GameObject("Worlds").AddComponent<Worlds>();
		new GameObject("YJSDKManager").AddComponent<YJSDKManager>();
		new GameObject("QiHooSDK").AddComponent<QiHooSDKManager>().loginUI = login;
		new GameObject("HeGameListener").AddComponent<CmBillingManager>();
		new GameObject("LJSDK").AddComponent<LJSDK>();
		new GameObject("LeGamePaySdkCallBack").AddComponent<LeGamePaySdkCallBack>();
		new GameObject("YDMM").AddComponent<YDMM>();
		GameObject demo = new GameObject("DemoMM");
		// The result text is a GUIText on the same object.
		demo.AddComponent<DemoMM>().Result = demo.AddComponent<GUIText>();
		new GameObject("iPayListener").AddComponent<iPayListener>();
		new GameObject("LandingPage_PP").AddComponent<LandingPage_PP>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		// Parenting keeps each child under its owner, so Show prints it indented beneath the
		// owner.
		go.transform.parent = parent.transform;
		return go;
	}
}
