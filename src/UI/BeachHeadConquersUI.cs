using UnityEngine;

public class BeachHeadConquersUI : CommonUI
{
	public GameObject ParentWnd;

	public void Init()
	{
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
	}
}
