/*
 * Init builds one row per card except the one to level up, marking team and build cards and
 * ticking those already listed. Each row's tick updates the list and the count. OK hands the
 * instance id and the list to the card levelup screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectSacrificeUI : CommonUI
{
	public GameObject ScrollList;
	public GameObject ItemSellCardPrefab;
	public UILabel SelectNumLabel;

	private int m_InstID = -1;
	private List<int> m_CardList = new List<int>();

	/// <summary>
	/// Lists every card but the one to level up; ticked cards become its materials.
	/// </summary>
	public void Init(int instID, List<int> cardlist)
	{
		m_InstID = instID;
		// The list is copied, so ticks here leave the caller's list as it is.
		m_CardList = cardlist != null ? new List<int>(cardlist) : new List<int>();

		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		PlayerPropertyBeachHead pbh = player.m_property.m_BeachHeadPro;
		int j = 0;
		foreach(KeyValuePair<int, CardInfo> card in player.m_property.m_CardPro.m_CardList)
		{
			int cardInstID = card.Value.instId;
			CardData cd = Globals.Instance.CardManager.GetCardData((int)card.Value.id);
			if(cardInstID == instID || cd == null)
			{
				continue;
			}
			GameObject go = Instantiate(ItemSellCardPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -j * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			// j counts only built rows, so skipped cards leave no gap.
			j++;
			// The team check goes first, so a card that is both in the team and in a build shows
			// as a team card.
			int state = -1;
			if(pm.HasCard(cardInstID))
			{
				state = 0;
			}
			else if(pbh.HasCardInBuild(card.Key))
			{
				state = 1;
			}
			ItemSellCardInfo info = go.GetComponent<ItemSellCardInfo>();
			info.SetData(cd, card.Value.level, cardInstID, state, m_CardList.Contains(cardInstID));
			info.m_OnCardSelect = OnCardSelect;
		}
		SelectNumLabel.text = m_CardList.Count.ToString();
	}

	private void OnCardSelect(int instID, bool bAdd, int price)
	{
		// A repeated add keeps a single entry.
		if(bAdd && !m_CardList.Contains(instID))
		{
			m_CardList.Add(instID);
		}
		else if(!bAdd)
		{
			m_CardList.Remove(instID);
		}
		SelectNumLabel.text = m_CardList.Count.ToString();
	}

	public void OnOkBtnClick()
	{
		Globals.Instance.GUIListener.OnCardLevelupUIShow(m_InstID, m_CardList);
	}
}
