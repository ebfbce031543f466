/*
 * Fills a detail panel for one player: name, level, leader card level and the leader card's head
 * icon.
 */
using UnityEngine;
using myth;

public class FriendDetailUI : CommonUI
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel CardLevelLabel;
	public GameObject IconSlot;

	public void Init(BriefPlayersInfo info)
	{
		NameLabel.text = info.name;
		LevelLabel.text = "Lv" + info.level;
		CardLevelLabel.text = "Lv" + info.leaderCardLevel;
		CardData cd = Globals.Instance.CardManager.GetCardData((int)info.leaderCardID);
		// Missing card data or a missing icon leaves the icon slot as it is.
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
}
