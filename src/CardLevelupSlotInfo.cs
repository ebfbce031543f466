/*
 * Forwards a click to m_OnSlotClick with this slot's instance ID and slot index, and does nothing
 * when no handler is set.
 */
using UnityEngine;

public class CardLevelupSlotInfo : MonoBehaviour
{
	public int m_InstID = -1;
	public int m_Slot = -1;
	public OnSlotClick m_OnSlotClick;

	public delegate void OnSlotClick(int instID, int slot);

	void Start()
	{
	
	}

	void Update()
	{
	
	}

	public void OnClick()
	{
		if(m_OnSlotClick != null)
		{
			m_OnSlotClick(m_InstID, m_Slot);
		}
	}
}
