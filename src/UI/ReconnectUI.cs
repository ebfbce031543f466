/*
 * ShowWnd keeps exactly one of the connecting, disconnected and weak signal windows active; the
 * reconnect button shows the connecting window before asking Globals to check the server.
 */
using UnityEngine;

public class ReconnectUI : MonoBehaviour
{
	public GameObject ConnectingWnd;
	public GameObject DisconnectWnd;
	public GameObject SignalWeakWnd;

	private void ShowWnd(GameObject wnd)
	{
		ConnectingWnd.SetActiveRecursively(wnd == ConnectingWnd);
		DisconnectWnd.SetActiveRecursively(wnd == DisconnectWnd);
		SignalWeakWnd.SetActiveRecursively(wnd == SignalWeakWnd);
	}

	public void Init()
	{
		ShowWnd(ConnectingWnd);
	}

	public void ServerDisconnect()
	{
		ShowWnd(DisconnectWnd);
	}

	public void ShowSignalWeakTip()
	{
		ShowWnd(SignalWeakWnd);
	}

	public void OnReconnectBtnClick()
	{
		ShowWnd(ConnectingWnd);
		Globals.Instance.CheckServerConnect();
	}
}
