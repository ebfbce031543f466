/*
 * One card row with a price and a tick: free cards can be ticked, and each tick change is reported
 * to the owner's callback with the card's instance id and price.
 */
using UnityEngine;

public class ItemSellCardInfo : MonoBehaviour
{
	public UILabel NameLabel;
	public UILabel LevelLabel;
	public UILabel PriceLabel;
	public GameObject TeamFlag;
	public GameObject BuildFlag;
	public GameObject IconSlot;
	public UICheckbox checkBox;

	public delegate void OnCardSelect(int instID, bool bAdd, int price);
	public OnCardSelect m_OnCardSelect;

	private int m_InstID = -1;
	private int m_Price = 0;
	private int m_State = -1;

	/// <summary>
	/// state -1 is a free card; 0 (in the team) and 1 (in a build) cannot be chosen.
	/// </summary>
	public void SetData(CardData cd, int level, int instID, int state, bool bSelected)
	{
		m_InstID = instID;
		m_State = state;
		// Example: base price 100, price factor 10 and level 3 give 130.
		m_Price = cd.m_BasePrice + level * cd.m_PriceFactor;

		NameLabel.text = cd.m_CardName;
		LevelLabel.text = level.ToString();
		PriceLabel.text = m_Price.ToString();
		checkBox.isChecked = bSelected;
		// Cards in the team or in a build have no checkbox and show their flag instead.
		checkBox.gameObject.SetActiveRecursively(state == -1);
		TeamFlag.SetActiveRecursively(state == 0);
		BuildFlag.SetActiveRecursively(state == 1);

		GameObject icon = Globals.Instance.IconManager.GetHeadIcon(cd.m_CardIcon);
		if(icon != null)
		{
			icon.transform.parent = IconSlot.transform;
			icon.transform.localPosition = new Vector3(0.0f, 0.0f, -1.0f);
		}
	}

	public void OnClick()
	{
		// Clicks on such cards change nothing and report nothing.
		if(m_State != -1)
		{
			return;
		}
		checkBox.isChecked = !checkBox.isChecked;
		if(m_OnCardSelect != null)
		{
			m_OnCardSelect(m_InstID, checkBox.isChecked, m_Price);
		}
	}
}
