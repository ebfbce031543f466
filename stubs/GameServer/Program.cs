// Stand-in for the game's login web server and socket server: dotnet run --project stubs/GameServer -- [http-port] [socket-port]
using System;
using System.IO;
using System.Threading;

public class Program
{
	public static void Main(string[] args)
	{
		int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8083;
		int socketPort = args.Length > 1 ? int.Parse(args[1]) : 8084;
		GameState state = new GameState(Path.Combine(AppContext.BaseDirectory, "accounts.json"));
		new SocketServer(state, socketPort).Start();
		LoginServer login = new LoginServer(state, httpPort, socketPort);
		string certificate = Path.Combine(Path.GetTempPath(), "game-server-" + httpPort + ".pem");
		login.KeepCertificate(Path.ChangeExtension(certificate, ".pfx"));
		login.WriteCertificate(certificate);
		login.Start();
		Console.WriteLine("GameServer ready: https://127.0.0.1:" + httpPort + "/ (certificate " + certificate + ") socket 127.0.0.1:" + socketPort);
		Thread.Sleep(Timeout.Infinite);
	}
}
