using UnityEngine;
using System.Collections.Generic;
using myth;

public class BeachHeadSelectCard : CommonUI
{
	public const int CARD_PAGE = 20;

	public GameObject ScrollList;
	public GameObject ItemSelectCardPrefab;

	private BeachHeadBuildUI.BuildType m_Type;
	// The ticked cards and the bonus each gives in this building.
	private Dictionary<int, float> m_Ticked = new Dictionary<int, float>();

	/// <summary>
	/// Lists the cards that may staff a building; the building's own cards are ticked, cards in another build (2)
	/// and team cards (3) are greyed.
	/// </summary>
	public void Init(BeachHeadBuildUI.BuildType type, int page)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		PlayerPropertyBeachHead pbh = player.m_property.m_BeachHeadPro;
		m_Type = type;
		foreach(BeachHeadBuildCardProto built in pbh.GetBuildCards(type))
		{
			m_Ticked[built.instId] = built.upVal;
		}
		int i = 0;
		int j = 0;
		foreach(KeyValuePair<int, CardInfo> card in player.m_property.m_CardPro.m_CardList)
		{
			if(i++ < page * CARD_PAGE || j >= CARD_PAGE)
			{
				continue;
			}
			CardData cd = Globals.Instance.CardManager.GetCardData((int)card.Value.id);
			if(cd == null)
			{
				continue;
			}
			int state = 0;
			if(m_Ticked.ContainsKey(card.Key))
			{
				state = 1;
			}
			else if(pbh.HasCardInBuild(card.Key))
			{
				state = 2;
			}
			else if(pm.HasCard(card.Value.instId))
			{
				state = 3;
			}
			GameObject go = Instantiate(ItemSelectCardPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -j * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			j++;
			ItemBeachHeadSelectCard item = go.GetComponent<ItemBeachHeadSelectCard>();
			item.m_OnSlotClick = OnSlotClick;
			item.SetData(card.Value.instId, card.Value.level, cd, state, type);
		}
	}

	void OnSlotClick(int instID, int state, float upVal)
	{
		if(state == 1)
		{
			m_Ticked[instID] = upVal;
		}
		else
		{
			m_Ticked.Remove(instID);
		}
	}

	/// <summary>
	/// The ticked cards staff the building; the server's answer leads back to it.
	/// </summary>
	public void OnOkBtnClick()
	{
		List<BeachHeadBuildCardProto> cards = new List<BeachHeadBuildCardProto>();
		foreach(KeyValuePair<int, float> ticked in m_Ticked)
		{
			BeachHeadBuildCardProto card = new BeachHeadBuildCardProto();
			card.type = (int)m_Type;
			card.instId = ticked.Key;
			card.upVal = ticked.Value;
			cards.Add(card);
		}
		NetSender.Instance.SendBeachHeadStationCmd((int)m_Type, cards);
	}
}
