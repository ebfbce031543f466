// Stand-in for the game's login web server (pc.ashx, session/get, the SDK check URLs).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Collections.Specialized;
using System.Web;

public class LoginServer
{
	private HttpListener m_Listener = new HttpListener();
	private GameState m_State;
	private int m_SocketPort;

	public LoginServer(GameState state, int httpPort, int socketPort)
	{
		m_State = state;
		m_SocketPort = socketPort;
		// Proxy requests carry absolute URIs of other hosts, which only a wildcard prefix accepts;
		// Serve answers loopback callers only.
		m_Listener.Prefixes.Add("http://*:" + httpPort + "/");
	}

	public void Start()
	{
		m_Listener.Start();
		Thread t = new Thread(Loop);
		t.IsBackground = true;
		t.Start();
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
