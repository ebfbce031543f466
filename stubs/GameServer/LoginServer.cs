// Stand-in for the game's login web server (pc.ashx, session/get, the SDK check URLs), over HTTPS with a certificate of its own.
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Web;

public class LoginServer
{
	private HttpListener m_Listener = new HttpListener();
	private TcpListener m_Front;
	private int m_InnerPort;
	private static X509Certificate2 s_Certificate = CreateCertificate();
	private GameState m_State;
	private int m_SocketPort;

	public LoginServer(GameState state, int httpPort, int socketPort)
	{
		m_State = state;
		m_SocketPort = socketPort;
		m_Front = new TcpListener(IPAddress.Loopback, httpPort);
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		m_InnerPort = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		// Proxy requests carry absolute URIs of other hosts, which only a wildcard prefix accepts;
		// Serve answers loopback callers only.
		m_Listener.Prefixes.Add("http://*:" + m_InnerPort + "/");
	}

	// A new certificate for this machine and the fixed host names.
	private static X509Certificate2 CreateCertificate()
	{
		using(RSA rsa = RSA.Create(2048))
		{
			CertificateRequest request = new CertificateRequest("CN=game server stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
			SubjectAlternativeNameBuilder names = new SubjectAlternativeNameBuilder();
			names.AddIpAddress(IPAddress.Loopback);
			names.AddDnsName("localhost");
			names.AddDnsName("game-server.example");
			names.AddDnsName("sdk-login.example");
			request.CertificateExtensions.Add(names.Build());
			return request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(1));
		}
	}

	// Serves the certificate and key an earlier start kept in this file, so a running game still trusts the server
	// after a restart; with no such file, keeps this process's certificate and key there.
	public void KeepCertificate(string path)
	{
		if(File.Exists(path))
			s_Certificate = X509CertificateLoader.LoadPkcs12FromFile(path, null);
		else
			File.WriteAllBytes(path, s_Certificate.Export(X509ContentType.Pfx));
	}

	// The game trusts this certificate when SSL_CERT_FILE names the file.
	public void WriteCertificate(string path)
	{
		File.WriteAllText(path, s_Certificate.ExportCertificatePem());
	}

	public void Start()
	{
		m_Listener.Start();
		m_Front.Start();
		Thread t = new Thread(Loop);
		t.IsBackground = true;
		t.Start();
		Thread front = new Thread(FrontLoop);
		front.IsBackground = true;
		front.Start();
	}

	private void FrontLoop()
	{
		while(true)
		{
			TcpClient client = m_Front.AcceptTcpClient();
			ThreadPool.QueueUserWorkItem(Front, client);
		}
	}

	// A TLS hello is answered over TLS, and a CONNECT (https_proxy, for the fixed host names) opens TLS on the same line;
	// both reach the listener on the inner port. Plain HTTP is refused, as on an HTTPS port.
	private void Front(object state)
	{
		using(TcpClient client = (TcpClient)state)
		using(TcpClient inner = new TcpClient())
		{
			try
			{
				Stream outer = client.GetStream();
				byte[] head = new byte[8];
				int n = client.Client.Receive(head, SocketFlags.Peek);
				if(head[0] != 0x16)
				{
					if(Encoding.ASCII.GetString(head, 0, n) != "CONNECT ")
					{
						byte[] refused = Encoding.ASCII.GetBytes("HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\nConnection: close\r\n\r\n");
						outer.Write(refused, 0, refused.Length);
						return;
					}
					int matched = 0;
					while(matched < 4)
					{
						int b = outer.ReadByte();
						if(b < 0)
							return;
						matched = b == "\r\n\r\n"[matched] ? matched + 1 : (b == '\r' ? 1 : 0);
					}
					byte[] established = Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n");
					outer.Write(established, 0, established.Length);
				}
				SslStream tls = new SslStream(outer);
				tls.AuthenticateAsServer(s_Certificate);
				inner.Connect(IPAddress.Loopback, m_InnerPort);
				Task.WaitAny(tls.CopyToAsync(inner.GetStream()), inner.GetStream().CopyToAsync(tls));
			}
			catch(Exception e)
			{
				Console.WriteLine("web: " + e.Message);
			}
		}
	}

	private void Loop()
	{
		while(m_Listener.IsListening)
		{
			HttpListenerContext ctx = m_Listener.GetContext();
			ThreadPool.QueueUserWorkItem(Serve, ctx);
		}
	}

	private void Serve(object state)
	{
		HttpListenerContext ctx = (HttpListenerContext)state;
		string answer = null;
		if(!IPAddress.IsLoopback(ctx.Request.RemoteEndPoint.Address))
		{
			ctx.Response.StatusCode = 403;
			ctx.Response.Close();
			return;
		}
		try
		{
			answer = Route(ctx.Request);
		}
		catch(Exception e)
		{
			Console.WriteLine("web: " + e.Message);
		}
		if(answer == null)
		{
			ctx.Response.StatusCode = 404;
			answer = "not found";
		}
		byte[] bytes = Encoding.UTF8.GetBytes(answer);
		ctx.Response.ContentType = answer.StartsWith("{") ? "application/json" : "text/plain";
		ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
		ctx.Response.Close();
	}

	private string Route(HttpListenerRequest req)
	{
		string path = req.Url.AbsolutePath;
		string query = req.Url.Query.TrimStart('?');
		NameValueCollection form = ReadForm(req);
		Console.WriteLine("web: " + req.HttpMethod + " " + path + (query.Length > 0 ? "?" + query : string.Empty));
		if(path == "/pc.ashx")
			return Login(form["uid"], form["password"], true);
		if(path == "/session/get")
			return Login(form["passport"], null, false);
		if(path == "/kpsg.php" && query.StartsWith("action=get1sdklogin"))
			return query.Length > "action=get1sdklogin".Length ? "SUCCESS" : "FAIL";
		if(path == "/kpsg.php" && query.StartsWith("action=getleyologin"))
			return Login(HttpUtility.ParseQueryString(query)["sid"], null, false);
		return null;
	}

	private NameValueCollection ReadForm(HttpListenerRequest req)
	{
		string body = string.Empty;
		if(req.HasEntityBody)
		{
			using(StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
				body = r.ReadToEnd();
		}
		return HttpUtility.ParseQueryString(body);
	}

	// checkPassword false: the platform SDK has already checked the player, the passport names the account.
	private string Login(string uid, string password, bool checkPassword)
	{
		Account a = null;
		lock(m_State.Lock)
		{
			if(uid != null)
				a = m_State.Find(uid);
		}
		if(a == null || (checkPassword && (string.IsNullOrEmpty(password) || a.password != password)))
			return "{\"result\":-1}";
		long expire;
		string sessionId = m_State.Issue(a.uid, out expire);
		return "{\"result\":0,\"serverip\":\"127.0.0.1\",\"serverport\":" + m_SocketPort + ",\"sessionid\":\"" + sessionId + "\",\"expiretime\":" + expire + "}";
	}
}
