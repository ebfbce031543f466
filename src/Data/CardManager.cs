/*
 * Loads the card table and the card-pack table through GameDataFile once, in the constructor, and
 * keys both by id. Each card row also gets two id-to-count maps from its needCards and needItems
 * columns. The comparers order the player's CardInfo entries by star level, looked up through
 * Globals' CardManager, so that manager must already be loaded. The small info classes hold a
 * pack's time-limited discount and its extra cards.
 */
using System.Collections.Generic;
using LitJson;

public class CardData
{
	public int m_CardID;
	public string m_CardName = string.Empty;
	public string m_CardIcon = string.Empty;
	public int m_CardTypeID;
	public string m_CardTypeName = string.Empty;
	public string m_CardTypeDesc = string.Empty;
	public int m_GroupID;
	public int m_StarLevel;
	public int m_MaxStarLevel;
	public int m_MaxLevel;
	public int m_ZhuanVal;
	public int m_ZhuanTargetID = -1;
	public int m_Wu;
	public int m_Int;
	public int m_Ti;
	public int m_LeaderShip;
	public int m_BaseAttack;
	public int m_AttackFactor;
	public int m_BaseLife;
	public int m_LifeFactor;
	public int m_BasePrice;
	public int m_PriceFactor;
	public string m_ZhanName = string.Empty;
	public string m_ZhanDesc = string.Empty;
	public string m_Title = string.Empty;
	public string m_PersonSkillDesc = string.Empty;
	public string m_MainSkillName = string.Empty;
	public string m_MainSkillDesc = string.Empty;
	public Dictionary<int, int> m_NeedCards = new Dictionary<int, int>();
	public Dictionary<int, int> m_NeedItems = new Dictionary<int, int>();
}

public class CardBagData
{
	public int m_ID;
	public string m_Name = string.Empty;
	public string m_Desc = string.Empty;
	public string m_Icon = string.Empty;
	public int m_Silver;
	public int m_Gold;
	public int m_SixContSilver;
	public int m_SixContGold;
}

public class CardManager
{
	private Dictionary<int, CardData> m_Cards = new Dictionary<int, CardData>();
	private Dictionary<int, CardBagData> m_CardBags = new Dictionary<int, CardBagData>();

	public CardManager()
	{
		foreach(JsonData row in GameDataFile.Load("cards"))
		{
			CardData cd = GameDataFile.Row<CardData>(row);
			// Pairs builds an id-to-count map from the named column of the same row.
			cd.m_NeedCards = GameDataFile.Pairs(row, "needCards");
			cd.m_NeedItems = GameDataFile.Pairs(row, "needItems");
			// A later row with the same id replaces the earlier one.
			m_Cards[cd.m_CardID] = cd;
		}
		foreach(CardBagData bag in GameDataFile.Rows<CardBagData>("cardbags"))
		{
			m_CardBags[bag.m_ID] = bag;
		}
	}

	/// <summary>
	/// Returns null for an unknown id.
	/// </summary>
	public CardData GetCardData(int id)
	{
		CardData cd = null;
		m_Cards.TryGetValue(id, out cd);
		return cd;
	}

	public CardData GetCardData(string icon)
	{
		// A linear scan: the first card whose icon matches is returned, or null when none does.
		foreach(CardData cd in m_Cards.Values)
		{
			if(cd.m_CardIcon == icon)
				return cd;
		}
		return null;
	}

	public CardBagData GetCardBagData(int id)
	{
		CardBagData bag = null;
		m_CardBags.TryGetValue(id, out bag);
		return bag;
	}

	/// <summary>
	/// Returns the live Values view of the dictionary, not a copy.
	/// </summary>
	public ICollection<CardBagData> GetCardBags()
	{
		return m_CardBags.Values;
	}
}

// The card-experience table's manager: nothing reads it, so it loads no table.
public class CardExpManager
{
}

// Sell order: weaker cards (fewer stars, then lower level) first.
public class CompareCardByScariface : IComparer<CardInfo>
{
	public int Compare(CardInfo a, CardInfo b)
	{
		// A card with no table entry counts as 0 stars and sorts first.
		int ret = CardStrength.Stars(a).CompareTo(CardStrength.Stars(b));
		if(ret == 0)
		{
			// Cards with equal stars and level compare as equal, so their order after a sort is
			// not fixed.
			ret = a.level.CompareTo(b.level);
		}
		return ret;
	}
}

// Ascending by stars, level, then card id; the bag reverses it to show the strongest first.
public class CompareCardByJiangxin : IComparer<CardInfo>
{
	public int Compare(CardInfo a, CardInfo b)
	{
		int ret = CardStrength.Stars(a).CompareTo(CardStrength.Stars(b));
		if(ret == 0)
		{
			ret = a.level.CompareTo(b.level);
		}
		if(ret == 0)
		{
			// Breaks ties by id: two 3-star, level 10 cards with ids 5 and 8 sort 5 before 8.
			ret = a.id.CompareTo(b.id);
		}
		return ret;
	}
}

static class CardStrength
{
	public static int Stars(CardInfo info)
	{
		CardData cd = Globals.Instance.CardManager.GetCardData(info.id);
		return cd == null ? 0 : cd.m_StarLevel;
	}
}

public class CardDrawDiscountInfo
{
	public long startTime;
	public long endTime;
	public int discountID;
}

public class CardDrawAddCardItemInfo
{
	public int cardID;
	public int type;
}

public class CardDrawAddCardInfo
{
	public long startTime;
	public long endTime;
	public List<CardDrawAddCardItemInfo> items = new List<CardDrawAddCardItemInfo>();
}

// A card pack's running activity: a price discount and extra cards, each within its time window.
public class CardDrawActivityInfo
{
	public CardDrawDiscountInfo discountInfo;
	public CardDrawAddCardInfo cardInfo;
}
