/*
 * Login state enum numbered 0 to 2: not logged in, guest login, normal login.
 */
using JSONClass;

public enum ND_LOGIN_STATE
{
	ND_LOGIN_STATE_NOT_LOGIN = 0,
	ND_LOGIN_STATE_GUEST_LOGIN,
	ND_LOGIN_STATE_NORMAL_LOGIN
}
