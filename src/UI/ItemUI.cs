using UnityEngine;

public class ItemUI : CommonUI
{
	public GameObject ParentWnd;
	public ItemCrackInfoUI CrackInfoWnd;

	public void Init()
	{
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		CrackInfoWnd.gameObject.SetActiveRecursively(false);
	}
}
