using UnityEngine;
using myth;

public class DrawCardUI : CommonUI
{
	public GameObject ParentWnd;

	private CardDrawActivitiesProto m_Activities;
	private bool m_bNewGuide = false;

	public void Init(CardDrawActivitiesProto info, bool bNewGuide)
	{
		m_Activities = info;
		m_bNewGuide = bNewGuide;
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
	}
}
