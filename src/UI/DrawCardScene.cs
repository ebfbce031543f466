using UnityEngine;
using myth;

public class DrawCardScene : CommonUI
{
	public GameObject[] CardSlots;

	/// <summary>
	/// Lays out the drawn cards and opens the card view on the first one.
	/// </summary>
	public void OnShow(CardDrawedProto info, bool bNewGuide)
	{
		for(int i = 0; i < CardSlots.Length && i < info.cards.Count; i++)
		{
			CardData cd = Globals.Instance.CardManager.GetCardData(info.cards[i].id);
			if(cd == null)
			{
				continue;
			}
			Globals.Instance.GUIListener.InstantiateRoleCard(cd.m_CardIcon, "Card", CardSlots[i].transform, Vector3.zero, Vector3.one, true);
		}
		if(info.cards.Count > 0)
		{
			Globals.Instance.GUIListener.OnSingleCardUIShow(true);
			Globals.Instance.GUIListener.singleCardUI.Init(info, bNewGuide, 0);
		}
	}
}
