/*
 * Drives login, reconnect, the slow-answer watch and quitting through GameHost, from a fresh Reset
 * each time. Each test logs in or boots, acts through Globals or by sending button messages, then
 * steps frames or waits with RunUntil until the UI or Globals.ServerIsConnect reaches the expected
 * value. ServerIsConnect reads 2 after a finished login, 0 once Drop has closed the line and -1
 * after a refused reconnect. Drop and Popup are shared helpers, and most tests finish by requiring
 * Player.Errors to be empty.
 */
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LoginTests
{
	[Fact]
	public void AccountLoginReachesTheMainUi()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		PlayerPropertyMain pm = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro;
		Assert.Equal(2, globals.ServerIsConnect);
		Assert.NotNull(globals.GUIListener.mainPageUI);
		Assert.False(globals.GUIListener.loginUI.gameObject.active);
		Assert.True(globals.GUIListener.reconnectUI == null);
		Assert.Equal(10001, pm.m_id);
		// The client's gold must equal the balance held by the server's test1 account, so the
		// login answer carries that balance.
		Assert.Equal(GameHost.Server.Find("test1").gold, pm.m_gold);
		Assert.Equal("127.0.0.1", pm.m_ReconnectInfo.m_ServerIp);
		// The reconnect target is the host's socket port;
		// ReconnectGivesUpAfterFiveFailuresAndShowsTheLogin rewrites this field to send retries to
		// a dead port.
		Assert.Equal(GameHost.SocketPort, pm.m_ReconnectInfo.m_Port);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void WrongPasswordShowsTheTipOfString132()
	{
		GameHost.Reset();
		Globals globals = GameHost.Boot();
		globals.Login("test1", "wrong");
		// The connecting window is already up right after Login, before the refusal comes back.
		Assert.True(globals.GUIListener.reconnectUI.ConnectingWnd.active);
		string tip = globals.LangManager.GetString(132);
		// Popup returns the text of the first popup label, so the wait ends once the tip for
		// string 132 is the first one shown.
		Assert.True(GameHost.RunUntil(delegate { return Popup(globals) == tip; }));
		// Three more frames let the reconnect UI close before the checks below.
		GameHost.Step(3);
		Assert.Equal("Wrong user name or password", tip);
		Assert.True(globals.GUIListener.reconnectUI == null);
		Assert.NotEqual(2, globals.ServerIsConnect);
		Assert.True(globals.GUIListener.loginUI.gameObject.active);
	}

	[Fact]
	public void DroppedLineReconnectsWithTheSessionThenWithTheSavedAccount()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		ReconnectInfo info = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_ReconnectInfo;
		// The session ID is kept so the later asserts can tell a session reconnect (same ID) from
		// a fresh login (new ID).
		string session = info.m_SessionID;

		ReconnectUI ui = Drop(globals);
		Assert.True(ui.DisconnectWnd.active);
		// SendMessage calls the handler by its name, as the button itself would.
		ui.gameObject.SendMessage("OnReconnectBtnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.reconnectUI == null; }));
		// The ID is unchanged, so this reconnect reused the session instead of logging in again.
		Assert.Equal(session, info.m_SessionID);

		// an expired session: the account saved in PlayerPrefs logs in again through pc.ashx
		info.m_ExpireTime = 0;
		// With the expire time at 0 the session no longer counts, and these saved credentials are
		// what the reconnect logs in with.
		PlayerPrefs.SetString("UserName", "test1");
		PlayerPrefs.SetString("Password", "123456");
		Drop(globals).gameObject.SendMessage("OnReconnectBtnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.reconnectUI == null; }));
		// A new session ID shows that a full login took place.
		Assert.NotEqual(session, info.m_SessionID);
		Assert.False(globals.GUIListener.loginUI.gameObject.active);

		// a session the server doesn't know is refused: the disconnect window stays, and the next try logs in with the saved account
		info.m_SessionID = "unknown";
		Drop(globals).gameObject.SendMessage("OnReconnectBtnClick", null);
		// A refused session leaves ServerIsConnect at -1.
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == -1; }));
		// Four frames for the disconnect window to come back after the refusal.
		GameHost.Step(4);
		Assert.False(globals.GUIListener.reconnectUI == null);
		Assert.True(globals.GUIListener.reconnectUI.DisconnectWnd.active);
		globals.GUIListener.reconnectUI.gameObject.SendMessage("OnReconnectBtnClick", null);
		Assert.True(GameHost.RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.reconnectUI == null; }));
		// The second try replaced the unknown ID, so it logged in with the saved account.
		Assert.NotEqual("unknown", info.m_SessionID);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void ReconnectGivesUpAfterFiveFailuresAndShowsTheLogin()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		ReconnectInfo info = globals.PlayerManager.GetMainPlayer().m_property.m_mainPro.m_ReconnectInfo;
		// Binding port 0 lets the OS pick a free port; once the listener stops, nothing listens
		// there and every reconnect attempt fails to connect.
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		info.m_Port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();

		ReconnectUI ui = Drop(globals);
		// Five failed attempts each leave the disconnect window up and the login hidden.
		for (int i = 1; i <= 5; i++)
		{
			ui.gameObject.SendMessage("OnReconnectBtnClick", null);
			GameHost.Step(1);
			Assert.True(ui.DisconnectWnd.active);
			Assert.False(globals.GUIListener.loginUI.gameObject.active);
		}
		// The sixth click gives up: after five frames the reconnect UI is gone and the login
		// screen is shown.
		ui.gameObject.SendMessage("OnReconnectBtnClick", null);
		GameHost.Step(5);
		Assert.True(globals.GUIListener.reconnectUI == null);
		Assert.True(globals.GUIListener.loginUI.gameObject.active);
		Assert.NotEqual(2, globals.ServerIsConnect);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void SlowAnswerShowsWeakSignalThenDisconnects()
	{
		GameHost.Reset();
		Globals globals = GameHost.LoginAs("test1", "123456");
		// WaitFromServer starts a wait and returns true; a second call while that wait runs
		// returns false.
		Assert.True(globals.WaitFromServer());
		Assert.False(globals.WaitFromServer());
		// Nothing shows in the first 30 frames of the wait.
		GameHost.Step(30);
		Assert.True(globals.GUIListener.reconnectUI == null);
		// By 42 frames into the wait the weak-signal window is up.
		GameHost.Step(12);
		Assert.True(globals.GUIListener.reconnectUI.SignalWeakWnd.active);

		// any answer of the server ends the wait and closes the tip
		NetSender.Instance.SendMailGetInfo(1);
		// The mail request's answer clears m_bWaitFromServer and the reconnect UI closes.
		Assert.True(GameHost.RunUntil(delegate { return !globals.m_bWaitFromServer && globals.GUIListener.reconnectUI == null; }));

		Assert.True(globals.WaitFromServer());
		// With no answer, after 245 more frames the client gives up: the socket is closed,
		// ServerIsConnect is 0, the wait flag is cleared and the disconnect window shows.
		GameHost.Step(245);
		Assert.True(globals.GUIListener.reconnectUI.DisconnectWnd.active);
		Assert.False(NetSender.Instance.IsConnected);
		Assert.Equal(0, globals.ServerIsConnect);
		Assert.False(globals.m_bWaitFromServer);
		Assert.Empty(Player.Errors);
	}

	[Fact]
	public void QuitGameAsksThenQuitsOnConfirm()
	{
		GameHost.Reset();
		Globals globals = GameHost.Boot();
		// QuitGame only opens the confirm tip; QuitRequested stays false until the confirm button
		// is pressed.
		globals.QuitGame();
		TipsUI tips = globals.GUIListener.tipsUI;
		Assert.Equal("Quit the game?", tips.DescLabel.text);
		Assert.False(Player.QuitRequested);
		tips.gameObject.SendMessage("OnConfirmBtnClick", null);
		Assert.True(Player.QuitRequested);
		// One frame for the tip to close after confirming.
		GameHost.Step(1);
		Assert.True(globals.GUIListener.tipsUI == null);
	}

	// The line drops under the game: NetManager sees it and Globals shows the disconnect window.
	static ReconnectUI Drop(Globals globals)
	{
		// The socket is closed behind the game's back; two frames let the drop be noticed, and the
		// caller gets the reconnect UI that was just shown.
		NetSender.Instance.Close();
		GameHost.Step(2);
		Assert.Equal(0, globals.ServerIsConnect);
		return globals.GUIListener.reconnectUI;
	}

	static string Popup(Globals globals)
	{
		// The loop returns on its first pass, so only the first label under PopupNumberManager
		// counts; null when no popup is showing.
		foreach (UILabel label in globals.PopupNumberManager.GetComponentsInChildren<UILabel>())
		{
			return label.text;
		}
		return null;
	}
}
