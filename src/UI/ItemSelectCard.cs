/*
 * One card row of the card bag. SetData stores the card's instance id, card id and leadership and
 * fills its labels, tick and icon. A click in leader mode sends a new sandbox with this card as
 * leader and returns to the main page. In member mode it asks CardBagUI to accept the change
 * before the tick moves.
 */
using UnityEngine;
using System.Collections.Generic;

public class ItemSelectCard : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel LeaderShipLabel;
	public GameObject IconSlot;
	public UISprite Background;
	public UICheckbox checkBox;

	public int m_InstID = -1;
	public int m_CardID = -1;
	public int m_LeaderShip = 0;
	public bool isLeader = false;
	public bool isInBeachHead = false;
	public CardBagUI.BagType type;

	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;

	private bool m_IsEnable = true;

	public void SetData(int instID, int level, CardData cd, bool bSelected, bool bLeader, bool bNewGuide)
	{
		m_InstID = instID;
		m_CardID = cd.m_CardID;
		m_LeaderShip = cd.m_LeaderShip;
		isLeader = bLeader;
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		isInBeachHead = !bNewGuide && player.m_property.m_BeachHeadPro.HasCardInBuild(instID);

		NameLabel.text = cd.m_CardName;
		LevelLabel.text = level.ToString();
		LeaderShipLabel.text = cd.m_LeaderShip.ToString();
		checkBox.isChecked = bSelected;

		GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
		if(icon != null)
		{
			icon.transform.parent = IconSlot.transform;
			icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		}
	}

	public void EnableBackground(bool isEnable)
	{
		m_IsEnable = isEnable;
		// Disabled rows are drawn at half brightness and ignore clicks.
		Background.color = isEnable ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(0.5f, 0.5f, 0.5f, 1.0f);
	}

	/// <summary>
	/// Leader mode makes this card the leader; member mode ticks or unticks it within the bag's limits.
	/// </summary>
	public void OnClick()
	{
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();
			return;
		}
		// The leader's own row and disabled rows do nothing on click.
		if(!m_IsEnable || isLeader)
		{
			return;
		}
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		if(type == CardBagUI.BagType.BT_SelectMainCard)
		{
			// The sandbox's slots are copied, so the player's stored map is not changed here; only
			// the copy is sent.
			Dictionary<int, long> slots = new Dictionary<int, long>(pm.m_SandboxInfo.slots);
			// a card holds one slot: a member picked as leader leaves its member slot
			foreach(KeyValuePair<int, long> slot in pm.m_SandboxInfo.slots)
			{
				if(slot.Value == m_InstID)
				{
					slots.Remove(slot.Key);
				}
			}
			// Example: slots {0: 11, 2: 15} with leader slot 0 and this card 15 become {0: 15}.
			slots[pm.m_SandboxInfo.leader] = m_InstID;
			NetSender.Instance.SendSandboxChangeCmd(slots, pm.m_SandboxInfo.leader, pm.m_SandboxInfo.friend, false);
			Globals.Instance.GUIListener.OnMainPageShow(UIMainPage.MainPageType.MPT_MainPage, false);
		}
		else if(type == CardBagUI.BagType.BT_SelectMember)
		{
			CardBagUI bag = Globals.Instance.GUIListener.cardBagUI;
			bool bSelected = checkBox.isChecked;
			// Unticking reports minus one card and minus its leadership, ticking plus both; a card
			// with leadership 5 not yet ticked gives RefreshInfo(1, 5, id).
			int num = bSelected ? -1 : 1;
			if(bag != null && bag.RefreshInfo(num, num * m_LeaderShip, m_InstID))
			{
				// The tick flips only when the bag accepts the change, so the bag's limits decide
				// it.
				checkBox.isChecked = !bSelected;
			}
		}
	}
}
