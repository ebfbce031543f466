using UnityEngine;
using myth;

public class AddConcernUI : CommonUI
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public GameObject IconSlot;

	public delegate void OnAddConcernUIShow(bool bShow);
	public OnAddConcernUIShow m_OnAddConcernUIShow;

	/// <summary>
	/// Asks whether to follow the helper of the last battle.
	/// </summary>
	public void Init(BriefPlayersInfo info)
	{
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

	public void OnCloseBtnClick()
	{
		if(m_OnAddConcernUIShow != null)
		{
			m_OnAddConcernUIShow(false);
		}
	}
}
