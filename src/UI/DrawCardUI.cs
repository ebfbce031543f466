/*
 * Lists one row per card pack known to the card manager, each paired with its running activity
 * from the server's list. The pack and draw type the player picks are recorded on the player's
 * card property.
 */
using UnityEngine;
using myth;

public class DrawCardUI : CommonUI
{
	public GameObject ParentWnd;
	public GameObject ScrollList;

	public void Init(CardDrawActivitiesProto info, bool bNewGuide)
	{
		ParentWnd.transform.localScale = new Vector3(Globals.Instance.WidthScale, 1.0f, 1.0f);
		int i = 0;
		foreach(CardBagData bag in Globals.Instance.CardManager.GetCardBags())
		{
			// The row prefab is loaded from Resources for every pack.
			GameObject go = Instantiate(Resources.Load("GUI/Shop/ItemDrawCardPrefab")) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			i++;
			ItemDrawCard item = go.GetComponent<ItemDrawCard>();
			// A null activity means the pack has none running.
			item.SetData(bag, ActivityOf(info, bag.m_ID));
			item.m_OnDrawCard = OnDrawCard;
		}
	}

	// The running activity of a card pack from the server's list (the guide hands none): its discount and its extra cards.
	private CardDrawActivityInfo ActivityOf(CardDrawActivitiesProto info, int cardBagID)
	{
		if(info == null)
		{
			return null;
		}
		foreach(CardDrawActivityProto act in info.activities)
		{
			// The first activity for the pack wins; later ones for the same pack are ignored.
			if(act.cardBagId != cardBagID)
			{
				continue;
			}
			CardDrawActivityInfo actInfo = new CardDrawActivityInfo();
			if(act.discount)
			{
				actInfo.discountInfo = new CardDrawDiscountInfo();
				actInfo.discountInfo.startTime = act.startTime;
				actInfo.discountInfo.endTime = act.endTime;
				actInfo.discountInfo.discountID = act.discountId;
			}
			if(act.cards.Count > 0)
			{
				actInfo.cardInfo = new CardDrawAddCardInfo();
				actInfo.cardInfo.startTime = act.startTime;
				actInfo.cardInfo.endTime = act.endTime;
				foreach(IdValueProto card in act.cards)
				{
					CardDrawAddCardItemInfo item = new CardDrawAddCardItemInfo();
					item.cardID = card.id;
					// The value field is used as the extra card's type.
					item.type = (int)card.value;
					actInfo.cardInfo.items.Add(item);
				}
			}
			// A matching activity with no discount and no cards still returns an empty info, not
			// null.
			return actInfo;
		}
		return null;
	}

	private void OnDrawCard(int id, int type)
	{
		PlayerPropertyCard propCard = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_CardPro;
		propCard.m_CardBagID = id;
		propCard.m_CardType = type;
	}
}
