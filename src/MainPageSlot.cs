/*
 * Opens the card bag when a main-page slot is clicked: slot 0 selects the main card and any other
 * slot selects a member.
 */
using UnityEngine;

public class MainPageSlot : MonoBehaviour
{
	public int slot;
	public int m_InstID;
	
	public delegate void OnNewGuideClick();
	public OnNewGuideClick m_OnNewGuideClick;
	
	void Start () 
	{

	}

	void Update ()
	{

	}
	
	///<summary>
	///点击某一个 slot 打开选择框
	///</summary>
	public void OnClick()
	{		
		CardBagUI.BagType bagType = CardBagUI.BagType.BT_SelectMainCard;
		if (slot != 0)                                                                    //  第一个卡槽
		{
			bagType = CardBagUI.BagType.BT_SelectMember;
		}
		
		//新手引导
		if(m_OnNewGuideClick == null)
		{
			Globals.Instance.GUIListener.OnCardBagUIShow(bagType);	
		}
		else
		{
			// With a guide callback set, the bag opens with the extra true flag, and the callback
			// runs after it opens.
			Globals.Instance.GUIListener.OnCardBagUIShow(bagType, true);	
		}
		
		//新手引导
		if(m_OnNewGuideClick != null)
		{
			m_OnNewGuideClick();	
		}
	}
}
