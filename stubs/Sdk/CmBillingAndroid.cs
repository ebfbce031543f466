// Stand-in for the China Mobile game-billing Android bridge (CmBillingAndroid): logins come from the device side; every billing is answered unpaid.
using UnityEngine;

public class CmBillingAndroid
{
	private static CmBillingAndroid instance;

	public static CmBillingAndroid Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CmBillingAndroid();
			}
			return instance;
		}
	}

	public void InitializeApp(string objectName, string methodName)
	{
		Debug.Log("cmbilling: initializeApp " + objectName + "." + methodName);
	}

	// the platform's sound setting, which is on by default
	public bool IsMusicEnabled()
	{
		return true;
	}

	// a billing point is activated only once paid, and nothing is paid here
	public bool GetActivateFlag(string index)
	{
		Debug.Log("cmbilling: getActivateFlag " + index);
		return false;
	}

	// answers "<index>|2": billing failed
	public void DoBilling(bool useSms, bool isRepeated, string index, string orderNum, string objectName, string methodName)
	{
		Debug.Log("cmbilling: doBilling " + index + " order " + orderNum);
		GameObject receiver = GameObject.Find(objectName);
		if (receiver != null)
		{
			receiver.SendMessage(methodName, index + "|2");
		}
	}
}
