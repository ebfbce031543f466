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
			GameObject go = Instantiate(Resources.Load("GUI/Shop/ItemDrawCardPrefab")) as GameObject;
			go.transform.parent = ScrollList.transform;
			go.transform.localPosition = new Vector3(0.0f, -i * 135, 0.0f);
			go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			i++;
			ItemDrawCard item = go.GetComponent<ItemDrawCard>();
			item.SetData(bag, null);
			item.m_OnDrawCard = OnDrawCard;
		}
	}

	private void OnDrawCard(int id, int type)
	{
		PlayerPropertyCard propCard = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_CardPro;
		propCard.m_CardBagID = id;
		propCard.m_CardType = type;
	}
}
