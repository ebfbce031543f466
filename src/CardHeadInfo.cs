/*
 * Opens the single-card window on click, showing the card with m_CardID at m_Level and hiding its
 * get button when bLogin is set; with no card ID it shows m_HeadIcon.
 */
using UnityEngine;

public class CardHeadInfo : MonoBehaviour
{
	public int m_CardID = -1;
	public string m_HeadIcon;
	public int m_Level = 0;
	public bool bLogin = false;

	void Start()
	{

	}

	void Update()
	{

	}

	public void OnClick()
	{
		Globals.Instance.GUIListener.OnSingleCardUIShow(true);
		SingleCardUI ui = Globals.Instance.GUIListener.singleCardUI;
		if(m_CardID != -1)
		{
			ui.Init(m_CardID, m_Level);
			if(bLogin)
			{
				ui.GetCardBtn.gameObject.SetActiveRecursively(false);
			}
		}
		else
		{
			ui.Init(m_HeadIcon);
		}
	}
}
