using UnityEngine;
using myth;

public class AddConcernUI : CommonUI
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public GameObject IconSlot;

	public delegate void OnAddConcernUIShow(bool bShow);
	public OnAddConcernUIShow m_OnAddConcernUIShow;

	private BriefPlayersInfo m_Info;

	/// <summary>
	/// Asks whether to follow the helper of the last battle, or a player of the social screen's add list.
	/// </summary>
	public void Init(BriefPlayersInfo info)
	{
		m_Info = info;
		NameLabel.text = info.name;
		LevelLabel.text = "Lv" + info.level;
		CardData cd = Globals.Instance.CardManager.GetCardData((int)info.leaderCardID);
		if(cd != null)
		{
			GameObject go = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			if(go != null)
			{
				go.transform.parent = IconSlot.transform;
				go.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			}
		}
	}

	// The server's answer closes the question.
	public void OnConcernBtnClick()
	{
		NetSender.Instance.SendConcernCmd(m_Info.id);
	}

	// After a battle the battle's end goes on; from the social screen its add list comes back.
	public void OnCloseBtnClick()
	{
		if(m_OnAddConcernUIShow != null)
		{
			m_OnAddConcernUIShow(false);
		}
		else
		{
			Globals.Instance.GUIListener.OnSocialUIShow(false);
		}
	}
}
