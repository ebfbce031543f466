/*
 * Shows a card to level up with up to MatSlots.Length material cards and sends the level-up
 * request. Init redraws every slot from the list it is given. Clicking any material slot opens the
 * sacrifice picker with the current list.
 */
using UnityEngine;
using System.Collections.Generic;

public class CardLevelupUI : CommonUI
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public GameObject MainSlot;
	public GameObject[] MatSlots;

	private int m_InstID = -1;
	private List<int> m_CardList = new List<int>();

	/// <summary>
	/// Removes any previous icon first, using DestroyImmediate so a later Find no longer returns
	/// it. The new icon is named "Icon" so the next call can find it. Init calls this with 0 to
	/// clear each material slot before filling it.
	/// </summary>
	private void SetIcon(GameObject slot, int cardID)
	{
		Transform old = slot.transform.Find("Icon");
		if(old != null)
		{
			DestroyImmediate(old.gameObject);
		}
		CardData cd = Globals.Instance.CardManager.GetCardData(cardID);
		if(cd == null)
		{
			return;
		}
		GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
		if(icon != null)
		{
			icon.name = "Icon";
			icon.transform.parent = slot.transform;
			icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		}
	}

	/// <summary>
	/// Shows the card to level up and the chosen material cards; a material slot opens the material picker.
	/// </summary>
	public void Init(int instID, List<int> cardList)
	{
		m_InstID = instID;
		// A null list becomes empty, so later reads need no null checks.
		m_CardList = cardList != null ? cardList : new List<int>();

		PlayerPropertyCard pc = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_CardPro;
		CardInfo main = pc.GetCard(instID);
		if(main != null)
		{
			CardData cd = Globals.Instance.CardManager.GetCardData((int)main.id);
			if(cd != null)
			{
				NameLabel.text = cd.m_CardName;
				// Shown as level over maximum, such as 12/50.
				LevelLabel.text = main.level + "/" + cd.m_MaxLevel;
			}
			SetIcon(MainSlot, (int)main.id);
		}

		for(int i = 0; i < MatSlots.Length; i++)
		{
			CardLevelupSlotInfo slot = MatSlots[i].GetComponent<CardLevelupSlotInfo>();
			slot.m_Slot = i;
			// -1 marks an empty slot. It is replaced only when the listed card is found among the
			// player's cards, and slots beyond the list's length stay empty.
			slot.m_InstID = -1;
			slot.m_OnSlotClick = OnMatSlotClick;
			SetIcon(MatSlots[i], 0);
			if(i < m_CardList.Count)
			{
				CardInfo mat = pc.GetCard(m_CardList[i]);
				if(mat != null)
				{
					slot.m_InstID = m_CardList[i];
					SetIcon(MatSlots[i], (int)mat.id);
				}
			}
		}
	}

	private void OnMatSlotClick(int instID, int slot)
	{
		// Whichever slot is clicked, the picker gets the main card and the whole current list.
		Globals.Instance.GUIListener.OnSelectSacrificeUIShow(m_InstID, m_CardList);
	}

	/// <summary>
	/// Sends the card and its chosen materials; the server's answer levels it up or refuses.
	/// </summary>
	public void OnStartLevelupBtnClick()
	{
		PlayerPropertyCard pc = Globals.Instance.PlayerManager.GetMainPlayer().m_property.m_CardPro;
		DataAnalysisManager analysis = Globals.Instance.DataAnalysisManager;
		CardInfo main = pc.GetCard(m_InstID);
		// Analysis records 0 for a missing main card. Its material list is cleared first, so it
		// holds only this attempt's materials.
		analysis.CollectCardLevelupMain(main != null ? main.id : 0);
		analysis.ClearCardLevelupMaterialList();
		foreach(int instID in m_CardList)
		{
			CardInfo mat = pc.GetCard(instID);
			if(mat != null)
			{
				analysis.CollectCardLevelupMaterial(mat.id);
			}
		}
		NetSender.Instance.SendCardLevelupCmd(m_InstID, m_CardList);
	}

	public void ShowMaterialByNewGuide(int cardID)
	{
		// Only the first slot's icon changes; m_CardList is untouched.
		SetIcon(MatSlots[0], cardID);
	}
}
