/*
 * OnShow refills the team slots and, on the first show, slides the page in. FillData finds each
 * slot child by name, clears its old icon and gives it the card icon of the sandbox slot with the
 * same index.
 */
using UnityEngine;

public class UIMainPage : CommonUI
{
	public enum MainPageType
	{
		MPT_MainPage,
	}

	public const int SLOT_NUM = 6;


	public void OnShow(MainPageType type, bool bFirst, bool bNewGuide)
	{
		FillData(bNewGuide);
		if(bFirst)
		{
			// iTween moves the page from local y 600 to where it stands over 0.3 seconds.
			iTween.MoveFrom(gameObject, iTween.Hash("y", 600, "time", 0.3f, "islocal", true));
		}
	}

	/// <summary>
	/// Puts the head icon of each team card on its "slotN" child; in the guide only slot1 stays active.
	/// </summary>
	public void FillData(bool bNewGuide)
	{
		Actor player = Globals.Instance.PlayerManager.GetMainPlayer();
		PlayerPropertyMain pm = player.m_property.m_mainPro;
		PlayerPropertyCard pc = player.m_property.m_CardPro;
		for(int i = 0; i < SLOT_NUM; i++)
		{
			Transform t = transform.Find("slot" + i);
			if(t == null)
			{
				continue;
			}
			MainPageSlot slot = t.GetComponent<MainPageSlot>();
			if(slot != null)
			{
				slot.slot = i;
				slot.m_InstID = -1;
			}
			// The old icon is found by the name Icon, which each new icon is given below, so
			// refilling replaces icons rather than stacking them.
			Transform old = t.Find("Icon");
			if(old != null)
			{
				DestroyImmediate(old.gameObject);
			}
			if(bNewGuide && i != 1)
			{
				t.gameObject.SetActiveRecursively(false);
				continue;
			}
			// An empty sandbox slot keeps instance id -1 and no icon; when the card or its data is
			// not found, the slot keeps the id but gets no icon.
			if(!pm.m_SandboxInfo.slots.ContainsKey(i))
			{
				continue;
			}
			int instID = (int)pm.m_SandboxInfo.slots[i];
			if(slot != null)
			{
				slot.m_InstID = instID;
			}
			CardInfo info = pc.GetCard(instID);
			if(info == null)
			{
				continue;
			}
			CardData cd = Globals.Instance.CardManager.GetCardData((int)info.id);
			if(cd == null)
			{
				continue;
			}
			GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
			if(icon != null)
			{
				icon.name = "Icon";
				icon.transform.parent = t;
				icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
			}
		}
	}
}
