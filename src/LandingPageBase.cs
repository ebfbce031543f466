/*
 * Base component for landing pages: subclasses share the login address, credentials and server
 * fields. Awake reads the login URL from the PlayerPrefs key "LoginUrl" and falls back to a
 * built-in default, so a subclass that overrides Awake must call the base version to get it.
 */
using UnityEngine;

public class LandingPageBase :MonoBehaviour
{
	protected string sLoginUrl = string.Empty;
	protected string sUserName = string.Empty;
	protected string sPassword = string.Empty;
	protected string sHost = "172.18.19.203";
	protected string sPort = "80";

	protected string serverid = "test1";
	public virtual void Awake()
	{		
		sLoginUrl = PlayerPrefs.GetString("LoginUrl","http://r1.passport.game.example:8080/login/pc");
	}
}
