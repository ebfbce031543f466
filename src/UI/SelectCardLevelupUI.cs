/*
 * Init filters the card list into two parallel lists, the cards and their data at the same index,
 * then builds the rows of one page and the page label.
 */
using UnityEngine;
using System.Collections.Generic;

public class SelectCardLevelupUI : CommonUI
{
	public enum SelectCardFromType
	{
		CardLevelUp,
		CardZhuan,
		CardLevelup = CardLevelUp,
	}

	public const int CARD_PAGE = 20;

	public GameObject ScrollList;
	public GameObject ItemCardLevelupPrefab;
	public UILabel PageLabel;

	/// <summary>
	/// Lists the player's cards (of one star quality, or all for -1) a page at a time as picker rows.
	/// </summary>
	public void Init(int quality, int instID, SelectCardFromType type, int page, bool bNewGuide)
	{
		PlayerPropertyCard pc = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_CardPro;
		List<CardInfo> cards = new List<CardInfo>();
		List<CardData> datas = new List<CardData>();
		foreach(KeyValuePair<int, CardInfo> card in pc.m_CardList)
		{
			CardData cd = Globals.Instance.CardManager.GetCardData((int)card.Value.id);
			if(cd != null && (quality == -1 || cd.m_StarLevel == quality))
			{
				cards.Add(card.Value);
				datas.Add(cd);
			}
		}
		// Pages round up: 45 cards give (45 + 19) / 20 = 3 pages, and no cards still give 1.
		int totalPage = cards.Count == 0 ? 1 : (cards.Count + CARD_PAGE - 1) / CARD_PAGE;
		// The page is counted from 0 but shown from 1.
		PageLabel.text = (page + 1) + "/" + totalPage;

		// i walks the filtered cards from the page's first card and j the row; page 2 of 45 cards
		// builds rows for cards 40 to 44, and a page past the end builds none.
		for(int i = page * CARD_PAGE, j = 0; i < cards.Count && j < CARD_PAGE; i++, j++)
		{
			GameObject go = Instantiate(ItemCardLevelupPrefab) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -j * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			ItemCardLevelup item = go.GetComponent<ItemCardLevelup>();
			item.SetData(cards[i].level, datas[i], cards[i].instId, type, bNewGuide);
		}
	}
}
