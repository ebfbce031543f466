using UnityEngine;

// Child of Globals: on the main thread, hands every frame NetSender received to NetReceiver, and
// tells Globals when the connection drops.
public class NetManager : MonoBehaviour
{
	private const int MAX_FRAMES_PER_UPDATE = 64;
	private bool m_bWasConnected = false;

	public static string GetUnityUrlPrefix()
	{
		Globals globals = Globals.Instance;
		if (globals == null)
		{
			return "file://" + Application.dataPath + "/";
		}
		return "https://" + globals.sHost + ":" + globals.sPort + "/";
	}

	void Update()
	{
		NetSender sender = NetSender.Instance;
		int id = 0;
		byte[] body = null;
		int count = 0;
		while (count < MAX_FRAMES_PER_UPDATE && sender.TryReceive(out id, out body))
		{
			count++;
			NetReceiver.Instance.Receive(id, body);
		}

		bool bConnected = sender.IsConnected;
		if (m_bWasConnected && !bConnected && Globals.Instance != null)
		{
			Globals.Instance.ServerDisconnect();
		}
		m_bWasConnected = bConnected;
	}
}
