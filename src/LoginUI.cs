using UnityEngine;
using Proto3;
using Defines;

public class Data_LoginResult
{
	public int status = -1;
	public LoginResult_data data;
	public string error;
}

public class LoginResult_data{
	public string sessionid;
	public string serverIp;
	public int serverPort;
			public string serverStatus;
			public string chargeUrl;
			public string kefuUrl;
			public string gameHomepage;
			public string gameCdn;

}
