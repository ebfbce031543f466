using UnityEngine;
using System.Collections.Generic;

public class AllCardHeadUI : CommonUI
{
	public GameObject HeadGrid;
	public UILabel CardNumLabel;

	/// <summary>
	/// Lays one clickable head icon per owned card into the grid.
	/// </summary>
	public void Init()
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyCard pc = player.m_property.m_CardPro;
		foreach(KeyValuePair<int, CardInfo> card in pc.m_CardList)
		{
			CardData cd = Globals.Instance.CardManager.GetCardData((int)card.Value.id);
			if(cd == null)
			{
				continue;
			}
			GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			if(icon == null)
			{
				continue;
			}
			icon.transform.parent = HeadGrid.transform;
			icon.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			CardHeadInfo head = icon.AddComponent<CardHeadInfo>();
			head.m_CardID = cd.m_CardID;
			head.m_HeadIcon = cd.m_CardIcon;
			head.m_Level = card.Value.level;
		}
		CardNumLabel.text = pc.m_CardList.Count.ToString();
		UIGrid grid = HeadGrid.GetComponent<UIGrid>();
		if(grid != null)
		{
			grid.repositionNow = true;
		}
	}

	// The card list with its sale.
	public void OnCardBagBtnClick()
	{
		Globals.Instance.GUIListener.OnCardBagUIShow(CardBagUI.BagType.BT_Jiangxin);
	}

	// The cards to level up; a card at its maximum level goes on to its transform.
	public void OnLevelupBtnClick()
	{
		Globals.Instance.GUIListener.OnSelectCardLevelupUIShow(-1, 0, SelectCardLevelupUI.SelectCardFromType.CardLevelUp);
	}
}
