using UnityEngine;
using System.Collections.Generic;

public class BeachHeadSelectCard : CommonUI
{
	public const int CARD_PAGE = 20;

	public GameObject ScrollList;
	public GameObject ItemSelectCardPrefab;

	/// <summary>
	/// Lists the cards that may staff a building; cards in another build (2) and team cards (3) are greyed.
	/// </summary>
	public void Init(BeachHeadBuildUI.BuildType type, int page)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		PlayerPropertyBeachHead pbh = player.m_property.m_BeachHeadPro;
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
			if(pbh.HasCardInBuild(card.Key))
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
			go.GetComponent<ItemBeachHeadSelectCard>().SetData(card.Value.instId, card.Value.level, cd, state, type);
		}
	}
}
