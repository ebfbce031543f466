using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Boots the game as the start does (example's StartScene), against the server stand-in on 127.0.0.1.
public static class GameHost
{
	public static GameState Server;
	public static int HttpPort;
	public static int SocketPort;

	public static void StartServer()
	{
		if (Server != null)
		{
			return;
		}
		HttpPort = FreePort();
		SocketPort = FreePort();
		Server = new GameState(Path.Combine(AppContext.BaseDirectory, "accounts.json"));
		new SocketServer(Server, SocketPort).Start();
		LoginServer login = new LoginServer(Server, HttpPort, SocketPort);
		string certificate = Path.Combine(Path.GetTempPath(), "game-tests-server.pem");
		login.WriteCertificate(certificate);
		login.Start();
		Environment.SetEnvironmentVariable("SSL_CERT_FILE", certificate);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + HttpPort);
		Environment.SetEnvironmentVariable("https_proxy", "http://127.0.0.1:" + HttpPort);
		Environment.SetEnvironmentVariable("no_proxy", "127.0.0.1");
	}

	// A clean engine with fresh player prefs.
	public static void Reset()
	{
		StartServer();
		NetSender.Instance.Close();
		Player.Reset();
		Player.SetPersistentDataPath(Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N")));
	}

	// Loads the loader scene, which loads the start scene; returns once Globals has booted.
	public static Globals Boot()
	{
		StartScene.Register("127.0.0.1", HttpPort.ToString());
		Player.LoadScene("loader");
		RunUntil(delegate { return Globals.Instance != null && GameObject.Find("Globals") != null; });
		Step(2);
		return Globals.Instance;
	}

	// Logs in with an account of the server stand-in the way Globals.Login does.
	public static Globals LoginAs(string uid, string password)
	{
		Globals globals = Boot();
		globals.Login(uid, password);
		RunUntil(delegate { return globals.ServerIsConnect == 2 && globals.GUIListener.mainPageUI != null; });
		Step(5);
		return globals;
	}

	public static void Step(int frames, float deltaTime = 0.05f)
	{
		for (int i = 0; i < frames; i++)
		{
			Player.Step(deltaTime);
		}
	}

	// Runs frames (and lets the network answer) until the condition holds or the time runs out.
	public static bool RunUntil(Func<bool> condition, float seconds = 10f)
	{
		DateTime end = DateTime.UtcNow.AddSeconds(seconds);
		while (DateTime.UtcNow < end)
		{
			if (condition())
			{
				return true;
			}
			Player.Step(0.05f);
			Thread.Sleep(5);
		}
		return condition();
	}

	// An object of the start scene or a screen, found by name whether active or not.
	public static GameObject Named(string name)
	{
		foreach (GameObject go in Player.AllObjects())
		{
			if (go.name == name)
			{
				return go;
			}
		}
		return null;
	}

	public static int FreePort()
	{
		TcpListener l = new TcpListener(IPAddress.Loopback, 0);
		l.Start();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop();
		return port;
	}
}
