/*
 * Tests the game's platform login paths by sending messages to named objects and stepping the
 * hosted game until a condition holds. The constructor sends console output into a buffer and
 * Dispose puts the real console back, so each test can check the log lines left by native calls,
 * web requests and toasts. Each test first resets and boots the host. Seed adds a server account
 * for a platform uid, so that a callback can enter the game with a known player id.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class SdkLoginTests : IDisposable
{
	/// <summary>
	/// Kept so Dispose can restore the real console; without it, later tests would keep writing
	/// into this buffer.
	/// </summary>
	readonly TextWriter m_Out = Console.Out;
	readonly StringWriter m_Log = new StringWriter();

	public SdkLoginTests()
	{
		// The synchronized wrapper lets more than one thread write to the buffer, and Log reads
		// all of it as one string.
		Console.SetOut(TextWriter.Synchronized(m_Log));
	}

	public void Dispose()
	{
		Console.SetOut(m_Out);
	}

	[Fact]
	public void EnterGameThroughTheYiJieSdkReachesTheMainUi()
	{
		Globals globals = Boot();
		GameObject enter = GameHost.Named("EnterGameBtn");
		enter.SendMessage("OnClick", null);
		// The click only starts the native login. Nothing reaches the server until a callback such
		// as OnLoginSucceed arrives.
		Assert.Contains("android: currentActivity.doSDKLogin", Log());

		// the native side answers; without a token the game server's check fails
		GameObject sdk = GameHost.Named("YJSDKManager");
		// The answer has the form "{uid}|{token}", and here the token part is empty.
		sdk.SendMessage("OnLoginSucceed", "{1001}|{}");
		Assert.True(GameHost.RunUntil(delegate { return Log().Contains("ShowToast(登录验证失败！)"); }));
		// 2 is the connection state that the successful entry below waits for, so this login must
		// stay short of it.
		Assert.NotEqual(2, globals.ServerIsConnect);

		// a checked player without a game account: tip 132 and the button comes back
		sdk.SendMessage("OnLoginSucceed", "{999}|{tok}");
		Assert.True(GameHost.RunUntil(delegate { return Popup(globals) != null; }));
		GameHost.Step(2);
		Assert.Equal(globals.LangManager.GetString(132), Popup(globals));
		Assert.True(enter.active);

		// the login server answers but its game server is down: the button and the effect come back
		LoginUI login = globals.GUIListener.loginUI;
		string url = login.url;
		int port = GameHost.FreePort();
		// The second free port has no listener, so the login server answers but its game server
		// cannot be reached.
		new LoginServer(GameHost.Server, port, GameHost.FreePort()).Start();
		login.url = "127.0.0.1:" + port;
		sdk.SendMessage("OnLoginSucceed", "{1001}|{tok}");
		// The button first hides while the login runs and then returns when the connection fails;
		// waiting for both shows the full round trip happened.
		Assert.True(GameHost.RunUntil(delegate { return !enter.active; }));
		Assert.True(GameHost.RunUntil(delegate { return enter.active; }));
		Assert.True(GameHost.Named("UI_Login_Particle").active);
		Assert.NotEqual(2, globals.ServerIsConnect);
		// The old address is restored so the final login goes to the default server.
		login.url = url;

		sdk.SendMessage("OnLoginSucceed", "{1001}|{tok42}");
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.mainPageUI != null; }));
		// The token is appended directly after the action name, with no separator.
		Assert.Contains("web: GET /kpsg.php?action=get1sdklogintok42", Log());
		Assert.Contains("ShowToast(登录验证成功！)", Log());
		Assert.Contains("web: POST /session/get", Log());
		Assert.Equal(10003, globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_id);
		Assert.False(enter.active);
		Assert.False(globals.GUIListener.loginUI.gameObject.active);
		Assert.Empty(Player.Errors);
	}

	[Theory]
	[InlineData("QiHooSDK", "onSDKLogin", "1001", "qihoo_1001")]
	[InlineData("HeGameListener", "OnLoginResult", "yijie_1001|1", "yijie_1001000000")]
	[InlineData("LJSDK", "onLoginSuccess", "{\"username\":\"lj_77\",\"uid\":\"77\",\"channelid\":\"c\",\"productcode\":\"p\",\"token\":\"t\",\"channeluid\":\"u\",\"customparams\":\"\"}", "lj_77")]
	[InlineData("LoginUI", "OnLeGamePaySdkCallback", "{\"callbackType\":\"login\",\"code\":0,\"data\":\"le+77\"}", "le+77")]
	public void PlatformLoginCallbackEntersWithItsAccount(string listener, string method, string answer, string uid)
	{
		Globals globals = Boot();
		// The uid column is the account name each listener is expected to form from its answer.
		// Seeding it makes the expected player id known in advance.
		int id = Seed(uid);
		GameHost.Named(listener).SendMessage(method, answer);
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.mainPageUI != null; }));
		Assert.Equal(id, globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_id);
		// No window tagged "mywindows" is left open after entry.
		Assert.Null(GameObject.FindGameObjectWithTag("mywindows"));
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void OtherSdkAnswersStayOnTheLoginScreen()
	{
		Globals globals = Boot();
		Assert.Contains("LandingPage_PP.start", Log());

		GameObject le = GameHost.Named("LeGamePaySdkCallBack");
		le.SendMessage("OnLeGamePaySdkCallback", "{\"callbackType\":\"login\",\"code\":0,\"data\":\"le_1\"}");
		Assert.Contains("LeGamePaySdk.getSid", Log());
		Assert.Contains("LeGamePaySdk.createToolBar(0)", Log());
		le.SendMessage("OnLeGamePaySdkCallback", "{\"callbackType\":\"messageboxtext\",\"code\":1,\"data\":\"123\"}");
		Assert.Contains("LeGamePaySdk.anonymousLogin", Log());
		GameHost.Named("LJSDK").SendMessage("onLoginFailed", "{\"failtips\":\"no net\",\"customparams\":\"\"}");
		Assert.Contains("failtips:no net", Log());
		// the role uploads answer afterSuccess too; they go out once
		for (int i = 0; i < 4; i++)
		{
			GameHost.Named("LJSDK").SendMessage("afterSuccess", "ok");
		}
		// Splitting on n occurrences gives n + 1 parts, so Length - 1 counts the calls. Four
		// messages give three uploads.
		Assert.Equal(3, Log().Split("currentActivity.setExtData(").Length - 1);
		GameHost.Named("QiHooSDK").SendMessage("OnSDKlogout", "bye");
		Assert.Contains("[OnSDKlogout] : bye", Log());

		// a failed China Mobile login shows the tip window and quits after 5 s
		GameHost.Named("HeGameListener").SendMessage("OnLoginResult", "cm77|3");
		Assert.True(globals.GUIListener.loginUI.TipWindow.active);
		// 90 steps of 0.05 s is 4.5 s, still short of the 5 s quit delay.
		GameHost.Step(90, 0.05f);
		Assert.False(Player.QuitRequested);
		// 15 more steps bring the total to 5.25 s, which passes the delay.
		GameHost.Step(15, 0.05f);
		Assert.True(Player.QuitRequested);
		Assert.DoesNotContain("/session/get", Log());
		Assert.NotEqual(2, globals.ServerIsConnect);
		Assert.True(globals.GUIListener.loginUI.gameObject.active);
		Assert.Empty(Player.Errors);
	}

	static string Popup(Globals globals)
	{
		// Returns the first label's text, or null while the popup has no labels yet, which is the
		// condition RunUntil polls for.
		foreach (UILabel label in globals.PopupNumberManager.GetComponentsInChildren<UILabel>())
		{
			return label.text;
		}
		return null;
	}

	string Log()
	{
		return m_Log.ToString();
	}

	static Globals Boot()
	{
		GameHost.Reset();
		return GameHost.Boot();
	}

	// An account of the server stand-in for a platform's user.
	static int Seed(string uid)
	{
		// Holding the server lock keeps the count-based id and the Add consistent while the server
		// may read the list.
		lock (GameHost.Server.Lock)
		{
			Account a = GameHost.Server.Find(uid);
			if (a == null)
			{
				a = new Account();
				a.uid = uid;
				// Ids start at 20000 and grow with the list: with 3 accounts present, the new one
				// gets 20003. A uid already present keeps its id, so seeding it twice adds
				// nothing.
				a.id = 20000 + GameHost.Server.Data.accounts.Count;
				a.name = uid;
				a.level = 1;
				GameHost.Server.Data.accounts.Add(a);
			}
			return a.id;
		}
	}
}
